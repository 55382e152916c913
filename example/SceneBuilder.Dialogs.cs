// Dialogs, settings and sound of the scene: the blank sounds, the localized fonts, the settings, credits, soundtracks, reset, restart and
// download dialogs, the intro with its onboarding slides and the loading background.
using System;
using System.Collections.Generic;
using System.Linq;
using SELDELOR.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    /// <summary>
    /// Sound items that get the level FX labels instead of the UI label. The loop below tests
    /// membership only after the lms_gameplay check.
    /// </summary>
    static readonly SoundItem[] LevelSounds = { SoundItem.pc_click, SoundItem.pc_bed, SoundItem.pc_footstep_1, SoundItem.pc_footstep_2,
        SoundItem.pc_yawn, SoundItem.pc_asleep_snoring, SoundItem.click_bat_poof_fx, SoundItem.ghost_spook, SoundItem.tentacle_click, SoundItem.tentacle_reset };

    /// <summary>
    /// Finds the existing components with FindObjectOfType(true), which also finds inactive
    /// objects, then adds the dialogs and buttons under them. The clips dictionary filled first is
    /// read again for the soundtracks, so the sound loop must stay ahead of them.
    /// </summary>
    static partial void BuildDialogs(GameScene scene)
    {
        // Sounds: a blank clip (1000 samples a second) for each SoundItem, under the labels SoundManager loads: the
        // gameplay tracks as every world's music, the level sounds as every level's FX, the rest as UI sounds.
        var clips = new Dictionary<SoundItem, AudioClip>();
        foreach (SoundItem item in Enum.GetValues(typeof(SoundItem)))
        {
            // No clip is made for None. Later lookups in clips use only the three lms_gameplay
            // items.
            if (item == SoundItem.None) continue;
            string name = item.ToString();
            bool music = name.StartsWith("lms_");
            // Each clip is mono and not streamed, at 1000 samples a second. An lms_ item gets
            // 60000 samples, which is 60 seconds; any other item gets 1000 samples, which is one
            // second.
            clips[item] = AudioClip.Create(name, music ? 60000 : 1000, 1, 1000, false);
            // A gameplay track is registered under one label per SingleLevel.Worlds name plus
            // "Music". A level sound gets the LevelNames plus "FXSounds". Every other item goes
            // under "UISounds" alone.
            if (name.StartsWith("lms_gameplay")) Addressables.Register(name, clips[item], Enum.GetNames(typeof(SingleLevel.Worlds)).Append("Music").ToArray());
            else if (LevelSounds.Contains(item)) Addressables.Register(name, clips[item], LevelNames.Append("FXSounds").ToArray());
            else Addressables.Register(name, clips[item], "UISounds");
        }

        // A font per locale, for the texts that carry a LocalizeTMProFontEvent.
        foreach (var code in new[] { "en", "de", "ar" })
        {
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            font.name = "Font_" + code;
            LocalizationSettings.AddAsset(code, "Font", font);
        }

        // Passing true includes inactive objects, since many of these screens start hidden.
        var ui = Object.FindObjectOfType<UIManager>(true);
        var mainMenu = Object.FindObjectOfType<MainMenuScreen>(true);
        var gameplay = Object.FindObjectOfType<GameplayScreen>(true);
        var settings = Object.FindObjectOfType<SettingsDialog>(true);
        // The selected-level text gets a font swap keyed to the "Font" entry, so it takes the font
        // of the current locale.
        mainMenu.selectedLelvel.gameObject.AddComponent<LocalizeTMProFontEvent>().AssetReference.TableEntryReference = "Font";
        Object.FindObjectOfType<LoadingPanel>(true).bg.AddComponent<LoadingBg>();
        // The coin balance button on the gameplay screen opens the shop and reports GamePlay as
        // where the shop was opened from.
        var shopButton = gameplay.coinBalanceButton.GetComponent<ButtonAction>();
        shopButton.opensShop = true;
        shopButton.shopOpenedFrom = ButtonAction.ShopOpenedFrom.GamePlay;
        var help = Object.FindObjectOfType<HelpDialog>(true);
        // Hides the sixth and seventh help buttons. The helpButtons list must hold at least seven
        // entries, or these lines throw.
        help.helpButtons[5].SetActive(false);
        help.helpButtons[6].SetActive(false);

        // Main settings, over the main menu.
        Button("MainSettingsButton", mainMenu.transform, null, open: DialogIDs.MainSettings);
        var main = Dialog<MainSettingsDialog>(scene, DialogIDs.MainSettings, true);
        main.gameDetails = ScriptableObject.CreateInstance<GameDetails.GameDetails>();
        main.gameDetails.gplayMoreGamesLink = "http://localhost/more-games";
        main.gameDetails.creditsLink = "http://localhost/credits";
        // Sound on and sound off both call ToggleSound, and the music pair both calls ToggleMusic.
        // The dialog keeps the GameObjects so that it can show only one button of each pair.
        main.soundOn = Button("SoundOnButton", main.transform, main.ToggleSound).gameObject;
        main.soundOff = Button("SoundOffButton", main.transform, main.ToggleSound).gameObject;
        main.musicOn = Button("MusicOnButton", main.transform, main.ToggleMusic).gameObject;
        main.musicOff = Button("MusicOffButton", main.transform, main.ToggleMusic).gameObject;
        Button("CreditsButton", main.transform, main.Credits);
        Button("ChooseLanguageButton", main.transform, main.Language);
        Button("ResetProgressButton", main.transform, main.ResetProgress);
        Button("MoreGamesButton", main.transform, main.MoreGames);
        Button("RateButton", main.transform, main.RateGame);
        Button("PrivacyPolicyButton", main.transform, main.PrivacyPolicy);
        Button("CloseButton", main.transform, null, close: DialogIDs.MainSettings);

        // "No" does not just close the reset dialog: it also reopens main settings, the same way
        // the credits close button does.
        var reset = Dialog<ResetProgressDialog>(scene, DialogIDs.ResetProgressDialog, true, DialogIDs.MainSettings);
        Button("ResetYesButton", reset.transform, reset.YesButton);
        Button("ResetNoButton", reset.transform, null, open: DialogIDs.MainSettings, close: DialogIDs.ResetProgressDialog);

        // Credits ("about the game"), with the soundtracks panel.
        var credits = Dialog<CreditsDialog>(scene, DialogIDs.CreditsInfoDialog, true, DialogIDs.MainSettings);
        Button("CreditsLinkButton", credits.transform, main.gameDetails.OpenCreditsLink);
        Button("CloseCreditsButton", credits.transform, null, open: DialogIDs.MainSettings, close: DialogIDs.CreditsInfoDialog);
        // The credits text scrolls in a ScrollRect, and its vertical scrollbar is a child of the
        // scroll object.
        var scroll = credits.gameObject.AddComponent<ScrollRestartDialogue>();
        scroll.scrollRect = Ui("Scroll", credits.transform).gameObject.AddComponent<ScrollRect>();
        scroll.scrollRect.verticalScrollbar = Ui("Scrollbar", scroll.scrollRect.transform).gameObject.AddComponent<Scrollbar>();
        // The soundtracks panel starts hidden. Its own buttons show and hide it directly rather
        // than through dialog ids.
        var tracks = Ui("Soundtracks", credits.transform, false).gameObject.AddComponent<SoundtracksDialog>();
        Button("SoundtracksButton", credits.transform, () => tracks.gameObject.SetActive(true));
        Button("CloseSoundtracksButton", tracks.transform, () => tracks.gameObject.SetActive(false));
        tracks.track1 = clips[SoundItem.lms_gameplay_01];
        tracks.track2 = clips[SoundItem.lms_gameplay_02];
        tracks.track3 = clips[SoundItem.lms_gameplay_03];
        for (int i = 1; i <= 3; i++)
        {
            // The loop variable is copied into index so that each lambda keeps its own value.
            // Captured directly, every button would see i after the loop ends, which is 4.
            int index = i;
            // The index is set by the listener that Button adds first; PlayMusic is added after
            // it. Because of that order, a click chooses the track and then plays it.
            var play = Button("Track" + i + "Button", tracks.transform, () => tracks.SetIndexSound(index));
            play.onClick.AddListener(tracks.PlayMusic);
            Button("SaveTrack" + i + "Button", tracks.transform, () => tracks.SaveToDisk("track" + index));
        }
        // The file-downloaded dialog is a plain Image whose only control is an OK button that
        // closes it.
        Button("OkButton", Dialog<Image>(scene, DialogIDs.FileDownloadedDialog, true).transform, null, close: DialogIDs.FileDownloadedDialog);

        // Gameplay settings: restart (through its confirm dialog) and Home, which also leaves the gameplay menu.
        Button("RestartButton", settings.transform, null, open: DialogIDs.ConfirmRestartDialog, close: DialogIDs.SettingsGameplay);
        var restart = Dialog<RestartLevelDialog>(scene, DialogIDs.ConfirmRestartDialog, true, DialogIDs.GamePlayMenu);
        // The Yes button also reports a restart through its Bg_EventButtonListener.
        Button("RestartYesButton", restart.transform, restart.YesButton).gameObject.AddComponent<Bg_EventButtonListener>().restart = true;
        Button("RestartNoButton", restart.transform, null, close: DialogIDs.ConfirmRestartDialog);
        var home = settings.transform.Find("HomeButton");
        // Home closes the gameplay menu as well as its own dialogs, and reports leaving the level.
        home.GetComponent<ButtonAction>().closeDialogs.Add(DialogIDs.GamePlayMenu);
        home.gameObject.AddComponent<Bg_EventButtonListener>().leave = true;

        // Intro: the onboarding slides (nine steps, the aquarium and the next-step button) and the video canvas with Skip.
        var onBoarding = ui.introObject.AddComponent<OnBoardingController>();
        // Creates Step1 to Step9, and only Step1 starts active.
        for (int i = 1; i <= 9; i++) Ui("Step" + i, ui.introObject.transform, i == 1);
        onBoarding.aquariumObject = Ui("Aquarium", ui.introObject.transform, false).gameObject;
        onBoarding.aquariumSkeletonGraphic = Ui("AquariumSkeleton", onBoarding.aquariumObject.transform).gameObject;
        onBoarding.aquariumSkeletonGraphic.AddComponent<Spine.Unity.SkeletonGraphic>();
        Button("NextStepButton", ui.introObject.transform, onBoarding.MoveToNext);
        var intro = ui.IntroCanvas.AddComponent<IntroCanvas>();
        Button("IntroVideo", intro.transform, intro.IntroVideoClicked);
        intro.skipBtn = Button("SkipIntroButton", intro.transform, intro.SkipIntro).gameObject;
        // Skip starts hidden, so the intro video cannot be skipped until something shows the
        // button.
        intro.skipBtn.SetActive(false);

        // Downloading more levels: ask, progress and failure parts.
        foreach (var id in new[] { DialogIDs.AdditionalContentWifiDialog, DialogIDs.AdditionalContentMobileDataDialog })
        {
            // Wifi and mobile data use different dialog types, but both are set up through their
            // shared DownloadDialog fields.
            DownloadDialog download = id == DialogIDs.AdditionalContentWifiDialog
                ? Dialog<DownloadOnWifiDialog>(scene, id, true, DialogIDs.MainMenu)
                : Dialog<DownloadOnMobileDataDialog>(scene, id, true, DialogIDs.MainMenu);
            download.myId = id;
            download.screenAnim = download.gameObject.AddComponent<Animator>();
            // The order of parts is fixed: index 0 is the question, 1 the progress and 2 the
            // failure. The lines below rely on these indexes.
            download.parts = new[] { "AskPart", "ProgressPart", "FailedPart" }.Select(n => Ui(n, download.transform).gameObject).ToList();
            Button("DownloadButton", download.parts[0].transform, download.DownloadButtonClicked);
            download.progressBar = Ui("ProgressBar", download.parts[1].transform).gameObject.AddComponent<Image>();
            download.percentProgressText = Ui("PercentText", download.parts[1].transform).gameObject.AddComponent<TextMeshProUGUI>();
            // Retry calls the same handler as the first download button.
            Button("RetryDownloadButton", download.parts[2].transform, download.DownloadButtonClicked);
            Button("CloseDownloadButton", download.transform, null, open: DialogIDs.MainMenu, close: id);
        }
        // The clear-space and connect-to-internet dialogs are plain Images. Each has only an OK
        // button that closes it and reopens the main menu.
        foreach (var id in new[] { DialogIDs.AdditionalContentClearSpaceDialog, DialogIDs.AdditionalContentConnectToInternetDialog })
            Button("OkButton", Dialog<Image>(scene, id, true, DialogIDs.MainMenu).transform, null, open: DialogIDs.MainMenu, close: id);
        var noInternet = Dialog<NoInternetDialog>(scene, DialogIDs.NoInternetLevelDialog, true);
        Button("ConnectButton", noInternet.transform, noInternet.ConnectButton);
    }
}
