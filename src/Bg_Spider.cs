/*
 * Tracks a spider minigame in which eight legs are cut and four eyes closed. WinCheck only reads
 * the public counters legsCutted and eyesClosed. It fires each goal's reaction and events once,
 * guarded by its flag. Once both flags are set, it starts the coroutine that plays the fallback
 * animation and reports the minigame finished. HintSpider points at the first leg, and after that
 * the first eye, whose collider is still enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class Bg_Spider : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened spider.
    /// </summary>
    public static Bg_Spider Instance;

    public GameObject[] legs;
    public GameObject[] legsHint;
    public GameObject[] eyes;
    public GameObject[] eyesHint;

    public GameObject spider;

    public GameObject scissors;
    public GameObject scissorsAssetbar;

    public GameObject spray;
    public GameObject sprayAssetbar;

    [HideInInspector]
    public int legsCutted;

    [HideInInspector]
    public int eyesClosed;

    private bool legsOver;
    private bool eyesOver;

    public BgEventSystem legsOverEvent;
    public BgEventSystem eyesOverEvent;

    void Awake()
    {
        Instance = this;
    }

    public void WinCheck()
    {
        // Exact match on 8 and 4; the flag keeps the reaction and events from firing again on
        // later calls.
        if (legsCutted == 8 && !legsOver)
        {
            legsOver = true;
            ReactionController.instance.InvokeReaction("leggsCutted");
            legsOverEvent.InvokeEvents();
        }
        if (eyesClosed == 4 && !eyesOver)
        {
            eyesOver = true;
            ReactionController.instance.InvokeReaction("eyesCutted");
            eyesOverEvent.InvokeEvents();
        }

        if(eyesOver && legsOver)
        {
            StartCoroutine(FallBackSpider());
        }
    }

    private IEnumerator FallBackSpider()
    {
        yield return new WaitForSeconds(1f);

        spider.GetComponent<Animator>().SetTrigger("fallback");

        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }

    public void HintSpider()
    {
        if(legsOver == false)
        {
            // legs and legsHint are read with the same index, so the two arrays must line up; the
            // first leg with an enabled collider gets the hint.
            for(int i = 0; i < legs.Length; i++)
            {
                if (legs[i].GetComponent<Collider2D>().enabled == true)
                {
                    HintHandController.instance.ShowDragHint2("scissors_os", legsHint[i]);
                    return;
                }
            }
        }
        else if(eyesOver == false)
        {
            for (int i = 0; i < eyes.Length; i++)
            {
                if (eyes[i].GetComponent<Collider2D>().enabled == true)
                {
                    // Only the eye hint spends a hint here; the leg branch shows its hint without
                    // calling MgSpendHint.
                    HintManager.instance.MgSpendHint();
                    HintHandController.instance.ShowDragHint2("spray_pick", eyesHint[i]);
                    return;
                }
            }
        }

    }
}
