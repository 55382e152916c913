/*
 * Shop window that shows one tab holder at a time and pauses the gameplay timer while it is open
 * during gameplay. Each tab button closes the other two shop dialogs and opens one, and
 * ShopTabsListener reacts to that showDialog call by calling ShowTab with the matching index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopDialogMain : MonoBehaviour
{
    public List<GameObject> holders;
    public List<Animator> tabAnimators;
    private int activeTab;

    void Start()
    {
        InputManager.instance.systemBackButton.AddListener(CloseShop);
    }

    /// <summary>
    /// holders and tabAnimators are matched by index, so tabAnimators needs at least as many
    /// entries; an index outside holders hides every holder but is still stored.
    /// </summary>
    public void ShowTab(int index)
    {
        activeTab = index;
        for (int i = 0; i < holders.Count; i++)
        {
            if (i == index)
            {
                holders[i].SetActive(true);
                tabAnimators[i].SetBool("Enabled", true);
            }
            else
            {
                holders[i].SetActive(false);
                tabAnimators[i].SetBool("Enabled", false);
            }
        }
    }

    void OnEnable()
    {
        // gameplay is false while the main menu is enabled, so the timer is only paused and
        // resumed when the shop opens from gameplay.
        if (Bg_GameplayTimer.instance.gameplay)
        {
            Bg_GameplayTimer.instance.StopTimer();
        }

    }
    void OnDisable()
    {
        if (Bg_GameplayTimer.instance.gameplay)
        {
            Bg_GameplayTimer.instance.ResumeTime();
        }

    }
    public int GetActiveTab()
    {
        return activeTab;
    }
    public void CloseShop()
    {
        UIManager.instance.CloseShop();
    }

    public void CoinsButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.HintsShopDialog);
        UIManager.instance.closeDialog.Invoke(DialogIDs.SkipsShopDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.CoinsShopDialog);
    }
    public void HintsButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.CoinsShopDialog);
        UIManager.instance.closeDialog.Invoke(DialogIDs.SkipsShopDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.HintsShopDialog);
    }

    public void SkipsButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.CoinsShopDialog);
        UIManager.instance.closeDialog.Invoke(DialogIDs.HintsShopDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.SkipsShopDialog);
    }

}
