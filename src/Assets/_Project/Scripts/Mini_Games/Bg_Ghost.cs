/*
 * When the ghost touches the spike that BG_Tap_And_Jump currently indexes, the run is lost. It
 * fires the lost events, shows the start animation, stops the sky, kills the tween sequence and
 * the spike-moving coroutine, re-enables the restart collider and calls WinCheck.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_Ghost : MonoBehaviour
{
    public static Bg_Ghost instance;
    public bool alive =true;

    private void Awake()
    {
        instance = this;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the spike at spikeIndex is matched, by name.
        if (collision.transform.name == BG_Tap_And_Jump.instance.spikes[BG_Tap_And_Jump.instance.spikeIndex].transform.name)
        {
            BG_Tap_And_Jump.instance.onLost.InvokeEvents();
            StartCoroutine(WaitForAlive());
            alive = false;
            BG_Tap_And_Jump.instance.animStart.gameObject.SetActive(true);
            BG_Tap_And_Jump.instance.skyAnim.SetTrigger("stop_sky");
            BG_Tap_And_Jump.instance.mySequence.Kill();
            BG_Tap_And_Jump.instance.restartButton.GetComponent<Collider2D>().enabled = true;
            StopCoroutine(BG_Tap_And_Jump.instance.moveSpikes);
            BG_Tap_And_Jump.instance.WinCheck();
        }
    }

   private IEnumerator WaitForAlive()
    {
        yield return new WaitForSeconds(1.1f);
        alive = false;
    }



}
