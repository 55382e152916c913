/*
 * Holds the offer's text fields and a BuyButton handler whose body takes no action.
 */
using UnityEngine;
using TMPro;

public class SpecialOfferDialog : MonoBehaviour
{
    public TextMeshProUGUI rewardAmountText;
    public TextMeshProUGUI oldPriceText;
    public TextMeshProUGUI newPriceText;
    public void BuyButton()
    {

    }


}
