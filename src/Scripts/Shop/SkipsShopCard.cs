/*
 * Shop card for a skips item, priced in coins or unlocked by rewarded video. Start fills the card
 * and wires the Button to CardClicked. When no rewarded video is ready for the skips placement, a
 * video card hides itself and requests one. A failed coin purchase plays a click sound in book
 * mode, or otherwise closes the skips shop and opens the coins shop.
 */
using Ads;
using Economy;
using Economy.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkipsShopCard : MonoBehaviour
{
    public PurchasableItem purchasableItem;
    public ScriptableText cardTitle;
    public TextMeshProUGUI cardNameText;
    public TextMeshProUGUI rewardText;
    public TextMeshProUGUI priceText;
    public GameObject videoParts;
    public GameObject coinsParts;
    public bool isBook = false;
    // Start is called before the first frame update
    void Start()
    {
        SetCard();
        GetComponent<Button>().onClick.AddListener(CardClicked);
    }


    void SetCard()
    {
        if (cardTitle != null)
        {
            cardNameText.text = cardTitle.textData;
        }
        if (purchasableItem == null)
            return;
        if (purchasableItem.purchaseType == PurchasableItem.PurchaseType.ForVideo)
        {
            if (!AdsManager.instance.IsRewardedVideoReady(AdPlacementSettings.Location.ShopItemSkips))
            {
                gameObject.SetActive(false);
                AdsManager.instance.RequestVideo(AdPlacementSettings.Location.ShopItemSkips);
                return;
            }

            videoParts.SetActive(true);
            coinsParts.SetActive(false);
        }
        else
            priceText.text = purchasableItem.priceInCoins.ToString();
        // Example: amount 2 shows "x2".
        rewardText.text = "x" + purchasableItem.amount.ToString();
    }

    public void CardClicked()
    {
        if (purchasableItem != null)
        {
            var purchaseResult = EconomyManager.instance.PurchaseItem(purchasableItem);
            // Unlike the hints card, success plays no sound here in either mode.
            if (isBook)
            {
                if (purchaseResult == false)
                {
                    // Failed video purchases give no feedback.
                    if (purchasableItem.purchaseType != PurchasableItem.PurchaseType.ForVideo)
                    {
                        SoundManager.instance.PlaySound(SoundItem.Coin_Click);

                    }
                }
            }
            else
            {
                if (purchaseResult == false)
                {
                    if (purchasableItem.purchaseType != PurchasableItem.PurchaseType.ForVideo)
                    {
                        UIManager.instance.closeDialog.Invoke(DialogIDs.SkipsShopDialog);
                        UIManager.instance.showDialog.Invoke(DialogIDs.CoinsShopDialog);
                    }
                }
            }
        }
    }
}
