/*
 * Fades the gameplay canvas in over 0.4 seconds each time the screen is enabled, and drops it to
 * transparent at once on disable. The static skipOnEnable flag defers a mini-game open until the
 * next enable, then replays it with the stored isKeypadNext value. Opening or closing a non-keypad
 * mini-game swaps the help dialog's sections. Keypad hints return early and leave the help dialog
 * untouched.
 */
using System.Collections;
using System.Collections.Generic;
using Economy.Inventory;
using Economy.Rewards;
using Ads;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

public class GameplayScreen : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to wake is the one referenced.
    /// </summary>
    public static GameplayScreen instance;

    public GameObject helpButton;

    public GameObject settingsButton;
    public GameObject coinBalanceButton;

    public GameObject skipMiniGameButton;
    public GameObject skipMiniGameVideoButton;
    public GameObject skipMiniGameMissingButton;

    public Button exitZoomZoneButton;

    public GameObject blackPanelSkipMini;
    public HelpDialog helpDialog;

    /// <summary>
    /// One-shot: OnEnable clears it before calling MiniGameOpen, so the deferred open runs once.
    /// </summary>
    public static bool skipOnEnable = false;
    public static bool isKeypadNext;
    public Economy.Inventory.UserInventory inventoryObject;

    public CanvasGroup gameplayCanvasGroup;

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        StartCoroutine(AnimateGameplayCanvas(true));

        if (skipOnEnable)
        {
            skipOnEnable = false;
            MiniGameOpen(isKeypadNext);
        }
    }

    private void OnDisable()
    {
        // Resetting to 0 makes the next OnEnable fade start from fully transparent.
        gameplayCanvasGroup.alpha = 0;
    }

    private IEnumerator AnimateGameplayCanvas(bool show)
    {
        float maxTime = 0.4f;
        float currentTime = 0;
        // Alpha ramps linearly with elapsed time; for example, at 0.2 s it is 0.5. The loop exits
        // once time passes 0.4 s, which can leave alpha short of its target, so it is set exactly
        // after the loop.
        while (currentTime < maxTime)
        {
            if (show)
            {
                gameplayCanvasGroup.alpha = currentTime / maxTime;
            }
            else
            {
                gameplayCanvasGroup.alpha = 1 - currentTime / maxTime;
            }
            currentTime += Time.deltaTime;
            yield return null;
        }

        if (show)
        {
            gameplayCanvasGroup.alpha = 1;
        }
        else
        {
            gameplayCanvasGroup.alpha = 0;
        }
    }

    public void MiniGameOpen(bool isKeypadHint = false)
    {
        // Stored even for keypad hints, so a deferred reopen through skipOnEnable uses the same
        // mode.
        isKeypadNext = isKeypadHint;

        if (isKeypadHint)
        {
            return;
        }
        helpDialog.MiniGameShown();
    }

    public void WatchVideoForMiniSkip()
    {
    }

    public void VideoWatchedForSkip()
    {
        HintManager.instance.SkipMiniGameClicked();
    }

    public void MiniGameClose(bool isKeypad = false)
    {
        if (isKeypad)
        {
            return;
        }
        helpDialog.MiniGameClosed();
    }
}
