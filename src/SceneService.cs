/*
 * Moves the game between Unity scenes one load at a time. Each Enter method, Restart and
 * VNSceneScreen passes a scene name to LoadScene. LoadScene saves game state, drops the request if
 * GameStatus.LoadingScene is already set, and otherwise starts LoadSceneCoroutine as a Task. That
 * coroutine fades out, raises OnPreSceneLoaded, records the last and current scene, and can fade
 * in a loading overlay. It then resets sound and time scale, loads the level, clears the loading
 * flag and raises OnPostSceneLoaded. RefreshCurrentScene reloads the current scene through the
 * same flag and events, without fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObriTro;
using UnityExtensions;

public class SceneService : CSingleton<SceneService>
{
    // Scene names
    public string StartScene { get { return "StartScene"; } }
    /// <summary>
    /// The values must be scene names the engine can load, and several differ from their property
    /// names; for example ManageSquad returns "BattleConfirm".
    /// </summary>
    public string MobileStartScene { get { return "MobileStartScene"; } }
    public string LobbyScene { get { return "Lobby"; } }
    public string GameScene { get { return "Slot"; } }
    public string MainScreenScene { get { return "MainScreen"; } }
    public string AreaSelectScene { get { return "AreaSelect"; } }
    public string VortexScene { get { return "VortexScene"; } }
    public string PVPArenaScene { get { return "PVPArenaScene"; } }
    public string PVPBattleScene { get { return "PVPScene"; } }
    public string DungeonSelectScene { get { return "DungeonSelect"; } }
    public string SocialFriendScene { get { return "SocialFriend"; } }
    public string BattleScene { get { return "BattleScene"; } }
    public string ManageSquad { get { return "BattleConfirm"; } }
    public string VillageScene { get { return "Village_New"; } }
    public string UnitScene { get { return "UnitScene"; } }
    public string BattleRewardScene { get { return "BattleReward"; } }
    public string SelectCharacterScene { get { return "CharacterSelect"; } }
    public string BossFightTutorialScene { get { return "BossFightTutorialScene"; } }
    public string GachaScene { get { return "GachaScreen"; } }
    public string VoidScene { get { return "voidScene"; } }
    public string VNScene { get { return "VNScene"; } }
    /// <summary>
    /// This value contains a space; VNSceneScreen loads it when TestService.onTest is set.
    /// </summary>
    public string VNScene1 { get { return "VNScene 1"; } }
    public string MobileVNScene { get { return "MobileVNScene"; } }
    public string EndGameScene { get { return "EndGameScene"; } }

    /// <summary>
    /// Occur before new scene is loaded.
    /// </summary>
    public static event BELRENEXAction OnPreSceneLoaded;

    /// <summary>
    /// Occur after new scene is loaded.
    /// </summary>
    public static event BELRENEXAction OnPostSceneLoaded;

    /// <summary>
    /// Copied from m_currentScene just before each switch in LoadSceneCoroutine; a refresh leaves
    /// it unchanged.
    /// </summary>
    private string m_lastScene;
    public string LastScene
    {
        get
        {
            return m_lastScene;
        }
    }
    private string m_currentScene;

    public string CurrentScene
    {
        get
        {
            return m_currentScene;
        }
    }

    private string m_selectDungeonName = string.Empty;
    private bool m_isFadewithBackground = true;
    private bool m_isInitialLoading = true;
    private bool m_isUnlockNewDungeon = false;


    /// <summary>
    /// Because the current scene starts as MobileStartScene, a first LoadScene or Restart aimed at
    /// that scene returns without starting a load.
    /// </summary>
    void Awake()
    {
        m_lastScene = string.Empty;
        m_currentScene = MobileStartScene;
    }

    private MultiDownloader m_downloader;
    private int m_downloadTaskCnt;
    private Task m_initBundleLoadingTask;
    private Task m_sceneLoadingTask;

    /// <summary>
    /// Null until the first LoadScene starts a task, then holds the latest one; RefreshCurrentScene
    /// does not replace it.
    /// </summary>
    public Task getSceneLoadTask
    {
        get
        {
            return m_sceneLoadingTask;
        }
    }

    public bool IsMainScene()
    {
        return CurrentScene == MainScreenScene;
    }

    public bool IsVortexScene()
    {
        return CurrentScene == VortexScene;
    }

    public bool IsGachaScene()
    {
        return CurrentScene == GachaScene;
    }

    /// <summary>
    /// Registers TestService when it is absent, because LoadSceneCoroutine reads
    /// Service.Get&lt;TestService&gt;().onTest without a null check.
    /// </summary>
    public void VNSceneScreen(bool isLoadingOn = true)
    {
        if (Service.Get<TestService>() == null)
        {
            Service.Add<TestService>();
        }

        if (Service.Get<TestService>().onTest)
        {
            LoadScene(VNScene1, isLoadingOn);
            
        }
        else
        {
            LoadScene(MobileVNScene, isLoadingOn);
            
        }
    }

    public void EndGameSceneScreen(bool isLoadingOn = true)
    {
        LoadScene(EndGameScene, isLoadingOn);
    }

    public void Restart(string language = "")
    {
        LoadScene(MobileStartScene, true, language);
        return;
    }

    public void EnterUnitScreen(bool isLoadingOn = true)
    {
        LoadScene(UnitScene, isLoadingOn);
    }

    public void EnterLobby(bool isLoadingOn = true)
    {
        LoadScene(LobbyScene, isLoadingOn);
    }

    public void EnterMainScreen(bool isLoadingOn = true)
    {
        LoadScene(MainScreenScene, isLoadingOn);
    }

    public void EnterVortexScene(bool isLoadingOn = true)
    {
        LoadScene(VortexScene, isLoadingOn);
    }

    public void EnterPVPArenaScene(bool isLoadingOn = true)
    {
        LoadScene(PVPArenaScene, isLoadingOn);
    }

    public void EnterPVPBattleScene(bool isLoadingOn = true)
    {
        LoadScene(PVPBattleScene, isLoadingOn);
    }

    public void EnterBossFightTutorialScene(bool isLoadingOn = true)
    {
        LoadScene(BossFightTutorialScene, isLoadingOn);
    }

    public void EnterBattleConfirm(bool isLoadingOn = true)
    {
        LoadScene(ManageSquad, isLoadingOn);
    }

    public void EnterCharacterSelect(bool isLoadingOn = true)
    {
        LoadScene(SelectCharacterScene, isLoadingOn);
    }

    public void EnterGachaScreen(bool isLoadingOn = true)
    {
        LoadScene(GachaScene, isLoadingOn);
    }

    /// <summary>
    /// The flag is only stored here. The scene requested is DungeonSelect, which LoadSceneCoroutine
    /// replaces with MainScreen.
    /// </summary>
    public void EnterDungeonSelect(bool isLoadingOn = true, bool isUnlockNewDungeon = false)
    {
        m_isUnlockNewDungeon = isUnlockNewDungeon;
        LoadScene(DungeonSelectScene, isLoadingOn);
    }

    public void EnterGame(bool isLoadingOn = true)
    {
        LoadScene(GameScene, isLoadingOn);
    }

    public void EnterBattleScene(bool isLoadingOn = true)
    {
        LoadScene(BattleScene, isLoadingOn);
    }

    public void EnterVillageScene(bool isLoadingOn = true)
    {
        LoadScene(VillageScene, isLoadingOn);
    }

    public void EnterVoidScene()
    {
        LoadScene(VoidScene, true);
    }

    public void EnterSocialFriendScene(bool isLoadingOn = true)
    {
        LoadScene(SocialFriendScene, isLoadingOn);
    }

    public void EnterBattleRewardScene(bool isLoadingOn = true)
    {
        LoadScene(BattleRewardScene, isLoadingOn);
    }


    public void LoadScene(string sceneName, bool isLoadingOn = true, string language = "", Dictionary<string, object> otherParams = null)
    {
        // Game data is persisted first, even when the request is then ignored below.
        GameUtility.GetGameStateManager().persistReadAndGameData();

        // A request for the scene that is already current is ignored only for the two start
        // scenes; any other scene reloads itself.
        if (m_currentScene == sceneName)
        {
            if (sceneName == StartScene || sceneName == MobileStartScene)
            {
                return;
            }
        }

        // Only one load runs at a time. While the flag is set, further requests are dropped rather
        // than queued, and the flag is cleared only at the end of a coroutine.
        if (!GameStatus.LoadingScene)
        {
            GameStatus.LoadingScene = true;
            m_sceneLoadingTask = Task.Create(LoadSceneCoroutine(sceneName, isLoadingOn, language, otherParams), true);
        }
    }

    /// <summary>
    /// Reloads m_currentScene in place; CurrentScene and LastScene keep their values and no fade is
    /// shown.
    /// </summary>
    public void RefreshCurrentScene(bool isLoadingOn = true)
    {
        if (!GameStatus.LoadingScene)
        {
            GameStatus.LoadingScene = true;
            this.StartTask(RefreshSceneCoroutine());
        }
    }

    /// <summary>
    /// Starts each task in list order and waits for it to finish before starting the next; an empty
    /// list just yields one frame. progressStep splits 0.9 evenly, so three tasks step by 0.3 up to
    /// 0.9.
    /// </summary>
    IEnumerator preSceneLoadingFlow(List<Task> loadingTaskList)
    {
        if (loadingTaskList.Count > 0)
        {
            float progressStep = 0.9f / loadingTaskList.Count;
            float progress = 0f;

            foreach (Task task in loadingTaskList)
            {
                progress += progressStep;

                task.Start();
                yield return task.UntilDone;
            }
            
        }

        yield return null;
    }

    IEnumerator RefreshSceneCoroutine(bool isLoadingOn = true)
    {
        OnPreSceneLoaded.InvokeEvent();

        Service.Get<PopupService>().CloseAllPopups();
        

        yield return Application.LoadLevelAsync(m_currentScene);

        D.Warn(m_currentScene + " is refreshed successfully!");

        // The flag is cleared before OnPostSceneLoaded is raised, so a handler can start another
        // load.
        GameStatus.LoadingScene = false;

        OnPostSceneLoaded.InvokeEvent();

        Service.Get<AssetService>().UnloadUnusedAssetsFromResource();
    }

    IEnumerator LoadSceneCoroutine(string sceneName, bool isLoadingOn = true, string language = "", Dictionary<string, object> otherParams = null)
    {

        // The background fade is turned off for area and dungeon select, and for main screen or
        // vortex when no loading overlay is requested. FadeOut sets it back to true, but test mode
        // skips FadeOut.
        if (sceneName == AreaSelectScene || sceneName == DungeonSelectScene || ((sceneName == MainScreenScene || sceneName == VortexScene) && !isLoadingOn))
        {
            m_isFadewithBackground = false;
        }

        if (Service.Get<TestService>().onTest)
        {
            yield return null;
        }
        else
        {
            yield return this.StartTask(FadeOut()).UntilDone;
        }

        // Raised before CurrentScene changes, so handlers still see the old scene.
        OnPreSceneLoaded.InvokeEvent();

        // CurrentScene takes the requested name, so after a DungeonSelect request it reads
        // DungeonSelect even though MainScreen is the level loaded.
        m_lastScene = m_currentScene;
        m_currentScene = sceneName;

        // Cleanup
        Service.Get<AssetService>().UnloadUnusedAssetsFromResource();


        if (isLoadingOn)
        {
            if (Service.Get<TestService>().onTest)
            {
                yield return null;
            }
            else
            {
                yield return this.StartTask(FadeIn()).UntilDone;
            }
        }

        Service.Get<SoundService>().clear();

        // The time scale is reset so that a paused or sped-up previous scene does not carry over.
        Time.timeScale = 1.0f;

        yield return null;

        // In this list only DungeonSelect changes anything: it is replaced with MainScreen, which
        // is why the next check never sees DungeonSelect.
        if (sceneName == AreaSelectScene || sceneName == DungeonSelectScene || sceneName == BattleScene
            || sceneName == PVPArenaScene
            || sceneName == PVPBattleScene
            || sceneName == GachaScene
            || sceneName == VortexScene
            || sceneName == MainScreenScene
            || sceneName == BossFightTutorialScene)
        {
            // Select correct dungeon
            if (sceneName == DungeonSelectScene)
            {
                sceneName = MainScreenScene;
            }
        }

        // PVPArenaScene is not loaded as a level here, but the flag is still cleared and both
        // events still fire as for other scenes.
        if (sceneName != PVPArenaScene && sceneName != DungeonSelectScene)
        {
            yield return Application.LoadLevelAsync(sceneName);
        }

        D.Warn(m_currentScene + " is loaded successfully!");

        GameStatus.LoadingScene = false;

        // Runs a second cleanup, this time passing true, once the new level is in place.
        Service.Get<AssetService>().UnloadUnusedAssetsFromResource(true);

        OnPostSceneLoaded.InvokeEvent();
    }

    /// <summary>
    /// Yields one frame and then restores the background-fade flag; no visual fade happens here.
    /// </summary>
    private IEnumerator FadeOut()
    {
        yield return null;
        
        m_isFadewithBackground = true;
    }

    /// <summary>
    /// Waits until the fade component held by PopupService finishes its fade-in.
    /// </summary>
    private IEnumerator FadeIn()
    {
        
        // Show Loading
        TweenFade fadeComponent = Service.Get<PopupService>().FadeComponent;

        yield return this.StartTask(fadeComponent.FadeInCoroutine()).UntilDone;
    }
}
