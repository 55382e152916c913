/*
 * Counts each indexed spike that leaves this trigger and shows only the score object at that
 * count, calling WinCheck when the last one is reached.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Bg_Ghost_Limit : MonoBehaviour
{
    public static Bg_Ghost_Limit instance;
    [SerializeField]
    private List<GameObject> scores;

    public int score;

    private void Awake()
    {
        instance = this;
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.name == BG_Tap_And_Jump.instance.spikes[BG_Tap_And_Jump.instance.spikeIndex].transform.name)
        {
            score++;
            for (int i = 0; i < scores.Count; i++)
            {
                scores[i].gameObject.SetActive(false);
            }

            // The score is the index into scores, so scores[0] stands for zero points.
            scores[score].SetActive(true);

            if (score == scores.Count-1)
            {
                BG_Tap_And_Jump.instance.WinCheck();
            }
            
        }
    }
  /// <summary>
  /// Turns off every score object and shows the first one again to match a score of zero.
  /// </summary>
  public void RestartScore()
    {
        for (int i = 0; i < scores.Count; i++)
        {
            scores[i].gameObject.SetActive(false);
        }

        scores[0].gameObject.SetActive(true);
        score = 0;

    }


}
