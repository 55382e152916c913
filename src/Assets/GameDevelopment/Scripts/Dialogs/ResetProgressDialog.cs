/*
 * Yes closes this dialog, reopens main settings, then resets level progress through LevelOrder.
 */
using UnityEngine;

public class ResetProgressDialog : MonoBehaviour
{
    public void YesButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.ResetProgressDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.MainSettings);
        LevelOrder.instance.ResetLevelProgress();
    }
}
