/*
 * Keeps an integer counter that inspector-configured events react to. Decreases and increases move
 * the counter within limits and fire their event lists, followed by the first OnSpecificValue
 * entry equal to the new value. Each EventToInvoke passes its reaction ids to ReactionController
 * and then invokes its UnityEvent: at once when its delay is zero, otherwise from a coroutine
 * after the delay. A decrement that reaches zero can block input, fires the completion events and
 * asks MinigameController to end the minigame. The start value is applied once, lazily, so calls
 * that arrive before Awake still begin from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class BgCounterObject
{
    /// <summary>
    /// The value the counter begins at and that ResetCounter restores. Without canGoOwer it is also
    /// the ceiling for increases.
    /// </summary>
    public int startingCounterValue;
    [ReadOnly]
    public int currentCounterValue;
    [Tooltip("Allow increase counter to go above starting counter value.")]
    public bool canGoOwer = false;
    [Space]
    [Header("Events")]
    public List<CounterValueTrigger> OnSpecificValue;
    [Space(10)]
    public List<EventToInvoke> OnCounterDecrese;
    [Space(10)]
    public List<EventToInvoke> OnCounterIncrese;
    [Space(10)]
    public List<EventToInvoke> OnCounterComplete;

    /// <summary>
    /// Seconds of disabled input applied when a decrement reaches zero. Zero or less skips this.
    /// </summary>
    public float blockClickOnCounterComplete;

}

[System.Serializable]
public class EventToInvoke
{
    /// <summary>
    /// Zero means the event runs within the same call. Any other value waits that many seconds in a
    /// coroutine.
    /// </summary>
    public float delayTime;
    public UnityEngine.Events.UnityEvent eventToTrigger;
    /// <summary>
    /// Optional. Null is skipped; each id goes to ReactionController before eventToTrigger runs.
    /// </summary>
    public string[] reactionId;
}

[System.Serializable]
public class CounterValueTrigger
{
    public int value;
    /// <summary>
    /// Seconds of disabled input when this value is matched. Input blocking is requested before the
    /// events run.
    /// </summary>
    public float disableInputForTime;
    public List<EventToInvoke> eventToInvoke;
}


public class BgCounter : MiniGameInputController
{
    public BgCounterObject counter;
    public bool onCounterFinishMG = true;
    /// <summary>
    /// Gates only IncreseCounter and DecreseCounter. ResetCounter and SetCounterToSpecificValue
    /// ignore it.
    /// </summary>
    public bool canInteract = true;
    public bool CanInteract
    {
        get
        {
            return canInteract;
        }
        set
        {
            canInteract = value;
        }


    }

    /// <summary>
    /// Guards the one-time copy of startingCounterValue, so later calls do not overwrite a value
    /// that has since changed.
    /// </summary>
    private bool startValSet = false;

    #region Getters/Setters
    /// <summary>
    /// Awake and both counter methods call this, so whichever runs first initializes the value and
    /// a counter driven from another object's Awake does not keep its serialized value.
    /// </summary>
    void SetCounterStartValue()
    {
        if (startValSet)
        {
            return;
        }
        startValSet = true;
        counter.currentCounterValue = counter.startingCounterValue;
    }

    #endregion


    public void Awake()
    {
        SetCounterStartValue();
    }
    private void Start()
    {
        // Fires the trigger that matches the initial value. For example, a trigger on 3 with
        // startingCounterValue 3 runs here once before any click. The break lets only the first
        // match run.
        if (counter.OnSpecificValue.Count > 0)
        {

            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == counter.currentCounterValue)
                {


                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);

                    }
                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {
                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);

                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }

                    }

                    break;
                }
            }
        }
    }

    public void DecreseCounter()
    {
        SetCounterStartValue();



        if (canInteract == false)
        {
            return;
        }
        // At zero, only canGoOwer lets the call continue. Even then the decrement block below is
        // skipped, so the value stays 0 and only the value-0 trigger fires again.
        if ((counter.currentCounterValue == 0))
        {
            if (counter.canGoOwer == false)
            {
                return;
            }
        }



        // Example: with a starting value of 3, three decrements give 2, 1, 0. Each fires
        // OnCounterDecrese; the last also blocks input, fires OnCounterComplete and calls
        // CompleteCounter before the value-0 trigger below. A negative value set through
        // SetCounterToSpecificValue skips this block.
        if (counter.currentCounterValue > 0)
        {
            counter.currentCounterValue--;

            foreach (EventToInvoke events in counter.OnCounterDecrese)
            {
                if (events.delayTime == 0)
                {
                    EventInvokeInstant(events);
                }
                else
                {
                    StartCoroutine(EventInvoke(events));
                }

            }

            if (counter.currentCounterValue == 0)
            {
                if (counter.blockClickOnCounterComplete > 0)
                {
                    InputManager.instance.DisableInputsForDuration(counter.blockClickOnCounterComplete);

                }
                foreach (EventToInvoke events in counter.OnCounterComplete)
                {
                    if (events.delayTime == 0)
                    {
                        EventInvokeInstant(events);
                    }
                    else
                    {
                        StartCoroutine(EventInvoke(events));
                    }

                }

                CompleteCounter();


            }

        }




        // Runs even when the value did not change, so repeated calls at a limit re-fire that
        // value's trigger.
        if (counter.OnSpecificValue.Count > 0)
        {

            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == counter.currentCounterValue)
                {


                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);

                    }
                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {
                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);

                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }

                    }

                    break;
                }
            }
        }
    }

    public void IncreseCounter()
    {
        SetCounterStartValue();

        if (canInteract == false)
        {

            return;
        }


        // With canGoOwer the value rises without limit. Otherwise it stops at
        // startingCounterValue: starting at 3 with the value at 3, it stays 3 and no increase
        // events fire.
        if (counter.canGoOwer)
        {

            counter.currentCounterValue++;


            foreach (EventToInvoke events in counter.OnCounterIncrese)
            {
                if (events.delayTime == 0)
                {
                    EventInvokeInstant(events);

                }
                else
                {
                    StartCoroutine(EventInvoke(events));
                }

            }

        }
        else if (counter.currentCounterValue < counter.startingCounterValue)
        {
            counter.currentCounterValue++;


            foreach (EventToInvoke events in counter.OnCounterIncrese)
            {
                if (events.delayTime == 0)
                {
                    EventInvokeInstant(events);

                }
                else
                {
                    StartCoroutine(EventInvoke(events));
                }

            }


        }


        // As in DecreseCounter, this scan uses the current value whether or not it moved.
        if (counter.OnSpecificValue.Count > 0)
        {

            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == counter.currentCounterValue)
                {


                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);

                    }
                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {
                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);

                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }

                    }


                    break;
                }
            }
        }



    }

    IEnumerator EventInvoke(EventToInvoke eti)
    {
        // Deactivating the GameObject stops this coroutine, so delayed events still waiting are
        // dropped.
        yield return new WaitForSeconds(eti.delayTime);

        if (eti.reactionId != null)
            for (int i = 0; i < eti.reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(eti.reactionId[i]);

            }

        eti.eventToTrigger.Invoke();
    }

    /// <summary>
    /// Follows the same order as EventInvoke without the wait: reactions first, then the
    /// UnityEvent.
    /// </summary>
    void EventInvokeInstant(EventToInvoke eti)
    {
        if (eti.reactionId != null)
            for (int i = 0; i < eti.reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(eti.reactionId[i]);

            }

        eti.eventToTrigger.Invoke();

    }


    /// <summary>
    /// Sets the value without firing any event and without checking canInteract.
    /// </summary>
    public void ResetCounter()
    {
        counter.currentCounterValue = counter.startingCounterValue;
    }

    /// <summary>
    /// Accepts any int with no range check and fires only the matching OnSpecificValue entry.
    /// Setting 0 here does not run OnCounterComplete or CompleteCounter.
    /// </summary>
    public void SetCounterToSpecificValue(int val)
    {

        counter.currentCounterValue = val;



        if (counter.OnSpecificValue.Count > 0)
        {

            for (int i = 0; i < counter.OnSpecificValue.Count; i++)
            {
                if (counter.OnSpecificValue[i].value == val)
                {


                    if (counter.OnSpecificValue[i].disableInputForTime > 0)
                    {
                        InputManager.instance.DisableInputsForDuration(counter.OnSpecificValue[i].disableInputForTime);

                    }
                    for (int j = 0; j < counter.OnSpecificValue[i].eventToInvoke.Count; j++)
                    {
                        if (counter.OnSpecificValue[i].eventToInvoke[j].delayTime == 0)
                        {
                            EventInvokeInstant(counter.OnSpecificValue[i].eventToInvoke[j]);

                        }
                        else
                        {
                            StartCoroutine(EventInvoke(counter.OnSpecificValue[i].eventToInvoke[j]));
                        }

                    }

                    break;
                }
            }
        }



    }

    /// <summary>
    /// Does nothing without a MinigameObject on this GameObject. Otherwise it logs, and when
    /// onCounterFinishMG is true it passes that component to MinigameController.SetEndFinish.
    /// </summary>
    public void CompleteCounter()
    {
        if (!GetComponent<MinigameObject>())
        {
            return;
        }
        Debug.Log("SELDELOR: Finished counter on " + this.gameObject.name);
        if (onCounterFinishMG)
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }

    }
    /// <summary>
    /// Ends the minigame only while MinigameController reports one active, optionally firing
    /// OnCounterComplete first. The counter value itself is left unchanged.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (!GetComponent<MinigameObject>())
        {
            return;
        }
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                foreach (EventToInvoke events in counter.OnCounterComplete)
                {
                    if (events.delayTime == 0)
                    {
                        EventInvokeInstant(events);
                    }
                    else
                    {
                        StartCoroutine(EventInvoke(events));
                    }

                }
            }
            MinigameController.instance.Finish();
        }
    }



}
