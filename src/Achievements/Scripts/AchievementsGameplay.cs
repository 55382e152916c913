/*
 * Plays the in-game achievement popup: each call activates it, fires its completion animation
 * trigger and, four seconds later, clears the manager's gamePlayAchievement flag; Awake publishes
 * the component through the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELDELOR.Achievements
{
    public class AchievementsGameplay : MonoBehaviour
    {
        public static AchievementsGameplay instance;
        public GameObject achievementGameplay;
        Coroutine gameplayAchievement;

        void Awake()
        {
            instance = this;
        }

        public void ShowGameplayAchievement()
        {
            achievementGameplay.SetActive(true);

            // Stopping the running timer makes repeated calls restart the four-second wait, so an
            // earlier call cannot clear the flag early.
            if (gameplayAchievement != null)
            {
                StopCoroutine(gameplayAchievement);
            }
            gameplayAchievement = null;
            gameplayAchievement = StartCoroutine(ShowGameplayAchievementCorutine());

        }


        IEnumerator ShowGameplayAchievementCorutine()
        {
            achievementGameplay.GetComponent<Animator>().SetTrigger("complete_achievement");


            yield return new WaitForSeconds(4);
            AchievementsManager.Instance.gamePlayAchievement = false;
        }
    }
}
