/*
 * Each time this dialog becomes enabled, it hides both achievement indicator icons held by the
 * achievements manager.
 */
using SELDELOR.Achievements;
using UnityEngine;


public class AchievementDialog : MonoBehaviour
{
    private void OnEnable()
    {
        AchievementsManager.Instance.achievementIconIndicator.gameObject.SetActive(false);
        AchievementsManager.Instance.achievementIconIndicatorExtras.gameObject.SetActive(false);
    }
}
