/*
 * Drives the story scene's record screens through a GameRun and checks what the player object and
 * the live UI show afterwards. Each test starts a run in the story. It either plays chapter one
 * through PlayChapterOne or unlocks records directly on the player. It then opens a screen by
 * sending VNManager.ChangePopup and reads the visible texts, bar fills or icon states. Player and
 * Screen are looked up again on every access, so no test holds a reference across steps such as
 * run.Restart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The story scene's record screens, opened through VNManager.ChangePopup as the side bar does: the
/// journal, the relationship chart and the branch tree, with what chapter one unlocks.
/// </summary>
public class JournalTests
{
    /// <summary>
    /// Resolved through GameUtility on each read rather than cached, so it follows the current
    /// player object.
    /// </summary>
    static GamePlayer Player { get { return GameUtility.GetGamePlayer(); } }

    /// <summary>
    /// The popup the UI manager has open; tests compare it with VNPopupScreen.NONE to confirm that
    /// a close went through.
    /// </summary>
    static VNUIManager.VNPopupScreen Screen { get { return Player.m_vnuiManager.m_currentPopupScreen; } }


    /// <summary>Plays chapter one from its first line to its last, past the unlocks of its second stage.</summary>
    static void PlayChapterOne(GameRun run, int choice = 2)
    {
        // Stops where the first question's answers are shown. QuestionButton#2 goes up the stairs
        // and #3 stays in the hall, which is why the next expected line depends on choice.
        run.ReadTo("Stay in the hall");
        run.Do("send QuestionButton#" + choice + ".OnClick");
        run.ReadTo(choice == 2 ? "She climbs the creaking stairs." : "She waits in the hall");
        // The click after the branch line starts the quick time event, whose objective must be on
        // screen before keys are sent.
        run.Do("send VNDialogController.OnClick");
        Assert.True(run.UntilText("Objective: Escape from the ghost!"));
        // Eight Z presses win the escape, as in StoryTests, so the story continues on its won
        // branch instead of the game over screen.
        for (int i = 0; i < 8; i++) run.Do("key Z");
        run.ReadTo("The night is long");
    }

    /// <summary>
    /// Fill of the thumbnail's child image named m_BarImage. A meter value shows in tenths: setting
    /// IsabellaZachary to 8 reads 0.8.
    /// </summary>
    static float Bar(RelationshipThumbnailScript thumbnail)
    {
        return thumbnail.transform.Find("m_BarImage").GetComponent<Image>().fillAmount;
    }

    static List<BranchTreeIconScript> Icons()
    {
        // Only active, enabled components flagged m_isIcon count. Ordering by m_id puts node 1
        // first, so the lit flags can be compared as an array whatever order FindObjectsOfType
        // returns.
        return Object.FindObjectsOfType<BranchTreeIconScript>().Where(i => i.isActiveAndEnabled && i.m_isIcon).OrderBy(i => i.m_id).ToList();
    }

    [Fact]
    public void TheJournalShowsTheEntriesChapterOneUnlocked()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            PlayChapterOne(run);
            // Going up the stairs unlocks timeline entries 1 and 2 and branch nodes 1 and 2 of
            // chapter "1"; staying in the hall gives nodes 1 and 3 instead.
            Assert.Equal(new[] { 1, 2 }, Player.getUnlockedJournalData(JournalSections.Timeline));
            Assert.Equal(new[] { 1, 2 }, Player.getPlayerBranchTreeList("1"));
            Assert.True(VNManager.Instance.m_NewJournalFound);

            // The wait lets the journal's pages build before their texts are read.
            run.Do("send VNManager.ChangePopup JOURNAL\nwait 1");
            List<string> texts = run.Texts();
            Assert.Contains("We moved into the old house today.", texts);
            Assert.Contains("Something moved upstairs, and a black cat was waiting.", texts);
            // Both entries share one date and both are marked New, since neither has been seen
            // yet.
            Assert.Equal(2, texts.Count(t => t == "Monday, October 17"));
            Assert.Equal(2, texts.Count(t => t == "New"));

            // LoadJournalSection counts from 0: 0 is the timeline, 1 the mansion places and 2 the
            // characters, as the texts each one shows confirm.
            run.Do("send JournalController.LoadJournalSection 1\nwait 1");
            Assert.Contains("The Hall: a broken chandelier hangs over the stairs.", run.Texts());
            run.Do("send JournalController.LoadJournalSection 2\nwait 1");
            Assert.Contains("Isabella Santos", run.Texts());
            Assert.Contains("A writer looking for a quiet house.", run.Texts());

            run.Do("send JournalController.CloseJournal");
            Assert.Equal(VNUIManager.VNPopupScreen.NONE, Screen);
            // Once the journal is closed, the character text is no longer among the live texts.
            Assert.DoesNotContain("A writer looking for a quiet house.", run.Texts());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void AJournalEntryIsNewUntilSeenAndPagesTurnBySpread()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // The arguments are the entry id, then the section. Section 1 is the timeline and
            // section 2 the mansion, one more than the LoadJournalSection index. A first unlock
            // marks the entry new.
            Player.unlockJournalData(1, 1);
            Assert.True(Player.IsJournalEntryNew(1, 1));
            run.Do("send VNManager.ChangePopup JOURNAL\nwait 1");
            Assert.Contains("New", run.Texts());
            Assert.Contains("We moved into the old house today.", run.Texts());
            // With only entry 1 unlocked, its facing slot shows the undiscovered placeholder.
            Assert.Contains("Undiscovered journal entry...", run.Texts());
            // Opening the journal is what clears the new mark.
            Assert.False(Player.IsJournalEntryNew(1, 1));

            run.Do("send JournalController.CloseJournal");
            // Unlocking an entry a second time does not mark it new again.
            Player.unlockJournalData(1, 1);
            Assert.False(Player.IsJournalEntryNew(1, 1));
            run.Do("send VNManager.ChangePopup JOURNAL\nwait 1");
            Assert.DoesNotContain("New", run.Texts());

            run.Do("send JournalController.CloseJournal");
            Player.unlockJournalData(2, 1);
            Player.unlockJournalData(3, 1);
            // With three timeline entries, one page turn forward shows entry 3 and no longer shows
            // entry 1. The two-second wait lets the turn finish.
            run.Do("send VNManager.ChangePopup JOURNAL\nwait 1\nsend JournalController.ChangePage true\nwait 2");
            Assert.Contains("I could not sleep that night.", run.Texts());
            Assert.DoesNotContain("We moved into the old house today.", run.Texts());

            // Seven mansion entries take two spreads; coming back to the mansion starts on the first.
            for (int id = 1; id <= 7; id++) Player.unlockJournalData(id, 2);
            run.Do("send JournalController.LoadJournalSection 1\nwait 1\nsend JournalController.ChangePage true\nwait 2");
            Assert.DoesNotContain("The Hall: a broken chandelier hangs over the stairs.", run.Texts());
            run.Do("send JournalController.LoadJournalSection 0\nwait 1\nsend JournalController.LoadJournalSection 1\nwait 1");
            Assert.Contains("The Hall: a broken chandelier hangs over the stairs.", run.Texts());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void TheRelationshipChartFillsItsBarsFromTheStoryVariables()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            PlayChapterOne(run);
            // Two relationships count after chapter one, matching the two profile buttons that can
            // be pressed below.
            Assert.Equal(2, Player.getUnlockedRelationship());

            run.Do("send VNManager.ChangePopup RELATIONSHIP");
            Assert.Contains("Isabella Santos", run.Texts());
            Assert.Contains("Rebecca", run.Texts());
            // Five thumbnails are active. With Isabella shown, the first reads full and the rest
            // hold her chapter one meters, for example 0.5 from IsabellaRebecca's 5.
            List<RelationshipThumbnailScript> bars = Object.FindObjectsOfType<RelationshipThumbnailScript>().Where(b => b.isActiveAndEnabled).ToList();
            Assert.Equal(5, bars.Count);
            Assert.Equal(1f, Bar(bars[0]));
            // The computed fills are compared to three decimals.
            Assert.Equal(0.2f, Bar(bars[1]), 3);
            Assert.Equal(0.3f, Bar(bars[2]), 3);
            Assert.Equal(0.2f, Bar(bars[3]), 3);
            Assert.Equal(0.5f, Bar(bars[4]), 3);
            UnlockableButtonScript[] buttons = GameRun.Live<RelationshipControllerScript>().GetComponentsInChildren<UnlockableButtonScript>();
            // Only the first two profile buttons are interactable, one for each unlocked
            // relationship.
            Assert.Equal(new[] { true, true, false, false, false }, buttons.Select(b => b.GetComponent<CanvasGroup>().interactable));

            // ChangeCharacter true steps to the next character. The same thumbnail objects are
            // reused, so their fills change in place.
            run.Do("send RelationshipControllerScript.ChangeCharacter true");
            Assert.Contains("Hannah Wright", run.Texts());
            Assert.Equal(0.2f, Bar(bars[0]), 3);
            Assert.Equal(0.4f, Bar(bars[2]), 3);
            run.Do("send RelationshipControllerScript.Close");
            Assert.Equal(VNUIManager.VNPopupScreen.NONE, Screen);
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void ARelationshipChangedInPlayIsMarkedNewOnceAndALockedProfileTakesNoClick()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // A fresh story reports no new relationship.
            Assert.False(Player.CheckIfNewRelationshipFound());
            // Changing a relationship variable in play raises VNManager's new-relationship flag.
            Player.setPlayerVNVariable("IsabellaZachary", 8);
            Assert.True(VNManager.Instance.m_NewRelationshipFound);

            run.Do("send VNManager.ChangePopup RELATIONSHIP");
            // Exactly one New mark shows, and the third thumbnail reads the 8 as 0.8.
            Assert.Single(run.Texts(), "New");
            Assert.Equal(0.8f, Bar(Object.FindObjectsOfType<RelationshipThumbnailScript>().Where(b => b.isActiveAndEnabled).ElementAt(2)), 3);
            // Opening the chart clears the check.
            Assert.False(Player.CheckIfNewRelationshipFound());

            run.Do("send RelationshipControllerScript.Close\nsend VNManager.ChangePopup RELATIONSHIP");
            Assert.DoesNotContain("New", run.Texts());
            // Index 2 is the third profile button, which is not interactable, so the click is
            // refused and the chart stays on Isabella.
            Assert.True(run.Refuses("send RelationshipControllerScript.CharacterSelected 2"));
            Assert.Contains("Isabella Santos", run.Texts());
        }
    }

    [Fact]
    public void TheBranchTreeLightsTheNodesChapterOnePassedAndTheyStayLitOverAQuit()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            // Staying in the hall raises Isabella's meter for Hannah, not Marianne, and lights node 3.
            PlayChapterOne(run, 3);
            Assert.Equal(4, Player.getPlayerVNVariable("IsabellaHannah"));
            Assert.Equal(0, Player.getPlayerVNVariable("IsabellaMarianne"));
            // Staying in the hall records branch nodes 1 and 3 for chapter "1".
            Assert.Equal(new[] { 1, 3 }, Player.getPlayerBranchTreeList("1"));

            run.Do("send VNManager.ChangePopup BRANCH_TREE");
            // The first opening asks a spoiler warning. Accepting it stores 1 under the versioned
            // spoiler_warning key and enables the tree's canvas.
            Assert.Contains(run.Texts(), t => t.StartsWith("This feature shows the outline of your current chapter"));
            run.Do("send VNConfirmationScript.Yes");
            Assert.Equal(1, PlayerPrefs.GetInt(GameData.PLAYER_PREFS_VERSION + "spoiler_warning"));
            Assert.True(GameRun.Live<BranchTreeController>().GetComponent<Canvas>().enabled);
            // In id order, nodes 1 and 3 are lit and node 2 stays dark.
            Assert.Equal(new[] { true, false, true }, Icons().Select(i => i.m_isLit));

            // Hovering icon 1 shows its node title.
            run.Do("send BranchTreeIconScript#1.OnPointerEnter pointer");
            Assert.Contains("Arrival at the house", run.Texts());
            run.Do("send BranchTreeController.CloseBranchingTree");
            Assert.Equal(VNUIManager.VNPopupScreen.NONE, Screen);
            Assert.False(GameRun.Live<BranchTreeController>().GetComponent<Canvas>().enabled);
            Assert.Empty(Host.Exceptions);

            // The unlock recorded in game data is still reported after the restart.
            run.Restart();
            Assert.True(GameUtility.GetGameData().isBranchTreeIconUnlocked("1", "3"));
        }
    }

    [Fact]
    public void TheSpoilerWarningAsksUntilAcceptedAndOnlyThePlayersPathLights()
    {
        using (GameRun run = new GameRun().ToMenu().ToStory())
        {
            GameData data = GameUtility.GetGameData();
            // Game data marks icons 1 and 3 unlocked, but the player has passed only node 1.
            data.setBranchTreeIconUnlocked("1", "3");
            Player.unlockBranchTreeNode("1", "1");
            data.setBranchTreeIconUnlocked("1", "1");
            // Cancel closes the tree and stores no spoiler key, so the warning will be asked
            // again.
            run.Do("send VNManager.ChangePopup BRANCH_TREE\nsend VNConfirmationScript.Cancel");
            Assert.Equal(VNUIManager.VNPopupScreen.NONE, Screen);
            Assert.False(GameRun.Live<BranchTreeController>().GetComponent<Canvas>().enabled);
            Assert.False(PlayerPrefs.HasKey(GameData.PLAYER_PREFS_VERSION + "spoiler_warning"));

            run.Do("send VNManager.ChangePopup BRANCH_TREE\nsend VNConfirmationScript.Yes");
            // Lighting follows the player's list, so only node 1 is lit.
            Assert.Equal(new[] { true, false, false }, Icons().Select(i => i.m_isLit));
            // Hover targets follow the game data, so icon 3 takes the pointer even though it stays
            // dark.
            Assert.Equal(new[] { true, false, true }, Icons().Select(i => i.GetComponent<Image>().raycastTarget));
            // The chapter is not complete while node 2 has not been passed.
            Assert.False(AchievementManager.CheckAchievementChapterComplete("1"));

            run.Do("send BranchTreeController.CloseBranchingTree");
            Player.unlockBranchTreeNode("1", "2");
            data.setBranchTreeIconUnlocked("1", "2");
            // Once node 2 is passed and unlocked, the first check returns true, unlocks
            // achievement "18" and shows its banner. A second check returns false.
            Assert.True(AchievementManager.CheckAchievementChapterComplete("1"));
            Assert.True(data.isAchivementUnlocked("18"));
            Assert.Contains("Achievement Unlocked: Chapter 1: Complete", run.Texts());
            Assert.False(AchievementManager.CheckAchievementChapterComplete("1"));

            run.Do("send VNManager.ChangePopup BRANCH_TREE");
            // The warning was accepted earlier, so no confirmation appears this time.
            Assert.Null(GameRun.Live<VNConfirmationScript>());
            Assert.Equal(new[] { true, true, false }, Icons().Select(i => i.m_isLit));
        }
    }
}
