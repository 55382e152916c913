/*
 * Turns a UI Button click into dialog flow. It optionally tells UIManager that the shop is opening
 * and plays a sound for a few button types. It then fires close events for closeDialogs and
 * afterwards show events for openDialogs, each in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonAction : MonoBehaviour
{
    [Header("Flow")]
    public List<DialogIDs> openDialogs;
    public List<DialogIDs> closeDialogs;

    [Header("Shop")]
    public bool opensShop;
    public ShopOpenedFrom shopOpenedFrom;

    [Header("Button Properties")]
    public ButtonType buttonType;

    private void OnEnable()
    {
        if(GetComponent<Button>() != null)
        {
            // The listener is added on enable and removed on disable, so re-enabling does not
            // stack duplicate listeners and a disabled object does not react.
            GetComponent<Button>().onClick.AddListener(ButtonClicked);
        }
    }

    private void OnDisable()
    {
        if (GetComponent<Button>() != null)
        {
            GetComponent<Button>().onClick.RemoveListener(ButtonClicked);
        }
    }

    void ButtonClicked()
    {
        if (opensShop)
        {
            UIManager.instance.ShopIsOpening(shopOpenedFrom);
        }

        PlayButtonSound();

        // Closes run before opens, so a dialog in both lists ends up shown, and the gameplay
        // blocks held by closed dialogs are released before new dialogs block.
        for(int i = 0; i < closeDialogs.Count; i++)
        {
            UIManager.instance.closeDialog.Invoke(closeDialogs[i]);
        }

        for(int i = 0; i < openDialogs.Count; i++)
        {
            UIManager.instance.showDialog.Invoke(openDialogs[i]);
        }
    }

    void PlayButtonSound()
    {
        if (SoundManager.instance == null)
        {
            Debug.LogError("SoundManager missing");
            return;
        }

        // Only these three types play a sound here; every other type, Regular and NoSound
        // included, stays silent in this method.
        switch (buttonType)
        {
            case ButtonType.Hint_Gameplay: SoundManager.instance.PlaySound(SoundItem.hint_invoke); break;
            case ButtonType.Open_Wardrobe: SoundManager.instance.PlaySound(SoundItem.ui_wardrobe_open); break;
            case ButtonType.Close_Wardrobe: SoundManager.instance.PlaySound(SoundItem.ui_wardrobe_close); break;
            default: break;
        }
    }

    public enum ButtonType
    {
        Regular,
        Positive,
        Negative,
        Locked,
        Arrow,
        NoSound,

        Click_Enter,
        Click_Exit,
        Click_Page_Turn,
        Click_Settings_Exit,
        Coin_Click,
        Fish_Click,
        Gameplay_Shop_Enter,
        Menu_Coins_Click,
        Menu_Fish_Click,
        Menu_Mouse_Click,
        Mouse_Click,
        Play_Click,
        Purchase_Coins,
        Purchase_Fish,
        Purchase_Mice,
        Settings_Click_Enter,
        Settings_Main_Click,
        Hint_Gameplay,
        Open_Wardrobe,
        Close_Wardrobe,

    }

    public enum ShopOpenedFrom
    {
        MainMenu,
        GamePlay,
        LastOpenedDialog
    }
    
}
