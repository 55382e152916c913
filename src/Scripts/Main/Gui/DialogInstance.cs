/*
 * Drives one UI dialog from UIManager's shared show and close events, acting only on events whose
 * id equals dialogInstanceId. A shown flag makes repeated show or close requests do nothing.
 * Showing plays a sound, blocks gameplay, starts the open animation or activates the content, and
 * sets the blur, and closing undoes these steps. While the dialog is shown, an Escape press that
 * both starts and ends in that time closes it and then opens the dialogs in openDialogsOnClose.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogInstance : MonoBehaviour
{
    public bool controlEscapeButton = true;
    public bool playAnimation = true;

    [Header("Default")]
    public DialogIDs dialogInstanceId;
    public List<DialogIDs> openDialogsOnClose;

    [Tooltip("Ukoliko je true: na on/off ce se i blokirati/odblokirati gameplay, ukoliko je false: nece uopste uticati na gameplay. Moze da se desi da neki drugi dijalog blokira i dalje gameplay")]
    public bool blockGameplay = true;

    public bool UseBlur;
    public bool turnOffBlurOnDisable;

    [Header("Sounds")]
    public bool playOpenSound = true;
    public bool playCloseSound = true;

    private bool dialogShown;
    /// <summary>
    /// Set only by an Escape key-down seen while the dialog is shown. A key-up whose press began
    /// earlier therefore cannot close it, such as the key-up that in the same frame closed another
    /// dialog and opened this one.
    /// </summary>
    private bool didStartEscape;

    private void Start()
    {
        if (UIManager.instance != null)
        {
            UIManager.instance.showDialog.AddListener(ShowDialog);
            UIManager.instance.closeDialog.AddListener(CloseDialog);
        }
        else
        {
            Debug.LogError("UIManager null");
        }
    }
    
    private void OnDestroy()
    {
        if(UIManager.instance != null)
        {
            UIManager.instance.showDialog.RemoveListener(ShowDialog);
            UIManager.instance.closeDialog.RemoveListener(CloseDialog);
        }
    }

    public bool IsDialogShown()
    {
        return dialogShown;
    }

    private void ShowDialog(DialogIDs id)
    {
        if (dialogInstanceId != id)
        {
            return;
        }

        if (dialogShown)
            return;

        // Before the gameplay menu shows, the asset bar is activated and shown unless the current
        // level's name is one of the two listed. When loading from the scene, the bar is only told
        // to show and is not activated here.
        if (dialogInstanceId == DialogIDs.GamePlayMenu)
        {
            string levelName = LevelOrder.instance.defaultLevels[LevelOrder.instance.GetCurrentLevelIndex()].name;
            Debug.Log("<color=red> Ime levela je </color>" + levelName);
            if (!LevelOrder.instance.loadFromScene)
            {
                if (levelName != "Room_06_05" && levelName != "Room_12_02")
                {
                    AssetBar.instance.gameObject.SetActive(true);
                    AssetBar.instance.ShowAssetBar();
                }
            }
            else
            {
                AssetBar.instance.ShowAssetBar();
            }
        }

        dialogShown = true;

        if (playOpenSound && SoundManager.instance != null)
        {
            SoundManager.instance.PlaySound(SoundItem.DialogOpen);
        }

        if (blockGameplay)
        {
            Debug.Log("BlockGamePlay : " + dialogInstanceId);
            UIManager.instance.BlockGameplay(dialogInstanceId);
        }

        if (playAnimation)
        {
            Debug.Log("ShowDialog anim " + dialogInstanceId);
            // The first child must hold an Animator with ShowDialog and CloseDialog triggers.
            // Without animation, the first grandchild is switched on and off directly instead.
            transform.GetChild(0).GetComponent<Animator>().SetTrigger("ShowDialog");
        }
        else
        {
            Debug.Log("ShowDialog no anim " + dialogInstanceId);
            transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        }

        // Each shown dialog sets the blur state, on when UseBlur is set and explicitly off
        // otherwise, so the most recently shown dialog decides it.
        if (UseBlur)
        {
            Debug.Log("ShowBlur " + this.name);
            if(BlurRenderer.instance != null)
            {
                BlurRenderer.instance.ShowBlur();
            }
        }
        else
        {
            Debug.Log("HideBlur " + this.name);
            if (BlurRenderer.instance != null)
            {
                BlurRenderer.instance.HideBlur();
            }
        }
    }

    private void CloseDialog(DialogIDs id)
    {
        if (dialogInstanceId != id)
        {
            return;
        }

        if (!dialogShown)
            return;

        if (dialogInstanceId == DialogIDs.GamePlayMenu && AssetBar.instance.gameObject.activeSelf)
        {
            AssetBar.instance.HideAssetBar();
        }

        Debug.Log("CloseDialog: " + id);

        dialogShown = false;
        didStartEscape = false;

        if (playCloseSound && SoundManager.instance != null)
        {
            SoundManager.instance.PlaySound(SoundItem.DialogClose);
        }

        if (blockGameplay)
        {
            Debug.Log("UnblockGameplay : " + dialogInstanceId);
            UIManager.instance.UnblockGameplay(dialogInstanceId);
        }

        if (playAnimation)
        {
            Debug.Log("CloseDialog anim " + dialogInstanceId);
            transform.GetChild(0).GetComponent<Animator>().SetTrigger("CloseDialog");
        }
        else
        {
            Debug.Log("CloseDialog no anim " + dialogInstanceId);
            transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        // On close, blur is removed only when this flag is set; otherwise it stays as the last
        // shown dialog left it.
        if(turnOffBlurOnDisable)
        {
            BlurRenderer.instance.HideBlur();
        }
    }

    private void Update()
    {
        if (!dialogShown)
            return;

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            didStartEscape = true;
        }

        if(Input.GetKeyUp(KeyCode.Escape) && didStartEscape && controlEscapeButton && !Constants.nativeFullscreenShown)
        {
            // Closing goes through the shared event, so every listener for this id reacts, and it
            // happens before the follow-up dialogs are opened.
            UIManager.instance.closeDialog.Invoke(dialogInstanceId);

            for(int i = 0; i < openDialogsOnClose.Count; i++)
            {
                UIManager.instance.showDialog.Invoke(openDialogsOnClose[i]);
            }
        }
    }
   
}
