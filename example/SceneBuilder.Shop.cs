// The store (MyIAPManager and its products), the shop dialog with its coins, hints and skips tabs and cards,
// the no-coins and successful-purchase dialogs, the balance labels, the wheel of fortune and its reward dialog.
using System;
using System.Collections.Generic;
using Economy.Items;
using Economy.Rewards;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    /// <summary>
    /// Reads the rates address from the environment, and uses an empty string when the variable is
    /// unset; the first UserEarningsController found, inactive ones included, receives it.
    /// </summary>
    static partial void BuildShop(GameScene scene)
    {
        // The currency rates download goes only where PROGRAM_RATES_URL points (a server on this machine); unset, none.
        Object.FindObjectOfType<UserEarningsController>(true).jsonCurrencyLink = Environment.GetEnvironmentVariable("PROGRAM_RATES_URL") ?? "";

        // The same three PurchasableItem instances become both the store's inApps list and the
        // first three coin cards (see the loop below), so the store and the cards share objects.
        var coinPacks = new List<PurchasableItem> { Item("coins_250", PurchasableItem.ItemType.Coins, PurchasableItem.PurchaseType.Consumable, 250),
            Item("coins_700", PurchasableItem.ItemType.Coins, PurchasableItem.PurchaseType.Consumable, 700),
            Item("coins_1500", PurchasableItem.ItemType.Coins, PurchasableItem.PurchaseType.Consumable, 1500) };
        // Only the 1500-coin pack, at index 2, is flagged as best value.
        coinPacks[2].bestValue = true;
        Add<MyIAPManager>("MyIAPManager").inApps = coinPacks;

        // The shop: one dialog whose tabs are the Coins, Hints and Skips shop dialogs.
        var shop = Dialog<ShopDialogMain>(scene, DialogIDs.MainShopDialog, true);
        // The shop's content sits under Panel under the dialog root, so parent.parent is the root
        // object that carries the DialogInstance.
        shop.transform.parent.parent.gameObject.AddComponent<ShopTabsListener>().shopDialogMain = shop;
        // Tab index i lines up across tabs, tabClicks, holders and tabAnimators, so the lists must
        // be built together in this loop and kept in the same order.
        shop.holders = new List<GameObject>();
        shop.tabAnimators = new List<Animator>();
        string[] tabs = { "Coins", "Hints", "Skips" };
        UnityAction[] tabClicks = { shop.CoinsButton, shop.HintsButton, shop.SkipsButton };
        // For example, i = 1 makes "HintsTab" calling HintsButton, the "HintsHolder" placeholder
        // and a "ShopHintsText" label tracking the ItemType whose value is 1.
        for (int i = 0; i < tabs.Length; i++)
        {
            var tab = Button(tabs[i] + "Tab", shop.transform, tabClicks[i]).gameObject;
            shop.tabAnimators.Add(tab.AddComponent<Animator>());
            var tabEnabled = tab.AddComponent<CoinsTabEnabled>();
            tabEnabled.shopDialogMain = shop;
            tabEnabled.myIndex = i;
            // Holders start inactive.
            shop.holders.Add(Ui(tabs[i] + "Holder", shop.transform, false).gameObject);
            // The cast takes the enum value whose number equals the tab index, so the tab order
            // has to follow ItemType's numbering.
            Label<TrackInventoryBalance>(shop.transform, "Shop" + tabs[i] + "Text").itemType = (PurchasableItem.ItemType)i;
        }
        Button("ShopBackButton", shop.transform, shop.CloseShop);

        // holders[0] is the "CoinsHolder" made when i was 0; holders[1] and holders[2] below are
        // the Hints and Skips holders.
        var coins = shop.holders[0].AddComponent<ShopDialogCoins>();
        coins.contentCoins = Ui("CoinsContent", coins.transform);
        foreach (var item in coinPacks) Card<CoinsShopCard>(coins.contentCoins, item);
        // The video card is left out of inApps, so only the three paid packs reach the store;
        // watching a video gives 25 coins.
        Card<CoinsShopCard>(coins.contentCoins, Item("coins_video", PurchasableItem.ItemType.Coins, PurchasableItem.PurchaseType.ForVideo, 25));
        // Fill runs after the content and cards are in place, so it only adds placeholders for the
        // fields that are still empty.
        Fill(coins);
        var hints = shop.holders[1].AddComponent<ShopDialogHints>();
        hints.content = Ui("HintsContent", hints.transform);
        // Here the amount is 3 hints and the price is 75 coins; the video cards below pass no
        // price, so priceInCoins stays at 0.
        Card<HintsShopCard>(hints.content, Item("hints_3", PurchasableItem.ItemType.Hints, PurchasableItem.PurchaseType.ForCoins, 3, 75));
        Card<HintsShopCard>(hints.content, Item("hints_10", PurchasableItem.ItemType.Hints, PurchasableItem.PurchaseType.ForCoins, 10, 200));
        Card<HintsShopCard>(hints.content, Item("hints_video", PurchasableItem.ItemType.Hints, PurchasableItem.PurchaseType.ForVideo, 1));
        Fill(hints);
        var skips = shop.holders[2].AddComponent<ShopDialogSkips>();
        skips.content = Ui("SkipsContent", skips.transform);
        Card<SkipsShopCard>(skips.content, Item("skips_1", PurchasableItem.ItemType.Skips, PurchasableItem.PurchaseType.ForCoins, 1, 100));
        Card<SkipsShopCard>(skips.content, Item("skips_5", PurchasableItem.ItemType.Skips, PurchasableItem.PurchaseType.ForCoins, 5, 400));
        Card<SkipsShopCard>(skips.content, Item("skips_video", PurchasableItem.ItemType.Skips, PurchasableItem.PurchaseType.ForVideo, 1));
        Fill(skips);

        // The content of this dialog holds only an Image, not a dialog script; closing the dialog
        // reopens the Hints shop.
        var noCoins = Dialog<Image>(scene, DialogIDs.NoCoinsDialog, true, DialogIDs.HintsShopDialog);
        // Both buttons close the no-coins dialog: one leads on to the Coins shop, the other back
        // to the Hints shop.
        Button("GetCoinsButton", noCoins.transform, null, open: DialogIDs.CoinsShopDialog, close: DialogIDs.NoCoinsDialog);
        Button("NoCoinsCloseButton", noCoins.transform, null, open: DialogIDs.HintsShopDialog, close: DialogIDs.NoCoinsDialog);

        var purchased = Dialog<PurchaseRewardDialog>(scene, DialogIDs.SuccessfulPurchaseDialog, true);
        Fill(purchased);
        Button("CollectPurchaseButton", purchased.transform, purchased.CollectButton);

        // Shop buttons: the main menu's, the gameplay coin balance and the help panel's missing hint or skip buttons.
        var menu = Object.FindObjectOfType<MainMenuScreen>(true).transform;
        // ShopButton needs the ButtonAction that Button adds when open or close is given; the tab
        // is added after MainShopDialog in openDialogs.
        ShopButton(Button("MainMenuShopButton", menu, null, open: DialogIDs.MainShopDialog, close: DialogIDs.MainMenu), ButtonAction.ShopOpenedFrom.MainMenu, DialogIDs.CoinsShopDialog);
        // itemType is not set on this label, so it keeps whatever default the field has.
        Label<TrackInventoryBalance>(menu, "MainMenuCoinsText");
        var gameplay = Object.FindObjectOfType<GameplayScreen>(true);
        // The coin balance button was built with open: MainShopDialog, so it already has the
        // ButtonAction that ShopButton reads.
        ShopButton(gameplay.coinBalanceButton.GetComponent<Button>(), ButtonAction.ShopOpenedFrom.GamePlay, DialogIDs.CoinsShopDialog);
        Label<TrackInventoryBalance>(gameplay.coinBalanceButton.transform, "GameplayCoinsText");
        Label<TrackHintRefresh>(gameplay.transform, "GameplayHintsText");
        // The video is played with no item, only the skip-mini-game placement.
        gameplay.skipMiniGameVideoButton.AddComponent<Button>().onClick.AddListener(() => Ads.AdsManager.instance.PlayVideoForItem(null, AdPlacementSettings.Location.GamePlayScreenSkipMini));
        var help = Object.FindObjectOfType<HelpDialog>(true);
        // Index 5 is "SkipMiniGameButton" in the helpButtons order made when the help dialog is
        // built.
        help.helpButtons[5].GetComponent<Button>().onClick.AddListener(() => HintManager.instance.SkipMiniGameClicked());
        // Indices 2, 4 and 6 are HintMissingButton, SkipMissingButton and
        // SkipMiniGameMissingButton, each paired with the shop tab to open.
        foreach (var (index, tab) in new[] { (2, DialogIDs.HintsShopDialog), (4, DialogIDs.SkipsShopDialog), (6, DialogIDs.SkipsShopDialog) })
        {
            // These help buttons were made without open or close, so they need a ButtonAction
            // added here before ShopButton can fetch it.
            var action = help.helpButtons[index].AddComponent<ButtonAction>();
            action.closeDialogs.Add(DialogIDs.HelpDialog);
            action.openDialogs.Add(DialogIDs.MainShopDialog);
            ShopButton(help.helpButtons[index].GetComponent<Button>(), ButtonAction.ShopOpenedFrom.GamePlay, tab);
        }

        // The wheel: the main menu's wheel button, the wheel dialog with its bulbs, and the reward dialog.
        var spinButton = Button("WheelButton", menu, null, open: DialogIDs.SpinTheWheelDialog, close: DialogIDs.MainMenu).gameObject.AddComponent<MainSpinButton>();
        // Fill creates the timeObject placeholder that the next line adds the text to.
        Fill(spinButton);
        spinButton.timeObject.AddComponent<TextMeshProUGUI>();
        // The material is built from the built-in "Sprites/Default" shader.
        spinButton.imagesMaterial = new Material(Shader.Find("Sprites/Default"));

        // Closing the wheel dialog reopens the main menu.
        var wheelDialog = Dialog<Image>(scene, DialogIDs.SpinTheWheelDialog, true, DialogIDs.MainMenu);
        var controller = Object.FindObjectOfType<SpinTheWheelController>(true);
        controller.wheel = Ui("Wheel", wheelDialog.transform);
        // The four probabilities add up to 1.0, which is 0.4 + 0.25 + 0.2 + 0.15.
        controller.prizes = new List<RewardableItem> { Prize(RewardableItem.OneReward.ItemType.Coins, 50, 0.4f), Prize(RewardableItem.OneReward.ItemType.Hints, 1, 0.25f),
            Prize(RewardableItem.OneReward.ItemType.Coins, 150, 0.2f), Prize(RewardableItem.OneReward.ItemType.Skips, 1, 0.15f) };
        var lamps = Ui("Lamps", wheelDialog.transform).gameObject.AddComponent<LampsSpinTheWheel>();
        // This makes 31 bulbs with five lights each; only Light0 of each bulb starts active.
        for (int i = 0; i < 31; i++)
        {
            var bulb = Ui("Bulb" + i, lamps.transform);
            for (int j = 0; j < 5; j++) Ui("Light" + j, bulb, j == 0);
        }
        // The lambda reads SpinTheWheelController.instance on each click, not while the scene is
        // being built.
        Button("SpinButton", wheelDialog.transform, () => SpinTheWheelController.instance.SpinButtonClicked());
        Button("CloseWheelButton", wheelDialog.transform, null, open: DialogIDs.MainMenu, close: DialogIDs.SpinTheWheelDialog);

        var reward = Dialog<DailyorSpinRewardDialog>(scene, DialogIDs.SpinCollectRewardDialog, true);
        // Fill creates the rewardHolder placeholder that the icons are put under.
        Fill(reward);
        // Reuses the tab names, giving inactive CoinsIcon, HintsIcon and SkipsIcon objects.
        foreach (var icon in tabs) Ui(icon + "Icon", reward.rewardHolder, false);
        Button("CollectRewardButton", reward.transform, reward.CollectButton);
    }

    /// <summary>
    /// Builds a runtime item with no asset behind it. A priceInCoins of 0 is the default for
    /// real-money and video items.
    /// </summary>
    static PurchasableItem Item(string id, PurchasableItem.ItemType type, PurchasableItem.PurchaseType purchaseType, int amount, int priceInCoins = 0)
    {
        var item = ScriptableObject.CreateInstance<PurchasableItem>();
        // The id serves as the asset name, the remote config id and the in-app purchase key.
        item.name = item.remoteConfigId = item.inAppPurchaseKey = id;
        item.itemType = type;
        item.purchaseType = purchaseType;
        item.amount = amount;
        item.priceInCoins = priceInCoins;
        return item;
    }

    /// <summary>
    /// Each prize holds exactly one reward. For example, (Coins, 150) is named "spin_Coins_150".
    /// </summary>
    static RewardableItem Prize(RewardableItem.OneReward.ItemType type, int amount, float probability)
    {
        var prize = ScriptableObject.CreateInstance<RewardableItem>();
        prize.name = prize.remoteConfigId = "spin_" + type + "_" + amount;
        prize.probability = probability;
        prize.rewards = new List<RewardableItem.OneReward> { new RewardableItem.OneReward { itemType = type, amount = amount } };
        return prize;
    }

    // A shop card: a button with the card script for its item (Hints and Skips cards join their button themselves).
    static T Card<T>(Transform parent, PurchasableItem item) where T : Component
    {
        // The button gets no listener here; coin cards get one further down.
        var button = Button(item.name + "Card", parent, null);
        var card = button.gameObject.AddComponent<T>();
        // Set goes through reflection, so this works even when the field is non-public, and it
        // throws if no such field exists.
        Set(card, "purchasableItem", item);
        // Fill runs after purchasableItem is set, so that field is kept, because Fill skips fields
        // that already hold a live object.
        Fill(card);
        var title = ScriptableObject.CreateInstance<ScriptableText>();
        // The key is the item type's name, which matches the strings that Build registers for each
        // language, such as "Coins".
        title.key = item.itemType.ToString();
        // This is set after Fill, so it replaces any blank instance that Fill created for this
        // field.
        Set(card, "cardTitle", title);
        if (card is CoinsShopCard coinsCard)
        {
            // The ribbons are kept in the order BestValue, Free, SpecialOffer, and all start
            // inactive.
            coinsCard.ribbons = new List<GameObject> { Ui("BestValue", card.transform, false).gameObject, Ui("Free", card.transform, false).gameObject, Ui("SpecialOffer", card.transform, false).gameObject };
            button.onClick.AddListener(coinsCard.CardClicked);
        }
        return card;
    }

    static T Label<T>(Transform parent, string name) where T : Component
    {
        // The text component is added before T, so it is already on the object when T is added.
        var text = Ui(name, parent).gameObject;
        text.AddComponent<TextMeshProUGUI>();
        return text.AddComponent<T>();
    }

    // A button that opens the shop on a tab and remembers where it was opened from.
    static void ShopButton(Button button, ButtonAction.ShopOpenedFrom from, DialogIDs tab)
    {
        // This needs a ButtonAction on the button; without one, action is null and the next line
        // throws. The tab is added after any dialogs already in openDialogs.
        var action = button.GetComponent<ButtonAction>();
        action.opensShop = true;
        action.shopOpenedFrom = from;
        action.openDialogs.Add(tab);
    }
}
