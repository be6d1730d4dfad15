/*
 * Drives the in-game DLC install. It checks connectivity, fetches the server time, and registers
 * or opens a session when needed. It then downloads a manifest and, for each chosen package,
 * fetches a link, downloads the archive, verifies it with SHA-1, decompresses it, verifies the
 * extracted file and moves it into DLCPath. Each step runs in a server or worker callback that
 * starts the next, so control passes along a chain of methods rather than a loop. The shared state
 * is dlcState, which DLCUI and UpdateProgress read every frame, plus _fileIndex, currDLRetry and
 * dlcItems. Init must be called first, and Start must have found the DLCUI before HandleClose
 * runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ObriTro;
using System.Security.Cryptography;
using System;
using JsonFx.Json;
using UnityExtensions;

public class DLCDownloader : MonoBehaviour, IMultiDecompresser, IMultiDownloader {

    /// <summary>
    /// Phases in the order the flow enters them: session setup, then manifest handling, then the
    /// per-file steps, which repeat for each item. DLCUI picks its texts from the current value.
    /// </summary>
    public enum DLCStates
    {
        NONE,

        TIME,
        REGISTER,
        SESSION,

        MANIFEST_DOWNLOADING,
        MANIFEST_VALIDATING,
        MANIFEST_PARSING,

        RETRIEVE_DL_LINK,
        DOWNLOADING,
        VALIDATING,
        DECOMPRESSING,
        DELETING,
        DONE,
    }

    /// <summary>
    /// Stays NONE until InitializeDLC passes the connectivity check; the public retry method only
    /// acts while it is still NONE.
    /// </summary>
    public DLCStates dlcState = DLCStates.NONE;

    private DLCUI ui;

    string rootDirectory;
    /// <summary>
    /// Holds a relative name here; InitializeVariables turns it and tempDirectory into full paths
    /// under persistentDataPath. Archives are saved here, and extracted files go under
    /// tempDirectory.
    /// </summary>
    string downloadDirectory = "DLCs";
    string tempDirectory = "DLCTemp";
    public string manifestDirectory = string.Empty;
    public string manifestFileName = "manifest.nano";

    private static string moveDirectory = "GameDLC";

    /// <summary>
    /// Final install root. InstallDLC moves extracted files here, and IsPackagePathValid rejects
    /// packages whose files would land outside it.
    /// </summary>
    public static string DLCPath
    {
        get
        {
            return Application.persistentDataPath + "/" + moveDirectory;
        }
    }

    /// <summary>
    /// Shared limit for download and decompression retries of the current file, counted in
    /// currDLRetry.
    /// </summary>
    public int maxDLRetry = 5;
    int _fileIndex = 0;

    int _totalFiles = 0;
    int _completedCount = 0;
    int _failedCount = 0;
    int _totalCount = 0;

    int currDLRetry = 0;
    /// <summary>
    /// A 0..1 value shown by DLCUI. It is set from the downloader or decompressor in Update, or by
    /// DLCLinkCompletedTransition while a link is being fetched.
    /// </summary>
    float loaderProgress = 0f;

    public bool useLocalFiles = true;
    /// <summary>
    /// Packages still to install, rebuilt by ParseManifest; _fileIndex walks through it in order.
    /// </summary>
    public List<DLCItem> dlcItems = new List<DLCItem>();

    private MultiDownloader _downloader;
    private MultiDecompresser _decompressor;

    public static event BELRENEXAction OnClose;

    /// <summary>
    /// Highest chapter whose packages are fetched; 0 means the manifest is only recorded and the
    /// flow closes.
    /// </summary>
    private int DLCUntilChapter;

    GameData gameData;

    public float Progress
    {
        get
        {
            return this.loaderProgress;
        }
    }

    public int CurrentFileIndex
    {
        get
        {
            return this._fileIndex;
        }
    }

    public int TotalFiles
    {
        get
        {
            return this.dlcItems.Count;
        }
    }

    /// <summary>
    /// Returns empty once _fileIndex has moved past the last item, which happens after the final
    /// file is installed.
    /// </summary>
    public string CurrentFileName
    {
        get
        {
            if (this._fileIndex < this.dlcItems.Count)
            {
                return this.dlcItems[this._fileIndex].name;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Initializes the variables before further processing
    /// </summary>
    private void InitializeVariables()
    {
        // Prepends the root to the fields' current values, so the paths are right only after
        // exactly one call per instance.
        rootDirectory = Application.persistentDataPath + "/";
        downloadDirectory = rootDirectory + downloadDirectory;
        tempDirectory = rootDirectory + tempDirectory;
        gameData = GameUtility.GetGameData();
    }

    /// <summary>
    /// Entry point. When update is true, installed packages whose version differs are fetched
    /// again, and the user may decline them.
    /// </summary>
    public void Init(int untilChapter, bool update = false)
    {
        DLCUntilChapter = untilChapter;
        isUpdate = update;
        InitializeVariables();
        InitializeDLC();
    }

    private void InitializeDLC()
    {
        // With no network, a popup offers Retry, which calls this method again; the state stays
        // NONE meanwhile.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Service.Get<PopupService>().ShowNotificationCanvas("Please connect to internet before proceeding.", "Retry", (param) => InitializeDLC());
            return;
        }

        dlcState = DLCStates.TIME;
        Service.Get<ServerService>().GetTime(0, GetTimeCompleted);
    }

    /// <summary>
    /// Server time handler. With a time value it picks the next step: register when no player key
    /// is stored, open a session when there is a key but no session token, otherwise go straight to
    /// the manifest. A response without data or without a time key goes to HandleRetry.
    /// </summary>
    void GetTimeCompleted(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;
        object time = null;
        if (response.ResponseData != null)
        {
            Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(response.ResponseData);
            dict.TryGetValue("time", out time);

        }
        if (time != null)
        {
            // The time is passed to Register as a millisecond count.
            long milliseconds = Convert.ToInt64(time);
            if (string.IsNullOrEmpty(gameData.playerKey))
            {
                dlcState = DLCStates.REGISTER;
                Service.Get<ServerService>().Register(1, SystemInfo.deviceUniqueIdentifier, milliseconds, LoginCompleted);
            }
            else if (string.IsNullOrEmpty(GameUtility.GetGameStateManager().m_GB_DEFAULT.session_token))
            {
                dlcState = DLCStates.SESSION;
                Service.Get<GameStateManager>().m_GB_DEFAULT.player_key = gameData.playerKey;
                Service.Get<ServerService>().Session(1, gameData.refresh_token, ConnectCompleted);
            }
            else
            {
                StartDLCDownload();
            }
        }
        else
        {
            HandleRetry();
        }
    }

    /// <summary>
    /// Stores the returned keys and tokens, then opens a session with the new refresh token, so a
    /// first run goes register, then session, before any download.
    /// </summary>
    void LoginCompleted(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;

        if (response.IsSuccess())
        {
            RegisterResponse regResponse = JsonReader.Deserialize<RegisterResponse>(response.GetDecodedResponse(true));

            // Set only on the first registration, to the current Unix time in seconds as a string.
            if (gameData.DiscountTimer == null)
            {
                gameData.DiscountTimer = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds.ToString();
            }

            gameData.ProcessRegisterResponse(regResponse);
            UtilityBinding.storePlayerKey(regResponse.player_key);
            UtilityBinding.storePlayerToken(regResponse.player_key, regResponse.encrypt_key);
            UtilityBinding.storeSessionToken(regResponse.player_key, regResponse.refresh_token);
            dlcState = DLCStates.SESSION;
            Service.Get<GameStateManager>().m_GB_DEFAULT.player_key = gameData.playerKey;
            Service.Get<ServerService>().Session(1, regResponse.refresh_token, ConnectCompleted);
        }
        else
        {
            HandleRetry();
        }
    }

    /// <summary>
    /// Session handler. It stores the session token in the game state and starts the manifest
    /// download. A wrong refresh token shows a support notice whose button restarts from
    /// InitializeDLC; any other failure goes to HandleRetry.
    /// </summary>
    void ConnectCompleted(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;

        if (response.IsSuccess())
        {
            SessionResponse sessionResponse = JsonReader.Deserialize<SessionResponse>(response.GetDecodedResponse(false));
            GameUtility.GetGameStateManager().m_GB_DEFAULT.session_token = sessionResponse.session_token;
            GameUtility.GetGameData().ProcessSessionResponse(sessionResponse);
            StartDLCDownload();
        }
        else if (response.status_data.status_no == StatusCode.WRONG_REFRESH_TOKEN)
        {
            //conflict
            Service.Get<PopupService>().ShowNotificationCanvas("There is some issues with your account. please email support@studio.example for support.", "Ok", (param2) => InitializeDLC());
        }
        else
        {
            HandleRetry();
        }
    }

    /// <summary>
    /// Writes the final UI texts itself and turns off selfUpdate so DLCUI's Update no longer
    /// overwrites them. The fade in Close runs as a coroutine, so IAP setup starts before the fade
    /// ends.
    /// </summary>
    private void HandleClose(bool isGoToChapter = false)
    {
        Debug.Log("Closing");
        ui.selfUpdate = false;
        ui.filesText.text = "Done!";
        ui.progressText.text = string.Empty;
        ui.slider.value = 1;
        StartCoroutine(Close(isGoToChapter));

        //initialize IAP after DLC done
        Service.Get<IAPService>().Initialize();
    }

    /// <summary>
    /// Fades the content, then the background, waiting for each to finish. It then raises OnClose
    /// with an empty argument array, closes the popups and, when asked and a VNManager exists,
    /// moves to the next chapter.
    /// </summary>
    IEnumerator Close(bool isGoToChapter)
    {
        yield return this.StartTask(ui.contentCanvasGroup.FadeOutCoroutine(2)).UntilDone;
        yield return this.StartTask(ui.blackBackgroundTweenFade.FadeOutCoroutine(2)).UntilDone;

        if (OnClose != null) OnClose(new object[0]);

        Service.Get<PopupService>().CloseAllPopups();

        if (isGoToChapter && VNManager.Instance != null)
        {
            VNManager.Instance.handleNextChapter();
        }
    }

    /// <summary>
    /// Restarts the whole chain from the connectivity check, including the time and session
    /// requests.
    /// </summary>
    private void HandleRetry()
    {
        Service.Get<PopupService>().ShowNotificationCanvas("Unknown error occured please try again.", "Retry", (param2) => InitializeDLC());
    }

    /// <summary>
    /// Restarts only link retrieval for the given item, keeping the session and _fileIndex.
    /// </summary>
    private void HandleRetryDownload(int index)
    {
        Service.Get<PopupService>().ShowNotificationCanvas("Unknown error occured please try again.", "Retry", (param2) => RetrieveDLLink(index));
    }

    void Update()
    {
        UpdateProgress();
    }

    /// <summary>
    /// Only DOWNLOADING, DECOMPRESSING and NONE set the value here. In other states loaderProgress
    /// keeps the last value written, such as the link transition's ramp.
    /// </summary>
    void UpdateProgress()
    {
        if (dlcState == DLCStates.DOWNLOADING && _downloader != null)
        {
            loaderProgress = _downloader.GetCurrentItemProgress();
        }
        else if (dlcState == DLCStates.DECOMPRESSING && _decompressor != null)
        {
            loaderProgress = _decompressor.GetCurrentItemProgress();
        }
        else if (dlcState == DLCStates.NONE)
        {
            loaderProgress = 1f;
        }
    }

    /// <summary>
    /// Always starts from the first item; the manifest response rebuilds dlcItems before any file
    /// step runs.
    /// </summary>
    public void StartDLCDownload()
    {
        _fileIndex = 0;

        DownloadManifest();
    }

    private void DownloadManifest()
    {
		Service.Get<ServerService>().CheckForUpdates(1, ManifestCallback);
        dlcState = DLCStates.MANIFEST_DOWNLOADING;
    }

    bool isUpdate = false;

    /// <summary>
    /// Manifest handler. The raw text is handed to DlcVersionsData before filtering, and with
    /// DLCUntilChapter 0 it closes right away. Otherwise a first install only offers Continue,
    /// while an update asks for confirmation and may close without downloading. Both paths begin at
    /// item 0.
    /// </summary>
    void ManifestCallback(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;
        if (response.IsSuccess())
        {
            string manifestText = response.GetDecodedResponse(false);
            DLCManifest mData = JsonReader.Deserialize<DLCManifest>(manifestText);
            GameUtility.GetGameData().DlcVersionsData.parseManifestString(manifestText);
            if (DLCUntilChapter == 0)
            {
                HandleClose();
                return;
            }
            ParseManifest(mData);

            if (dlcItems.Count > 0)
            {
                if (!isUpdate)
                {
                    Service.Get<PopupService>().ShowNotificationCanvas("The game would need to download additional resources to continue, press Ok to continue. (more than 100MB)", "Continue", (param2) => RetrieveDLLink(0));
                }
                else
                {
                    Service.Get<PopupService>().ShowConfirmationCanvas("New updates for DLC found Would you like to download them now? (" + dlcItems.Count + " files)", (param2) => RetrieveDLLink(0), (param2) => HandleClose());
                }
            }
            else
            {
                Service.Get<PopupService>().ShowNotificationCanvas("No additional file or update is needed.", "Ok", (param2) => HandleClose());
            }
        }
        else
        {
            HandleRetry();
        }
    }

    /// <summary>
    /// An archive already on disk skips the download and goes to verification as if a download had
    /// finished with 0 failures. A bad leftover archive is then deleted and fetched again by
    /// ProcessDLedFile.
    /// </summary>
    void StartDLOfFile(int fileIndex)
    {
        if (File.Exists(downloadDirectory + "/" + dlcItems[fileIndex].name))
        {
            Debug.Log(downloadDirectory + "/" + dlcItems[fileIndex].name + " already exists, proceeding to verification");
            AllDownloadComplete(0);
        }
        else
        {
            Debug.Log("File does not yet exist DLing");
            List<ObriTro.Downloader> safeDownloads = GenerateSingleDownloadTask(fileIndex);
            _downloader = new MultiDownloader(safeDownloads, this);
            _downloader.StartDownloading();
            dlcState = DLCStates.DOWNLOADING;
        }
    }

    /// <summary>
    /// The downloader list always holds one task, so files are fetched one at a time.
    /// </summary>
    List<Downloader> GenerateSingleDownloadTask(string downloadPath, string savePath)
    {
        List<ObriTro.Downloader> tasks = new List<Downloader>();
        tasks.Add(GenerateDownloadTask(downloadPath, savePath));
        return tasks;
    }

    List<Downloader> GenerateSingleDownloadTask(int fileIndex)
    {
        return GenerateSingleDownloadTask(dlcItems[fileIndex].downloadlink, dlcItems[fileIndex].name);
    }

    private Downloader GenerateDownloadTask(string downloadPath, string savePath)
    {
        // Passes downloadDirectory and the item's name; ProcessDLedFile looks for the archive at
        // downloadDirectory/name.
        return new Downloader(downloadPath, downloadDirectory, savePath, 1, null);
    }

    void StartDecompressFile(int fileIndex)
    {
		List<ObriTro.Decompresser> safeDecompress = GenerateSingleDecompressorTask(fileIndex);
        _decompressor = new MultiDecompresser(safeDecompress, this);
        _decompressor.StartDownloading();
        dlcState = DLCStates.DECOMPRESSING;
		loaderProgress = 0f;
    }

	List<Decompresser> GenerateSingleDecompressorTask(int fileIndex)
	{
        List<Decompresser> tasks = new List<Decompresser>();
        tasks.Add(GenerateDecompressorTask(dlcItems[fileIndex].name, dlcItems[fileIndex].extractPath));
        return tasks;
    }

	Decompresser GenerateDecompressorTask(string savePath, string extractPath)
	{
		// Reads the archive from downloadDirectory and extracts it into tempDirectory/extractPath,
		// where AllDecompressComplete looks for the extracted file.
		return new Decompresser(downloadDirectory, savePath, tempDirectory + "/" + extractPath, null);        
    }

    /// <summary>
    /// Hashes the file with SHA-1 and compares the result to validHash. BitConverter gives
    /// uppercase pairs like "3F-A0-...", the dashes are removed, and the ordinal Equals is
    /// case-sensitive, so the manifest must store 40 uppercase hex digits. A file that cannot be
    /// opened returns false. The method also sets dlcState to VALIDATING.
    /// </summary>
    public bool CheckSumFile(string filePath, string validHash)
    {
        bool match = false;
        dlcState = DLCStates.VALIDATING;
        FileStream file = null;
        try
        {
            file = File.OpenRead(filePath);
        } catch (Exception)
        {
            return false;
        }
        BufferedStream bs = new BufferedStream(file);
        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
        string hashString = null;
        try
        {
            hashString = BitConverter.ToString(sha1.ComputeHash(bs));
            hashString = hashString.Replace("-", string.Empty);
            Debug.Log(hashString);
            match = hashString.Equals(validHash);
        }
        finally
        {
            if (sha1 != null)
                ((IDisposable)sha1).Dispose();
        }

        bs.Close();
        file.Close();
        if (match)
        {
            Debug.Log(filePath + " has valid checksum");
        }
        else
        {
            Debug.Log(filePath + " has invalid checksum");
        }
        return match;
    }

    void ProcessDLFailCount(int failCount)
    {
        if (failCount >= maxDLRetry)
        {
            HandleRetry();
            return;
        }
    }

    /// <summary>
    /// Verifies if the download was successfull if not proceed... retry and stops the DLC download
    /// </summary>
    /// <param name="failCount">Fail count.</param>
    void ProcessDLedFile(int failCount)
    {
        Debug.Log("DLC Downloading Complete");
        Debug.Log("Checking sum of " + _fileIndex);
        ProcessDLFailCount(failCount);
        Debug.Log("ChkSum " + downloadDirectory + "/" + dlcItems[_fileIndex].name);
        // Verifies the archive against zipChecksum. On success the retry count resets and
        // decompression begins.
        bool result = CheckSumFile(downloadDirectory + "/" + dlcItems[_fileIndex].name, dlcItems[_fileIndex].zipChecksum);
        if (result)
        {
            currDLRetry = 0;
            StartDecompressFile(_fileIndex);
        }
        else
        {
            // A mismatch deletes the archive so StartDLOfFile will not reuse it. With maxDLRetry
            // at 5, the counter reaches 5 on the fifth mismatch in a row, which shows the retry
            // popup; before that, a fresh link is requested.
            currDLRetry++;
            if (File.Exists(downloadDirectory + "/" + dlcItems[_fileIndex].name))
            {
                Debug.Log("Deleting file");
                File.Delete(downloadDirectory + "/" + dlcItems[_fileIndex].name);
            }

            if (currDLRetry >= maxDLRetry)
            {
                HandleRetry();
            }
            else
            {
                Debug.Log("Retrying DL of file");
                RetrieveDLLink(_fileIndex);
            }
        }
    }
    #region Data from manifest
    /// <summary>
    /// Keeps packages whose chapter is at most DLCUntilChapter and whose paths stay inside their
    /// directories. A package with no recorded version is always added. One with a recorded version
    /// is added only in update mode, when the versions differ. For example, with DLCUntilChapter 2,
    /// a chapter 3 package is dropped, and an installed chapter 1 package is skipped unless
    /// isUpdate is true and its version changed.
    /// </summary>
    private void ParseManifest(DLCManifest data)
    {
        dlcState = DLCStates.MANIFEST_PARSING;
        dlcItems.Clear();
        for (int i = 0; i < data.packages.Length; i++)
        {
            if (data.packages[i].chapter <= DLCUntilChapter && IsPackagePathValid(data.packages[i]))
            {
                DLCVersionPackageData packageVersionData = GameUtility.GetGameData().DlcVersionsData.getDLCPackageData(data.packages[i].package_id);
                if (packageVersionData == null)
                {
                    dlcItems.Add(data.packages[i]);
                }
                else if (isUpdate && packageVersionData.version != data.packages[i].version)
                {
                    //update is on...and version is different
                    dlcItems.Add(data.packages[i]);
                }
            }
        }
    }

    /// <summary>
    /// Builds the same three paths the flow later uses for the archive, the extracted file and the
    /// installed file, and requires each to stay inside its root. Null fields count as empty.
    /// </summary>
    private bool IsPackagePathValid(DLCItem item)
    {
        string name = item.name ?? string.Empty;
        string extractPath = item.extractPath ?? string.Empty;
        return IsInsideDirectory(downloadDirectory, downloadDirectory + "/" + name)
            && IsInsideDirectory(tempDirectory, tempDirectory + "/" + extractPath + "/" + name)
            && IsInsideDirectory(DLCPath, DLCPath + "/" + extractPath + name);
    }

    /// <summary>
    /// GetFullPath resolves segments like "..", so a name of "../x" lands outside the base and
    /// fails. The base gets one trailing separator, so "DLCs" does not match "DLCsOld/...". Paths
    /// that GetFullPath rejects return false.
    /// </summary>
    private static bool IsInsideDirectory(string baseDir, string path)
    {
        try
        {
            string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    #endregion

    /// <summary>
    /// The state is set first so DLCUI shows the link step even while the no-network popup is up.
    /// Retry re-enters with the same index.
    /// </summary>
    private void RetrieveDLLink(int dlIndex)
    {
        dlcState = DLCStates.RETRIEVE_DL_LINK;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Service.Get<PopupService>().ShowNotificationCanvas("Please connect to internet before proceeding.", "Retry", (param) => RetrieveDLLink(dlIndex));
            return;
        }
        QueryDLLink(dlIndex);
    }

    void QueryDLLink(int index)
    {
		Service.Get<ObriTro.ServerService>().GetDownloadLink(index, dlcItems[index].package_id, GetDLCLinkCompleted);
    }

    /// <summary>
    /// param[1] is read as the item index, matching the index QueryDLLink passes with the request.
    /// The returned link is stored on the item before the download starts.
    /// </summary>
    void GetDLCLinkCompleted(object[] param)
    {
        HttpResponse response = param[0] as HttpResponse;

        int tag = (int)param[1];
        if (response.IsSuccess())
        {
            GetDownloadLinkRequest glinkResponse = JsonReader.Deserialize<GetDownloadLinkRequest>(response.GetDecodedResponse(false));
            //run the transition and update of Progress
            dlcItems[tag].downloadlink = glinkResponse.link;
            StartCoroutine(DLCLinkCompletedTransition(tag));
        }
        else if (response.status_data.status_no == StatusCode.UNAUTHORIZED)
        {
            // Dismissing the unauthorized notice leads to the normal retry popup for the same
            // item.
            Service.Get<PopupService>().ShowNotificationCanvas("Unauthorized attempt to download DLC. Please contact support.", "Ok", (param2) => HandleRetryDownload(tag));
        }
        else
        {
            HandleRetryDownload(tag);
        }
    }

    /// <summary>
    /// Ramps loaderProgress from 0 to 1 over 0.5 seconds of frame time before downloading; at 60
    /// frames per second that is about 30 frames.
    /// </summary>
    IEnumerator DLCLinkCompletedTransition(int tag)
    {
        loaderProgress = 0;
        float time = 0f;
        float endTime = 0.5f;
        while (time < endTime)
        {
            time += Time.deltaTime;
            loaderProgress = time / endTime;
            yield return null;
        }
        StartDLOfFile(tag);
    }

    /// <summary>
    /// Called when the downloader finishes, and also directly by StartDLOfFile with 0 when the
    /// archive already exists.
    /// </summary>
    public void AllDownloadComplete(int failCount)
    {
        ProcessDLedFile(failCount);
    }

    public void DownloadProgress(int completedCount, int failedCount, int totalCount)
    {
        Debug.Log("Download progress " + completedCount + " total " + totalCount);
    }

    /// <summary>
    /// Any single download failure restarts the whole chain through HandleRetry.
    /// </summary>
    public void SingleDownloadFailed(Downloader Downloader, WWW www)
    {
        HandleRetry();
    }

    public void SingleDownloadSuccess(Downloader downloader, WWW www, string path)
    {
        Debug.Log("Download of " + path + " done");
    }

    public void SingleDecompressSuccess(Decompresser Decompresser, string path)
    {
        Debug.Log("Decompress of " + path + " done");
    }

    public void SingleDecompressFailed(Decompresser Decompresser, string e)
    {
        // Any single decompression failure likewise restarts the whole chain.
        HandleRetry();
    }

    public void AllDecompressComplete(int failCount)
    {
        // Ignored while the state is MANIFEST_DOWNLOADING. Otherwise the extracted file under
        // tempDirectory is checked against fileChecksum.
        if (dlcState == DLCStates.MANIFEST_DOWNLOADING)
        {
            return;
        }
        bool result = CheckSumFile(tempDirectory + "/" + dlcItems[_fileIndex].extractPath + "/" + dlcItems[_fileIndex].name, dlcItems[_fileIndex].fileChecksum);
        if (result)
        {
			// On success the archive is deleted and the file is moved into DLCPath. The package is
			// then recorded in DlcVersionsData so later manifests skip it, and either the next
			// item's link is fetched or, after the last item, the UI closes.
			currDLRetry = 0;
			Debug.Log("Deleting " + downloadDirectory + "/" + dlcItems[_fileIndex].name);
            DeleteDLCFile(dlcItems[_fileIndex].name);
            InstallDLC(tempDirectory + "/" + dlcItems[_fileIndex].extractPath, DLCPath + "/" + dlcItems[_fileIndex].extractPath, dlcItems[_fileIndex].name) ;
            
            GameUtility.GetGameData().DlcVersionsData.AddDLCPackage(dlcItems[_fileIndex]);

            _fileIndex++;
            if (_fileIndex < TotalFiles)
            {
                //download the next
                RetrieveDLLink(_fileIndex);
            }
            else
            {
                Debug.Log("Downloading and decompression of DLC done");
                dlcState = DLCStates.DONE;
                HandleClose();
            }
        }
        else
        {
            // Decompression failures share currDLRetry with downloads. The popup shows only once
            // the count exceeds maxDLRetry, so with 5 it takes a sixth failure in a row after a
            // reset.
            currDLRetry++;
            if (currDLRetry > maxDLRetry)
            {
                HandleRetry();
                return;
            }
            else
            {
                StartDecompressFile(_fileIndex);
            }
        }
    }

    /// <summary>
    /// Installs the DLC by moving the file from the temp path to the install path
    /// </summary>
    /// <param name="dlcTempPath">Dlc temp path.</param>
    /// <param name="dlcInstallPath">Dlc install path.</param>
    private void InstallDLC(string dlcTempPath, string dlcInstallPath, string fileName)
    {
        // File.Move throws if the destination exists, so any older installed copy is deleted
        // first. The paths are joined directly with fileName, with no separator added.
        if (File.Exists(dlcInstallPath + fileName))
        {
            Debug.Log(dlcInstallPath + fileName +" found, deleting before installing.");
            File.Delete(dlcInstallPath + fileName);
        }

        if (!Directory.Exists(dlcInstallPath))
        {
            Directory.CreateDirectory(dlcInstallPath);
        }
        Debug.Log("moving fille from temp path: " + dlcTempPath + " to install path: " + dlcInstallPath);
        File.Move(dlcTempPath + fileName, dlcInstallPath + fileName);
    }

    void DeleteDLCFile(string path)
    {
        // Sets DELETING so DLCUI shows the archive cleanup step.
        dlcState = DLCStates.DELETING;
        File.Delete(downloadDirectory + "/" + path);
    }

    public void DecompressProgress(int completedCount, int failedCount, int totalCount)
    {
        Debug.Log("Decompress progress " + completedCount + " total " + totalCount);
    }

    /// <summary>
    /// Public re-entry that only acts while the state is NONE, that is, before the flow has passed
    /// the connectivity check.
    /// </summary>
    public void retry(){
        if(dlcState != DLCStates.NONE){
            return;
        }

        InitializeDLC();
    }

    void Start()
    {
        // HandleClose writes to this DLCUI, so the component must sit on the same GameObject.
        ui = GetComponent<DLCUI>();
    }
}
