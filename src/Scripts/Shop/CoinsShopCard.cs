/*
 * Shop card for a purchasable coin item. Start fills the title, price, reward and one ribbon from
 * the item. CardClicked passes the item to EconomyManager.PurchaseItem without using the result. A
 * video-rewarded card hides itself when no rewarded video is ready.
 */
using System.Collections.Generic;
using Ads;
using DG.Tweening;
using Economy;
using Economy.Items;
using Purchasing;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class CoinsShopCard : MonoBehaviour
{
    public PurchasableItem purchasableItem;
    public ScriptableText cardTitle;
    public TextMeshProUGUI cardNameText;
    public TextMeshProUGUI rewardText;
    public TextMeshProUGUI priceText;
    public List<GameObject> ribbons;
    public GameObject videoParts;

    private void Start()
    {
        SetCard();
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
            {
                // Returning here leaves the reward text and ribbons unset, and a video is
                // requested for the coins placement.
                if (!AdsManager.instance.IsRewardedVideoReady(AdPlacementSettings.Location.ShopItemCoins))
                {
                    gameObject.SetActive(false);
                    AdsManager.instance.RequestVideo(AdPlacementSettings.Location.ShopItemCoins);
                    return;
                }

                videoParts.SetActive(true);
                priceText.gameObject.SetActive(false);
            }
        }
        else
            priceText.text = purchasableItem.priceText;
        rewardText.text = purchasableItem.amount.ToString();


        // Ribbons are indexed 0 for best value, 1 for free and 2 for special offer. The first true
        // flag in that order wins, so the list needs an entry for each index that can be reached.
        if (purchasableItem.bestValue == true)
        {
            ribbons[0].SetActive(true);
        }
        else if (purchasableItem.free == true)
        {
            ribbons[1].SetActive(true);
        }
        else if (purchasableItem.specialOffer == true)
        {
            ribbons[2].SetActive(true);
        }
    }

    public void CardClicked()
    {
        if (purchasableItem != null)
            EconomyManager.instance.PurchaseItem(purchasableItem);
    }
}
