/*
 * Checks the services around the game by driving a GameRun and reading the records the tests clear
 * and inspect: scheduled and cancelled notifications, Analytics.Recorded, the log file under the
 * run's data folder, PlayerPrefs and the console error stream. LogOf captures that stream for one
 * action by swapping Console.Error and turning Debug.ShowLogs on, then restoring both. The route
 * test works through TestService. The scanner, voice and face tests load their developer scenes by
 * name and reach the components through GameRun.Live and Service.Get.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Messaging;
using Spine;
using ObriTro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The services around the game: notifications and push messages, analytics, the debug log and
/// overlay, and the developer tools run from their own scenes.
/// </summary>
public class ServicesTests
{

    /// <summary>What the scripts write to the engine's log while the action runs.</summary>
    static string LogOf(Action action)
    {
        // The previous writer is kept so that the finally block can put it back even when the
        // action throws.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Debug.ShowLogs = true;
        Console.SetError(log);
        try { action(); }
        finally
        {
            Console.SetError(error);
            // Afterwards, logs are shown only when the environment variable read here equals "1".
            Debug.ShowLogs = Environment.GetEnvironmentVariable("STANDIN_LOG") == "1";
        }
        return log.ToString();
    }

    [Fact]
    public void NotificationIdsAreKeptAcrossStartsAndPushMessagesAreLogged()
    {
        // The PlayerPrefs keys that hold the notification ids, in the order the scheduling checks
        // use.
        string[] keys = { "ENERGY_NOTIFY_KEY", "ONEDAY_NOTIFY_KEY", "SEVEN_DAY_NOTIFY_KEY", "MONTH_NOTIFY_KEY" };
        using (GameRun run = new GameRun().ToMenu())
        {
            int[] ids = keys.Select(k => PlayerPrefs.GetInt(k)).ToArray();
            // Each id is stored by the time the menu is up, so none is still GetInt's default of
            // 0.
            Assert.DoesNotContain(0, ids);
            // Clearing both records lets the pause and the quit be checked on their own.
            ELANManager.Scheduled.Clear();
            ELANManager.Cancelled.Clear();

            run.Do("pause");
            // Pausing schedules the last three ids in key order, each with the same message. The
            // third fires more than 27 days out. The first key's id is not scheduled.
            Assert.Equal(ids.Skip(1), ELANManager.Scheduled.Select(n => n.ID));
            Assert.All(ELANManager.Scheduled, n => Assert.Equal("The house is waiting for you.", n.message));
            Assert.True(ELANManager.Scheduled[2].fireDate > DateTime.Now.AddDays(27));
            // Quitting cancels those same three ids and leaves the scheduled list at three
            // entries.
            Host.Quit();
            Assert.Equal(ids.Skip(1), ELANManager.Cancelled.Select(n => n.ID));
            Assert.Equal(3, ELANManager.Scheduled.Count);
            run.Restart();
            // After a restart every key holds the id it had before, so the ids are kept rather
            // than drawn again.
            Assert.Equal(ids, keys.Select(k => PlayerPrefs.GetInt(k)));

            run.Do("wait 1");
            string log = LogOf(() =>
            {
                // The token and message handlers log what they receive, and the captured text
                // shows that both reached the listeners.
                FirebaseMessaging.DeliverToken(new TokenReceivedEventArgs("token-1"));
                FirebaseMessaging.DeliverMessage(new MessageReceivedEventArgs(new FirebaseMessage
                {
                    From = "/topics/news",
                    Notification = new FirebaseNotification { Title = "News", Body = "A new chapter is out" },
                }));
            });
            Assert.Contains("Received Registration Token: token-1", log);
            Assert.Contains("Received a new message: A new chapter is out from: /topics/news", log);
        }
    }

    [Fact]
    public void PlayingSendsEachAnalyticsEventWithItsValues()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            // Clearing here drops events sent while reaching the menu, so the expected list starts
            // with the load.
            Analytics.Recorded.Clear();
            // Opening and closing the load screen records nothing. Only the later load of slot 2
            // records Load.
            run.Do("send MainMenuController.OnButtonClick 2\nsend VNSaveLoadHandler.Close\nwait 1");
            Assert.Null(GameRun.Live<VNSaveLoadHandler>());
            run.Do("send MainMenuController.OnButtonClick 2\nsend SaveLoadButton#2.OnClick");
            run.ToStory();
            run.ReadTo("The door closes behind her");
            run.Do("send VNManager.ChangePopup SAVE\nsend SaveLoadButton#3.OnClick\nwait 1");
            run.ReadTo("What does she do?");
            // Button #2 is recorded as choice=0 at questionidx=8, so the event counts answers from
            // 0.
            run.Do("wait 1\nsend QuestionButton#2.OnClick");
            run.ReadTo("She climbs the creaking stairs.");
            // Six seconds without a key lets the quick time event fail. Quit on the game over
            // screen then records the failed-choice event.
            run.Do("send VNDialogController.OnClick\nwait 6\nclick Quit");

            // Each event is flattened to its name followed by key=value pairs in the order its
            // values hold them.
            Assert.Equal(
                new[]
                {
                    "Load slotid=2", "startgame", "Save slotid=3", "choice chapter=1 questionidx=8 choice=0",
                    "quicktime started name=QuicktimeEventOne", "quicktime end result name=QuicktimeEventOne result=0",
                    "quicktimefailedchoice Choice=Quit",
                },
                Analytics.Recorded.Select(e => string.Join(" ", new[] { e.name }.Concat(e.values.Select(v => v.Key + "=" + v.Value)))));
        }
    }

    [Fact]
    public void TheLogIsWrittenEveryMinuteAndOnPauseAndQuit()
    {
        using (GameRun run = new GameRun())
        {
            // Log.txt sits in a Log folder under the run's data path, and each line counted here
            // is a request to the update check.
            string file = Path.Combine(run.DataPath, "Log", "Log.txt");
            Func<int> updateChecks = () => File.ReadAllLines(file).Count(l => l.EndsWith("/check_for_updates?"));
            run.ToMenu();
            // Reaching the menu writes nothing. The first write comes after a minute.
            Assert.False(File.Exists(file));
            run.Do("wait 61");
            // That first write holds the failed register request as an error, plus one update
            // check.
            Assert.Contains("[Error]" + run.Server.Url + "/register?", File.ReadAllText(file));
            Assert.Equal(1, updateChecks());

            run.Do("send MainMenuController.OnUpdateClick\nwait 1");
            // The update click adds a second check, and pausing writes the file again.
            Host.Pause(true);
            Assert.Equal(2, updateChecks());

            run.Do("send VNConfirmationScript.Yes\nsend MainMenuController.OnUpdateClick\nwait 1");
            // Quitting writes once more, now with the third check.
            Host.Quit();
            Assert.Equal(3, updateChecks());
        }
    }

    [Fact]
    public void TheOptionsDebugToggleShowsTheInfoOverlay()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            Assert.Null(GameRun.Live<DebugInfoScript>());
            run.Do("send MainMenuController.OnButtonClick 3\nwait 1");
            // The Debug Info toggle is found among active toggles by its Text label. SaveSettings
            // then stores it as v5DebugInfo = 1.
            Host.Behaviours().OfType<Toggle>().First(t => t.isActiveAndEnabled && t.GetComponent<Text>()?.text == "Debug Info").isOn = true;
            run.Do("send VNOptions.SaveSettings\nwait 1");

            Assert.Equal(1, PlayerPrefs.GetInt("v5DebugInfo"));
            // The overlay starts with the active scene's name and keeps doing so in the story
            // scene.
            Assert.Contains(run.Texts(), t => t.StartsWith("GameScene: MobileStartScene\nFPS: "));

            run.ToStory();
            Assert.Contains(run.Texts(), t => t.StartsWith("GameScene: MobileVNScene\n"));
        }
    }

    [Fact]
    public void ARouteTestRunSavesEachQuestionRecordsTheRouteAndGoesBackForTheOtherChoice()
    {
        // The working directory is put back in finally, because the route file's relative path
        // resolves against it.
        string folder = Directory.GetCurrentDirectory();
        using (GameRun run = new GameRun().ToMenu())
        {
            try
            {
                // The route file goes where the code writes it, E:/Desktop/Q&A.txt: off Windows, a
                // folder named E: under the current one.
                Directory.CreateDirectory(Path.Combine(run.Folder, "E:", "Desktop"));
                Directory.SetCurrentDirectory(run.Folder);
                // With onTest set before the story starts, the story runs in the scene named
                // VNScene 1 rather than MobileVNScene.
                run.Do("set TestService.onTest true");
                run.ToStory();
                TestService routes = Service.Get<TestService>();
                Assert.Equal("VNScene 1", SceneManager.GetActiveScene().name);
                run.ReadTo("What does she do?");

                // SaveGame writes the state file named by GameStateFileName plus the slot text
                // into LocalPath.TestRunPath.
                routes.SaveGame("5");
                Assert.True(File.Exists(LocalPath.TestRunPath + ObriTroUtilities.GameStateFileName() + "5"));
                // GetChoice starts at 0, pressed here as button #2 (the stairs). Button numbers
                // run two above the choice.
                int choice = routes.GetChoice();
                routes.UpdateChoice(choice);
                routes.WriteQuestion(choice);
                run.Do("wait 1\nsend QuestionButton#" + (choice + 2) + ".OnClick");
                run.ReadTo("She climbs the creaking stairs.");
                // Every second ending is written, with the chapter's character's six meters.
                routes.WriteEnding("Isabella", "Upstairs");
                routes.WriteEnding("Isabella", "Upstairs");
                // The single line holds a count starting at 0, the ending name, then each other
                // character's meter in tenths.
                Assert.Equal("0 Upstairs Hannah 0.2 Zachary 0.3 Marianne 0.2 Rebecca 0.5 Ashton 0 Luke 0 " + Environment.NewLine, File.ReadAllText("E:/Desktop/Q&A.txt"));

                // Loading goes back to the saved question, and GetChoice now gives 1, the answer
                // not yet taken.
                routes.LoadGame();
                Assert.True(run.UntilText("What does she do?"));
                Assert.Equal(1, routes.GetChoice());
                Assert.Equal("VNScene 1", SceneManager.GetActiveScene().name);

                // Saving at the question again keeps its point, and once both choices are taken the run ends.
                routes.SaveGame("5");
                Assert.Equal(1, routes.GetChoice());
                routes.UpdateChoice(1);
                routes.WriteQuestion(1);
                // With both answers recorded, LoadGame logs the end marker instead of loading.
                Assert.Contains("!TEST RUN END!", LogOf(routes.LoadGame));
            }
            finally { Directory.SetCurrentDirectory(folder); }
        }
    }

    [Fact]
    public void TheScriptScannerCountsTheBackgroundsOfEachChapter()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            // Loading the scene runs the scan, which logs the character name and each item's name,
            // type and count.
            string log = LogOf(() => run.Do("scene ScriptScannerScene\nwait 1"));
            Assert.Contains("[Log] Isabella\n", log);
            Assert.Contains("\nItem: MansionHall, Type: BG, Count: 1\n", log);
            Assert.Contains("\nItem: cgchapter1/CGChapterOneIsabellaMarianneCat, Type: BG, Count: 1\n", log);
            // A range ending at the last stage file loads nothing past it.
            Assert.Contains("\nItem: MansionHall, Type: BG, Count: 2\n", LogOf(() => GameRun.Live<ScriptScanner>().Scan(5, 5)));
        }
    }

    [Fact]
    public void TheVoiceTestScreenListsEachCharactersLinesAndPlaysThem()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            run.Do("scene VATestScene\nwait 4");
            // The dropdown offers the single character Isabella.
            Assert.Equal(new[] { "Isabella" }, GameRun.Live<Dropdown>().options.Select(o => o.text));
            Assert.NotNull(GameRun.Live<VNCharacterControl>());

            // An emotion with a shouting mouth talks with the shout mouths, and a line ends once.
            GameRun.Live<VNCharacterControl>().ChangeEmotion("Emotion12Outrage");
            int ends = 0;
            // End events are counted only for this voice clip.
            Service.Get<SoundService>().PlayVoiceEndEvent += p => ends += (string)p[0] == "CH2S1_ISABELLA_001" ? 1 : 0;
            run.Do("send VATestControl.CharTalk");
            // Within a second the clip is playing, and the mouth animation turns to a Lipshout
            // one.
            Assert.True(run.Until(() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip.name == "CH2S1_ISABELLA_001"), 1f));
            Assert.True(run.Until(() => GameRun.Field<Spine.Animation>(GameRun.Live<VNCharacterSpineController>(), "currentMouthAnim")?.Name.StartsWith("Lipshout") == true, 1f));
            Assert.True(run.Until(() => ends == 1, 5f));
            run.Do("send VATestControl.CharTalk");
            Assert.False(run.Until(() => ends > 1, 0.2f));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void TheFaceTestSwapsFacePartsOnTheSkeleton()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            // The scene's face skeleton: the lips start on their second picture, and the outrage emotion
            // keys them to their third and hides the emotion mark.
            run.Do("scene SpineFaceTestScene\nwait 1");
            Skeleton face = GameRun.Live<SkeletonAnimation>().skeleton;
            // Reads the u coordinate of the atlas region behind a named LIPS attachment, so the
            // shown mesh can be matched to a picture by region.
            Func<string, float> region = name => ((AtlasRegion)((MeshAttachment)face.GetAttachment(face.FindSlotIndex("LIPS"), name)).RendererObject).u;
            MeshAttachment shown = (MeshAttachment)face.FindSlot("LIPS").attachment;
            Assert.Equal(region("LIPS1"), shown.RegionU);
            Assert.NotNull(face.FindSlot("EMO").attachment);

            // Z applies the outrage emotion.
            run.Do("key Z");
            Assert.Equal(region("LIPS2"), shown.RegionU);
            Assert.Null(face.FindSlot("EMO").attachment);
            Assert.Empty(Host.Exceptions);
        }
    }
}
