/*
 * Shop card for a hints item, priced in coins or unlocked by rewarded video. Start fills the card
 * and wires the Button's click to CardClicked. OnEnable re-checks video availability each time the
 * card is shown. Outside the book, a failed coin purchase closes the hints shop and opens the
 * no-coins dialog, and a successful one plays the purchase sound.
 */
using Ads;
using Economy;
using Economy.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HintsShopCard : MonoBehaviour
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

    void OnEnable()
    {
        // OnEnable runs before Start on first activation and again on every later activation. A
        // video card therefore hides itself whenever no video is ready, even after it was shown
        // once.
        if (purchasableItem.purchaseType == PurchasableItem.PurchaseType.ForVideo)
        {
            if (!AdsManager.instance.IsRewardedVideoReady(AdPlacementSettings.Location.ShopItemHints))
            {
                gameObject.SetActive(false);
                AdsManager.instance.RequestVideo(AdPlacementSettings.Location.ShopItemHints);
                return;
            }
        }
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
            if (!AdsManager.instance.IsRewardedVideoReady(AdPlacementSettings.Location.ShopItemHints))
            {
                gameObject.SetActive(false);
                AdsManager.instance.RequestVideo(AdPlacementSettings.Location.ShopItemHints);
                return;
            }

            videoParts.SetActive(true);
            coinsParts.SetActive(false);
        }
        else
            priceText.text = purchasableItem.priceInCoins.ToString();
        // Example: amount 3 shows "x3".
        rewardText.text = "x" + purchasableItem.amount.ToString();
    }

    public void CardClicked()
    {
        if (purchasableItem != null)
        {
            var purchaseResult = EconomyManager.instance.PurchaseItem(purchasableItem);
            // In book mode a failure is silent, and only success plays the sound.
            if (isBook)
            {
                if (purchaseResult == true)
                {
                    SoundManager.instance.PlaySound(SoundItem.purchase_notification);
                }
            }
            else
            {

                if (purchaseResult == false)
                {
                    // Failed video purchases open no dialog.
                    if (purchasableItem.purchaseType != PurchasableItem.PurchaseType.ForVideo)
                    {
                        UIManager.instance.closeDialog.Invoke(DialogIDs.HintsShopDialog);
                        UIManager.instance.showDialog.Invoke(DialogIDs.NoCoinsDialog);
                    }
                }
                else
                {
                    SoundManager.instance.PlaySound(SoundItem.purchase_notification);
                }

            }
        }
    }
}
