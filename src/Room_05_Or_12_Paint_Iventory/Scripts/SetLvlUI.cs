/*
 * Shows and resets the per-room UI held by the UiElementsForLvl singleton. Its public methods can
 * be wired to events. OnDisable resets all three rooms' UI, so no bar, text or heat carries over
 * to the next level.
 */
using UnityEngine;

public class SetLvlUI : MonoBehaviour
{
    private void OnDisable()
    {
        //--------------Room_03_01------------------
        DisableUIForRoom_03_01();
        DisableUIForRoom_06_04();
        DisableUIForRoom_12_01();
    }

    public void InvokeUIForRoom_03_01()
    {
        UiElementsForLvl.instance.SetUIRoom_03_01();
    }

    public void DisableUIForRoom_03_01()
    {
        UiElementsForLvl.instance.uiElement_Room_03_01.SetActive(false);
        // Hides every heat so the next run starts with none lit.
        for (int i = 0; i < UiElementsForLvl.instance.heats.Length; i++)
        {
            UiElementsForLvl.instance.heats[i].SetActive(false);
        }

    }

    /// <summary>
    /// index must be valid in both heats and heatsParticle, which are indexed in parallel.
    /// </summary>
    public void Heat_Room_03_01(int index)
    {
        UiElementsForLvl.instance.heats[index].SetActive(true);
        UiElementsForLvl.instance.heatsParticle[index].Play();
    }

    public void FinishHeats()
    {
        UiElementsForLvl.instance.finishParticle.Play();
    }

    //--------------Room_06_04------------------
    public void InvokeUIForRoom_06_04()
    {
        UiElementsForLvl.instance.SetUIRoom_06_04();
    }

    public void DisableUIForRoom_06_04()
    {
        UiElementsForLvl.instance.uiElement_Room_06_04.SetActive(false);
        UiElementsForLvl.instance.bar_Room_06_04.fillAmount = 0f;
    }

    //--------------Room_12_01------------------

    public void DisableAssetBar()
    {
        AssetBar.instance.gameObject.SetActive(false);
    }
    public void InvokeUIForRoom_12_01()
    {
        UiElementsForLvl.instance.SetUIRoom_12_01();
    }

    public void DisableUIForRoom_12_01()
    {
        // Writes the text "0" to match the emptied bar.
        UiElementsForLvl.instance.spidersText.text = 0.ToString();
        UiElementsForLvl.instance.bar_Room_12_01.fillAmount = 0f;
        UiElementsForLvl.instance.uiElement_Room_12_01.SetActive(false);
    }
}
