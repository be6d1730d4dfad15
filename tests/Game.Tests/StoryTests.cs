/*
 * Plays chapter one through a GameRun and checks the story state after each step: the line on
 * screen, the player's VN variables, game data unlocks, analytics records, playing audio sources
 * and the open popup. ToQuestion is the shared waypoint. Most tests then press button 2 (up the
 * stairs) or 3 (stay in the hall) and read on. CuePlays fires a Spine event at the background by
 * hand and reports whether a new DoorSFX source began. Several tests reach private fields through
 * GameRun.Field or reflection to edit stage items, force the menu's scare or read the quick time
 * event's time limit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObriTro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Playing chapter one: new game, the stage interpreter, choices, modes, backlog, saves, quick
/// time events, game over and the in-game menu.
/// </summary>
public class StoryTests
{
    /// <summary>
    /// The first question's line. Tests also check that it is absent after loading a save made
    /// earlier.
    /// </summary>
    const string Question = "Something moves upstairs. What does she do?";


    static void ToQuestion(GameRun run)
    {
        run.ReadTo(Question);
        // The answers come after the question line, so the run also waits for an answer text
        // before any button is pressed.
        Assert.True(run.UntilText("Stay in the hall"));
    }

    static VNManager Story { get { return VNManager.Instance; } }

    /// <summary>Whether the background's Spine sound cue "sfx_DoorSFX" plays a new sound now.</summary>
    static bool CuePlays()
    {
        // The event data and event start empty, and their Name and Data are set by reflection.
        Spine.EventData data = new Spine.EventData();
        typeof(Spine.EventData).GetProperty("Name").SetValue(data, "sfx_DoorSFX");
        Spine.Event cue = new Spine.Event();
        typeof(Spine.Event).GetProperty("Data").SetValue(cue, data);
        // Playing DoorSFX sources are counted before and after, so a sound already playing does
        // not count as new.
        int before = Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying && a.clip.name == "DoorSFX");
        GameRun.Live<VNBackgroundControl>().HandleEvent(null, 0, cue);
        return Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying && a.clip.name == "DoorSFX") > before;
    }

    [Fact]
    public void NewGamePlaysTheMenuScareThenStartsChapterOne()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            GameData data = GameUtility.GetGameData();
            // With gimmicks 0, 2 and 3 already marked, the first new game's scare marks gimmick 1,
            // and the Don’t Blink banner shows right after the click.
            foreach (string gimmick in new[] { "0", "2", "3" }) data.SetGimmickEncountered(gimmick);
            run.Do("send MainMenuController.OnButtonClick 1");
            Assert.Contains("Achievement Unlocked: Don’t Blink", run.Texts());

            Assert.True(run.UntilText("So this is the house."));
            Assert.Equal("MobileVNScene", SceneManager.GetActiveScene().name);
            // The first new game sets v5FirstNewGame to 1 and sets IsabellaRebecca to 5.
            Assert.Equal(1, PlayerPrefs.GetInt("v5FirstNewGame"));
            Assert.True(data.isGimmickEncountered("1"));
            Assert.True(data.isAchivementUnlocked("5"));
            Assert.Equal(5, GameUtility.GetGamePlayer().getPlayerVNVariable("IsabellaRebecca"));
            Assert.Contains(Analytics.Recorded, e => e.name == "startgame");
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void TheRunningCatStartsTheNewGameOnlyOnceItHasCrossedTheScreen()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            // After the first new game the menu's scare is a random pick; here it is the cat, which
            // runs left from the right of the screen.
            PlayerPrefs.SetInt("v5FirstNewGame", 1);
            // m_CurrentGimmick is private, so it is set by reflection, with the enum value parsed
            // from its name.
            FieldInfo gimmick = typeof(SceneStarter).GetField("m_CurrentGimmick", BindingFlags.NonPublic | BindingFlags.Instance);
            gimmick.SetValue(SceneStarter.Instance, System.Enum.Parse(gimmick.FieldType, "RunningCat"));
            RunningCatScript cat = Host.Behaviours().OfType<RunningCatScript>().Single();
            cat.transform.position = new Vector3(1f, 0f, 0f);
            run.Do("send MainMenuController.OnButtonClick 1\nwait 0.5");
            Assert.True(cat.transform.position.x < 1f);
            // Half a second in, the cat has moved but no scene is loading yet, so the new game
            // waits for the run.
            Assert.False(GameStatus.LoadingScene);
            Assert.True(run.UntilText("So this is the house."));
            // By the time the first line shows, the cat is past x = -0.3.
            Assert.True(cat.transform.position.x < -0.3f);
        }
    }

    [Fact]
    public void TheInterpreterRunsEachItemAndMovesToTheNextStage()
    {
        using (GameRun run = new GameRun().ToMenu())
        {
            run.Do("send MainMenuController.OnButtonClick 1");
            // The chapter title shows before the first line.
            Assert.True(run.UntilText("Chapter 1: The House"));
            Assert.True(run.UntilText("So this is the house."));
            Assert.Contains("ISABELLA", run.Texts());
            // The speaker's character object is created and kept in the UI manager's dictionary
            // under her name.
            Assert.True(GameUtility.GetGamePlayer().m_vnuiManager.m_CharDictionary.ContainsKey("Isabella"));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "MansionTheme");

            ToQuestion(run);
            run.Do("send QuestionButton#2.OnClick");
            run.ReadTo("She climbs the creaking stairs.");
            // Button 2 sets courage to 2 and records tempChoices as question 8, choice 0: "8_0_".
            // The analytics choice is 0 too, and the else line never shows.
            Assert.Equal(2, GameUtility.GetGamePlayer().getPlayerVNVariable("courage"));
            Assert.Equal("8_0_", Story.ToDict()["tempChoices"]);
            Assert.Contains(Analytics.Recorded, e => e.name == "choice" && (int)e.values["choice"] == 0);
            Assert.DoesNotContain("She waits in the hall, listening.", run.Texts());

            run.Do("send VNDialogController.OnClick");
            Assert.True(run.UntilText("Objective: Escape from the ghost!"));
            // The started event is recorded. Eight Z presses then win, setting qteEscape to 1 and
            // marking 1QTE-0 completed, with no game over screen.
            Assert.Contains(Analytics.Recorded, e => e.name == "quicktime started");
            for (int i = 0; i < 8; i++) run.Do("key Z");
            Assert.True(run.UntilText("A black cat watches her from the banister."));
            Assert.Equal(1, GameUtility.GetGamePlayer().getPlayerVNVariable("qteEscape"));
            Assert.True(GameUtility.GetGameData().isQTECompleted("1QTE-0"));
            Assert.Null(GameRun.Live<VNGameOverScript>());
            run.ReadTo("I should write this down.");

            GameData data = GameUtility.GetGameData();
            // Reading to the end marks the pair ("1", "2") as read, unlocks the gallery items and
            // achievement "18", and advances CurrentChapter to 2.
            Assert.True(data.isTextAlreadyRead("1", "2"));
            Assert.True(data.isGalleryUnlocked("MansionHall"));
            Assert.True(data.isGalleryUnlocked("cgchapter1/CGChapterOneIsabellaMarianneCat"));
            Assert.True(data.isGalleryUnlocked("OldKey"));
            Assert.True(data.isAchivementUnlocked("18"));
            Assert.Equal(2, Story.CurrentChapter);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void AFalseConditionSkipsItsBlockAndRunsTheElse()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            ToQuestion(run);
            // The question popup exists while its answers wait.
            Assert.True(GameUtility.GetGamePlayer().m_vnuiManager.isQuestionPopupExisting());
            // Button 3 takes the else branch, so courage stays 0 and the stairs line never reaches
            // the backlog.
            run.Do("send QuestionButton#3.OnClick");
            run.ReadTo("She waits in the hall, listening.");

            Assert.Equal(0, GameUtility.GetGamePlayer().getPlayerVNVariable("courage"));
            run.Do("send VNManager.ChangePopup BACKLOG");
            Assert.DoesNotContain(run.Texts(), t => t.Contains("She climbs the creaking stairs."));
        }
    }

    [Fact]
    public void LinesThatMoveOnWhenTypedChainAndABoldWordIsTypedInItsTags()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // Items of the current stage are edited in place before they are reached. Item 2 gets
            // bold tags and item 3 is replaced. Both get TRANSITION with autonext 10000, so each
            // moves on by itself.
            VNItem[] items = GameRun.Field<VNStageData>(Story, "m_currentStageData").items;
            items[2].vntext = "The door [b] closes [/b] behind her.";
            items[3] = new VNItem { id = 1, name = "None", vntext = "Silence." };
            foreach (VNItem line in new[] { items[2], items[3] }) { line.transition = "TRANSITION"; line.autonext = 10000; }

            run.Do("wait 1\nsend VNDialogController.OnClick");
            // The tags become rich text with the space inside the bold run: "[b] closes [/b] "
            // turns into "<b>closes </b>", and the line gains a trailing space.
            Assert.True(run.UntilText("The door <b>closes </b>behind her. "));
            Assert.True(run.UntilText("Silence."));
            // Only the first click was sent, yet the question is reached, so both edited lines
            // moved on by themselves.
            Assert.True(run.UntilText(Question));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void SkipAndAutoAdvanceWithoutClicksTheMusicComesBackAndCuesPlayOnlyOutsideSkip()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // Skipping only read text stops at the first unread line.
            PlayerPrefs.SetInt("v5SkipText", 0);
            // With v5SkipText 0, a press and release of button #2 starts skipping. Skip stops at
            // the first unread line, the door line, and shows the interrupt message back in normal
            // mode.
            run.Do("send AutoSkipButtonScript#2.OnButtonDown\nsend AutoSkipButtonScript#2.OnButtonUp\nwait 1");
            Assert.Contains("Skip Interrupted; New Unread Text Found!", run.Texts());
            Assert.Equal(VNManager.VNManagerInputMode.NORMAL_MODE, Story.GetInputMode);
            Assert.Contains("The door closes behind her with a heavy thud. ", run.Texts());

            PlayerPrefs.SetInt("v5SkipText", 1);
            // With v5SkipText 1, skip mode holds, shows SKIPPING..., and background cues stay
            // silent.
            run.Do("wait 1\nsend AutoSkipButtonScript#2.OnButtonDown\nsend AutoSkipButtonScript#2.OnButtonUp");
            Assert.Equal(VNManager.VNManagerInputMode.SKIP_MODE, Story.GetInputMode);
            Assert.Contains("SKIPPING...", run.Texts());
            Assert.False(CuePlays());
            // Skip ends at the question and returns to normal mode. The skipped stage counts as
            // read and the theme is still playing.
            Assert.True(run.UntilText("Stay in the hall", 5f));
            Assert.Equal(VNManager.VNManagerInputMode.NORMAL_MODE, Story.GetInputMode);
            Assert.True(GameUtility.GetGameData().isTextAlreadyRead("1", "3"));
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip.name == "MansionTheme");
            // The interrupt message clears within three seconds.
            Assert.True(run.Until(() => !run.Texts().Contains("Skip Interrupted; New Unread Text Found!"), 3f));

            run.Do("send QuestionButton#2.OnClick");
            // Button #1 is auto-next: cues play in it, and it reaches the quick time event within
            // 20 seconds without clicks.
            run.Do("send AutoSkipButtonScript#1.OnButtonDown\nsend AutoSkipButtonScript#1.OnButtonUp");
            Assert.Contains("AUTO-NEXT...", run.Texts());
            Assert.True(CuePlays());
            Assert.True(run.UntilText("Objective: Escape from the ghost!", 20f));
        }
    }

    [Fact]
    public void TheFadeScaleAndMoveRunOnceAtTheirSpeedAndAMoveRunsAgainWhenEnabled()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            TweenFade fade = Service.Get<PopupService>().FadeComponent;
            // The scene's own fade has to finish first so that its finish action is not counted.
            Assert.True(run.Until(() => !fade.enabled));
            int faded = 0, scaled = 0;
            fade.finishAction = p => faded++;
            // A one-second fade: halfway, alpha is between 0.4 and 0.7, and after 1.5 seconds the
            // finish action has run once.
            Service.Get<TaskManager>().StartCoroutine(fade.FadeInCoroutine(1f));
            run.Do("wait 0.5");
            Assert.InRange(fade.GetComponent<CanvasGroup>().alpha, 0.4f, 0.7f);
            run.Do("wait 1");
            Assert.Equal(1, faded);

            VNCharacterControl isabella = GameUtility.GetGamePlayer().m_vnuiManager.m_CharDictionary["Isabella"];
            TweenScale scale = isabella.GetComponent<TweenScale>();
            scale.finishAction = p => scaled++;
            isabella.Scale(1.5f, 1f);
            run.Do("wait 0.3");
            // Disabling and enabling at 0.3 s restarts the one-second scale: at 0.9 s it has not
            // finished, and by 1.5 s it has finished exactly once.
            scale.enabled = false;
            scale.enabled = true;
            run.Do("wait 0.6");
            Assert.Equal(0, scaled);
            run.Do("wait 0.6");
            Assert.Equal(1, scaled);

            isabella.Move(1f, -1f, 0f);
            run.Do("wait 1.5");
            TweenMove move = isabella.GetComponent<TweenMove>();
            // Once the first move is done, a new target plus enabling the tween runs it again,
            // ending exactly at x = 1.
            move.toPosition = new Vector3(1f, move.toPosition.y, move.toPosition.z);
            move.enabled = true;
            run.Do("wait 1.5");
            Assert.Equal(1f, isabella.transform.position.x);
        }
    }

    [Fact]
    public void TheBacklogListsWhatWasSaid()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            run.ReadTo("The door closes behind her");
            run.Do("wait 2\nsend VNManager.ChangePopup BACKLOG");
            // Backlog lines are indented by four tabs and prefixed by the speaker's name. The door
            // line appears twice among the live texts.
            Assert.Contains("\t\t\t\tIsabella: So this is the house. ", run.Texts());
            Assert.Equal(2, run.Texts().Count(t => t == "The door closes behind her with a heavy thud. "));

            // Escape closes the backlog, and its lines leave the live texts.
            run.Do("key Escape");
            Assert.Equal(VNUIManager.VNPopupScreen.NONE, GameUtility.GetGamePlayer().m_vnuiManager.m_currentPopupScreen);
            Assert.DoesNotContain("\t\t\t\tIsabella: So this is the house. ", run.Texts());

            // A chapter change logged after the first opening shows its separator on the next.
            Story.Init(2);
            Assert.True(run.UntilText("I should write this down."));
            run.Do("send VNManager.ChangePopup BACKLOG");
            // Every backlog line object is active after the chapter change.
            Assert.All(GameRun.Field<List<GameObject>>(GameRun.Live<VNBacklogText>(), "textObjects"), line => Assert.True(line.activeSelf));
        }
    }

    [Fact]
    public void ASavedSlotLoadsBackTheSameLineAndContinueResumesTheAutosave()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            run.ReadTo("The door closes behind her");
            // Slot 2's save text starts with the character name and an underscore, and the Save
            // event records slotid as the string "2".
            run.Do("send VNManager.ChangePopup SAVE\nsend SaveLoadButton#2.OnClick\nwait 1");
            Assert.StartsWith("Isabella_", GameUtility.GetGameData().getSaveData(2));
            Assert.Contains(Analytics.Recorded, e => e.name == "Save" && (string)e.values["slotid"] == "2");
            ToQuestion(run);

            // Loading slot 2 returns to the door line, before the question.
            run.Do("send VNManager.ChangePopup LOAD\nsend SaveLoadButton#2.OnClick");
            Assert.True(run.UntilText("The door closes behind her with a heavy thud."));
            Assert.DoesNotContain(run.Texts(), t => t.Contains(Question));
            run.Do("wait 2");

            ToQuestion(run);
            run.Do("wait 11\nsend QuestionButton#2.OnClick");
            run.ReadTo("She climbs the creaking stairs.");
            // After the answer, the autosave slot reads AUTO SAVE SLOT.
            Assert.Equal("AUTO SAVE SLOT", GameUtility.GetGameData().getSaveData(GameConstants.GAME_AUTOSAVE_SAVE_SLOT));
            run.Restart();
            // After the restart, the run waits for both the splash and the loading to finish
            // before Continue (menu button 0) resumes the autosave at the stairs line with courage
            // 2.
            run.Until(() => SceneStarter.Instance.m_onSplashDone && SceneStarter.Instance.m_isLoadingDone);
            run.Do("wait 1\nsend MainMenuController.OnButtonClick 0");
            Assert.True(run.UntilText("She climbs the creaking stairs."));
            Assert.Equal(2, GameUtility.GetGamePlayer().getPlayerVNVariable("courage"));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void WithTheSkipSettingAQuickTimeEventIsSkippedAndItsBranchFollows()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // With v5SkipQuickTime 1, the event is skipped: qteEscape takes the Skipped status,
            // the won branch follows, and no QuicktimeEventOne is left.
            PlayerPrefs.SetInt("v5SkipQuickTime", 1);
            ToQuestion(run);
            run.Do("send QuestionButton#2.OnClick");
            run.ReadTo("She climbs the creaking stairs.");
            run.Do("send VNDialogController.OnClick");

            Assert.True(run.UntilText("QTE Automatically Skipped"));
            Assert.True(run.UntilText("A black cat watches her"));
            Assert.Equal((int)VNQuicktimeEventControl.Status.Skipped, GameUtility.GetGamePlayer().getPlayerVNVariable("qteEscape"));
            Assert.Null(GameRun.Live<QuicktimeEventOne>());
        }
    }

    [Fact]
    public void AFailedQuickTimeEventEndsTheGameRetryReloadsTheCheckpointAndAWinInTheLastTickCounts()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            ToQuestion(run);
            run.Do("send QuestionButton#2.OnClick");
            run.ReadTo("She climbs the creaking stairs.");
            // Six seconds without input lets the time limit run out, so qteEscape is 0 and the
            // game over screen shows.
            run.Do("send VNDialogController.OnClick\nwait 6");

            Assert.Equal(0, GameUtility.GetGamePlayer().getPlayerVNVariable("qteEscape"));
            Assert.NotNull(GameRun.Live<VNGameOverScript>());
            // Continue reloads the checkpoint at the stairs line with courage still 2, and records
            // the choice.
            run.Do("click Continue");
            Assert.True(run.UntilText("She climbs the creaking stairs."));
            Assert.Contains(Analytics.Recorded, e => e.name == "quicktimefailedchoice" && (string)e.values["Choice"] == "Continue");
            Assert.Equal(2, GameUtility.GetGamePlayer().getPlayerVNVariable("courage"));

            // The tap that fills the bar lands in the frame before the time runs out.
            run.Do("wait 1\nsend VNDialogController.OnClick");
            Assert.True(run.UntilText("Objective: Escape from the ghost!"));
            for (int i = 0; i < 6; i++) run.Do("key Z");
            // Six presses do not fill the bar. The seventh is sent once two fixed steps no longer
            // fit in the time left.
            Assert.True(run.Until(() => GameRun.Field<float>(GameRun.Live<QuicktimeEventOne>(), "m_timeLimit") - Time.fixedDeltaTime - Time.fixedDeltaTime <= 0));
            run.Do("key Z\nwait 1");
            Assert.Equal(1, GameUtility.GetGamePlayer().getPlayerVNVariable("qteEscape"));
            Assert.Null(GameRun.Live<VNGameOverScript>());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void EscapeOpensTheMenuAndItsExitReturnsToTheTitle()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // Escape opens the return-to-menu confirmation, and a second Escape closes it.
            run.Do("key Escape");
            Assert.Contains("Return to Main Menu?\nAll unsaved progress will be lost.", run.Texts());
            run.Do("key Escape");
            Assert.DoesNotContain("Return to Main Menu?\nAll unsaved progress will be lost.", run.Texts());

            run.Do("send VNManager.ChangePopup CONTROLS");
            Assert.Equal(VNUIManager.VNPopupScreen.CONTROLS, GameUtility.GetGamePlayer().m_vnuiManager.m_currentPopupScreen);
            // CONTROLS is closed with NONE before the exit is asked. The final check also waits
            // for SceneStarter.Instance so the menu is ready before its text is read.
            run.Do("send VNManager.ChangePopup NONE\nsend VNManager.ChangePopup EXIT_GAME\nsend VNConfirmationScript.Yes");
            Assert.True(run.Until(() => SceneManager.GetActiveScene().name == "MobileStartScene" && SceneStarter.Instance != null));
            Assert.True(run.UntilText("New Game"));
        }
    }
}
