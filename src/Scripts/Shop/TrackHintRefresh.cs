/*
 * Shows the inventory hint count, framed by prefix and sufix, on the same object's TextMeshPro
 * text. It updates whenever RefreshHints is called through the static instance, which holds the
 * last object to wake.
 */
using Economy;
using Economy.Items;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrackHintRefresh : MonoBehaviour
{
    private int balance = -1;
    private int newBalance = -1;

    public static TrackHintRefresh instance;
    public PurchasableItem.ItemType itemType;
    private bool animateBalance;
    public string prefix;
    public string sufix;

    private void Awake()
    {
        instance = this;
    }

    public void RefreshHints()
    {
        BalanceChanged();
    }
    private void BalanceChanged()
    {
        SetText(EconomyManager.instance.inventory.GetHintsNum().ToString());
    }

    private void SetText(string text)
    {
        // The UI text component is tried first. With neither component present, nothing changes.
        if (GetComponent<TextMeshProUGUI>() != null)
        {
            GetComponent<TextMeshProUGUI>().text = prefix + text + sufix;
        }
        else if (GetComponent<TextMeshPro>() != null)
        {
            GetComponent<TextMeshPro>().text = prefix + text + sufix;
        }
    }
}
