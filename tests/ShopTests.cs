/*
 * Drives the booted game through its shop UI by pressing named controls and checks the dialogs,
 * inventory balances, saved prefs and revenue totals that result. The tests cover opening and
 * closing the shop, buying hints and skips with coins, buying coins with store money, rewarded
 * videos, ad placements, the spin wheel and lifetime revenue. Each test starts from Game.Boot, and
 * a few reuse one data folder across two boots to check what survives a restart. Purchases through
 * the store fail unless UnityPurchasing.AllowNextPurchaseForTest is called first. Any prices
 * changed with SetPrice are put back to the 0.99 USD default in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using Economy;
using Bezier.BezierAnimation;
using Economy.Items;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static Economy.Inventory.UserInventory Inventory => EconomyManager.instance.inventory;
    /// <summary>
    /// Looks up components by GameObject name and includes inactive objects, so cards on hidden
    /// tabs can still be found. First throws if no object has that name, which fails the test.
    /// </summary>
    static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>(true).First(c => c.name == name);
    static string Text(string name) => Named<TextMeshProUGUI>(name).text;
    /// <summary>
    /// Also searches inactive objects, so the shop's holders and tab animators can be read whatever
    /// dialog is currently showing.
    /// </summary>
    static ShopDialogMain Shop => Object.FindObjectOfType<ShopDialogMain>(true);

    [Fact]
    public void Shop_OpensOnTheCoinsTabSwitchesTabsAndBackReturnsToWhereItWasOpenedFrom()
    {
        var scene = Game.Boot();
        Host.PressUI("MainMenuShopButton");
        Assert.True(scene.IsOpen(DialogIDs.MainShopDialog));
        Assert.False(scene.IsOpen(DialogIDs.MainMenu));
        // The shop has three tab holders in the order coins, hints, skips. Opening it from the
        // main menu shows only the coins holder.
        Assert.Equal(new[] { true, false, false }, Shop.holders.Select(h => h.activeSelf));
        Host.PressUI("SkipsTab");
        Assert.Equal(new[] { false, false, true }, Shop.holders.Select(h => h.activeSelf));
        // The tab animators' Enabled flag tracks the same tab as the holders, so the skips tab is
        // also the highlighted one.
        Assert.Equal(new[] { false, false, true }, Shop.tabAnimators.Select(a => a.GetBool("Enabled")));
        Assert.True(scene.IsOpen(DialogIDs.SkipsShopDialog));
        // Back returns to the screen the shop was opened from, which here is the main menu.
        Host.PressUI("ShopBackButton");
        Assert.False(scene.IsOpen(DialogIDs.MainShopDialog));
        Assert.True(scene.IsOpen(DialogIDs.MainMenu));

        // Opened from gameplay through the coin balance, Back has to return to the gameplay menu
        // instead of the main menu, with the hints dialog closed.
        Rooms.Play(scene);
        Host.PressUI("CoinBalanceButton");
        Host.PressUI("HintsTab");
        // The tab indexes are 0 for coins, 1 for hints and 2 for skips.
        Assert.Equal(1, Shop.GetActiveTab());
        Host.PressUI("ShopBackButton");
        Assert.True(scene.IsOpen(DialogIDs.GamePlayMenu));
        Assert.False(scene.IsOpen(DialogIDs.MainMenu) || scene.IsOpen(DialogIDs.HintsShopDialog));
    }

    [Fact]
    public void Shop_PausesTheLevelTimerWhileItIsOpen()
    {
        var scene = Rooms.Play(Game.Boot());
        var timer = Bg_GameplayTimer.instance;
        // Level 0 gets a timer that starts at 60 and counts down, so after the shop closes
        // currentTime has to be lower than the value that was frozen.
        timer.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 60 };
        Bg_Troubles.instance.bezierPath = new List<BezierCurveTransformAnimation> { new GameObject("BatPath").AddComponent<BezierCurveTransformAnimation>() };
        timer.StartTimer(0);
        Host.Run(3f);
        Host.PressUI("CoinBalanceButton");
        // The value is read right after the shop opens, and it must stay the same for two seconds
        // of play.
        float paused = timer.currentTime;
        Host.Run(2f);
        Assert.Equal(paused, timer.currentTime);
        Host.PressUI("ShopBackButton");
        Host.Run(2f);
        Assert.True(timer.currentTime < paused);
    }

    [Fact]
    public void BuyHintsWithCoins_CoinsFallHintsRiseAndTooFewCoinsOpensNoCoins()
    {
        var scene = Game.Boot();
        Host.PressUI("MainMenuShopButton");
        Host.PressUI("HintsTab");
        Host.PressUI("hints_3Card");
        // The starting balances are 100 coins and 1 hint, so the 3-hint card costs 75 coins: 100 −
        // 75 = 25 coins and 1 + 3 = 4 hints. The new balance is also written straight away into
        // the LocalUserInventory pref as JSON.
        Assert.Equal((25, 4), (Inventory.coinsBalance, Inventory.hintsBalance));
        Assert.Contains("\"hintsBalance\":4", PlayerPrefs.GetString("LocalUserInventory"));

        // With only 25 coins the 10-hint card changes nothing. It opens NoCoinsDialog in place of
        // the hints dialog, and that dialog's button leads on to the coins tab.
        Host.PressUI("hints_10Card");
        Assert.Equal((25, 4), (Inventory.coinsBalance, Inventory.hintsBalance));
        Assert.True(scene.IsOpen(DialogIDs.NoCoinsDialog));
        Assert.False(scene.IsOpen(DialogIDs.HintsShopDialog));
        Host.PressUI("GetCoinsButton");
        Assert.False(scene.IsOpen(DialogIDs.NoCoinsDialog));
        Assert.Equal(0, Shop.GetActiveTab());
    }

    [Fact]
    public void BuySkipsWithCoins_CoinsFallSkipsRiseAndTooFewCoinsOpensTheCoinsTab()
    {
        var scene = Game.Boot();
        Host.PressUI("MainMenuShopButton");
        Host.PressUI("SkipsTab");
        Host.PressUI("skips_1Card");
        // The starting coins are 100 and the starting skips 1, so the 1-skip card takes all 100
        // coins. Unlike the hints tab, running short here goes straight to the coins shop with no
        // NoCoins dialog in between.
        Assert.Equal((0, 2), (Inventory.coinsBalance, Inventory.skipsBalance));
        Host.PressUI("skips_5Card");
        Assert.Equal((0, 2), (Inventory.coinsBalance, Inventory.skipsBalance));
        Assert.True(scene.IsOpen(DialogIDs.CoinsShopDialog));
        Assert.Equal(0, Shop.GetActiveTab());
    }

    [Fact]
    public void BuyCoinsWithMoney_FailsUnpaidAndOnlyAnAllowedPurchaseShowsTheAmountAndAddsCoinsOnClose()
    {
        var scene = Game.Boot();
        Host.PressUI("MainMenuShopButton");
        // The card's price and reward labels come from the store product, and only the 1500 card
        // shows its first ribbon.
        Assert.Equal("$0.99", Named<CoinsShopCard>("coins_700Card").priceText.text);
        Assert.Equal("700", Named<CoinsShopCard>("coins_700Card").rewardText.text);
        Assert.True(Named<CoinsShopCard>("coins_1500Card").ribbons[0].activeSelf);

        // If no purchase has been allowed, the store purchase fails. No success dialog opens and
        // the balance stays at the starting 100.
        Host.PressUI("coins_700Card");
        Host.Run(1f);
        Assert.False(scene.IsOpen(DialogIDs.SuccessfulPurchaseDialog));
        Assert.Equal(100, Inventory.coinsBalance);

        UnityPurchasing.AllowNextPurchaseForTest();
        Host.PressUI("coins_700Card");
        Host.Run(1f);
        Assert.True(scene.IsOpen(DialogIDs.SuccessfulPurchaseDialog));
        Assert.Equal("700", Object.FindObjectOfType<PurchaseRewardDialog>().rewardAmountText.text);
        // Coins are not granted when the purchase succeeds. They are added only when the reward is
        // collected, which takes 100 to 800, and the 0.99 price is added to the lifetime earnings
        // pref.
        Assert.Equal(100, Inventory.coinsBalance);
        Host.PressUI("CollectPurchaseButton");
        Assert.Equal(800, Inventory.coinsBalance);
        Assert.Equal(0.99f, PlayerPrefs.GetFloat("USER_TOTAL_EARNINGS_PREFS_KEY"), 3);

        // An allowance covers one purchase only, so this next purchase fails and the balance stays
        // at 800.
        Host.PressUI("coins_250Card");
        Host.Run(1f);
        Assert.Equal(800, Inventory.coinsBalance);
    }

    [Fact]
    public void RewardedVideo_GrantsTheCardsItemAfterTheVideo()
    {
        Game.Boot();
        Host.Run(1f);
        // While the coins video reloads after it played, the hints and skips video cards go by their own placements.
        EconomyManager.instance.PurchaseItem(Named<CoinsShopCard>("coins_videoCard").purchasableItem);
        // The 2.2 seconds give the coins placement time to play its video and start reloading
        // before the shop is opened.
        Host.Run(2.2f);
        Host.PressUI("MainMenuShopButton");
        Host.PressUI("SkipsTab");
        Assert.True(Named<SkipsShopCard>("skips_videoCard").gameObject.activeSelf);
        Host.PressUI("HintsTab");
        Host.PressUI("hints_videoCard");
        Host.Run(1f);
        // One second after the press the single starting hint is still all there is. The reward is
        // granted once the video ends, before 2.5 seconds have passed in total, and then the hints
        // placement is no longer ready.
        Assert.Equal(1, Inventory.hintsBalance);
        Host.Run(1.5f);
        Assert.Equal(2, Inventory.hintsBalance);
        Assert.False(Ads.AdsManager.instance.IsRewardedVideoReady(AdPlacementSettings.Location.ShopItemHints));
    }

    [Fact]
    public void AdPlacement_AnAdThatClosesCountsAsShownForThePlacementThatShowedIt()
    {
        Game.Boot();
        var unit = ScriptableObject.CreateInstance<AdUnitId>();
        // A placement can only show a rewarded ad when it has a unit that is enabled, ready and of
        // the rewarded type. All three are set here so that TryAndShowRewarded succeeds.
        unit.isEnabled = unit.isReady = true;
        unit.adType = AdUnitId.AdType.RewardedVideo;
        var placement = ScriptableObject.CreateInstance<AdPlacementSettings>();
        placement.uniqueId = "shop_hints";
        placement.adUnitIds = new List<AdUnitId> { unit };
        Assert.True(placement.TryAndShowRewarded());
        // Closing the ad makes the unit record one showing on the placement that showed it. The
        // record is also saved under the placement's uniqueId followed by "_times".
        unit.AdClosed();
        Assert.Single(placement.timesWhenShown);
        Assert.True(PlayerPrefs.HasKey("shop_hints_times"));
    }

    [Fact]
    public void Balances_LabelsCountToTheNewBalanceWhichLoadsOnTheNextRun()
    {
        string data = Game.NewDataFolder();
        Game.Boot(data);
        Assert.Equal("100", Text("MainMenuCoinsText"));
        Host.PressUI("MainMenuShopButton");
        Host.PressUI("HintsTab");
        Host.PressUI("hints_3Card");
        // Straight after the purchase, the shop's coin label is still counting down from 100.
        // After one second it has reached the new balances.
        Assert.NotEqual("25", Text("ShopCoinsText"));
        Host.Run(1f);
        Assert.Equal(("25", "4", "1"), (Text("ShopCoinsText"), Text("ShopHintsText"), Text("ShopSkipsText")));

        // Booting again with the same data folder reloads the saved inventory, and the main menu
        // label shows 25 right away.
        Game.Boot(data);
        Assert.Equal((25, 4), (Inventory.coinsBalance, Inventory.hintsBalance));
        Assert.Equal("25", Text("MainMenuCoinsText"));
    }

    [Fact]
    public void SpinTheWheel_TheButtonShowsTheStateASpinShowsThePrizeAndCollectGrantsIt()
    {
        var scene = Game.Boot();
        Host.Run(1f);
        var button = Object.FindObjectOfType<MainSpinButton>();
        // After one second the wheel is ready: its notification badge is visible and the button
        // can be pressed.
        Assert.True(button.notification.activeSelf && button.GetComponent<UnityEngine.UI.Button>().interactable);
        Host.PressUI("WheelButton");
        Assert.True(scene.IsOpen(DialogIDs.SpinTheWheelDialog));
        var bulb = Object.FindObjectOfType<LampsSpinTheWheel>().transform.GetChild(0);
        // The first bulb's third child switches on by 0.6 seconds and off again by 1.3 seconds, so
        // the lamps blink.
        Host.Run(0.6f);
        Assert.True(bulb.GetChild(2).gameObject.activeSelf);
        Host.Run(0.7f);
        Assert.False(bulb.GetChild(2).gameObject.activeSelf);

        // Two spins are made. The first collect moves the wheel to VideoAvailable, so a second
        // spin is possible, and the second collect moves it to TimeLocked.
        for (int spin = 0; spin < 2; spin++)
        {
            Host.PressUI("SpinButton");
            Assert.True(Host.RunUntil(() => scene.IsOpen(DialogIDs.SpinCollectRewardDialog), 8f));
            // The prize is always the first entry of rewards. The dialog shows its amount and
            // activates the reward holder child whose index is the prize's item type.
            var prize = Constants.rewardableItemStatic.rewards[0];
            var dialog = Object.FindObjectOfType<DailyorSpinRewardDialog>();
            Assert.Equal(prize.amount.ToString(), dialog.rewardAmountText.text);
            Assert.True(dialog.rewardHolder.GetChild((int)prize.itemType).gameObject.activeSelf);
            int before = EconomyManager.instance.GetBalance((PurchasableItem.ItemType)prize.itemType);
            Host.PressUI("CollectRewardButton");
            Assert.Equal(before + prize.amount, EconomyManager.instance.GetBalance((PurchasableItem.ItemType)prize.itemType));
            Assert.Equal(spin == 0 ? SpinTheWheelController.WheelState.VideoAvailable : SpinTheWheelController.WheelState.TimeLocked, SpinTheWheelController.instance.wheelState);
        }
        Assert.True(scene.IsOpen(DialogIDs.MainMenu));
        Assert.False(scene.IsOpen(DialogIDs.SpinTheWheelDialog));
        Host.Run(1.1f);
        // Once locked, the button shows a countdown starting at 29 minutes and is hidden and
        // disabled until that runs out.
        Assert.StartsWith("29m:", button.timeObject.GetComponent<TextMeshProUGUI>().text);
        Assert.False(button.notification.activeSelf || button.GetComponent<UnityEngine.UI.Button>().interactable);
    }

    [Fact]
    public void LifetimeRevenue_ConvertsPricesToUsdWithTheShippedRatesAndLogsEachFloorOnce()
    {
        // The 250-coin product is priced in EUR, so the earnings total has to be converted with
        // the rates that ship with the game.
        UnityPurchasing.SetPrice("coins_250", 4.99m, "EUR", "4,99 €");
        try
        {
            Game.Boot();
            Host.PressUI("MainMenuShopButton");
            Assert.Equal("4,99 €", Named<CoinsShopCard>("coins_250Card").priceText.text);
            for (int i = 1; i <= 2; i++)
            {
                UnityPurchasing.AllowNextPurchaseForTest();
                Host.PressUI("coins_250Card");
                Host.Run(1f);
                Host.PressUI("CollectPurchaseButton");
                // Each purchase adds 4.99 × 1.105 ≈ 5.514, so the total is about 5.514 after the
                // first purchase and about 11.028 after the second. The 0500 floor key is set
                // after the first purchase. The 1000 floor key appears only after the second
                // purchase and is not logged again later.
                Assert.Equal(i * 4.99f / 1f * 1.105f, PlayerPrefs.GetFloat("USER_TOTAL_EARNINGS_PREFS_KEY"), 3);
                Assert.True(PlayerPrefs.HasKey("logFloorPrefsKeyPrefix_ltv_0500"));
                Assert.Equal(i == 2, PlayerPrefs.HasKey("logFloorPrefsKeyPrefix_ltv_1000"));
            }
        }
        finally { UnityPurchasing.SetPrice("coins_250", 0.99m, "USD", "$0.99"); }
    }

    [Fact]
    public void LifetimeRevenue_DownloadsTheRatesOnceADayFromTheAddressTheSettingGives()
    {
        // Listening on port 0 makes the OS pick a free port. The listener is stopped so that the
        // HttpListener can bind the same port.
        var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        port.Start();
        string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        using var server = new System.Net.HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        int requests = 0;
        string rates = "{\"rates\":{\"EUR\":1,\"USD\":2}}";
        // Every request is counted and answered with the same rates JSON until the listener stops.
        System.Threading.Tasks.Task.Run(async () =>
        {
            while (server.IsListening)
            {
                var context = await server.GetContextAsync();
                System.Threading.Interlocked.Increment(ref requests);
                var body = System.Text.Encoding.UTF8.GetBytes(rates);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        // The environment variable gives the address the game downloads its rates from.
        System.Environment.SetEnvironmentVariable("PROGRAM_RATES_URL", url + "latest.json");
        UnityPurchasing.SetPrice("coins_250", 3m, "EUR", "3,00 €");
        try
        {
            string data = Game.NewDataFolder();
            Game.Boot(data);
            Assert.True(Host.RunUntil(() => { System.Threading.Thread.Sleep(10); return PlayerPrefs.HasKey("currency_fetch_success_time_prefs_key"); }, 5f)); // the server answers in real time
            // The downloaded JSON is stored unchanged, and a success time is saved next to it.
            Assert.Equal(rates, PlayerPrefs.GetString("json_currency_prefs_key"));
            Host.PressUI("MainMenuShopButton");
            UnityPurchasing.AllowNextPurchaseForTest();
            Host.PressUI("coins_250Card");
            Host.Run(1f);
            // With EUR at 1 and USD at 2, a 3 EUR price is converted as 3 / 1 × 2 = 6.
            Assert.Equal(6f, PlayerPrefs.GetFloat("USER_TOTAL_EARNINGS_PREFS_KEY"), 3);

            // A second boot on the same day with the same data folder reuses the saved success
            // time, so the server still sees only one request.
            Game.Boot(data);
            Host.Run(1f);
            Assert.Equal(1, requests);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("PROGRAM_RATES_URL", null);
            UnityPurchasing.SetPrice("coins_250", 0.99m, "USD", "$0.99");
        }
    }
}
