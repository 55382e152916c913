/*
 * Runs the main menu screen. It keeps the level label and menu music in step with the screen,
 * sends the system back button to a quit prompt, and blinks a hand hint on the play button until
 * play has been used once. Awake wires the play button so the active level is marked started
 * before PlayButtonClick runs, then schedules the hint loop. Start asks for a language once.
 * OnEnable and OnDisable flip Bg_GameplayTimer.gameplay and the hint flag, and OnDisable clears
 * playMainMenu so Update restarts the menu music on the next visit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class MainMenuScreen : MonoBehaviour
{
    public static MainMenuScreen instance;
    public GameObject animParent;
    private bool playButtonHintAllowed = true;
    public bool activeMainMenu;
    [ReadOnly]
    public int firstTimeLanguage;
    public bool playMainMenu;
    public TextMeshProUGUI selectedLelvel;
    public Button playButton;
    public GameObject playHintDummy;
    public GameObject gameplayHelpButton;
    public GameObject gameplaySettingsButton;
    public GameObject hintHandPlayButton;
    /// <summary>
    /// Counter for the hint blink cycle: at 0 the hand may be shown, at 1 and 2 it stays hidden.
    /// </summary>
    private int showHand = 0;

    void Start()
    {
        InputManager.instance.systemBackButton.AddListener(BackButton);
        // The active level index is zero-based, so index 0 shows "Level 1".
        selectedLelvel.text = "Level " + (LevelOrder.instance.GetActiveLevelIndex() + 1);
        // GetInt returns 0 when the key is missing, so the language dialog opens only on first
        // launch; the key is set to 1 before the dialog opens.
        firstTimeLanguage = PlayerPrefs.GetInt("Language");
        if (firstTimeLanguage == 0)
        {
            PlayerPrefs.SetInt("Language", 1);
            UIManager.instance.showDialog.Invoke(DialogIDs.ChooseLanguageDialog);
        }
    }
    void Update()
    {
        // Nothing happens while the soundtrack dialog is shown. Otherwise playMainMenu limits the
        // fade-in to once per enable, while the gameplay tracks are stopped on every frame.
        if (UIManager.instance.activeSoundTrackDialog == false)
        {
            if (playMainMenu == false)
            {
                MixerController.instance.OnMainScene();

                SoundManager.instance.FadeInSound(SoundItem.lms_main_menu, 0, true, 1f);
                playMainMenu = true;
            }
            SoundManager.instance.StopSound(SoundItem.lms_gameplay_01);
            SoundManager.instance.StopSound(SoundItem.lms_gameplay_02);
            SoundManager.instance.StopSound(SoundItem.lms_gameplay_03);
        }
    }

    void BackButton()
    {
        if (UIManager.instance.openedDialogs.Contains(DialogIDs.MainMenu))
        {
            // The quit prompt opens only when the main menu is the only open dialog; with anything
            // stacked on top, the press is just logged.
            if (UIManager.instance.openedDialogs.Count == 1)
            {
                Debug.Log("show quit dialog from main");
                UIManager.instance.showDialog.Invoke(DialogIDs.QuitGameDialog);
            }
            else
            {
                Debug.Log("other dialogs open");
            }
        }
    }
    public void QuitAplication()
    {
        Application.Quit();
    }
    public void ResetProgres()
    {
        LevelOrder.instance.ResetLevelProgress();
    }
    private void Awake()
    {
        instance = this;
        // Listeners run in the order they were added, so the level is marked started before
        // PlayButtonClick runs.
        playButton.onClick.AddListener(() => LevelOrder.instance.ActiveLevelStarted());
        playButton.onClick.AddListener(() => PlayButtonClick());
        // Seeds firstPlay with 0 so the hint check treats a new install as never played.
        if (PlayerPrefs.HasKey("firstPlay") == false)
        {
            PlayerPrefs.SetInt("firstPlay", 0);
        }

        StartCoroutine(WaitFirstHint());
    }
    private IEnumerator WaitFirstHint()
    {
        yield return new WaitForSeconds(1f);

        hintHandPlayButton.SetActive(true);
        // First check runs 3 seconds after the hand appears, then once a second; FirstPlayHelp
        // cycles on that tick.
        InvokeRepeating("FirstPlayHelp", 3f, 1f);

    }
    private void FirstPlayHelp()
    {
        // Three-tick cycle: at 0 the hand is shown if allowed and showHand becomes 1; ticks at 1
        // and 2 hide it, and 3 wraps to 0, so the hand shows one second in three.
        if (showHand == 0)
        {

            showHand = 1;
            // The hand shows only before the first successful play, while hints are allowed, no
            // loading panel is up and the main menu is the only active screen.
            if (PlayerPrefs.GetInt("firstPlay") != 1 && playButtonHintAllowed && LoadingPanel.loadingShown == false && UIManager.instance.IsMainMenuOnlyActive())
            {

                hintHandPlayButton.SetActive(true);
            }
            else
            {

                hintHandPlayButton.SetActive(false);
            }
        }
        else
        {
            showHand++;
            if (showHand == 3)
            {
                showHand = 0;
            }
            hintHandPlayButton.SetActive(false);
        }
    }
    private void OnEnable()
    {
        activeMainMenu = true;
        if (animParent != null)
        {
            animParent.gameObject.GetComponent<Animator>().SetTrigger("mainMenu");
        }
        selectedLelvel.text = "Level " + (LevelOrder.instance.GetActiveLevelIndex() + 1);
        MixerController.instance.OnMainScene();
        // ShopDialogMain reads this flag before pausing the timer.
        Bg_GameplayTimer.instance.gameplay = false;
        EnablePlayButtonHint();
        StartCoroutine(WaitAndStopTimer());
    }
    private void OnDisable()
    {
        activeMainMenu = false;
        Bg_GameplayTimer.instance.gameplay = true;
        playMainMenu = false;
        DisablePlayButtonHint();
    }
    private IEnumerator WaitAndStopTimer()
    {
        yield return new WaitForSeconds(1f);
        Bg_GameplayTimer.instance.StopTimer();
    }
    private void PlayButtonClick()
    {
        // When DidHitTheWall returns true, the first-play flag, gameplay buttons and dialog swap
        // are skipped, but the level is still restarted below.
        if (AssetManagementController.instance.DidHitTheWall() == false)
        {
            PlayerPrefs.SetInt("firstPlay", 1);
            gameplayHelpButton.SetActive(true);
            gameplaySettingsButton.SetActive(true);
            // The menu closes and the gameplay menu opens half a second later.
            Invoke("ActivateDialogsOnPlay", 0.5f);
            if (UIManager.instance.isFirstTimeUser() == true && EventLoggingController.instance != null)
            {
                EventLoggingController.instance.LogujFirebase("ftu1_step_4_play_btn_click");
            }
        }

        LevelOrder.instance.ForceRestartLevel();
    }
    private void ActivateDialogsOnPlay()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
        UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
    }
    public void DisablePlayButtonHint()
    {
        playButtonHintAllowed = false;

        HintHandController.instance.StopHint();
    }
    public void EnablePlayButtonHint()
    {
        playButtonHintAllowed = true;
    }
}
