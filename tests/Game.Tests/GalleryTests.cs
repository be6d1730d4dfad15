using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The gallery (backgrounds, item sprites, CGs) and its epilogue tab, opened from the main menu, and
/// the unlock rule they rest on: only what the player has seen shows.
/// </summary>
public class GalleryTests
{
    static int Locked(GameRun run) { return run.Texts().Count(t => t == "Locked"); }

    static Sprite Thumbnail(VNGalleryImage image)
    {
        return image.GetComponentsInChildren<Image>().Select(i => i.sprite).FirstOrDefault(s => s != null);
    }

    [Fact]
    public void TheGalleryShowsWhatWasSeenInPlayFullScreen()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        using (GameRun run = new GameRun())
        try
        {
            // Chapter one shows the hall; the key is what an addfocusobject item shows.
            run.ToMenu().ToStory();
            run.Do("send VNUIManager.SetFocusObjectOn OldKey\nkey Escape\nsend VNConfirmationScript.Yes");
            Assert.True(run.UntilText("New Game"));
            // The data writes positions with a dot, whatever the system's locale.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            GameUtility.GetGalleryData().VNGalleryBatches[9].VNGalleryItems[0].posX = "0.5";
            run.Do("send MainMenuController.OnButtonClick 4\nwait 1");

            // Backgrounds: the hall seen in chapter one, the garden of chapter two still locked.
            Assert.Equal(1, Locked(run));
            Assert.Equal("MansionHall", Thumbnail(GameRun.Live<VNGalleryImage>()).name);
            run.Do("send VNGalleryImage.OnClick\nwait 2");
            VNBackgroundControl hall = Object.FindObjectsOfType<VNBackgroundControl>().Single(b => b.transform.position.x == 10000.5f);
            Assert.StartsWith("MansionHall", hall.name);
            run.Do("send GalleryFullScreenScript.Close\nwait 1");
            Assert.Null(GameRun.Live<GalleryFullScreenScript>());
            Assert.True(hall == null);

            run.Do("send VNGallery.SelectCategory 1\nwait 1\nsend VNGalleryImage.OnClick\nwait 1");
            Assert.Equal("OldKey", Object.FindObjectOfType<GalleryFocusObjectFullScreen>().GetComponentsInChildren<Image>()
                .Select(i => i.sprite).First(s => s != null).name);
            // A click closes it once shown; Escape closes it while it still fades in.
            run.Do("key Mouse0\nwait 1");
            Assert.Null(Object.FindObjectOfType<GalleryFocusObjectFullScreen>());
            run.Do("send VNGalleryImage.OnClick\nkey Escape\nwait 1");
            Assert.Null(Object.FindObjectOfType<GalleryFocusObjectFullScreen>());
            Assert.Empty(Host.Exceptions);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void ALockedEntryStaysLockedAndOpensNothing()
    {
        using (GameRun run = new GameRun())
        {
            run.ToMenu();
            run.Do("send MainMenuController.OnButtonClick 4\nwait 1");
            Assert.Equal(2, Locked(run));
            run.Do("send VNGalleryImage.OnClick\nwait 1");
            Assert.Null(Object.FindObjectOfType<GalleryFullScreenScript>());

            // The CG tab: chapter one's picture locked, chapter two's selector dimmed, no epilogue tab.
            run.Do("send VNGallery.SelectCategory 2\nwait 1");
            Assert.Equal(1, Locked(run));
            Assert.Equal(0.25f, Object.FindObjectsOfType<VNGallerySelectorScript>().Single(s => s.batchNo == 1).GetComponent<CanvasGroup>().alpha);
            Assert.True(run.Refuses("send VNGallery.SelectCategory 3"));
            Assert.False(GameUtility.GetGameData().isGalleryUnlocked("cgchapter1/CGChapterOneIsabellaMarianneCat"));
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void TheEpilogueTabPlaysAnUnlockedEndingOverItsPicture()
    {
        using (GameRun run = new GameRun())
        {
            // Chapter one's last stage unlocks ending 1 (unlockending).
            run.ToMenu().ToStory();
            VNManager.Instance.Init(5);
            Assert.True(run.UntilText("Morning comes."));
            run.Do("send VNManager.ChangePopup EXIT_GAME\nsend VNConfirmationScript.Yes");
            Assert.True(run.UntilText("New Game"));
            run.Do("send MainMenuController.OnButtonClick 4\nwait 1\nsend VNGallery.SelectCategory 3\nwait 1");
            Assert.Contains("Stay Together", run.Texts());
            Assert.Equal(1, Locked(run));

            // A press during the opening fade skips no line; one while a line types starts the next
            // alone, which finishes once, with its bold word typed inside its tags.
            int finished = 0;
            EndingVN.FinishSentenceAction += p => finished++;
            run.Do("send VNEndingsImage.OnClick\nkey Space");
            Assert.True(run.UntilText("We stayed"));
            EndingVN ending = GameRun.Live<EndingVN>();
            Assert.Equal("Together", ending.GetComponentsInChildren<Image>().Single().sprite.name);
            Assert.Contains("ISABELLA", run.Texts());
            VNEndingsItems lines = GameRun.Field<VNEndingsItems>(ending, "m_EndingsData");
            lines.VNEndingsText[1].VNText = "The house [b] never [/b] called for us again.";
            run.Do("key Space");
            Assert.True(run.UntilText("The house <b>never </b>called for us again. "));
            run.Do("wait 1");
            Assert.Equal(1, finished);
            run.Do("key Space\nwait 2");
            Assert.True(ending == null);
            Assert.Empty(Host.Exceptions);
        }
    }
}
