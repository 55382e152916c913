/*
 * Shows the single reward held in Constants.rewardableItemStatic when the dialog is enabled, and
 * closes itself if none is set. While enabled it raises a static flag and routes the system back
 * button to the collect action. Collecting always closes this dialog. If the wheel controller
 * reports TimeLocked, it also closes the spin wheel dialog and shows the main menu.
 */
using System;
using TMPro;
using UnityEngine;
using Economy.Rewards;
using Debug = UnityEngine.Debug;

public class DailyorSpinRewardDialog : MonoBehaviour
{
    public Transform rewardHolder;
    public TextMeshProUGUI rewardAmountText;

    /// <summary>
    /// Public static, so any code can see whether this dialog is showing without holding a
    /// reference; true from OnEnable until OnDisable.
    /// </summary>
    public static bool isEnabled;

    private void OnEnable()
    {
        isEnabled = true;

        InputManager.instance.systemBackButton.AddListener(BackButton);

        if (Constants.rewardableItemStatic != null)
        {
            SetUpReward(Constants.rewardableItemStatic);
        }
        else
        {
            // With no pending reward the dialog closes itself right after opening.
            UIManager.instance.closeDialog.Invoke(DialogIDs.SpinCollectRewardDialog);
        }
    }

    private void OnDisable()
    {
        isEnabled = false;
        InputManager.instance.systemBackButton.RemoveListener(BackButton);
    }

    private void BackButton()
    {
        CollectButton();
    }
   
    public void CollectButton()
    {
        // TimeLocked means the wheel cannot be spun again yet, so the whole spin flow is closed
        // instead of returning to the wheel.
        if (SpinTheWheelController.instance.wheelState == SpinTheWheelController.WheelState.TimeLocked)
        {
            UIManager.instance.closeDialog.Invoke(DialogIDs.SpinCollectRewardDialog);
            UIManager.instance.closeDialog.Invoke(DialogIDs.SpinTheWheelDialog);
            UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);
        }
        else
        {
            UIManager.instance.closeDialog.Invoke(DialogIDs.SpinCollectRewardDialog);
        }
    }
    private void SetUpReward(RewardableItem item)
    {
        // Every icon is hidden first, so only the one matching the reward type stays visible.
        for (int i = 0; i < rewardHolder.childCount; i++)
        {
            rewardHolder.GetChild(i).gameObject.SetActive(false);
        }
        // Only the first reward entry is shown. The holder's children must be ordered coins,
        // hints, skips to match the switch below.
        rewardAmountText.text = item.rewards[0].amount.ToString();
        switch (item.rewards[0].itemType)
        {
            case RewardableItem.OneReward.ItemType.Coins:
                rewardHolder.GetChild(0).gameObject.SetActive(true);
                break;
            case RewardableItem.OneReward.ItemType.Hints:
                rewardHolder.GetChild(1).gameObject.SetActive(true);
                break;
            case RewardableItem.OneReward.ItemType.Skips:
                rewardHolder.GetChild(2).gameObject.SetActive(true);
                break;
            default:
                // Any other item type throws after the amount text is already set, leaving every
                // icon hidden.
                throw new ArgumentOutOfRangeException();
        }
    }
}
