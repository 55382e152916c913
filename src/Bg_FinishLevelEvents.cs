/*
 * Exposes the currently enabled instance statically and resets its miss-click count on every
 * enable. StopTimerAndTroubles recentres the camera and stops the timer, the bat and the ghosts.
 */
using UnityEngine;

public class Bg_FinishLevelEvents : MonoBehaviour
{
    public static Bg_FinishLevelEvents instance;
    [HideInInspector] public int missClick;

    void OnEnable()
    {
        instance = this;
        missClick = 0;
    }
    void OnDisable()
    {
        instance = null;
    }

    public void StopTimerAndTroubles()
    {
        CameraMoveController.instance.MoveCameraToPosition(new Vector3(0f, 0f, -10f), false);
        Bg_GameplayTimer.instance.StopTimer();
        Bg_Troubles.instance.StopBat();
        Bg_Troubles.instance.RemoveGhosts();
    }
}
