using System;
using System.IO;
using System.Linq;
using ObriTro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The shop, the sale banner and the chapter gate against the store stand-in (which answers unpaid
/// unless a test makes it pay) and the server stand-in (which refuses receipts unless a test makes it
/// accept them).
/// </summary>
public class ShopTests
{
    static GameRun ToShop(GameRun run)
    {
        run.ToMenu();
        Assert.True(run.Until(() => Service.Get<IAPService>().IsInitialized()));
        run.Do("send MainMenuController.OnButtonClick 6");
        Assert.NotNull(GameRun.Live<ShopController>());
        return run;
    }

    /// <summary>
    /// Starts chapter one's last stage (as VNManager.Start starts the first), reads its line and waits
    /// for the offer of chapter two.
    /// </summary>
    static void ToChapterGate(GameRun run)
    {
        run.ToMenu().ToStory();
        VNManager.Instance.Init(5);
        Assert.True(run.UntilText("Morning comes."));
        run.Do("wait 2\nsend VNDialogController.OnClick");
        Assert.True(run.UntilText("Hannah"));
        Assert.Equal(new[] { "Chapter 2", "Hannah", "$2.99" }, run.Texts().SkipWhile(t => t != "Chapter 2").Take(3));
    }

    /// <summary>The store pays the next purchase, made by the send command given.</summary>
    static void PayFor(GameRun run, string send)
    {
        StoreStandIn.PayNextPurchase = true;
        run.Do(send);
        Assert.True(run.Until(() => run.Server.Requests.Contains("/buy_in_app_purchase")));
    }

    [Fact]
    public void ShopListsTheStoresPricesAndAnUnpaidPurchaseOpensNothing()
    {
        using (GameRun run = new GameRun())
        {
            StoreStandIn.Prices["chap2"] = 3.49m;
            StoreStandIn.Prices["chapallsale"] = 9.99m;
            ToShop(run);
            Assert.Equal(new[] { "All", "CHAPTERS", "-35%", "$9.99" }, run.Texts().SkipWhile(t => t != "All").Take(4));
            Assert.Contains("$3.49", run.Texts());

            Assert.True(run.Refuses("send ShopItem#3.OnClick"));
            run.Do("send ShopItem#2.OnClick\nwait 1");
            Assert.False(GameUtility.GetGameData().isDLCUnlocked("2"));
            Assert.Null(GameUtility.GetGameData().GetUnprocessedReceipt());
            Assert.DoesNotContain("/buy_in_app_purchase", run.Server.Requests);
            Assert.Null(GameRun.Live<VNIAPLoadingScript>());
            Assert.Empty(Host.Exceptions);
        }
    }

    [Fact]
    public void TheBundleOfferedFollowsTheChaptersUnlocked()
    {
        using (GameRun run = ToShop(new GameRun()))
        {
            run.Server.AcceptReceipts = true;
            // After buying chapters 2, 3 and 4 in turn, the shop's first tile is the bundle, until
            // there is none and the chapter 2 tile comes first.
            string[] firstTile = { "Chapter 3 ONWARDS", "Chapter 4 ONWARDS", "Chapter 2 PURCHASED" };
            for (int i = 0; i < 3; i++)
            {
                PayFor(run, "send ShopItem#" + (i + 2) + ".OnClick");
                Assert.True(run.UntilText("Some additional data may be downloaded"));
                run.Do("send VNConfirmationScript.Cancel\nwait 1");
                Assert.Equal(firstTile[i], string.Join(" ", run.Texts().SkipWhile(t => !t.StartsWith("V 1.1.1")).Skip(1).Take(2)));
                run.Server.Requests.Clear();
            }
            Assert.True(GameUtility.GetGameData().isDLCUnlocked("4"));
        }
    }

    [Fact]
    public void TheSalePriceShowsOnlyInsideTheWindow()
    {
        using (GameRun run = new GameRun())
        {
            run.ToMenu();
            run.Restart();
            Assert.True(run.Until(() => GameRun.Live<PromotionalBannerController>() != null));
            run.Do("wait 1");
            Assert.Contains("-35%*", run.Texts());

            GameUtility.GetGameData().DiscountTimer = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 2 * 86400).ToString();
            GameUtility.GetGameStateManager().persistReadAndGameData();
            run.Restart();
            Assert.True(run.Until(() => Service.Get<IAPService>().IsInitialized()));
            run.Do("wait 1\nsend MainMenuController.OnButtonClick 6");
            Assert.Null(GameRun.Live<PromotionalBannerController>());
            Assert.Contains("-20%", run.Texts());
            Assert.DoesNotContain("-35%", run.Texts());
        }
    }

    [Fact]
    public void ARefusedReceiptUnlocksNothingAndAnAcceptedOneOpensChapterTwoAndDownloadsIt()
    {
        using (GameRun run = new GameRun())
        {
            ToChapterGate(run);
            PayFor(run, "send EndChapterShopController.OnBuyChapterClick");
            Assert.True(run.UntilText("Purchase Failed!"));
            Assert.Null(GameUtility.GetGameData().GetUnprocessedReceipt());

            // Closing the message ends the purchase: the offer closes and the story asks for the
            // chapter again, which is still locked.
            run.Do("send VNConfirmationScript.Yes\nwait 4");
            Assert.Contains("Hannah", run.Texts());
            Assert.Null(GameRun.Live<VNIAPLoadingScript>());
            Assert.False(GameUtility.GetGameData().isDLCUnlocked("2"));
            Assert.DoesNotContain("/get_download_link", run.Server.Requests.SkipWhile(r => r != "/buy_in_app_purchase"));

            run.Server.AcceptReceipts = true;
            PayFor(run, "send EndChapterShopController.OnBuyChapterClick");
            Assert.True(run.UntilText("Purchase Successful!"));
            Assert.True(GameUtility.GetGameData().isDLCUnlocked("2"));
            Assert.Null(GameUtility.GetGameData().GetUnprocessedReceipt());

            run.Do("send VNConfirmationScript.Yes");
            Assert.True(run.UntilText("You have unlocked some additional content"));
            run.Do("send VNConfirmationScript.Yes");
            Assert.True(run.UntilText("download additional resources"));
            run.Do("send VNConfirmationScript.Yes");
            Assert.True(run.Until(() => File.Exists(Path.Combine(DLCDownloader.DLCPath, "bgchapter2"))));
            Assert.DoesNotContain("unlocked", File.ReadAllText(Path.Combine(run.Folder, "server", "state.json")));
        }
    }
}
