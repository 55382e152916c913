// Builds the game's main scene in code, as the Unity scene would hold it: the camera, the managers, the dialogs
// with their DialogInstance and script, and the levels list. Art is a blank placeholder. The tests build the same scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Economy;
using Economy.Inventory;
using Interfaces;
using Interfaces.Interactable;
using Interfaces.Tasks;
using SELDELOR.Achievements;
using SELDELOR.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the handles to the built scene that the caller uses afterwards.
/// </summary>
public class GameScene
{
    public Camera camera;
    public List<SingleLevel> levels = new List<SingleLevel>();
    /// <summary>
    /// Dialog fills this map; building a second dialog with the same id replaces the earlier entry.
    /// </summary>
    public Dictionary<DialogIDs, DialogInstance> dialogs = new Dictionary<DialogIDs, DialogInstance>();
    public Transform canvas;

    /// <summary>
    /// Reads UIManager.instance, so it only works once that instance exists.
    /// </summary>
    public bool IsOpen(DialogIDs id) => UIManager.instance.openedDialogs.Contains(id);
}

public static partial class SceneBuilder
{
    /// <summary>
    /// The number of names sets how many levels, timer entries and trouble entries are built.
    /// </summary>
    public static readonly string[] LevelNames = { "Room_01_01", "Room_01_02", "Room_01_03" };
    /// <summary>
    /// Set and Fill add DeclaredOnly and walk the base types one at a time, so they also reach
    /// private fields declared on base classes.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static GameScene Build()
    {
        // In the loop below, title i is stored under the name of the ItemType whose value is i,
        // for each of the three locales.
        var scene = new GameScene();
        // The shop cards' titles, keyed by their item type, in each language.
        foreach (var (code, titles) in new[] { ("en", new[] { "Coins", "Hints", "Skips" }), ("de", new[] { "Münzen", "Hinweise", "Überspringen" }), ("ar", new[] { "عملات", "تلميحات", "تخطي" }) })
            for (int i = 0; i < titles.Length; i++) LocalizationSettings.AddString(code, ((Economy.Items.PurchasableItem.ItemType)i).ToString(), titles[i]);
        // Every object in the scene is created between this call and Host.EndScene.
        Host.BeginScene();

        var cam = Obj("Main Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.orthographicSize = 5.4f;
        // At z = -10 the camera sits in front of the canvas objects at z = 0 and the background at
        // z = 10.
        cam.transform.position = new Vector3(0, 0, -10);
        scene.camera = cam;
        var staticCam = Obj("StaticCamera").AddComponent<Camera>();
        Obj("EventSystem").AddComponent<EventSystem>();
        Obj("Assets");

        // The canvas has no parent, so it is a scene root.
        var canvas = Ui("Canvas", null);
        canvas.gameObject.AddComponent<Canvas>().worldCamera = cam;
        scene.canvas = canvas;

        // Managers
        var input = Add<InputManager>("InputManager");
        input.staticCamera = staticCam;
        // The blocker starts inactive.
        input.UI_blocker = Ui("UI_blocker", canvas, false).gameObject;
        input.clickParticle = Ui("ClickParticle", canvas).gameObject.AddComponent<Coffee.UIExtensions.UIParticle>();

        var ui = Add<UIManager>("UIManager");
        ui.gameplayBlocker = Ui("GameplayBlocker", canvas, false).gameObject;
        ui.introObject = Ui("Intro", canvas, false).gameObject;
        ui.IntroCanvas = Ui("IntroCanvas", canvas, false).gameObject;
        ui.middlePanel = Ui("MiddlePanel", canvas);
        ui.mainPanelAssetBar = Ui("MainPanelAssetBar", canvas);
        ui.playModePanel = Ui("PlayModePanel", canvas);

        // The level: its content holders sit under the InteractionController, which sets up the interactables in them.
        var interaction = Add<InteractionController>("InteractionController");
        interaction.interactionCamera = cam;
        interaction.staticCamera = staticCam;
        var levelManager = Add<LevelManager>("LevelManager");
        // Each of the five holders becomes a child of the InteractionController and is added to
        // levelManager.holders in this order.
        foreach (var type in new[] { AddressablesHolder.AddressableType.Environment, AddressablesHolder.AddressableType.InteractableAssets,
                     AddressablesHolder.AddressableType.ZoomZoneAssets, AddressablesHolder.AddressableType.AssetBarAssets, AddressablesHolder.AddressableType.ActionListeners })
        {
            var holder = Obj(type + "Holder", interaction.transform).AddComponent<AddressablesHolder>();
            holder.type = type;
            levelManager.holders.Add(holder);
        }

        var levelOrder = Add<LevelOrder>("LevelOrder");
        levelOrder.levelManager = levelManager;
        levelOrder.levelText = Ui("LevelText", canvas).gameObject.AddComponent<TextMeshProUGUI>();
        levelOrder.cameraAnimator = cam.gameObject.AddComponent<Animator>();
        levelOrder.playSectionAnimator = Ui("PlaySection", canvas).gameObject.AddComponent<Animator>();
        levelOrder.defaultLevels = new LevelsReordable();
        // For example, i = 0 gives "Room_01_01" with the text "1", index 0 and the Active state;
        // the later levels start Locked.
        for (int i = 0; i < LevelNames.Length; i++)
        {
            var level = ScriptableObject.CreateInstance<SingleLevel>();
            level.name = level.levelName = LevelNames[i];
            level.levelTextName = (i + 1).ToString();
            level.levelIndex = i;
            level.levelWorld = SingleLevel.Worlds.Room_01;
            level.levelState = i == 0 ? SingleLevel.LevelState.Active : SingleLevel.LevelState.Locked;
            level.taskCollection = new TaskCollection[0];
            levelOrder.defaultLevels.Add(level);
            scene.levels.Add(level);
        }
        // Both the LevelManager and the SingleLevelController start on the first level.
        levelManager.singleLevel = scene.levels[0];
        Add<SingleLevelController>("SingleLevelController").level = scene.levels[0];

        Add<AssetManagementController>("AssetManagementController");
        var mixer = new AudioMixer();
        Add<SoundManager>("SoundManager").defaultAudioMixer = mixer;
        var mixerController = Add<MixerController>("MixerController");
        mixerController.audioMixer = mixer;
        // Every public AudioMixerSnapshot field on MixerController is looked up on the mixer by
        // the field's own name.
        foreach (var f in typeof(MixerController).GetFields().Where(f => f.FieldType == typeof(AudioMixerSnapshot)))
            f.SetValue(mixerController, mixer.FindSnapshot(f.Name));

        var economy = Add<EconomyManager>("EconomyManager");
        economy.inventory = ScriptableObject.CreateInstance<UserInventory>();
        Add<UserEarningsController>("UserEarningsController");
        Add<Firebase.FirebaseCustomController>("FirebaseCustomController");
        Add<EventLoggingController>("EventLoggingController");
        var localization = Add<LocalizationManager>("LocalizationManager");
        // Set is used because these fields may be non-public.
        Set(localization, "localizedStringTable", new UnityEngine.Localization.LocalizedStringTable());
        Set(localization, "availableLanguage", new[] { new LocalizationManager.AvailableLanguages { language = SystemLanguage.English, localeName = "en" },
            new LocalizationManager.AvailableLanguages { language = SystemLanguage.German, localeName = "de" } });

        Add<ReactionController>("ReactionController");
        Add<ZoomZoneController>("ZoomZoneController").defaultMaterial = new Material(Shader.Find("Sprites/Default"));
        Add<InteractableObjectEvents>("InteractableObjectEvents");
        Add<MinigameController>("MinigameController");
        Add<HintManager>("HintManager").currentLevel = scene.levels[0];
        var hand = Add<HintHandController>("HintHand");
        // The HintHand object gets its own Hand child; the return value is not needed there.
        Hand(hand.transform);
        hand.assetBarHand = Hand(Obj("AssetBarHand").transform);
        hand.uiHand = Hand(Obj("UiHand").transform);
        Add<CameraMoveController>("CameraMoveController").mainCam = cam;
        var background = Obj("Background");
        background.transform.position = new Vector3(0, 0, 10);
        // The 40 by 20 collider at z = 10 gives the background a large area to receive clicks
        // behind everything else.
        background.AddComponent<BoxCollider2D>().size = new Vector2(40, 20);
        background.AddComponent<Background>();

        Add<Bg_FinishLevelEvents>("Bg_FinishLevelEvents");
        var timer = Add<Bg_GameplayTimer>("Bg_GameplayTimer");
        timer.timerText = Ui("TimerText", canvas).gameObject.AddComponent<TextMeshProUGUI>();
        timer.timerText.gameObject.AddComponent<Animator>();
        // The timer gets one TimeLvl per level name.
        for (int i = 0; i < LevelNames.Length; i++) timer.timerLvls.Add(new Bg_GameplayTimer.TimeLvl());
        var troubles = Add<Bg_Troubles>("Bg_Troubles");
        Fill(troubles);
        // Set runs after Fill; Fill does not touch list fields, so this list is the only value
        // given to that field.
        Set(troubles, "levelsTroubles", LevelNames.Select(n => new Bg_Troubles.LevelTrouble()).ToList());
        Fill(Add<UiElementsForLvl>("UiElementsForLvl"));
        Add<AchievementsManager>("AchievementsManager");
        Fill(Add<AchievementsGameplay>("AchievementsGameplay"));
        Add<SpinTheWheelController>("SpinTheWheelController");
        Add<Ads.AdsManager>("AdsManager");
        Fill(Add<BlurRenderer>("BlurRenderer"));

        // Fields assigned before Fill are kept; Fill only creates placeholders for the ones still
        // empty.
        var assetBar = Ui("AssetBar", canvas).gameObject.AddComponent<AssetBar>();
        assetBar.gameObject.AddComponent<CanvasGroup>();
        assetBar.ContentObj = Ui("Content", assetBar.transform).gameObject;
        assetBar.ContentObj.AddComponent<VerticalLayoutGroup>();
        // The slot template starts inactive.
        assetBar.slotPrefab = Ui("Slot", assetBar.transform, false).gameObject;
        assetBar.softMaskObject = Ui("SoftMask", assetBar.transform).gameObject;
        assetBar.softMaskObject.AddComponent<Coffee.UISoftMask.SoftMask>();
        Fill(assetBar);

        var loading = Ui("LoadingPanel", canvas).gameObject.AddComponent<LoadingPanel>();
        Fill(loading);
        // Fill created loadingFirstTimeObj, so the Animator can be added to it here.
        loading.loadingFirstTimeObj.AddComponent<Animator>();

        // Dialogs
        var mainMenu = Dialog<MainMenuScreen>(scene, DialogIDs.MainMenu, false);
        // playButton is assigned before Fill so that Fill keeps it; hintHandPlayButton is created
        // by Fill and then hidden.
        mainMenu.playButton = Button("PlayButton", mainMenu.transform, null);
        mainMenu.animParent = Ui("AnimParent", mainMenu.transform).gameObject;
        mainMenu.animParent.AddComponent<Animator>();
        Fill(mainMenu);
        mainMenu.hintHandPlayButton.SetActive(false);

        var gameplay = Dialog<GameplayScreen>(scene, DialogIDs.GamePlayMenu, false);
        // These buttons carry a ButtonAction. BuildShop later adds the coins tab to the coin
        // button's openDialogs.
        gameplay.helpButton = Button("HelpButton", gameplay.transform, null, open: DialogIDs.HelpDialog).gameObject;
        gameplay.settingsButton = Button("SettingsButton", gameplay.transform, null, open: DialogIDs.SettingsGameplay).gameObject;
        gameplay.coinBalanceButton = Button("CoinBalanceButton", gameplay.transform, null, open: DialogIDs.MainShopDialog).gameObject;
        gameplay.exitZoomZoneButton = Button("ExitZoomZoneButton", gameplay.transform, () => ZoomZoneController.instance.CloseLastZoomZone(true));
        gameplay.gameplayCanvasGroup = gameplay.gameObject.AddComponent<CanvasGroup>();
        var help = Dialog<HelpDialog>(scene, DialogIDs.HelpDialog, false);
        // BuildShop refers to these seven buttons by index from 0 to 6, so their order must stay
        // as it is.
        foreach (var name in new[] { "HintButton", "HintDisabledButton", "HintMissingButton", "SkipButton", "SkipMissingButton", "SkipMiniGameButton", "SkipMiniGameMissingButton" })
            help.helpButtons.Add(Button(name, help.transform, null).gameObject);
        // Index 0 is HintButton and index 3 is SkipButton.
        help.helpButtons[0].GetComponent<Button>().onClick.AddListener(() => HintManager.instance.HintButtonClicked());
        help.helpButtons[3].GetComponent<Button>().onClick.AddListener(() => HintManager.instance.SkipButtonClicked());
        for (int i = 0; i < 3; i++) help.helpSections.Add(Ui("HelpSection" + i, help.transform).gameObject);
        // The help dialog and the gameplay screen share the one inventory instance held by the
        // EconomyManager.
        help.inventory = economy.inventory;
        help.helpButton = gameplay.helpButton;
        gameplay.helpDialog = help;
        gameplay.inventoryObject = economy.inventory;
        // Fill runs after the explicit assignments, so it only creates the remaining fields,
        // including the skipMiniGameVideoButton that BuildShop uses.
        Fill(gameplay);
        mainMenu.gameplayHelpButton = gameplay.helpButton;
        mainMenu.gameplaySettingsButton = gameplay.settingsButton;

        // parent.parent is each dialog's root, the object that carries the DialogInstance.
        mainMenu.transform.parent.parent.GetComponent<DialogInstance>().controlEscapeButton = false;
        gameplay.transform.parent.parent.GetComponent<DialogInstance>().controlEscapeButton = false;

        var quit = Dialog<QuitDialog>(scene, DialogIDs.QuitGameDialog, true);
        Button("YesButton", quit.transform, quit.YesButton);
        Button("NoButton", quit.transform, null, close: DialogIDs.QuitGameDialog);

        // Closing the settings dialog reopens the gameplay menu.
        var settings = Dialog<SettingsDialog>(scene, DialogIDs.SettingsGameplay, true, DialogIDs.GamePlayMenu);
        // Both the on and off buttons call the same toggle, once for sound and once for music.
        settings.soundOn = Button("SoundOnButton", settings.transform, settings.ToggleSound).gameObject;
        settings.soundOff = Button("SoundOffButton", settings.transform, settings.ToggleSound).gameObject;
        settings.musicOn = Button("MusicOnButton", settings.transform, settings.ToggleMusic).gameObject;
        settings.musicOff = Button("MusicOffButton", settings.transform, settings.ToggleMusic).gameObject;
        Button("HomeButton", settings.transform, settings.HomeButtonClicked, close: DialogIDs.SettingsGameplay);
        Button("CloseButton", settings.transform, null, close: DialogIDs.SettingsGameplay);

        var language = Dialog<ChooseLanguageDialog>(scene, DialogIDs.ChooseLanguageDialog, true);
        foreach (var (id, native) in new[] { ("en", "English"), ("de", "Deutsch"), ("ar", "العربية") })
        {
            var so = ScriptableObject.CreateInstance<LanguagesSO>();
            // Only the "ar" entry is marked as Arabic.
            so.languageID = id; so.nativeName = native; so.isArab = id == "ar";
            language.languages.Add(so);
        }
        language.languageButtonsParent = language.transform;
        // The language button is a template made under the canvas; it is filled and then hidden
        // before being handed to the dialog as its prefab.
        var languageButton = Button("LanguageButton", canvas, null).gameObject.AddComponent<LanguageButton>();
        Fill(languageButton);
        languageButton.gameObject.SetActive(false);
        language.languageButtonPrefab = languageButton;
        Button("CloseLanguageButton", language.transform, null, close: DialogIDs.ChooseLanguageDialog);

        // The parts run after everything above, and BuildShop looks up the menu, gameplay, help,
        // earnings and wheel objects that were built earlier.
        BuildDialogs(scene);
        BuildLevelFlow(scene);
        BuildInteraction(scene);
        BuildShop(scene);
        BuildServices(scene);
        BuildHazards(scene);

        // Closes the scene that Host.BeginScene opened.
        Host.EndScene();
        return scene;
    }

    // Each part of the scene adds its objects in its own file (SceneBuilder.<Part>.cs).
    static partial void BuildDialogs(GameScene scene);
    static partial void BuildLevelFlow(GameScene scene);
    static partial void BuildInteraction(GameScene scene);
    static partial void BuildShop(GameScene scene);
    static partial void BuildServices(GameScene scene);
    static partial void BuildHazards(GameScene scene);

    // ---- helpers ----
    public static GameObject Obj(string name, Transform parent = null)
    {
        // With worldPositionStays false, the child keeps its local values, so it sits at its
        // parent's origin.
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The object is made at the scene root, with no parent.
    /// </summary>
    public static T Add<T>(string name) where T : Component => Obj(name).AddComponent<T>();

    public static RectTransform Ui(string name, Transform parent, bool active = true)
    {
        // The RectTransform is given in the constructor, so the cast on return always holds.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return (RectTransform)go.transform;
    }

    // A hint hand: its child 0 holds the Spine hand and its Animator.
    public static Transform Hand(Transform t)
    {
        // Returns the object it was given, not the child, so the caller can assign the result
        // straight to a field.
        var child = Obj("Hand", t);
        child.AddComponent<Spine.Unity.SkeletonAnimation>();
        child.AddComponent<Animator>();
        return t;
    }

    // A button that calls an action and, through ButtonAction, closes and opens dialogs.
    public static Button Button(string name, Transform parent, UnityAction onClick, DialogIDs? open = null, DialogIDs? close = null)
    {
        var go = Ui(name, parent).gameObject;
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        // A ButtonAction is added only when open or close is given; ShopButton depends on this.
        if (open != null || close != null)
        {
            var action = go.AddComponent<ButtonAction>();
            if (open != null) action.openDialogs.Add(open.Value);
            if (close != null) action.closeDialogs.Add(close.Value);
        }
        return button;
    }

    // A dialog as the prefabs hold it: the DialogInstance, its panel (child 0) and the content (child 0 of the panel),
    // which carries the dialog's script and is shown and hidden by the DialogInstance.
    public static T Dialog<T>(GameScene scene, DialogIDs id, bool blockGameplay, params DialogIDs[] openOnClose) where T : Component
    {
        // The result is the root (named after the id), then Panel, then Content, and the content
        // starts inactive. The returned T is on the content, so its transform.parent.parent is the
        // root.
        var root = Ui(id.ToString(), scene.canvas);
        var instance = root.gameObject.AddComponent<DialogInstance>();
        instance.dialogInstanceId = id;
        // Animation is turned off on each dialog.
        instance.playAnimation = false;
        instance.blockGameplay = blockGameplay;
        instance.openDialogsOnClose.AddRange(openOnClose);
        var panel = Ui("Panel", root);
        panel.gameObject.AddComponent<Animator>();
        var content = Ui("Content", panel, false);
        scene.dialogs[id] = instance;
        return content.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Checks the runtime type first and then each base type, setting the first field found with
    /// that name.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        // If no type in the chain declares the field, it throws, naming the runtime type and the
        // field.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    // Gives each empty reference field of a component a blank placeholder under it: a child object with the component
    // the field asks for (the art and prefabs of the real scene are not here).
    public static void Fill(Component component, int depth = 0)
    {
        // Only types from the game's assembly are scanned, so the walk stops before reaching
        // Unity's own base classes.
        for (var t = component.GetType(); t != null && t.Assembly == typeof(LevelOrder).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                // Skips static fields, private fields without SerializeField, and fields that
                // already hold a live Unity object. A destroyed object counts as empty under
                // Unity's bool test.
                if (f.IsStatic || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(component) is Object o && o) continue;
                var ft = f.FieldType;
                bool ui = component.transform is RectTransform;
                if (ft == typeof(GameObject)) f.SetValue(component, Child(component, f.Name, ui).gameObject);
                else if (ft == typeof(Transform) || ft == typeof(RectTransform)) f.SetValue(component, Child(component, f.Name, ui || ft == typeof(RectTransform)));
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    // The child is a UI object when the parent is UI or when the field's type
                    // comes from UnityEngine.UI or TMPro.
                    var child = Child(component, f.Name, ui || ft.Namespace == "UnityEngine.UI" || ft.Namespace == "TMPro").gameObject;
                    // A non-graphic UI component, such as a Button, gets an Image next to it;
                    // graphics such as TextMeshProUGUI do not, so the child never carries two
                    // graphics.
                    if (child.transform is RectTransform && !typeof(Graphic).IsAssignableFrom(ft)) child.AddComponent<Image>();
                    var added = child.AddComponent(ft);
                    f.SetValue(component, added);
                    // Game-assembly components are filled in turn down to depth 2, so at most
                    // three levels of components are given placeholders.
                    if (depth < 2 && ft.Assembly == typeof(LevelOrder).Assembly) Fill(added, depth + 1);
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract) f.SetValue(component, ScriptableObject.CreateInstance(ft));
            }
    }

    /// <summary>
    /// Makes a child named after the field, either a UI object or a plain one.
    /// </summary>
    static Transform Child(Component parent, string name, bool ui) => ui ? Ui(name, parent.transform) : Obj(name, parent.transform).transform;
}
