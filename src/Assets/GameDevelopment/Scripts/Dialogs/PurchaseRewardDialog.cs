/*
 * Reward popup shown after a purchase: it displays the amount of the static purchased item, then
 * credits that many coins when the dialog is disabled, whichever way it closes.
 */
using UnityEngine;
using TMPro;

public class PurchaseRewardDialog : MonoBehaviour
{

    public Transform rewardHolder;
    public TextMeshProUGUI rewardAmountText;

    private void OnEnable()
    {
        if (Constants.purchasableItemStatic != null)
        {
            SetUpReward();
        }
        else
        {
            // With no purchased item the dialog closes at once, and OnDisable then finds null and
            // adds no coins.
            UIManager.instance.closeDialog.Invoke(DialogIDs.SuccessfulPurchaseDialog);
        }
    }

    private void SetUpReward()
    {

        rewardAmountText.text = Constants.purchasableItemStatic.amount.ToString();
    }


    public void CollectButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.SuccessfulPurchaseDialog);
    }

    private void OnDisable()
    {
        if (Constants.purchasableItemStatic != null)
        {
            Economy.EconomyManager.instance.inventory.AddCoins(Constants.purchasableItemStatic.amount);
            Economy.EconomyManager.refreshInventory.Invoke();
        }
    }
}
