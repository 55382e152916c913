// Level flow: the level-done, level-lost, all-levels-completed and choose-level dialogs, the
// level analytics on the buttons, the gameplay timer's levels, the per-room HUD widgets and the finish-level cleanup.
using System.Collections.Generic;
using Economy.Rewards;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    /// <summary>
    /// Wires the level's flow onto the scene's existing components and builds the end-of-level and
    /// level choice dialogs with the Dialog and Button helpers. The last step turns a level tile
    /// into the template that the choose-level dialog copies.
    /// </summary>
    static partial void BuildLevelFlow(GameScene scene)
    {
        var levelOrder = Object.FindObjectOfType<LevelOrder>(true);

        Add<LoadAtlas>("LoadAtlas");

        // The internet check asks this machine, not an outside address (a closed port: no internet).
        Set(Object.FindObjectOfType<AssetManagementController>(true), "testAddress", "http://127.0.0.1:9/");

        // Analytics and the timer of the level: Play starts the active level.
        var mainMenu = Object.FindObjectOfType<MainMenuScreen>(true);
        // Flags the Play button so that its Bg_EventButtonListener reports a level start.
        mainMenu.playButton.gameObject.AddComponent<Bg_EventButtonListener>().start = true;
        Button("LevelsButton", mainMenu.transform, null, open: DialogIDs.ChooseLevel);
        // Looks through the gameplay settings dialog, inactive children included, and adds a leave
        // listener only to a HomeButton that has none yet. A HomeButton that BuildDialogs already
        // flagged is skipped, so a leave is not reported twice.
        foreach (var button in scene.dialogs[DialogIDs.SettingsGameplay].GetComponentsInChildren<Button>(true))
            if (button.name == "HomeButton" && !button.GetComponent<Bg_EventButtonListener>())
                button.gameObject.AddComponent<Bg_EventButtonListener>().leave = true;
        var gameplay = Object.FindObjectOfType<GameplayScreen>(true);
        Button("NextLevelButton", gameplay.transform, levelOrder.NextLevel);
        Button("PreviousLevelButton", gameplay.transform, levelOrder.PreviousLevel);

        var timer = Object.FindObjectOfType<Bg_GameplayTimer>(true);
        timer.startTimerColor = Color.white;
        timer.endTimerColor = Color.red;
        // Replaces each timer level with a new one that starts at 180, keeping the number of
        // levels. An empty list stays empty.
        for (int i = 0; i < timer.timerLvls.Count; i++) timer.timerLvls[i] = new Bg_GameplayTimer.TimeLvl { timerStartingValues = 180 };

        var hud = Object.FindObjectOfType<UiElementsForLvl>(true);
        // Three heat objects start hidden and three particle systems start active, all under the
        // Room_03_01 widget. Index i of heats matches index i of heatsParticle.
        hud.heats = new GameObject[3];
        hud.heatsParticle = new ParticleSystem[3];
        for (int i = 0; i < 3; i++)
        {
            hud.heats[i] = Ui("Heat" + i, hud.uiElement_Room_03_01.transform, false).gameObject;
            hud.heatsParticle[i] = Ui("HeatParticle" + i, hud.uiElement_Room_03_01.transform).gameObject.AddComponent<ParticleSystem>();
        }
        // All three room widgets start hidden, and so does the timer text, until a level shows the
        // one it needs.
        foreach (var widget in new[] { hud.uiElement_Room_03_01, hud.uiElement_Room_06_04, hud.uiElement_Room_12_01 }) widget.SetActive(false);
        hud.timer = timer.timerText.gameObject;
        hud.timer.SetActive(false);

        // The finish-level cleanup runs on the level's finish or skip (a reaction outside the level: its listener adds it).
        var finish = Object.FindObjectOfType<Bg_FinishLevelEvents>(true);
        // The cleanup reaction lives on the finish object. AddReactionObjectListener is added next
        // to it so that the reaction gets registered.
        var cleanup = finish.gameObject.AddComponent<ReactionObject>();
        finish.gameObject.AddComponent<AddReactionObjectListener>();
        foreach (var id in new[] { "Finish level", "Level Skipped" })
        {
            // Each id gets its own UnityEvent, so "Finish level" and "Level Skipped" both end with
            // StopTimerAndTroubles.
            var reaction = new ReactionObject.ReactionEvent { reactionId = id, reactionType = ReactionObject.ReactionType.Event, multiEvent = new UnityEvent() };
            reaction.multiEvent.AddListener(finish.StopTimerAndTroubles);
            cleanup.reactionEvents.Add(reaction);
        }

        // Level done: the title, the reward and the buttons; next and continue start the next level.
        var done = Dialog<LevelDoneDialog>(scene, DialogIDs.LevelDone, true);
        // Both the with-ad and without-ad versions start hidden, and each version has its own
        // reward text.
        done.dialogWithAd = Ui("WithAd", done.transform, false).gameObject;
        done.dialogWhithoutAd = Ui("WithoutAd", done.transform, false).gameObject;
        done.levelDoneTextMeshPro = Ui("LevelDoneText", done.transform).gameObject.AddComponent<TextMeshProUGUI>();
        done.levelSkippedTextMeshPro = Ui("LevelSkippedText", done.transform).gameObject.AddComponent<TextMeshProUGUI>();
        done.rewardTextMeshPro = Ui("RewardText", done.dialogWithAd.transform).gameObject.AddComponent<TextMeshProUGUI>();
        // The name "LevelDoneText" is used twice, under different parents, so a search for it by
        // name must start from the right parent.
        done.levelDoneTextMeshProWithoutAd = Ui("LevelDoneText", done.dialogWhithoutAd.transform).gameObject.AddComponent<TextMeshProUGUI>();
        done.rewardTextMeshProWithoutAd = Ui("RewardText", done.dialogWhithoutAd.transform).gameObject.AddComponent<TextMeshProUGUI>();
        done.catSpineAnim = Ui("CatSpine", Ui("Cat", done.transform)).gameObject.AddComponent<SkeletonGraphic>();
        done.playNextBtn = Button("PlayNextButton", done.transform, null);
        done.contunueBtn = Button("ContinueButton", done.transform, null);
        done.extrasBtn = Button("DoubleRewardButton", done.transform, null);
        done.homeBtn = Button("LevelDoneHomeButton", done.transform, null);
        // Only Play Next and Continue report a win. The double-reward and home buttons carry no
        // listener.
        done.playNextBtn.gameObject.AddComponent<Bg_EventButtonListener>().win = true;
        done.contunueBtn.gameObject.AddComponent<Bg_EventButtonListener>().win = true;
        // A finished level rewards 25 coins and a skipped one rewards 10.
        done.rewardItem = Reward(25);
        done.rewardItemSkipped = Reward(10);
        Fill(done);

        // Level lost: restart the level or leave it.
        var lost = Dialog<LevelLostDialog>(scene, DialogIDs.LevelLost, true);
        // Restart reports a restart. Home closes the lost dialog and reports leaving the level.
        Button("LevelLostRestartButton", lost.transform, lost.RestartButton).gameObject.AddComponent<Bg_EventButtonListener>().restart = true;
        Button("LevelLostHomeButton", lost.transform, lost.HomeButtonClicked, close: DialogIDs.LevelLost).gameObject.AddComponent<Bg_EventButtonListener>().leave = true;

        var allDone = Dialog<Image>(scene, DialogIDs.AllLevelsCompletedDialog, true);
        // Play Again calls LoadFinalLevelAgain and also closes this dialog and opens the main
        // menu.
        Button("PlayAgainButton", allDone.transform, levelOrder.LoadFinalLevelAgain, open: DialogIDs.MainMenu, close: DialogIDs.AllLevelsCompletedDialog);
        Button("AllLevelsHomeButton", allDone.transform, null, open: DialogIDs.MainMenu, close: DialogIDs.AllLevelsCompletedDialog);

        // Choose level: a grid of level tiles in a horizontal scroll view with arrows.
        var choose = Dialog<ChooseLevelDialog>(scene, DialogIDs.ChooseLevel, true);
        var scroll = Ui("Scroll", choose.transform).gameObject.AddComponent<ScrollRect>();
        scroll.content = Ui("Levels", scroll.transform);
        scroll.content.gameObject.AddComponent<GridLayoutGroup>();
        scroll.horizontalScrollbar = Ui("Scrollbar", choose.transform).gameObject.AddComponent<Scrollbar>();
        choose.buttonsHolder = scroll.content;
        choose.parentObject = scroll.content.gameObject;
        // Target and scrollBar both point to the horizontal scrollbar of the level grid.
        choose.Target = choose.scrollBar = scroll.horizontalScrollbar;
        choose.selectedLelvel = Ui("SelectedLevel", choose.transform).gameObject.AddComponent<TextMeshProUGUI>();
        var arrows = scroll.gameObject.AddComponent<ScrollControllChooseLevel>();
        arrows.leftArrow = Button("LeftArrow", choose.transform, null).gameObject;
        arrows.rightArrow = Button("RightArrow", choose.transform, null).gameObject;
        Button("CloseChooseLevelButton", choose.transform, null, close: DialogIDs.ChooseLevel);

        var tile = Button("LevelTile", null, null);
        var tileButton = tile.gameObject.AddComponent<ChooseLevelButton>();
        // The state objects start hidden and are added to buttonStates in the order Locked,
        // Completed, Skipped, Active, so index 0 is Locked.
        foreach (var state in new[] { "Locked", "Completed", "Skipped", "Active" })
        {
            var stateObject = Ui(state, tile.transform, false).gameObject;
            stateObject.AddComponent<Animator>();
            tileButton.buttonStates.Add(stateObject);
        }
        var worlds = Ui("Worlds", tile.transform);
        // One Image per SingleLevel.Worlds name, all under the one "Worlds" holder.
        foreach (var world in System.Enum.GetNames(typeof(SingleLevel.Worlds))) Ui(world, worlds).gameObject.AddComponent<Image>();
        tileButton.worldsImageHolders.Add(worlds);
        tileButton.levelTexts.Add(Ui("LevelNumber", tile.transform).gameObject.AddComponent<TextMeshProUGUI>());
        tile.gameObject.AddComponent<Bg_EventButtonListener>().start = true;
        choose.levelButtonTemplate = Host.MakePrefab(tile.gameObject);
    }

    /// <summary>
    /// Makes a reward asset that holds a single coin entry. For example, Reward(25) gives one
    /// OneReward with itemType Coins and amount 25.
    /// </summary>
    static RewardableItem Reward(int coins)
    {
        var item = ScriptableObject.CreateInstance<RewardableItem>();
        item.rewards = new List<RewardableItem.OneReward> { new RewardableItem.OneReward { itemType = RewardableItem.OneReward.ItemType.Coins, amount = coins } };
        return item;
    }
}
