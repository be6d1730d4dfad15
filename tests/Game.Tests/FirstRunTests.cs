/*
 * Drives a new install through first boot, account creation, the chapter one download and
 * localised text, and the failure paths around them. Each test builds a GameRun with its own data
 * folder and server, then steps frames until on-screen text or a condition shows. Assertions read
 * the server's request log, PlayerPrefs, saved game data and files on disk. Tests that build
 * GameRun with start: false boot the program themselves, after changing the environment or files
 * that the boot reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ObriTro;
using UnityEngine;
using Xunit;

/// <summary>
/// A new install against the server stand-in: boot, account, the chapter one download and the
/// localised text, and the error paths they rest on.
/// </summary>
public class FirstRunTests
{
    /// <summary>
    /// Prompt text that the first boot shows before any chapter package is installed; tests wait
    /// for it to know the boot reached the download step.
    /// </summary>
    const string DownloadOffer = "download additional resources";

    [Fact]
    public void FirstStartRegistersOpensASessionAndKeepsTheAccount()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.UntilText(DownloadOffer));
            // The exact order of requests on a new install: time, then register, then session,
            // then the update check.
            Assert.Equal(new[] { "/time", "/register", "/session", "/check_for_updates" }, run.Server.Requests);

            GameData data = GameUtility.GetGameData();
            Assert.StartsWith("P", data.playerKey);
            Assert.NotNull(data.refresh_token);
            Assert.NotNull(data.DiscountTimer);
            // The salt saved in the game data is the same value that HttpTask holds as its static
            // token after registration.
            Assert.Equal(data.salt, HttpTask.p_token);
            Assert.Contains("V 1.1.1 (MOBILE)(" + data.playerKey + ")", run.Texts());
            Assert.Equal(data.playerKey, UtilityBinding.getPlayerKey());

            // A fresh GameData filled from the handler's saved dictionary shows that the key and
            // refresh token were written to disk, not just held in memory.
            GameData saved = new GameData();
            saved.FromDictGameData(new GameDataV2Handler().GetDataGame());
            Assert.Equal(data.playerKey, saved.playerKey);
            Assert.Equal(data.refresh_token, saved.refresh_token);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void BootEndsOnTheMenuAndASecondStartSkipsRegistration()
    {
        using (GameRun run = new GameRun())
        {
            // The download offer's one button is Continue, and the menu's Continue is off without a save.
            Assert.True(run.UntilText(DownloadOffer) && run.Refuses("send VNConfirmationScript.Cancel"));
            run.ToMenu();
            // Button 0 is Continue, which the menu refuses while there is no save.
            Assert.True(run.Refuses("send MainMenuController.OnButtonClick 0"));
            // These are the default preferences that a first start writes.
            Assert.Equal(1, PlayerPrefs.GetInt("v5SkipText"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("v5TextSpeed"));
            Assert.Equal(0.7f, PlayerPrefs.GetFloat("v5VolumeName_Voice"));
            Assert.Null(GameRun.Live<SplashScreenScript>());
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "LetterMainTheme");

            // Clearing the log before Restart means the empty check below counts only the second
            // boot's requests.
            run.Server.Requests.Clear();
            run.Restart();
            Assert.True(run.Until(() => SceneStarter.Instance.m_onSplashDone && Service.Get<IAPService>().IsInitialized()));
            Assert.Empty(run.Server.Requests);
            Assert.Null(GameRun.Live<DLCDownloader>());
            // The first-start flag is 0 after the first run, so a second boot skips registration
            // and makes no requests.
            Assert.Equal(0, PlayerPrefs.GetInt("v5FirstStart"));
        }
    }

    [Fact]
    public void FirstRunInstallsChapterOnePackagesAndAnUpdateFindsNothingNew()
    {
        using (GameRun run = new GameRun())
        {
            run.ToMenu();
            Assert.True(File.Exists(Path.Combine(DLCDownloader.DLCPath, "chapter1vf")));
            Assert.Equal("1", GameUtility.GetGameData().DlcVersionsData.getDLCPackageData("1").version);
            // The check fails only if a DLCs folder exists under the data path and holds files, so
            // an empty or absent folder both pass.
            Assert.False(Directory.Exists(Path.Combine(run.DataPath, "DLCs")) && Directory.GetFiles(Path.Combine(run.DataPath, "DLCs")).Length > 0);
            Assert.NotNull(Service.Get<AssetService>().GetVoiceFileAsset("CH2S1_ISABELLA_001", "Isabella"));

            run.Server.Requests.Clear();
            run.Do("send MainMenuController.OnUpdateClick");
            // With version 1 already installed, the update check ends on this message and fetches
            // no archive.
            Assert.True(run.UntilText("No additional file or update is needed."));
            Assert.DoesNotContain(run.Server.Requests, r => r.StartsWith("/download/"));
        }
    }

    [Fact]
    public void AnArchiveWithAWrongChecksumIsRefusedAndFetchedAgain()
    {
        using (GameRun run = new GameRun())
        {
            // Appending bytes to the archive changes its checksum, so every download of it fails
            // the check.
            File.AppendAllText(Path.Combine(run.Folder, "server", "packages", "chapter1vf.zip"), "changed");
            Assert.True(run.UntilText(DownloadOffer));
            run.Do("send VNConfirmationScript.Yes");

            Assert.True(run.UntilText("Unknown error occured please try again."));
            // The test expects the archive to be fetched exactly five times before the error
            // shows.
            Assert.Equal(5, run.Server.Requests.Count(r => r == "/download/chapter1vf"));
            Assert.False(File.Exists(Path.Combine(DLCDownloader.DLCPath, "chapter1vf")));
            Assert.Null(GameUtility.GetGameData().DlcVersionsData.getDLCPackageData("1"));
        }
    }

    [Fact]
    public void AnUnauthorizedDownloadLinkStopsTheDownload()
    {
        using (GameRun run = new GameRun())
        {
            run.ToMenu();
            // Opens the download canvas for package 2 from the menu; the server refuses that link,
            // so the archive request is never made.
            Service.Get<PopupService>().ShowDLCDownloadCanvas().Init(2);
            Assert.True(run.UntilText(DownloadOffer));
            run.Do("send VNConfirmationScript.Yes");

            Assert.True(run.UntilText("Unauthorized attempt to download DLC"));
            Assert.DoesNotContain("/download/bgchapter2", run.Server.Requests);
            Assert.False(File.Exists(Path.Combine(DLCDownloader.DLCPath, "bgchapter2")));
        }
    }

    [Fact]
    public void ADownloadIsWrittenWhereGetCompletePathSays()
    {
        // start: false only starts the host, so the Downloader runs without the game's boot
        // sequence.
        using (GameRun run = new GameRun(start: false))
        {
            // Into a folder, and with no folder and a full file name.
            Downloader[] downloads = { new Downloader(run.Server.Url + "/download/chapter1vf", Path.Combine(run.Folder, "dl"), "a.zip", 1),
                new Downloader(run.Server.Url + "/download/chapter1vf", "", Path.Combine(run.Folder, "b.zip"), 2) };
            // Both downloads start together, and the test steps frames until neither task is still
            // running.
            ObriTro.Task[] tasks = downloads.Select(d => d.StartDownload()).ToArray();
            Assert.True(run.Until(() => tasks.All(t => !t.Running)));
            Assert.All(downloads, d => Assert.True(File.Exists(d.GetCompletePath())));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void EachFailedRequestEndsWithItsCallbackAndTheQueueGoesOn()
    {
        using (GameRun run = new GameRun(start: false))
        using (HttpListener other = new HttpListener())
        {
            // Another server: 400 with the query as its body.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Binding to port 0 makes the OS pick a free port; the probe is stopped so
            // HttpListener can take that port.
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            other.Prefixes.Add(url);
            other.Start();
            System.Threading.Tasks.Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext c = other.GetContext();
                    // The reply body is the unescaped query, so each request below chooses its own
                    // body while the status is always 400.
                    byte[] body = Encoding.UTF8.GetBytes(Uri.UnescapeDataString(c.Request.Url.Query.TrimStart('?')));
                    c.Response.StatusCode = 400;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });

            // Failures with retry set, a forbidden code, an empty body, a page, and with showError
            // set while the network is down.
            List<StatusCode> ended = new List<StatusCode>();
            BELRENEXAction done = p => ended.Add(((HttpResponse)p[0]).Status);
            HttpService http = Service.Get<HttpService>();
            // Request 1 gets a 404-style miss with retry set, 2 gets a 403 JSON body, 3 an empty
            // body, 4 an HTML page, and 5 a miss with showError set.
            http.GET(run.Server.Url + "/download/none", 1, ServerType.BELRENEXAuth, done, retry: true);
            http.GET(url + "?" + Uri.EscapeDataString("{\"code\":403,\"message\":\"No\"}"), 2, ServerType.BELRENEXAuth, done);
            http.GET(url + "?", 3, ServerType.BELRENEXAuth, done);
            http.GET(url + "?%3Chtml%3E", 4, ServerType.BELRENEXAuth, done);
            http.GET(run.Server.Url + "/download/none", 5, ServerType.BELRENEXAuth, done, showError: true);
            // Network access is turned off only after all five requests are queued, so the
            // showError request fails while offline.
            Application.internetReachability = NetworkReachability.NotReachable;

            Assert.True(run.Until(() => ended.Count == 5));
            // Only the JSON body that carries code 403 maps to Forbidden; the other four end as
            // UNKNOWN, in the order they were sent.
            Assert.Equal(new[] { StatusCode.UNKNOWN, StatusCode.Forbidden, StatusCode.UNKNOWN, StatusCode.UNKNOWN, StatusCode.UNKNOWN }, ended);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void AResponseWhoseChecksumDoesNotMatchIsRejected()
    {
        using (GameRun run = new GameRun(start: false))
        {
            // Setting a salt that differs from the server's before Program.Start makes the first
            // response fail its checksum.
            Environment.SetEnvironmentVariable("GAME_SERVER_SALT", "not-the-server-salt");
            Program.Start(run.DataPath);

            Assert.True(run.UntilText("Unknown error occured please try again."));
            // Boot stops after /time, so registration never runs and no player key is stored.
            Assert.Equal(new[] { "/time" }, run.Server.Requests);
            Assert.Null(GameUtility.GetGameData().playerKey);
        }
    }

    [Fact]
    public void LocalisedTextComesFromTheDatabaseRowOfTheLanguage()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.Until(() => SceneStarter.Instance.m_isLoadingDone));
            LocalizationService text = Service.Get<LocalizationService>();
            Assert.Equal("Story Game", text.GetLocalizedText("GAME_TITLE"));
            // A token with no row in the database comes back unchanged.
            Assert.Equal("NO_SUCH_TOKEN", text.GetLocalizedText("NO_SUCH_TOKEN"));
        }
    }

    [Fact]
    public void ABrokenTextDatabaseIsDeletedAndConfiguredAgain()
    {
        using (GameRun run = new GameRun(start: false))
        {
            // A text file where the database should be makes the first open fail; the test expects
            // the service to delete it and build the database again.
            File.WriteAllText(Path.Combine(run.DataPath, "localized.sq"), "this is not a database");
            Program.Start(run.DataPath);

            Assert.True(run.Until(() => SceneStarter.Instance.m_isLoadingDone));
            Assert.Equal("Tap to enter", Service.Get<LocalizationService>().GetLocalizedText("ENTER_TEXT"));
            Assert.Empty(Host.Exceptions);
        }
    }
}
