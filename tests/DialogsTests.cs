/*
 * Tests of dialog flow, menus, sound, loading and download screens, each starting from Game.Boot
 * or Game.Start and driving the UI through Host presses, key taps and timed runs. Small helpers
 * read a pooled audio source, check whether an object of a name is found, read the mixer's
 * snapshot name and capture console output; HazardsAtRest gives Bg_Troubles what its stop methods
 * touch before gameplay tests pause or restart. Tests booting twice on one data folder check what
 * survives to the next run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bezier.BezierAnimation;
using Economy;
using SELDELOR.Localization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;
using Xunit;

public class DialogsTests
{
    /// <summary>
    /// The AudioSource pooled for that item, so tests read isPlaying, loop, volume and mixer group
    /// directly.
    /// </summary>
    static AudioSource Sound(SoundItem item) => SoundManager.instance.mySoundPool[item].AudioSource;
    /// <summary>
    /// True when GameObject.Find returns an object of that name; tests use it as a shown or hidden
    /// check, as for CreditsButton after MainSettings closes.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    static string Snapshot => MixerController.instance.audioMixer.currentSnapshot.name;

    // The main menu alone.
    static GameScene Menu() => Game.Boot();

    /// <summary>
    /// Swaps Console.Out for a StringWriter while the action runs, restores it in finally even if
    /// the action throws, and returns all that was printed; link tests look for the line printed
    /// for Application.OpenURL.
    /// </summary>
    static string Printed(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(old); }
        return writer.ToString();
    }

    // What Bg_Troubles.StopTimer/StopBat/RemoveGhosts touch: a bat path, the bat's sprite and the ghost.
    static void HazardsAtRest()
    {
        // Each step adds only what is missing, so a second call adds nothing: an empty path list
        // gets one BatPath, a childless bat a BatSprite child, a ghost without BgGhostTrouble one
        // such component.
        var troubles = Bg_Troubles.instance;
        troubles.bezierPath ??= new List<BezierCurveTransformAnimation>();
        if (troubles.bezierPath.Count == 0) troubles.bezierPath.Add(new GameObject("BatPath").AddComponent<BezierCurveTransformAnimation>());
        if (troubles.bat.transform.childCount == 0) new GameObject("BatSprite").transform.SetParent(troubles.bat.transform);
        if (!troubles.ghost.GetComponent<BgGhostTrouble>()) SceneBuilder.Fill(troubles.ghost.AddComponent<BgGhostTrouble>());
    }

    /// <summary>
    /// Opening MainSettings is expected to play the open sound and raise the gameplay blocker;
    /// closing reverses both and removes CreditsButton.
    /// </summary>
    [Fact]
    public void ShowAndClose_ButtonActionOpensAndClosesWithSoundsAndGameplayBlocking()
    {
        var scene = Menu();
        Host.PressUI("MainSettingsButton");
        Assert.True(scene.IsOpen(DialogIDs.MainSettings));
        Assert.True(Active("CreditsButton"));
        Assert.True(Sound(SoundItem.DialogOpen).isPlaying);
        Assert.True(UIManager.instance.gameplayBlocker.activeSelf);

        Host.PressUI("CloseButton");
        Assert.False(scene.IsOpen(DialogIDs.MainSettings));
        Assert.False(Active("CreditsButton"));
        Assert.True(Sound(SoundItem.DialogClose).isPlaying);
        Assert.False(UIManager.instance.gameplayBlocker.activeSelf);
    }

    [Fact]
    public void Back_ClosesTheTopDialogOpensItsFollowerAndLeavesTheShopForWhereItWasOpened()
    {
        var scene = Menu();
        Host.PressUI("MainSettingsButton");
        // Reset progress is expected to replace MainSettings; Escape, a key-down frame then a
        // key-up frame, closes it and brings MainSettings back.
        Host.PressUI("ResetProgressButton");
        Assert.False(scene.IsOpen(DialogIDs.MainSettings));
        Host.Key(KeyCode.Escape);
        Assert.False(scene.IsOpen(DialogIDs.ResetProgressDialog));
        Assert.True(scene.IsOpen(DialogIDs.MainSettings));

        Host.Key(KeyCode.Escape);
        // The shop is opened from the gameplay HUD, so Escape must return to GamePlayMenu,
        // recorded as lastOpenedDialog, without opening the main menu.
        Rooms.Play(scene);
        Host.PressUI("CoinBalanceButton");
        Assert.True(scene.IsOpen(DialogIDs.MainShopDialog));
        Host.Key(KeyCode.Escape);
        Assert.False(scene.IsOpen(DialogIDs.MainShopDialog));
        Assert.Equal(DialogIDs.GamePlayMenu, UIManager.instance.lastOpenedDialog);
        Assert.False(scene.IsOpen(DialogIDs.MainMenu));
    }

    [Fact]
    public void MainMenu_HintHandOverPlayAndMenuMusicWithGameplayTracksStopped()
    {
        var scene = Menu();
        // A gameplay track started in the menu is expected stopped by the next frame, with the
        // menu music playing.
        SoundManager.instance.PlaySound(SoundItem.lms_gameplay_01);
        Host.Frame();
        Assert.False(Sound(SoundItem.lms_gameplay_01).isPlaying);
        Assert.True(Sound(SoundItem.lms_main_menu).isPlaying);
        var hand = MainMenuScreen.instance.hintHandPlayButton;
        // The hint hand cycle: shown within 4 s, hidden within 5 s, shown again within 3 s; &&
        // skips the later waits once one fails.
        Assert.True(Host.RunUntil(() => hand.activeSelf, 4f) && Host.RunUntil(() => !hand.activeSelf, 5f) && Host.RunUntil(() => hand.activeSelf, 3f));
    }

    [Fact]
    public void MainSettings_SoundMusicCreditsLanguageAndLinks()
    {
        var scene = Menu();
        Host.PressUI("MainSettingsButton");
        // Turning sound and music off is expected to write no PlayerPrefs keys, swap in the Off
        // buttons and select allOffSnapshot.
        Host.PressUI("SoundOnButton");
        Host.PressUI("MusicOnButton");
        Assert.False(PlayerPrefs.HasKey("SoundOn") || PlayerPrefs.HasKey("MusicOn"));
        Assert.True(Active("SoundOffButton") && Active("MusicOffButton") && !Active("SoundOnButton"));
        Assert.Equal("allOffSnapshot", Snapshot);
        Assert.Contains("Application.OpenURL: http://localhost/more-games", Printed(() => Host.PressUI("MoreGamesButton")));

        // Credits and language each replace MainSettings; the credits link is checked through
        // printed output, like More Games.
        Host.PressUI("CreditsButton");
        Assert.True(scene.IsOpen(DialogIDs.CreditsInfoDialog));
        Assert.False(scene.IsOpen(DialogIDs.MainSettings));
        Assert.Contains("Application.OpenURL: http://localhost/credits", Printed(() => Host.PressUI("CreditsLinkButton")));
        Host.PressUI("CloseCreditsButton");
        Host.PressUI("ChooseLanguageButton");
        Assert.True(scene.IsOpen(DialogIDs.ChooseLanguageDialog));
        Assert.False(scene.IsOpen(DialogIDs.MainSettings));
    }

    [Fact]
    public void ResetProgress_LevelsBackToTheFirstAndSaved()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        // Level states are set directly and the game rebooted on the same folder so active index 1
        // is read back from storage.
        scene.levels[0].SetLevelStateDirectly("Completed");
        scene.levels[1].SetLevelStateDirectly("Active");
        Game.Boot(data);
        Assert.Equal(1, LevelOrder.instance.GetActiveLevelIndex());

        Host.PressUI("MainSettingsButton");
        Host.PressUI("ResetProgressButton");
        // Confirming keeps MainSettings open, makes level 0 active and saves the first two level
        // states as Active and Locked.
        Host.PressUI("ResetYesButton");
        Assert.True(UIManager.instance.openedDialogs.Contains(DialogIDs.MainSettings));
        Assert.Equal(0, LevelOrder.instance.GetActiveLevelIndex());
        Assert.Equal("Active", PlayerPrefs.GetString("LevelStateRoom_01Room_01_01"));
        Assert.Equal("Locked", PlayerPrefs.GetString("LevelStateRoom_01Room_01_02"));
    }

    [Fact]
    public void GameplaySettings_SoundMusicTimerPausedAndHome()
    {
        var scene = Rooms.Play(Menu());
        HazardsAtRest();
        // A 60-second timer on level 0 started by hand; three seconds of frames bring it below 60.
        Bg_GameplayTimer.instance.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 60 };
        Bg_GameplayTimer.instance.StartTimer(0);
        Host.Run(3f);
        Assert.True(Bg_GameplayTimer.instance.currentTime < 60);

        Host.PressUI("SettingsButton");
        // Opening settings pauses the timer, so this value must be unchanged two seconds later;
        // sound off alone gives soundOffSnapshot, then music off gives allOffSnapshot.
        float paused = Bg_GameplayTimer.instance.currentTime;
        Host.PressUI("SoundOnButton");
        Assert.False(PlayerPrefs.HasKey("SoundOn"));
        Assert.Equal("soundOffSnapshot", Snapshot);
        Host.PressUI("MusicOnButton");
        Assert.Equal("allOffSnapshot", Snapshot);
        Host.Run(2f);
        Assert.Equal(paused, Bg_GameplayTimer.instance.currentTime);

        // Home is expected to leave only MainMenu open and set the first level's leave flag to 1.
        Host.PressUI("HomeButton");
        Assert.Equal(new[] { DialogIDs.MainMenu }, UIManager.instance.openedDialogs);
        Assert.Equal(1, PlayerPrefs.GetInt("ftu_lv_1_finished_leave"));
    }

    [Fact]
    public void RestartLevel_ConfirmRespawnsTheCurrentLevel()
    {
        var scene = Menu();
        var timer = Bg_GameplayTimer.instance;
        timer.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 60 };
        Rooms.Play(scene);
        HazardsAtRest();
        int starts = 0;
        // Added after Rooms.Play, so the counter sees only the start caused by the restart;
        // exactly one is expected.
        LevelManager.levelStarted.AddListener(() => starts++);
        Host.Run(5f);
        Host.PressUI("SettingsButton");
        Host.PressUI("RestartButton");
        Assert.True(scene.IsOpen(DialogIDs.ConfirmRestartDialog));
        // On Yes the timer is expected back at 60 at once with loading under way, done within 5 s,
        // leaving only GamePlayMenu open.
        Host.PressUI("RestartYesButton");
        Assert.False(scene.IsOpen(DialogIDs.ConfirmRestartDialog));
        Assert.Equal(60f, timer.currentTime);
        Assert.Equal(1, PlayerPrefs.GetInt("ftu_lv_1_finished_restart"));
        Assert.True(LoadingPanel.instance.loading);
        Assert.True(Host.RunUntil(() => !LoadingPanel.instance.loading, 5f));
        Assert.Equal(1, starts);
        Assert.Equal(new[] { DialogIDs.GamePlayMenu }, UIManager.instance.openedDialogs);
    }

    [Fact]
    public void HelpPanelAndHud_ButtonsFollowBalancesAndMinigameMode()
    {
        var scene = Menu();
        Host.PressUI("PlayButton");
        Host.RunUntil(() => scene.IsOpen(DialogIDs.GamePlayMenu));
        // Two frames after GamePlayMenu opens the HUD is expected mid-fade, alpha strictly between
        // 0.01 and 0.99, and fully shown three seconds later.
        Host.Frames(2);
        var hud = GameplayScreen.instance.gameplayCanvasGroup;
        Assert.InRange(hud.alpha, 0.01f, 0.99f);
        Host.Run(3f);
        Assert.Equal(1f, hud.alpha);

        Host.PressUI("HelpButton");
        Assert.True(Active("HintButton") && Active("SkipButton") && !Active("HintMissingButton"));
        // Spending a hint swaps HintButton for HintMissingButton; skips do the same in minigame
        // mode, which shows help section 2 instead of 0 until closed.
        EconomyManager.instance.SpendHint();
        Assert.True(Active("HintMissingButton") && !Active("HintButton"));

        GameplayScreen.instance.MiniGameOpen();
        Assert.True(HelpDialog.instance.helpSections[2].activeSelf && !HelpDialog.instance.helpSections[0].activeSelf);
        Assert.True(Active("SkipMiniGameButton") && !Active("SkipMiniGameMissingButton"));
        EconomyManager.instance.SpendSkip();
        Assert.True(Active("SkipMiniGameMissingButton") && !Active("SkipMiniGameButton"));
        GameplayScreen.instance.MiniGameClose();
        Assert.True(HelpDialog.instance.helpSections[0].activeSelf && !HelpDialog.instance.helpSections[2].activeSelf);
    }

    [Fact]
    public void LoadingScreen_ShownWhileALevelLoadsAndTheFirstHideOpensTheMainMenu()
    {
        // Game.Start shows the first-time loading object; loading is done within 3 s, yet the main
        // menu opens only about 3.1 s later, when that object hides.
        var scene = Game.Start();
        Assert.True(LoadingPanel.instance.loadingFirstTimeObj.activeSelf);
        Assert.True(Host.RunUntil(() => !LoadingPanel.instance.loading, 3f));
        Assert.False(scene.IsOpen(DialogIDs.MainMenu));
        Host.Run(3.1f);
        Assert.True(scene.IsOpen(DialogIDs.MainMenu));
        Assert.False(LoadingPanel.instance.loadingFirstTimeObj.activeSelf);

        Host.PressUI("PlayButton");
        // Play is expected to show the level loading object within 2 s, stop the menu music, and
        // hide the object once loading ends.
        Assert.True(Host.RunUntil(() => LoadingPanel.instance.loadingObj.activeSelf, 2f));
        Assert.False(Sound(SoundItem.lms_main_menu).isPlaying);
        Assert.True(Host.RunUntil(() => !LoadingPanel.instance.loading, 3f));
        Assert.False(LoadingPanel.instance.loadingObj.activeSelf);
    }

    [Fact]
    public void Intro_SkipShownAfterLoadingStartsTheLevelAndTheTutorial_OnlyOnTheFirstRun()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Start(data);
        // IntroVideo is pressed before SkipIntroButton; 0.3 s after skipping, the tutorial, the
        // camera's Load flag and hidden intro objects are expected.
        Host.RunUntil(() => !LevelManager.isCurrentlyLoadingLevel);
        Host.PressUI("IntroVideo");
        Host.PressUI("SkipIntroButton");
        Host.Run(0.3f);
        Assert.True(scene.IsOpen(DialogIDs.TutorialDialog));
        Assert.True(LevelOrder.instance.cameraAnimator.GetBool("Load"));
        Assert.False(UIManager.instance.introObject.activeSelf || UIManager.instance.IntroCanvas.activeSelf);

        // A second Start on the same folder must not show the intro again.
        Game.Start(data);
        Assert.False(UIManager.instance.introObject.activeSelf || UIManager.instance.IntroCanvas.activeSelf);
    }

    [Fact]
    public void Onboarding_NextStepMovesThroughTheStepsToTheGameplayMenu()
    {
        var scene = Game.Start();
        var intro = UIManager.instance.introObject.transform;
        // Waits up to 9 s for the first step; the first press is expected to leave step 1 shown.
        Host.RunUntil(() => intro.GetChild(1).gameObject.activeSelf, 9f);
        Host.PressUI("NextStepButton");
        Assert.True(intro.GetChild(1).gameObject.activeSelf);
        // Seven more presses two seconds apart: the first six show steps 2 to 7, the aquarium
        // skeleton playing its second key action at step 6, and the seventh ends onboarding with
        // GamePlayMenu open.
        for (int step = 2; step < 9; step++)
        {
            Host.Run(2f);
            Host.PressUI("NextStepButton");
            if (step < 8) Assert.True(intro.GetChild(step).gameObject.activeSelf);
            if (step == 6) Assert.Equal("Aquarium_Key_Action_2", intro.Find("Aquarium/AquariumSkeleton").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);
        }
        Assert.False(intro.gameObject.activeSelf);
        Assert.True(scene.IsOpen(DialogIDs.GamePlayMenu));
    }

    [Fact]
    public void Soundtracks_PlayAGameplayTrackAndSaveItToDisk()
    {
        var scene = Menu();
        Host.PressUI("MainSettingsButton");
        Host.PressUI("CreditsButton");
        Host.PressUI("SoundtracksButton");
        // Track 2 is expected to replace the menu music within half a second.
        Host.PressUI("Track2Button");
        Host.Run(0.5f);
        Assert.True(Sound(SoundItem.lms_gameplay_02).isPlaying);
        Assert.False(Sound(SoundItem.lms_main_menu).isPlaying);

        string home = Environment.GetEnvironmentVariable("HOME");
        string desktop = Path.Combine(Application.persistentDataPath, "Desktop");
        Directory.CreateDirectory(desktop);
        // HOME points at the data path holding a Desktop folder, restored in finally even if the
        // press throws; the saved file is read from that Desktop.
        Environment.SetEnvironmentVariable("HOME", Application.persistentDataPath);
        try { Host.PressUI("SaveTrack2Button"); }
        finally { Environment.SetEnvironmentVariable("HOME", home); }
        var wav = File.ReadAllBytes(Path.Combine(desktop, "TheBoogeyman.wav"));
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
        // A 44-byte WAV header plus 60000 × 2 = 120000 bytes of sample data; saving opens
        // FileDownloadedDialog, and closing soundtracks brings the menu music back.
        Assert.Equal(44 + 60000 * 2, wav.Length);
        Assert.True(scene.IsOpen(DialogIDs.FileDownloadedDialog));

        Host.PressUI("CloseSoundtracksButton");
        Assert.True(Sound(SoundItem.lms_main_menu).isPlaying);
    }

    [Fact]
    public void ChooseLanguage_FirstRunPickSetsTheLanguageTextsAndFontsForThisAndTheNextRun()
    {
        string data = Game.NewDataFolder();
        // Booting with languageChosen false opens ChooseLanguageDialog within a second; one frame
        // runs before the pick.
        var scene = Game.Boot(data, languageChosen: false);
        Assert.True(Host.RunUntil(() => scene.IsOpen(DialogIDs.ChooseLanguageDialog), 1f));
        Host.Frame();
        Host.PressUI("LanguageButton_de");
        Assert.Equal("de", PlayerPrefs.GetString("bg_language"));
        // Lookups by explicit locale ignore the chosen language; the level text takes the German
        // font and only the de button shows its active state.
        Assert.Equal("عملات", LocalizationManager.Instance.GetStringByLocale("Coins", "ar"));
        Assert.Equal("Font_de", MainMenuScreen.instance.selectedLelvel.font.name);
        Assert.True(GameObject.Find("LanguageButton_de").GetComponent<LanguageButton>().activeState.activeSelf);
        Assert.False(GameObject.Find("LanguageButton_en").GetComponent<LanguageButton>().activeState.activeSelf);

        // Four seconds on, shop card names are German; after a reboot on the same folder the
        // dialog stays closed and skips cards are German too.
        Host.Run(4f);
        Assert.True(Host.PressUI("MainMenuShopButton"));
        Assert.Equal("Münzen", GameObject.Find("coins_250Card").GetComponent<CoinsShopCard>().cardNameText.text);

        scene = Game.Boot(data);
        Assert.False(scene.IsOpen(DialogIDs.ChooseLanguageDialog));
        Host.PressUI("MainMenuShopButton");
        Host.PressUI("SkipsTab");
        Assert.Equal("Überspringen", GameObject.Find("skips_1Card").GetComponent<SkipsShopCard>().cardNameText.text);
    }

    [Fact]
    public void Sounds_LoadedByLabelPlayStopAndFade()
    {
        Rooms.Play(Menu());
        // Sounds land in mixer groups by kind: UI, level and music.
        Assert.Equal("UISounds", Sound(SoundItem.hint_invoke).outputAudioMixerGroup.name);
        Assert.Equal("LevelSounds", Sound(SoundItem.pc_yawn).outputAudioMixerGroup.name);
        Assert.Equal("Music", Sound(SoundItem.lms_gameplay_03).outputAudioMixerGroup.name);

        var zz = new GameObject("Snore");
        zz.SetActive(false);
        var play = zz.AddComponent<PlayStopSoundZZ>();
        play.soundIDZZ = SoundItem.pc_yawn;
        play.loopSound = true;
        // Enabling starts a looping yawn within a frame and disabling stops it; with a one-second
        // delay, disabling right after enabling keeps it from ever starting, checked 1.5 s later.
        zz.SetActive(true);
        Host.Frame();
        Assert.True(Sound(SoundItem.pc_yawn).isPlaying && Sound(SoundItem.pc_yawn).loop);
        zz.SetActive(false);
        Assert.False(Sound(SoundItem.pc_yawn).isPlaying);
        play.delay = 1f;
        zz.SetActive(true);
        zz.SetActive(false);
        Host.Run(1.5f);
        Assert.False(Sound(SoundItem.pc_yawn).isPlaying);

        // A one-second fade in is between 0.3 and 0.7 volume at 0.5 s and at 1 by 1.1 s; a 0.5 s
        // fade out stops the source by 0.6 s.
        SoundManager.instance.FadeInSound(SoundItem.lms_gameplay_03, 1f);
        Host.Run(0.5f);
        Assert.InRange(Sound(SoundItem.lms_gameplay_03).volume, 0.3f, 0.7f);
        Host.Run(0.6f);
        Assert.Equal(1f, Sound(SoundItem.lms_gameplay_03).volume);
        SoundManager.instance.FadeOutSound(SoundItem.lms_gameplay_03, 0.5f);
        Host.Run(0.6f);
        Assert.False(Sound(SoundItem.lms_gameplay_03).isPlaying);
    }

    [Fact]
    public void Mixer_SnapshotsForMainSceneGameplayAndBlockedSounds()
    {
        var scene = Menu();
        // Menu uses allOnGameplayOff, gameplay standardSnapshot; blocking for ads gives
        // allOffSnapshot and unblocking restores it, leaving soundOn and musicOn set.
        Assert.Equal("allOnGameplayOff", Snapshot);
        Rooms.Play(scene);
        Assert.Equal("standardSnapshot", Snapshot);
        MixerController.instance.BlockSoundsForAds();
        Assert.Equal("allOffSnapshot", Snapshot);
        MixerController.instance.UnblockSoundsForAds();
        Assert.Equal("standardSnapshot", Snapshot);
        Assert.True(SoundManager.soundOn && SoundManager.musicOn);
    }

    [Fact]
    public void DownloadMoreLevels_ProgressThenTheMainMenu_FailureShowsItsPart()
    {
        var scene = Menu();
        var assets = AssetManagementController.instance;
        // Every level after the first is queued online; with the main menu closed, the Wi-Fi
        // dialog shows AskPart after 0.2 s.
        assets.onlineLevels.AddRange(scene.levels.Skip(1));
        UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
        UIManager.instance.showDialog.Invoke(DialogIDs.AdditionalContentWifiDialog);
        Host.Run(0.2f);
        Assert.True(Active("AskPart"));
        // Download swaps AskPart for ProgressPart; within 3 s the main menu returns, level 2 is
        // downloaded and the queue empty.
        Host.PressUI("DownloadButton");
        Assert.True(Active("ProgressPart") && !Active("AskPart"));
        Assert.True(Host.RunUntil(() => scene.IsOpen(DialogIDs.MainMenu), 3f));
        Assert.False(scene.IsOpen(DialogIDs.AdditionalContentWifiDialog));
        Assert.Equal(SingleLevel.DownloadState.Downloaded, scene.levels[2].downloadState);
        Assert.Empty(assets.onlineLevels);

        assets.onlineLevels.Add(scene.levels[1]);
        UIManager.instance.showDialog.Invoke(DialogIDs.AdditionalContentMobileDataDialog);
        Host.Run(0.2f);
        // FailNext is set to 1 just before this download; FailedPart is then expected within 2 s
        // with the mobile data dialog still open.
        Addressables.FailNext = 1;
        Host.PressUI("DownloadButton");
        Assert.True(Host.RunUntil(() => Active("FailedPart"), 2f));
        Assert.True(scene.IsOpen(DialogIDs.AdditionalContentMobileDataDialog));
    }
}
