/*
 * Drives a wind-up music box: pressing the box sets pressed and loops the play animation. While
 * the box is held, each Holding call adds 0.003 to the fill, turns the lever by -2.2 degrees and
 * writes the fill to the shared UiElementsForLvl bar. On release, a coroutine drains 0.005 per
 * frame and turns the lever back. Draining stops at zero or when the box is pressed again. A fill
 * of 1 finishes the minigame.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using static EP.Utils.SpineHelper;
using EP.Utils.Events;

public class Bg_MusicBox : MiniGameInputController
{
    public Transform box;
    public Transform lever;

    public bool pressed;

    /// <summary>
    /// Not clamped; starting from 0, about 334 Holding calls reach 1.
    /// </summary>
    private float barFill;

    public SkeletonAnimation musicBox;

    public BgEventSystem onBoxPressed;
    public BgEventSystem onBoxStop;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (box.name == hitObject.transform.name)
        {
            pressed = true;
            musicBox.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation { animation = "music_box_play", loop = true });
            onBoxPressed.InvokeEvents();
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (pressed)
        {
            barFill += 0.003f;
            lever.localEulerAngles += new Vector3(0,0,-2.2f);
            UiElementsForLvl.instance.bar_Room_06_04.fillAmount = barFill;
            WinCheck();
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (pressed)
        {
            pressed = false;
            StartCoroutine(StopPlayBox());
            onBoxStop.InvokeEvents();
        }
    }

    private IEnumerator StopPlayBox()
    {
        Debug.Log("<color=cyan> StopPlayBox </color>");
        musicBox.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation { animation = "music_box_reverse", loop = true });
        // Draining can overshoot slightly below zero, for example 0.003 becomes -0.002, before the
        // loop exits.
        while (!pressed && barFill > 0f)
        {
            barFill -= 0.005f;
            UiElementsForLvl.instance.bar_Room_06_04.fillAmount = barFill;
            lever.localEulerAngles += new Vector3(0,0,2.2f);
            yield return null;
        }
        musicBox.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation { animation = "music_box_static_no_handle", loop = true });
    }

    private void WinCheck()
    {
        if (barFill >= 1f)
        {
            // Clearing pressed stops further fill from Holding, and disabling the collider blocks
            // any new press.
            pressed = false;
            onBoxStop.InvokeEvents();
            box.GetComponent<Collider2D>().enabled = false;
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }

    }

    public void MgHint()
    {
        Debug.Log("<color=cyan> Hint </color>");
        HintManager.instance.MgSpendHint();
        HintHandController.instance.ShowPointerClickOnPosition(box.gameObject);
    }
}
