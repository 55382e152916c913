/*
 * Runs a lamp puzzle made of stages: clicking a lamp toggles it, and a stage is solved when
 * exactly the lamps listed for it are lit. ToggleLamp flips a lamp, keeps clickNumber equal to the
 * number of lit lamps and calls WinCheck. WinCheck either re-enables clicking or fires the stage
 * events and moves to the next stage. Between stages, input is paused while every lamp is switched
 * off after a short delay. After the last stage the minigame is reported finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BG;

public class BgLampLetterSequence : MiniGameInputController
{
    public Animator hintsAnimator;
    [Header("BG Lamp Letter Sequence")]
    public bool canPlay = false;

    [Serializable]
    public struct LampSequence
    {
        /// <summary>
        /// Indices into lamp that must be lit, and be the only lit lamps, for this stage.
        /// </summary>
        public int[] correctLampId;
        public BgEventSystem onCorrect;
    }

   [Serializable]
    public struct Lamp
    {
        public GameObject lamp;
        public bool active;
        [Space]
        public BgEventSystem onActivate;
        public BgEventSystem onDeactivate;
    }

    public LampSequence[] sequence;
    public Lamp[] lamp;

    [Space]
    public BgEventSystem onClick;
    public BgEventSystem onLampToggle;

    int currentSequence = 0;
    int clickNumber = 0;
    /// <summary>
    /// Cleared at the start of each toggle and set again by WinCheck, so clicks are refused until
    /// the check ends. After the last stage it stays false.
    /// </summary>
    bool canClick = true;

    public bool CanPlay
    {
        set
        {
            canPlay = value;
        }
        get
        {
            return canPlay;
        }
    }

    public void ToggleLamp(GameObject go)
    {
        if (!canPlay || !canClick)
        {
            return;
        }

        canClick = false;

        onClick.InvokeEvents();

        int id = 0;
        // The clicked lamp is found by comparing GameObject references with each entry in lamp.
        for (int i = 0; i < lamp.Length; i++)
        {
            if (lamp[i].lamp == go)
            {
                id = i;
                break;
            }
        }

        lamp[id].active = !lamp[id].active;

        if(lamp[id].active)
        {
            clickNumber++;
        }
        else
        {
            clickNumber--;
        }

        if (lamp[id].active)       
        {
            lamp[id].onActivate.InvokeEvents();
        }
        else
        {
            lamp[id].onDeactivate.InvokeEvents();
        }

        WinCheck();
    }

    void WinCheck()
    {
        // The stage passes only if the lit count equals the list length and every listed lamp is
        // lit. For {0, 2}, lit lamps 0 and 2 pass; lit lamps 0 and 1 fail on lamp 2, and clicking
        // resumes.
        if (clickNumber != sequence[currentSequence].correctLampId.Length)
        {           
            canClick = true;
            return;
        }

        for (int i = 0; i < sequence[currentSequence].correctLampId.Length; i++)
        {
            if (lamp[sequence[currentSequence].correctLampId[i]].active == false)
            {
                canClick = true;
                return;
            }
        }
        // The count resets here because LateDeactivateAllLamps turns the lamps off without going
        // through ToggleLamp.
        clickNumber = 0;
        onLampToggle.InvokeEvents();
        sequence[currentSequence].onCorrect.InvokeEvents();
        currentSequence++;

        // With stages left, inputs are disabled here and re-enabled by LateDeactivateAllLamps,
        // which also clears the lamps for the next stage.
        if(currentSequence < sequence.Length)
        {
            InputManager.instance.DisableInputs();
            DeactivateAllLamps();
            canClick = true;
        }
        else if(GetComponent<MinigameObject>())
        {
            Debug.Log("<color=orange> FinishMg ima mg na sebi </color>");
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    void DeactivateAllLamps()
    {
        StartCoroutine("LateDeactivateAllLamps");
    }   
    
    /// <summary>
    /// The 0.2 s delay keeps the solved lamps visible before they switch off, and only lamps that
    /// are lit fire onDeactivate. After input is re-enabled it is blocked for another 0.5 s.
    /// </summary>
    IEnumerator LateDeactivateAllLamps()
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < lamp.Length; i++)
        {
            if (lamp[i].active)
            {
                lamp[i].onDeactivate.InvokeEvents();
                lamp[i].active = false;
            }
        }

        InputManager.instance.EnableInputs();
        InputManager.instance.DisableInputsForDuration(0.5f);
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        if(MinigameController.instance.IsMiniGameActive())
        {
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// includeEvents only adds a log line; Finish is called either way when a minigame is active.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if(MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                Debug.Log("<color=yellow>Nije bio moguc poziv Finish eventa.</color>");
            }
            MinigameController.instance.Finish();
        }
    }

    /// <summary>
    /// The hint animation is chosen by stage index. Stages after the third spend the hint without
    /// playing an animation.
    /// </summary>
    public void SpendHintMg()
    {
        HintManager.instance.MgSpendHint();

        if(currentSequence == 0)
        {
            hintsAnimator.SetTrigger("mg_hint");
        }
        else if(currentSequence == 1)
        {
            hintsAnimator.SetTrigger("mg_hint_02");
        }
        else if(currentSequence == 2)
        {
            hintsAnimator.SetTrigger("mg_hint_03");
        }
    }

}
