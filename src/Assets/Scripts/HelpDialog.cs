/*
 * Keeps the help panel's hint and skip buttons in step with the user's inventory balances. On
 * enable it hides the separate help button, refreshes once, and refreshes again on each
 * EconomyManager.refreshInventory event until disabled. Each button is a group of alternative
 * GameObjects in helpButtons, and the Set methods turn on at most one per group. While a mini-game
 * is active in the scene and is next for a hint, the hint button is shown disabled. MiniGameShown
 * and MiniGameClosed swap between the first two help sections and the third.
 */
using System.Collections.Generic;
using Economy;
using Economy.Inventory;
using UnityEngine;

public class HelpDialog : MonoBehaviour
{
    public static HelpDialog instance;

    // 0 normal active, 1 disabled, 2 missing
    public List<GameObject> helpButtons;
    public UserInventory inventory;
    public GameObject helpButton;

    public List<GameObject> helpSections;
    private void Awake()
    {
        instance = this;
    }

    public void MiniGameShown()
    {
        helpSections[0].SetActive(false);
        helpSections[1].SetActive(false);
        helpSections[2].SetActive(true);
        // Only the matching entry of 5 and 6 is switched on here and the other is left as it was;
        // RefreshHelpDialog sets both.
        if (inventory.skipsBalance > 0)
        {
            helpButtons[5].SetActive(true);
        }
        else
        {
            helpButtons[6].SetActive(true);
        }
    }

    public void MiniGameClosed()
    {
        helpSections[0].SetActive(true);
        helpSections[1].SetActive(true);
        helpSections[2].SetActive(false);
    }

    private void OnEnable()
    {
        // The separate help button is hidden while this dialog is open and restored in OnDisable.
        helpButton.SetActive(false);
        RefreshHelpDialog();
        // Subscribed after the first refresh and removed in OnDisable, so repeated enables do not
        // stack duplicate callbacks.
        EconomyManager.refreshInventory.AddListener(RefreshHelpDialog);
    }

    private void OnDisable()
    {
        helpButton.SetActive(true);
        EconomyManager.refreshInventory.RemoveListener(RefreshHelpDialog);
    }

    private void RefreshHelpDialog()
    {
        // All three conditions must hold to disable the hint. For example, a mini-game shown while
        // isInScene is false still leaves the hint Active or Missing by balance.
        bool isMiniShown = MinigameController.instance.IsMiniGameActive();
        bool isInScene = MinigameController.instance.IsInScene();
        bool isMiniGameForHint = HintManager.instance.IsMiniGameNext();

        // Entries 5 and 6 form a pair chosen by skip balance: a positive balance shows 5, and zero
        // or less shows 6.
        if (inventory.skipsBalance > 0)
        {
            helpButtons[5].SetActive(true);
            helpButtons[6].SetActive(false);
        }
        else
        {
            helpButtons[6].SetActive(true);
            helpButtons[5].SetActive(false);
        }

        if (isInScene && isMiniShown && isMiniGameForHint)
        {
            // Here the hint is disabled whatever the hint balance is, while the skip button still
            // follows the skip balance.
            SetHintButton(ButtonState.Disabled, inventory.hintsBalance);
            if(inventory.skipsBalance > 0)
            {
                SetSkipButton(ButtonState.Active, inventory.skipsBalance);
            }
            else
            {
                SetSkipButton(ButtonState.Missing, inventory.skipsBalance);
            }
        }
        else
        {
            if (inventory.hintsBalance > 0)
            {
                SetHintButton(ButtonState.Active, inventory.hintsBalance);
            }
            else
            {
                SetHintButton(ButtonState.Missing, inventory.hintsBalance);
            }

            if(inventory.skipsBalance > 0)
            {
                SetSkipButton(ButtonState.Active, inventory.skipsBalance);
            }
            else
            {
                SetSkipButton(ButtonState.Missing, inventory.skipsBalance);
            }
        }
        

        
    }
    /// <summary>
    /// Entries 0, 1 and 2 hold the hint button's active, disabled and missing variants; balance is
    /// not read here.
    /// </summary>
    private void SetHintButton(ButtonState state, int balance)
    {
        switch (state)
        {
            case ButtonState.Active:
                helpButtons[0].SetActive(true);
                helpButtons[1].SetActive(false);
                helpButtons[2].SetActive(false);
                break;
            case ButtonState.Missing:
                helpButtons[0].SetActive(false);
                helpButtons[1].SetActive(false);
                helpButtons[2].SetActive(true);
                break;
            case ButtonState.Disabled:
                helpButtons[0].SetActive(false);
                helpButtons[1].SetActive(true);
                helpButtons[2].SetActive(false);
                break;
            default:
                // Reached only by integer values cast to ButtonState that match none of its
                // members.
                throw new System.ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    /// <summary>
    /// Entries 3 and 4 are the skip button's active and missing variants; Disabled hides both
    /// rather than showing a third object.
    /// </summary>
    private void SetSkipButton(ButtonState state, int balance)
    {
        switch(state)
        {
            case ButtonState.Active:
                helpButtons[3].SetActive(true);
                helpButtons[4].SetActive(false);
                break;
            case ButtonState.Missing:
                helpButtons[3].SetActive(false);
                helpButtons[4].SetActive(true);
                break;
            case ButtonState.Disabled:
                helpButtons[3].SetActive(false);
                helpButtons[4].SetActive(false);
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    public enum ButtonState
    {
        Active,
        Missing,
        Disabled
    }
}
