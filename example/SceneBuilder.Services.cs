// The main menu's extras (achievements with their rows, the wardrobe, wallpapers, rate the app), the achievement
// toast and indicators, the main-menu cat, the tutorial dialog with the character's speech bubble, and the game services.
using System.Collections.Generic;
using System.Linq;
using GameServices;
using SELDELOR.Achievements;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Achi = SELDELOR.Achievements.AchievementsManager;

public static partial class SceneBuilder
{
    /// <summary>
    /// Three skin names in a fixed order. The wardrobe tabs and the attachment loop go through them
    /// in this order, and skinLevelUnlock also has three entries.
    /// </summary>
    public static readonly string[] SkinNames = { "standard", "teen", "clown" };

    /// <summary>
    /// Adds the extras and their panels to the main menu, then the achievements, wardrobe,
    /// wallpapers, cat, tutorial and game services objects. Existing components are found with
    /// FindObjectOfType(true); new ones come from the Ui, Button, Dialog and Add helpers.
    /// </summary>
    static partial void BuildServices(GameScene scene)
    {
        var menu = Object.FindObjectOfType<MainMenuScreen>(true).transform;

        // The extras menu: each panel is opened by its button and closed by its own close button.
        var extras = Ui("ExtrasPanel", menu, false);
        var extrasButton = Button("ExtrasButton", menu, () => extras.gameObject.SetActive(true)).transform;
        Button("CloseExtrasButton", extras, () => extras.gameObject.SetActive(false));
        // A local helper that makes a hidden panel, an opener button in the extras panel and a
        // close button inside the new panel. It returns the panel and hands back the opener
        // through the out parameter.
        RectTransform Panel(string name, out GameObject open)
        {
            var panel = Ui(name + "Panel", extras, false);
            open = Button(name + "Button", extras, () => panel.gameObject.SetActive(true)).gameObject;
            Button("Close" + name + "Button", panel, () => panel.gameObject.SetActive(false));
            return panel;
        }

        // Achievements: the rows (AchievementController), the indicators on the menu buttons and the in-game toast.
        var achievements = Panel("Achievements", out var achievementsButton);
        achievements.gameObject.AddComponent<AchievementDialog>();
        var manager = Object.FindObjectOfType<AchievementsManager>(true);
        // Two hidden indicators, one on the achievements button and one on the extras button that
        // leads to it.
        manager.achievementIconIndicator = Ui("AchievementIndicator", achievementsButton.transform, false).gameObject;
        manager.achievementIconIndicatorExtras = Ui("AchievementIndicator", extrasButton, false).gameObject;
        // The gameplay toast gets an Animator and starts hidden.
        var toast = Object.FindObjectOfType<AchievementsGameplay>(true).achievementGameplay;
        toast.AddComponent<Animator>();
        toast.SetActive(false);
        var rows = Ui("Rows", achievements).gameObject.AddComponent<VerticalLayoutGroup>().transform;
        // Each tuple holds the save id, the type, the total count, the condition, the condition's
        // number and the coin reward. For example, "speedy" has a total of 1, condition
        // CompleteLevelMaxSeconds with 60, and a reward of 50.
        foreach (var (id, type, total, condition, stat, coins) in new[] {
                     ("click_around", Achi.AchievementType.ClickAnywhere, 10, Achi.AchievementCondition.None, 0, 20),
                     ("say_hello", Achi.AchievementType.CharacterInteraction, 5, Achi.AchievementCondition.None, 0, 20),
                     ("missclicks", Achi.AchievementType.TriggerMissclickAnimation, 30, Achi.AchievementCondition.None, 0, 20),
                     ("any_action", Achi.AchievementType.AnyAction, 100, Achi.AchievementCondition.None, 0, 30),
                     ("use_items", Achi.AchievementType.UseItem, 25, Achi.AchievementCondition.None, 0, 30),
                     ("use_hints", Achi.AchievementType.UseHint, 3, Achi.AchievementCondition.None, 0, 30),
                     ("minigames", Achi.AchievementType.MinigameCompleted, 5, Achi.AchievementCondition.None, 0, 50),
                     ("monsters", Achi.AchievementType.MonsterInteraction, 5, Achi.AchievementCondition.None, 0, 30),
                     ("time_out", Achi.AchievementType.LevelFailed, 1, Achi.AchievementCondition.None, 0, 10),
                     ("rooms", Achi.AchievementType.AnyAction, 3, Achi.AchievementCondition.CompleteLevel, 0, 50),
                     ("no_missclick", Achi.AchievementType.AnyAction, 1, Achi.AchievementCondition.CompleteLevelMaxMissClicks, 0, 50),
                     ("speedy", Achi.AchievementType.AnyAction, 1, Achi.AchievementCondition.CompleteLevelMaxSeconds, 60, 50),
                     ("time_to_spare", Achi.AchievementType.AnyAction, 1, Achi.AchievementCondition.CompleteLevelMinSecondsLeft, 120, 50),
                     ("again", Achi.AchievementType.AnyAction, 1, Achi.AchievementCondition.CompleteSameLevelTimes, 2, 20) })
        {
            var row = Ui("Achievement_" + id, rows).gameObject.AddComponent<AchievementController>();
            // Fields are set by their names, so each string must match a field of
            // AchievementController. The graphics and completed lists are one-element arrays.
            foreach (var (field, value) in new (string, object)[] { ("m_saveId", id), ("m_type", type), ("m_totalStat", total), ("m_conditionType", condition),
                         ("m_conditionStat", stat), ("m_coinsReward", coins), ("m_progressColor", Color.gray), ("m_completedColor", Color.yellow),
                         ("m_achiGraphics", new[] { Ui("Frame", row.transform).gameObject.AddComponent<Image>() }),
                         ("m_progressFillBar", Ui("ProgressBar", row.transform).gameObject.AddComponent<Image>()),
                         ("m_progressText", Ui("ProgressText", row.transform).gameObject.AddComponent<TextMeshProUGUI>()),
                         ("m_collectReward", Button("Collect_" + id, row.transform, null)),
                         ("m_activeOnCompleted", new[] { Ui("CompletedMark", row.transform, false).gameObject }) })
                Set(row, field, value);
            // The collect button is found again by the name it got above and hidden.
            row.transform.Find("Collect_" + id).gameObject.SetActive(false);
        }

        // Wardrobe: the skins of the player character (clothes, hair, slippers) in tabs of toggles; skins unlock by completed levels.
        var pc = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        pc.name = "pc_SkeletonData";
        foreach (var (name, duration) in new[] { ("pc_idle", 2f), ("pc_click", 0.86f), ("pc_yawn", 3.333f), ("pc_walk", 1f), ("pc_get_in_bed", 2f) })
            pc.animations.Add(new SkeletonDataAsset.AnimationInfo { name = name, duration = duration });
        pc.events.Add(new SkeletonDataAsset.EventKey { animation = "pc_walk", time = 0.25f, name = "footstep" });
        pc.events.Add(new SkeletonDataAsset.EventKey { animation = "pc_walk", time = 0.75f, name = "footstep2" });
        foreach (var slot in new[] { "body", "legs", "hair", "hat", "slippers" })
        {
            pc.slots.Add(new SkeletonDataAsset.SlotInfo { name = slot, attachment = slot });
            foreach (var skin in SkinNames)
                if ((slot != "legs" || skin != "standard") && (slot != "hat" || skin == "clown"))
                    pc.attachments.Add(new SkeletonDataAsset.SkinAttachment { skin = skin, slot = slot, attachment = slot });
        }

        var wardrobe = Panel("Wardrobe", out var wardrobeButton);
        // The opener from Panel and the close button, found by the name Panel gave it ("Close" +
        // "Wardrobe" + "Button"), get the wardrobe's open and close actions.
        wardrobeButton.AddComponent<ButtonAction>().buttonType = ButtonAction.ButtonType.Open_Wardrobe;
        wardrobe.Find("CloseWardrobeButton").gameObject.AddComponent<ButtonAction>().buttonType = ButtonAction.ButtonType.Close_Wardrobe;
        wardrobe.gameObject.AddComponent<SkinsDialog>();
        var tabs = wardrobe.gameObject.AddComponent<ChooseSkinDialog>();
        var skins = Add<SkinMnager>("SkinMnager");
        skins.uiCharacter = Ui("UiCharacter", wardrobe).gameObject.AddComponent<SkeletonGraphic>();
        skins.uiCharacter.skeletonDataAsset = pc;
        skins.uiCharacter.startingAnimation = "pc_idle";
        skins.uiCharacter.startingLoop = true;
        // One unlock value per skin in SkinNames order: 0, 1 and 3.
        skins.skinLevelUnlock = new[] { 0, 1, 3 };
        skins.newSkinUnlocked = Ui("NewSkinIndicator", wardrobeButton.transform, false).gameObject;
        Set(skins, "m_defaultSkinName", "standard");
        // Each slot list holds one entry, and its attachment name is the slot name. This matches
        // the attachments added to the skeleton asset above.
        SkinMnager.SlotsAttachement[] Slots(string slot) => new[] { new SkinMnager.SlotsAttachement { slot = slot, attachement = slot } };
        skins.clothesSlotsAttachment = Slots("body");
        skins.legsSlotsAttachment = Slots("legs");
        skins.hairsSlotsAttachment = Slots("hair");
        skins.extrasSlotsAttachment = Slots("hat");
        skins.slippersSlotsAttachment = Slots("slippers");
        // Makes a tab button whose "Selected" marker and selection panel are active only for the
        // starting tab. The panel holds one toggle per skin in a single ToggleGroup. Every toggle
        // starts non-interactable, with a hidden tooltip and a visible locker.
        List<SkinMnager.WardrobeAttachment> Tab(string name, out Button tab, out GameObject selection, bool active)
        {
            tab = Button(name + "Tab", wardrobe, null);
            Ui("Selected", tab.transform, active);
            selection = Ui(name + "Selection", wardrobe, active).gameObject;
            var group = selection.AddComponent<ToggleGroup>();
            var list = new List<SkinMnager.WardrobeAttachment>();
            foreach (var skin in SkinNames)
            {
                var go = Ui(name + "_" + skin, selection.transform).gameObject;
                go.AddComponent<Image>();
                var toggle = go.AddComponent<Toggle>();
                toggle.group = group;
                toggle.interactable = false;
                Set(go.AddComponent<ToggleSkin>(), "dialog", Ui("LockedTooltip", go.transform, false).gameObject);
                list.Add(new SkinMnager.WardrobeAttachment { toggle = toggle, skin = skin, locker = Ui("Locker", go.transform).gameObject });
            }
            return list;
        }
        // Clothes is the tab that starts open; hair and slippers start hidden.
        skins.clothes = Tab("Clothes", out tabs.clothesButton, out tabs.clothesSelection, true);
        skins.hairs = Tab("Hair", out tabs.hairButton, out tabs.hairSelection, false);
        skins.slippers = Tab("Slippers", out tabs.slippersButton, out tabs.slippersSelection, false);

        // Wallpapers: a button each chooses one and shows it; save writes its image.
        var wallpapers = Panel("Wallpapers", out _);
        var choose = wallpapers.gameObject.AddComponent<ChooseWallpaper>();
        var view = Ui("WallpaperView", wallpapers, false).gameObject.AddComponent<SingleWallpaper>();
        view.wallpapers = new List<GameObject>();
        view.wallPapersToDownload = new Sprite[3];
        for (int i = 0; i < 3; i++)
        {
            // Copied so that each wallpaper button's lambda keeps its own index, from 0 to 2.
            int index = i;
            view.wallpapers.Add(Ui("WallpaperImage" + (i + 1), view.transform).gameObject);
            var texture = new Texture2D(16, 9);
            // Each download sprite covers the whole 16 by 9 texture and has a centred pivot.
            view.wallPapersToDownload[i] = Sprite.Create(texture, new Rect(0, 0, 16, 9), new Vector2(0.5f, 0.5f));
            // A wallpaper button first activates its wallpaper and then shows the view.
            Button("Wallpaper" + (i + 1), wallpapers, () => { choose.ActivateWallpaper(index); view.gameObject.SetActive(true); });
        }
        Button("SaveWallpaperButton", view.transform, view.SaveToDisk);
        Button("CloseWallpaperButton", view.transform, () => view.gameObject.SetActive(false));

        // The rate button in the extras panel calls RateFunct on the app review object that Add
        // creates.
        Button("RateButton", extras, Add<GPlayAppReview>("GPlayAppReview").RateFunct);

        // The main-menu cat: a click plays its animation; its Animator's "AnimationIndex" picks the idle, sleep and reactions.
        var cat = Button("Cat", menu, null);
        var catController = cat.gameObject.AddComponent<CatController>();
        catController.catAnimator = cat.gameObject.AddComponent<Animator>();
        // The cat's click reaches CatClicked through a runtime listener on its Button.
        cat.onClick.AddListener(catController.CatClicked);

        // The tutorial dialog (also the story's): the step's text in its window, the cutout, the hand and the targets over the UI.
        var tutorial = Dialog<BG_TutorialDialog>(scene, DialogIDs.TutorialDialog, false);
        tutorial.tutorialWindow = Ui("TutorialWindow", tutorial.transform).gameObject;
        tutorial.tutorialText = Ui("TutorialText", tutorial.tutorialWindow.transform).gameObject.AddComponent<TextMeshProUGUI>();
        tutorial.tutorialButton = Button("TutorialButton", tutorial.transform, tutorial.FinishTutorial);
        // Both the tutorial button and the tap-to-continue button call FinishTutorial; the
        // tap-to-continue one starts hidden.
        tutorial.tutorialButton_tap_to_continue = Button("TapToContinueButton", tutorial.transform, tutorial.FinishTutorial);
        tutorial.tutorialButton_tap_to_continue.gameObject.SetActive(false);
        tutorial.tutorialTargets = new List<TutorialTargetObject>();
        foreach (var (name, x, y) in new[] { ("HelpButtonTarget", 860f, 440f), ("AssetBarTarget", 860f, 0f), ("SettingsButtonTarget", -860f, 440f), ("ZZCloseButton", 860f, 300f), ("ScreenCenter", 0f, 0f) })
        {
            var target = Ui(name, tutorial.transform);
            target.localPosition = new Vector3(x, y, 0);
            tutorial.tutorialTargets.Add(new TutorialTargetObject { targetId = tutorial.tutorialTargets.Count, targetObject = target.gameObject });
        }
        tutorial.tutorialTargets[3].targetObject.AddComponent<BG_ZZCloseButton>();
        Fill(tutorial);
        // The cutout is hidden right after Fill, so tutorial.cutout must be set by this point.
        tutorial.cutout.SetActive(false);

        var character = Ui("CharacterDialog", tutorial.transform).gameObject.AddComponent<CharacterDialog>();
        character.characterExpression = Ui("Expressions", character.transform).gameObject.AddComponent<GirlExpressions>();
        character.characterExpression.content = Ui("Faces", character.characterExpression.transform).gameObject;
        // Four face images sit under the expressions' content object.
        foreach (var face in new[] { "neutral", "smile", "sad", "surprised" }) Ui(face, character.characterExpression.content.transform).gameObject.AddComponent<Image>();
        var bubble = Ui("SpeechBubble", character.transform, false);
        bubble.gameObject.AddComponent<SpeechBubbleWidth>();
        character.dialogText = bubble.gameObject.AddComponent<DialogText>();
        character.dialogText.dialogText = Ui("SpeechText", bubble).gameObject.AddComponent<TextMeshProUGUI>();
        // One object per name, GirlSpine then CatSpine; each gets a SkeletonGraphic below.
        character.spineAnims = new[] { "GirlSpine", "CatSpine" }.Select(n => Ui(n, character.transform).gameObject).ToArray();
        foreach (var spine in character.spineAnims) spine.AddComponent<SkeletonGraphic>();

        // Game services: the platform achievements (assets: their fields first, then OnEnable loads their saved progress) and
        // the Apple and Google controllers.
        var services = Add<GameServicesController>("GameServices");
        services.achievements = new List<SingleAchievement>();
        foreach (var (name, type, steps, minutes) in new[] {
                     (SingleAchievement.AchievementName.TUTORIAL_COMPLETED, SingleAchievement.AchievementType.TUTORIAL_COMPLETED, 1, 0),
                     (SingleAchievement.AchievementName.USE_HINT_3_TIMES, SingleAchievement.AchievementType.USE_HINT_X_TIMES, 3, 0),
                     (SingleAchievement.AchievementName.USE_SKIP_1_TIME, SingleAchievement.AchievementType.USE_SKIP_X_TIMES, 1, 0),
                     (SingleAchievement.AchievementName.WATCH_5_REWARDED_VIDEOS, SingleAchievement.AchievementType.WATCH_VIDEO_X_TIMES, 5, 0),
                     (SingleAchievement.AchievementName.COMPLETE_10_LEVELS, SingleAchievement.AchievementType.COMPLETE_X_LEVELS, 10, 0),
                     (SingleAchievement.AchievementName.COMPLETE_ALL_LEVELS, SingleAchievement.AchievementType.COMPLETE_ALL_LEVELS, 1, 0),
                     (SingleAchievement.AchievementName.FINISH_3_LEVELS_IN_10_MINUTES, SingleAchievement.AchievementType.FINISH_X_LEVELS_IN_Y_MINUTES, 3, 10),
                     (SingleAchievement.AchievementName.FINISH_10_MINIGAMES, SingleAchievement.AchievementType.FINISH_X_MINIGAMES, 10, 0),
                     (SingleAchievement.AchievementName.COLLECT_50_ITEMS, SingleAchievement.AchievementType.COLLECT_X_ITEMS, 50, 0) })
        {
            var asset = ScriptableObject.CreateInstance<SingleAchievement>();
            asset.name = name.ToString();
            asset.achievementName = name;
            asset.achievementType = type;
            // Every type but TUTORIAL_COMPLETED and COMPLETE_ALL_LEVELS is incremental. For
            // example, USE_HINT_3_TIMES is incremental with 3 steps, while TUTORIAL_COMPLETED is a
            // single step.
            asset.isIncremental = type != SingleAchievement.AchievementType.TUTORIAL_COMPLETED && type != SingleAchievement.AchievementType.COMPLETE_ALL_LEVELS;
            asset.steps = steps;
            asset.stepsCompleted = 0;
            asset.achievementDone = false;
            asset.numberOfMinutes = minutes;
            // The three store ids are the enum name in lower case; for example, COLLECT_50_ITEMS
            // gives "collect_50_items".
            asset.googleAchId = asset.appleAchId = asset.steamAchId = name.ToString().ToLowerInvariant();
            // Object.Instantiate makes a copy, so the list holds clones of the assets set up
            // above, not the assets themselves.
            services.achievements.Add(Object.Instantiate(asset));
        }
        services.gameObject.AddComponent<CustomAppleGameCenterController>();
        services.gameObject.AddComponent<CustomGoogleGameCenterController>();

        // Analytics, notifications and cross-promo: empty in the game's code, present as the scene held them.
        foreach (var type in new[] { typeof(FacebookController), typeof(FlurryStart), typeof(SoomlaController), typeof(NotificationController), typeof(CrossPromoController) })
            Obj(type.Name).AddComponent(type);
    }
}
