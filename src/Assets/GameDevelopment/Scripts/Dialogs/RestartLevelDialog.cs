/*
 * Confirms a level restart. The timer pauses half a second after the dialog opens and resumes when
 * it closes. Yes clears the bat and ghost troubles, returns to the gameplay menu and restarts the
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RestartLevelDialog : MonoBehaviour
{

    void OnEnable()
    {
        StartCoroutine(WaitAndStopTimer());

    }
    void OnDisable()
    {
        Bg_GameplayTimer.instance.ResumeTime();
    }
    private IEnumerator WaitAndStopTimer()
    {
        yield return new WaitForSeconds(0.5f);
        Bg_GameplayTimer.instance.StopTimer();
    }
    public void YesButton()
    {
        Bg_GameplayTimer.instance.StopTimer();
        Bg_Troubles.instance.StopBat();
        Bg_Troubles.instance.RemoveGhosts();
        UIManager.instance.closeDialog.Invoke(DialogIDs.ConfirmRestartDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
        LevelOrder.instance.ForceRestartLevel();
    }

}
