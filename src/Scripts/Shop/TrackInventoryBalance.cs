/*
 * Keeps a text label in step with the EconomyManager balance for itemType while enabled, by
 * listening to refreshInventory. The first value, and every change when trackInstant is set, is
 * shown at once. Otherwise BalanceChanged only records the target, and Update counts the shown
 * number toward it in steps sized by the gap. If EconomyManager has no instance on enable,
 * SetListener retries once after 0.1 s.
 */
using Economy;
using Economy.Items;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrackInventoryBalance : MonoBehaviour
{
    public float refreshTime = 0.01f;

    public bool trackInstant;
    private float timeOfLastRefresh;
    /// <summary>
    /// -1 marks that nothing has been shown yet, so the first BalanceChanged writes the value
    /// directly instead of counting.
    /// </summary>
    private int balance = -1;
    private int newBalance = -1;

    public string prefix;
    public string sufix;

    public PurchasableItem.ItemType itemType;
    private bool animateBalance;

    public bool refreshOnEnable = true;


    private void OnEnable()
    {
        if (EconomyManager.instance == null)
        {
            Invoke("SetListener", 0.1f);
            return;
        }
        BalanceChanged();
        EconomyManager.refreshInventory.AddListener(BalanceChanged);
    



        // Without refreshOnEnable, a balance that changed while disabled counts from the old shown
        // number instead of jumping.
        if (refreshOnEnable == true)
        {
            newBalance = EconomyManager.instance.GetBalance(itemType);
            balance = newBalance;
            SetText(balance.ToString());
        }
    }

    public void SetListener()
    {
        BalanceChanged();
        EconomyManager.refreshInventory.AddListener(BalanceChanged);

        if (refreshOnEnable == true)
        {
            newBalance = EconomyManager.instance.GetBalance(itemType);
            balance = newBalance;
            SetText(balance.ToString());
        }
        else
        {
            newBalance = EconomyManager.instance.GetBalance(itemType);
            balance = newBalance;
            SetText(balance.ToString());
        }
    }


    private void OnDisable()
    {
        // Removing the listener here pairs with the AddListener on enable, so the handler is not
        // registered twice across enable cycles.
        EconomyManager.refreshInventory.RemoveListener(BalanceChanged);
    }
    private void BalanceChanged()
    {
        newBalance = EconomyManager.instance.GetBalance(itemType);
        if (trackInstant || balance == -1)
        {
            balance = newBalance;
            SetText(balance.ToString());
        }
        else
        {
            animateBalance = true;
        }
    }

    private void Update()
    {
        if (animateBalance == true && trackInstant == false)
        {
            // The flag is cleared on the Update after the shown value reaches the target. The text
            // is rewritten every frame while animating.
            if (balance == newBalance)
            {
                animateBalance = false;
            }

            // refreshTime allows at most one step per interval. Each step is no larger than the
            // gap that selects it, so the count never overshoots. Example: going from 0 to 30, the
            // gap is over 10, so the count rises by 5 four times to 20 and then by 1 ten times, 14
            // steps in all.
            if (balance < newBalance && Time.time - timeOfLastRefresh > refreshTime)
            {
                timeOfLastRefresh = Time.time;
                if (newBalance - balance > 5000)
                {
                    balance += 1000;
                }
                else if (newBalance - balance > 1000)
                {
                    balance += 500;
                }
                else if (newBalance - balance > 500)
                {
                    balance += 100;
                }
                else if (newBalance - balance > 100)
                {
                    balance += 10;
                }
                else if (newBalance - balance > 10)
                {
                    balance += 5;
                }
                else
                {
                    balance += 1;
                }
            }
            else if (balance > newBalance && Time.time - timeOfLastRefresh > refreshTime)
            {
                timeOfLastRefresh = Time.time;
                if (balance - newBalance > 5000)
                {
                    balance -= 1000;
                }
                else if (balance - newBalance > 1000)
                {
                    balance -= 500;
                }
                else if (balance - newBalance > 500)
                {
                    balance -= 100;
                }
                else if (balance - newBalance > 100)
                {
                    balance -= 10;
                }
                else if (balance - newBalance > 10)
                {
                    balance -= 5;
                }
                else
                {
                    balance -= 1;
                }
            }
            SetText(balance.ToString());
        }
    }

    private void SetText(string text)
    {
        // TextMeshProUGUI is tried before TextMeshPro, and with neither present the label is left
        // unchanged.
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
