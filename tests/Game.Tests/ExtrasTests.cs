/*
 * Each test starts a GameRun, drives the game with run.Do scripts of "send Type.Method args",
 * "key" and "wait" steps, and then polls with Until or UntilText, which return whether the
 * condition came true in time. Results are checked through live components, on-screen texts,
 * PlayerPrefs, screen state and the music AudioSource. GameData.BUILD_TYPE flags and
 * SteamManager's test mode change how claims, purchases and endings behave, and tests that start
 * Steam stop it again in a finally block. Most tests also check that Host.Exceptions stayed empty,
 * so a logged exception fails them even when the screens looked right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObriTro;
using Steamworks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The options and the mute, achievements, the Extras screen (music room, trailer, credits, letter)
/// and the end of the game, opened as the menu and the story open them.
/// </summary>
public class ExtrasTests
{
    /// <summary>
    /// The background-music source of SoundService; tests read its volume, clip name and isPlaying
    /// to see what the menus and scenes did to the music.
    /// </summary>
    static AudioSource Music { get { return Service.Get<SoundService>().getAudioSource; } }

    /// <summary>A control of the open options screen, by the field that holds it.</summary>
    static T Option<T>(string field) where T : Component
    {
        // The control is the child object named after the option field, so renaming that child in
        // the screen breaks these lookups.
        return GameRun.Live<VNOptions>().transform.Find(field).GetComponent<T>();
    }

    /// <summary>
    /// Single demands exactly one active resolution toggle of that size; ScreenSize(1280, 720)
    /// picks the toggle whose size is 1280 by 720 and ignores inactive copies.
    /// </summary>
    static Toggle ScreenSize(int width, int height)
    {
        return Host.Behaviours().OfType<ScreenResoToggleScript>()
            .Single(s => s.isActiveAndEnabled && s.size.m_Width == width && s.size.m_Height == height).GetComponent<Toggle>();
    }

    /// <summary>
    /// The Button sits on the same object as its visible label; Single throws when no active label,
    /// or more than one, reads the given text.
    /// </summary>
    static Button ExtrasButton(string label)
    {
        return Host.Behaviours().OfType<Text>().Single(t => t.isActiveAndEnabled && t.text == label).GetComponent<Button>();
    }

    /// <summary>Taps through the story, taking the first choice and escaping, until the condition holds.</summary>
    static void PlayUntil(GameRun run, Func<bool> done)
    {
        // Each tap answers a question with its first button, presses Z in a quicktime event, or
        // otherwise advances the dialog; the 40-tap cap stops a story that never reaches the
        // condition, and the assert below then fails the test.
        for (int i = 0; i < 40 && !done(); i++)
        {
            run.Do(GameRun.Live<QuestionButton>() != null ? "send QuestionButton.OnClick"
                : GameRun.Live<QuicktimeEventOne>() != null ? "key Z" : "send VNDialogController.OnClick");
            run.Until(done, 1f);
        }
        Assert.True(done());
    }

    static void ToTitle(GameRun run)
    {
        // The menu is only treated as ready once it is live and the splash has finished, so later
        // sends to MainMenuController reach a working title screen.
        run.Do("send VNManager.ChangePopup EXIT_GAME\nsend VNConfirmationScript.Yes");
        Assert.True(run.Until(() => GameRun.Live<MainMenuController>() != null && SceneStarter.Instance.m_onSplashDone));
    }

    /// <summary>
    /// The story ends chapter seven's last stage with the given next stage; the chapter gate asks for
    /// chapter seven first, and the store and server are made to accept its purchase.
    /// </summary>
    static void ToChapterSevenEnd(GameRun run, int stage)
    {
        run.ToMenu().ToStory();
        // NextStageValue must be set before handleNextChapter, which reads it to choose where the
        // story goes next.
        VNManager.Instance.NextStageValue = stage;
        VNManager.Instance.handleNextChapter();
        Assert.True(run.Until(() => GameRun.Live<EndChapterShopController>() != null));
        Assert.Null(GameRun.Live<CreditsController>());
        Assert.Equal("MobileVNScene", SceneManager.GetActiveScene().name);

        run.Server.AcceptReceipts = true;
        StoreStandIn.PayNextPurchase = true;
        // After the store and server accept, Yes dismisses the success message and Cancel declines
        // the download; the callers then expect the story to move on to the given stage.
        run.Do("send EndChapterShopController.OnBuyChapterClick");
        Assert.True(run.UntilText("Purchase Successful!"));
        run.Do("send VNConfirmationScript.Yes");
        Assert.True(run.UntilText("Would you like to download it now?"));
        run.Do("send VNConfirmationScript.Cancel");
    }

    [Fact]
    public void OptionsLoadTheirPreferencesAndSaveAndApplyThem()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            // Button 3 opens the options, and SetState True expands the resolution dropdown so
            // that its "1280 X 720" entry shows among the texts.
            run.Do("wait 1\nsend MainMenuController.OnButtonClick 3\nsend ToggleDropdown.SetState True");
            Assert.Contains("Music", run.Texts());
            Assert.Contains("1280 X 720", run.Texts());
            Slider music = Option<Slider>("m_BGMSoundSlider");
            // These values are the screen's starting state for a fresh run: music at 0.5, high
            // quality and 1920 by 1080.
            Assert.Equal(0.5f, music.value);
            Assert.True(Option<Toggle>("m_highQualityToggle").isOn);
            Assert.True(ScreenSize(1920, 1080).isOn);

            music.value = 0.25f;
            // Moving the slider changes the music at once, before anything is saved.
            Assert.Equal(0.25f, Music.volume);
            // One tap on the other option of a group turns the first off.
            Option<Toggle>("m_lowQualityToggle").OnPointerClick(null);
            ScreenSize(1280, 720).OnPointerClick(null);
            Assert.False(Option<Toggle>("m_highQualityToggle").isOn || ScreenSize(1920, 1080).isOn);
            // Saving closes the options screen, writes the preferences and applies quality and
            // resolution, as the checks below show.
            run.Do("send VNOptions.SaveSettings");

            Assert.Null(GameRun.Live<VNOptions>());
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("v5BGMVolume"));
            Assert.Equal(0, PlayerPrefs.GetInt("v5QualityLevels"));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            // The resolution preference is stored as a string, not an int.
            Assert.Equal("4", PlayerPrefs.GetString("v5ScreenResolutionV2"));
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void SavedOptionsAndTheMuteSurviveARestartAndTheStoryOpensTheSameOptions()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            run.Do("send MainMenuController.OnButtonClick 3\nsend ToggleDropdown.SetState True");
            Option<Slider>("m_BGMSoundSlider").value = 0.25f;
            // Taps the full-screen option; after the restart Screen.fullScreen is true and the
            // windowed toggle is off.
            Option<Toggle>("m_fullScreenDisplay").OnPointerClick(null);
            ScreenSize(1600, 900).OnPointerClick(null);
            // Mute stores 1 in v5Mute and sets the music volume to 0.
            run.Do("send VNOptions.SaveSettings\nsend MainMenuController.OnSoundToggleClick");
            Assert.Equal(1, PlayerPrefs.GetInt("v5Mute"));
            Assert.Equal(0f, Music.volume);

            // On restart the saved 1600 by 900 full-screen mode is applied before the title
            // screen's music starts.
            run.Restart();
            Assert.Equal((1600, 900, true), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.True(run.Until(() => SceneStarter.Instance.m_onSplashDone && Music != null && Music.isPlaying));
            // Two more seconds let any start-up volume changes run, so the check shows the mute
            // still holds after the music begins.
            run.Do("wait 2");
            Assert.Equal(0f, Music.volume);
            Assert.False(GameRun.Live<MainMenuController>().SoundToggle.isOn);
            // Unmuting restores the saved 0.25, not the 0.5 starting value, and clears v5Mute.
            run.Do("send MainMenuController.OnSoundToggleClick");
            Assert.Equal(0.25f, Music.volume);
            Assert.Equal(0, PlayerPrefs.GetInt("v5Mute"));

            run.ToStory();
            run.Do("send VNManager.ChangePopup OPTIONS");
            // The options opened from the story read the same saved preferences as those opened
            // from the menu.
            Assert.Equal(0.25f, Option<Slider>("m_BGMSoundSlider").value);
            Assert.False(Option<Toggle>("m_windowScreenDisplay").isOn);
            run.Do("send VNOptions.Close");
            Assert.Null(GameRun.Live<VNOptions>());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void AStageAchievementReachesSteamAndTheExtrasViewerListsIt()
    {
        using (GameRun run = new GameRun().ToMenu())
        try
        {
            // Only a Steam build with Steam running sends an achievement to Steam.
            GameData data = GameUtility.GetGameData();
            // Achievement 67 is claimed with Steam running on a non-Steam build and 68 on a Steam
            // build with Steam stopped; both count as unlocked locally while Steam receives
            // neither.
            SteamManager.StartForTest();
            data.setAchivementClaimed("67");
            SteamManager.StopForTest();
            GameData.BUILD_TYPE |= BUILD_TYPE_ENUM.STEAM;
            data.setAchivementClaimed("68");
            Assert.True(data.isAchivementUnlocked("67") && data.isAchivementUnlocked("68"));
            Assert.Empty(SteamUserStats.Achievements);

            SteamManager.StartForTest();
            run.ToStory();
            PlayUntil(run, () => GameUtility.GetGameData().isAchivementUnlocked("18"));
            // With the Steam flag and Steam both on, finishing chapter one sends exactly one
            // achievement, ACHIEVEMENT_18.
            Assert.Equal(new[] { "ACHIEVEMENT_18" }, SteamUserStats.Achievements);

            ToTitle(run);
            run.Do("send MainMenuController.OnButtonClick 5");
            VNAchievementsValues[] entries = Host.Behaviours().OfType<VNAchievementsValues>().Where(v => v.isActiveAndEnabled).ToArray();
            // The viewer has one active entry for each achievement in the catalogue, and a locked
            // one shows as "???".
            Assert.Equal(GameUtility.GetAchivementsData().achievements.Length, entries.Length);
            Assert.Contains("???", run.Texts());
            // The entry at index 18 opens the chapter-one achievement unlocked above, showing its
            // title and description.
            entries[18].GetComponent<Button>().onClick.Invoke();
            Assert.Contains("Chapter One", run.Texts());
            Assert.Contains("Finish chapter one.", run.Texts());
            Assert.Empty(Host.Exceptions);

            // Every other id claimed claims the last one, 169, by its place in the catalogue.
            data = GameUtility.GetGameData();
            for (int i = 0; i <= 170; i++) if (i != 169) data.setAchivementClaimed(i.ToString());
            Assert.True(data.isAchivementUnlocked("169"));
            // The completion claim raises its own toast within a second.
            Assert.True(run.UntilText("Achievement Unlocked: Completionist", 1f));
        }
        finally { SteamManager.StopForTest(); }
    }

    [Fact]
    public void TheChapterCheckClaimsItsAchievementAndToastsOnlyOnceEveryNodeIsLit()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            GameData data = GameUtility.GetGameData();
            VNBranchTreeNode[] nodes = GameUtility.GetBranchTreeData(1).nodes;
            // Every node of chapter one's branch tree except the first is lit, which is not enough
            // for the chapter check.
            foreach (VNBranchTreeNode node in nodes.Skip(1)) data.setBranchTreeIconUnlocked("1", node.id.ToString());
            Assert.False(AchievementManager.CheckAchievementChapterComplete("1"));
            Assert.False(data.isAchivementUnlocked("18"));

            data.setBranchTreeIconUnlocked("1", nodes[0].id.ToString());
            Assert.True(AchievementManager.CheckAchievementChapterComplete("1"));
            Assert.True(data.isAchivementUnlocked("18"));
            Assert.True(run.UntilText("Achievement Unlocked: Chapter 1: Complete", 1f));
            // A second check returns false once the achievement is claimed, so it claims and
            // toasts only one time.
            Assert.False(AchievementManager.CheckAchievementChapterComplete("1"));
        }
    }

    [Fact]
    public void TheMusicRoomStaysClosedWithoutTheDlc()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            run.Do("send MainMenuController.OnButtonClick 5");
            Assert.Contains("Achievements", run.Texts());
            // Without the DLC the Music Room button is disabled, and selecting the section through
            // its handler is refused too.
            Assert.False(ExtrasButton("Music Room").interactable);
            Assert.True(run.Refuses("send VNExtras.ExtrasButtonSelected 00"));
            // InitiateSelectedSection is not public, so the send step only reports that it found
            // no such method and no music room opens.
            run.Do("send VNExtras.InitiateSelectedSection MusicRoom");
            Assert.Contains("no public method InitiateSelectedSection", run.Output.ToString());
            Assert.Null(GameRun.Live<MusicRoom>());
        }
    }

    [Fact]
    public void WithTheDlcTheMusicRoomListsTheSongsAndPlaysTheChosenOne()
    {
        using (GameRun run = new GameRun().ToMenu())
        try
        {
            // Steam test mode started with 0 is what enables the Music Room button here, as the
            // next assert checks.
            SteamManager.StartForTest(0);
            run.Do("send MainMenuController.OnButtonClick 5");
            Assert.True(ExtrasButton("Music Room").interactable);
            run.Do("send VNExtras.ExtrasButtonSelected 0");
            // The first two song labels in list order are "Main" and "Mansion Theme".
            Assert.Equal(new[] { "Main", "Mansion Theme" }, run.Texts().SkipWhile(t => t != "Main").Take(2));

            // The second song button switches the music to MansionTheme, lights that button's glow
            // and shows the room's image.
            run.Do("send SongButton#2.OnClick");
            Assert.True(run.Until(() => Music.clip.name == "MansionTheme" && Music.isPlaying));
            SongButton song = GameRun.Live<MusicRoom>().GetComponentsInChildren<SongButton>().Single(s => s.AssetName == "MansionTheme");
            Assert.True(run.Until(() => song.transform.Find("m_glowImage").gameObject.activeSelf));
            Assert.True(Service.Get<SoundService>().isBGMPlaying("MansionTheme"));
            Assert.NotNull(GameRun.Live<MusicRoom>().transform.Find("m_Image").GetComponent<Image>().sprite);
            Assert.Empty(Host.Exceptions);
        }
        finally { SteamManager.StopForTest(); }
    }

    [Fact]
    public void StageFivePlaysTheOpeningVideoAndTheExtrasTrailerPlaysItAgain()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            GameData data = GameUtility.GetGameData();
            // The discount timer is set to now minus 172800 seconds, two days earlier, as a
            // Unix-time string.
            data.DiscountTimer = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 86400).ToString();
            VNManager.Instance.Init(2);
            PlayUntil(run, () => GameRun.Live<VideoPlayer>() != null);
            // Playing the video sets GameTrailer to 1, which is what later enables the Trailer
            // button in Extras.
            Assert.Equal(1, data.getGameVNVariable("GameTrailer"));
            Assert.True(run.UntilText("Morning comes."));
            Assert.Null(GameRun.Live<VideoPlayer>());

            ToTitle(run);
            run.Do("send MainMenuController.OnButtonClick 5");
            Assert.True(ExtrasButton("Trailer").interactable);
            // Section 1 plays the trailer full screen with the music stopped; once the trailer
            // closes, the title theme plays again.
            run.Do("send VNExtras.ExtrasButtonSelected 1");
            Assert.True(run.Until(() => GameRun.Live<VideoPlayer>() != null));
            Assert.False(Music.isPlaying);
            Assert.True(run.Until(() => GameRun.Live<TrailerFullScreenScript>() == null));
            Assert.True(run.Until(() => Music.isPlaying && Music.clip.name == "LetterMainTheme"));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void ExtrasCreditsListTheCatalogueScrollAndBringTheThemeBack()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            // Section 3 opens the credits, which list the catalogue in order from "Story" and show
            // the studio logo.
            run.Do("send MainMenuController.OnButtonClick 5\nsend VNExtras.ExtrasButtonSelected 3");
            Assert.True(run.UntilText("The Writer"));
            Assert.Equal(new[] { "Story", "Writer", "The Writer", "Art", "The Artist", "Special Thanks", "Everyone who played", "Backers", "First Backer", "Second Backer" },
                run.Texts().SkipWhile(t => t != "Story").Take(10));
            CreditsController credits = GameRun.Live<CreditsController>();
            Assert.Contains(credits.GetComponentsInChildren<Image>(), i => i.sprite != null && i.sprite.name == "StudioLogo");
            Assert.True(run.Until(() => Music.clip.name == "EDThemeFull"));
            // The scroll is running once an iTween component sits on the credits panel.
            Assert.True(run.Until(() => credits.m_CreditsPanel.GetComponent<iTween>() != null));

            // The credits close by themselves when the scroll ends, and the title theme comes
            // back.
            Assert.True(run.Until(() => GameRun.Live<CreditsController>() == null));
            Assert.True(run.Until(() => Music.clip.name == "LetterMainTheme" && Music.isPlaying));

            // A click skips once the scroll runs; the scroll ending under the closing fade is no full view.
            List<object> ends = new List<object>();
            Service.Get<PopupService>().ShowCreditsCanvas(new BELRENEXAction(p => ends.Add(p[0])), true);
            run.Do("wait 3.2\nkey Mouse0\nkey Mouse0\nwait 3");
            // There must be exactly one callback, with false as its first argument: neither the
            // second click nor the closing fade may report again.
            Assert.Equal(new object[] { false }, ends);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void ChapterSevenBoughtStage1000RollsTheCreditsIntoStage1001AndTheEndScene()
    {
        using (GameRun run = new GameRun())
        {
            // Stage 1000 rolls the credits with the ending theme, then continues into stage 1001's
            // text within 20 seconds, with the credits gone.
            ToChapterSevenEnd(run, 1000);
            Assert.True(run.UntilText("The Writer"));
            Assert.True(run.Until(() => Music.clip.name == "EDThemeFull"));
            Assert.True(run.UntilText("Years later, a letter arrives.", 20f));
            Assert.Null(GameRun.Live<CreditsController>());

            // Playing through stage 1001 loads EndGameScene with its letter.
            PlayUntil(run, () => GameRun.Live<EndOfGameLetterScript>() != null);
            Assert.Equal("EndGameScene", SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void TheEndSceneShowsItsLetterClaimsItsAchievementAndReturnsToTheTitle()
    {
        using (GameRun run = new GameRun())
        {
            // Stage 1002 goes straight to the end scene's letter, which sets GameLetter to 1,
            // claims achievement 170 and plays the letter theme.
            ToChapterSevenEnd(run, 1002);
            Assert.True(run.Until(() => GameRun.Live<EndOfGameLetterScript>() != null));
            Assert.Contains(run.Texts(), t => t.StartsWith("To whoever finds this letter"));
            Assert.Equal(1, GameUtility.GetGameData().getGameVNVariable("GameLetter"));
            Assert.True(GameUtility.GetGameData().isAchivementUnlocked("170"));
            Assert.True(run.Until(() => Music.clip.name == "LetterMainTheme" && Music.isPlaying));

            // After a second, Escape leaves the end scene for the title, where the Letter section
            // is now enabled.
            run.Do("wait 1\nkey Escape");
            Assert.True(run.Until(() => GameRun.Live<MainMenuController>() != null && SceneStarter.Instance.m_onSplashDone));
            run.Do("send MainMenuController.OnButtonClick 5");
            Assert.True(ExtrasButton("Letter").interactable);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void ADemoBuildEndsOnTheDemoScreenInsteadOfItsLetter()
    {
        using (GameRun run = new GameRun())
        {
            // The DEMO flag is added on top of the current build type before reaching the end.
            GameData.BUILD_TYPE |= BUILD_TYPE_ENUM.DEMO;
            ToChapterSevenEnd(run, 1002);
            Assert.True(run.UntilText("Thank you for playing the demo."));
            Assert.Null(GameRun.Live<EndOfGameLetterScript>());
            // The demo screen replaces the letter, so GameLetter stays 0.
            Assert.Equal(0, GameUtility.GetGameData().getGameVNVariable("GameLetter"));

            run.Do("wait 1\nkey Escape");
            Assert.True(run.Until(() => GameRun.Live<MainMenuController>() != null));
            Assert.Empty(Host.Exceptions);
        }
    }
}
