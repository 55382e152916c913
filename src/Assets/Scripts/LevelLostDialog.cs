/*
 * When shown, plays the time-up sound and tells the mixer controller that gameplay ended; its
 * buttons restart the level or leave it unfinished.
 */
using UnityEngine;

public class LevelLostDialog : MonoBehaviour
{
    private void OnEnable()
    {
        SoundManager.instance.PlaySound(SoundItem.time_is_up);
        MixerController.instance.GamePlayEnded();
    }

    public void RestartButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.LevelLost);
        LevelOrder.instance.ForceRestartLevel();
    }

    public void HomeButtonClicked()
    {
        LevelOrder.instance.ExitNotFinishedLevel();
    }
}
