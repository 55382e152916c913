/*
 * Runs delayed actions set up in the inspector through a single controller object. A BgEvent waits
 * its delay, may switch InputManager input on or off, fires the listed reaction ids, then invokes
 * its UnityEvent. A BgEventSystem groups events and hands them to BgEventController.Instance,
 * which creates itself on first use and runs the events as coroutines, either all at once or one
 * after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



[System.Serializable]
public class BgEvent
{

    public float delayTime;
    [Header("Input state")]
    public InputState inputState;
    [Header("Reaction ids to invoke - for sounds")]
    public string[] reactionId;
    [Header("Delayed events")]
    public UnityEvent eventToInvoke;

    /// <summary>
    /// Current leaves input untouched; Active and Inactive enable or disable it just before the
    /// event fires.
    /// </summary>
    public enum InputState
    { Current, Active, Inactive }


    /// <summary>
    /// Fires only the UnityEvent, at once, skipping the delay, the input change and the reactions.
    /// </summary>
    public void Invoke()
    {
        Debug.Log("Direct invoke");
        eventToInvoke.Invoke();
    }

    public IEnumerator InvokeDelayed(GameObject objToCheck = null)
    {
        Debug.LogWarning("SELDELOR : Invoking delayed event 1. " + delayTime);

        float elapsed = 0;
        // Summing Time.deltaTime frame by frame, instead of using WaitForSeconds, lets the loop
        // check objToCheck each frame and drop the event once that object is inactive in the
        // hierarchy. With delayTime 0 the loop never runs, so no check is made.
        while (elapsed < delayTime)
        {
            elapsed += Time.deltaTime;
            if (objToCheck != null && !objToCheck.activeInHierarchy)
            {
                yield break;
            }
            yield return null;
        }


        Debug.LogWarning("SELDELOR : Invoking delayed event 2.");

        if (inputState == InputState.Active)
        {
            InputManager.instance.EnableInputs();

        }
        else if (inputState == InputState.Inactive)
        {
            InputManager.instance.DisableInputs();
        }
        if (reactionId != null)
            for (int i = 0; i < reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(reactionId[i]);

            }


        eventToInvoke.Invoke();
    }

}

[System.Serializable]
public class BgEventSystem
{
    [Tooltip("Event will wait for one before to start")]
    public bool isSequence;

    [Tooltip("Events will be invoked only while given object is active!")]
    public bool invokeWhileObjectIsActive;
    [MyBox.ConditionalField(nameof(invokeWhileObjectIsActive))] public GameObject obj;

    public BgEvent[] events;


    public void InvokeEvents()
    {
        BgEventController.Instance.InvokeEvents(this);
    }

    public void InvokeEvents(int index)
    {
        BgEventController.Instance.InvokeEvents(this, index);
    }
}

public class BgEventController : MonoBehaviour
{
    #region Singleton
    private static BgEventController instance;
    public static BgEventController Instance
    {
        get
        {
            // Unity's == treats a destroyed controller as null, so a destroyed instance is
            // replaced on the next access.
            if (instance == null || instance.gameObject == null)
            {
                instance = CreateEventController();
            }

            return instance;
        }
    }

    private static BgEventController CreateEventController()
    {
        // An active object named "Assets" must exist: GameObject.Find returns null otherwise, and
        // reading its transform then throws.
        GameObject globalObject = GameObject.Find("Assets");

        GameObject eventController = new GameObject("Event_Controller");

        eventController.transform.parent = globalObject.transform;

        BgEventController mainController = eventController.AddComponent<BgEventController>();

        return mainController;
    }

    #endregion




    public void InvokeEvents(BgEvent[] eventSys)
    {
        for (int i = 0; i < eventSys.Length; i++)
        {
            StartCoroutine(eventSys[i].InvokeDelayed());
        }
    }

    public void InvokeEvents(BgEvent e)
    {
        StartCoroutine(e.InvokeDelayed());
    }

    /// <summary>
    /// Parallel mode times every event from this call, so delays of 1 and 2 fire at 1 s and 2 s;
    /// sequence mode adds the delays up and fires at 1 s and 3 s.
    /// </summary>
    public void InvokeEvents(BgEventSystem eventSys)
    {
        if (!eventSys.isSequence)
        {
            for (int i = 0; i < eventSys.events.Length; i++)
            {
                StartCoroutine(eventSys.events[i].InvokeDelayed(eventSys.invokeWhileObjectIsActive ? eventSys.obj : null));
            }
        }
        else
        {
            StartCoroutine(SequenceEventsCo(eventSys));
        }
    }


    public void InvokeEvents(BgEventSystem eventSys, int index)
    {
        // An index at or past the end is ignored.
        if (eventSys.events.Length <= index)
        {
            return;
        }

        StartCoroutine(eventSys.events[index].InvokeDelayed(eventSys.invokeWhileObjectIsActive ? eventSys.obj : null));
    }

    /// <summary>
    /// Repeats InvokeDelayed's steps inline so that one loop can wait out each delay in turn. The
    /// coroutine runs on the controller, not on obj, so deactivating obj stops nothing until the
    /// explicit check sees it, and that check then ends all remaining events.
    /// </summary>
    IEnumerator SequenceEventsCo(BgEventSystem eSys)
    {
        for (int i = 0; i < eSys.events.Length; i++)
        {
            float elapsed = 0;
            while (elapsed < eSys.events[i].delayTime)
            {
                elapsed += Time.deltaTime;
                if (eSys.invokeWhileObjectIsActive && eSys.obj != null && !eSys.obj.activeInHierarchy)
                {
                    yield break;
                }
                yield return null;
            }

            if (eSys.events[i].inputState == BgEvent.InputState.Active)
            {
                InputManager.instance.EnableInputs();

            }
            else if (eSys.events[i].inputState == BgEvent.InputState.Inactive)
            {
                InputManager.instance.DisableInputs();
            }
            if (eSys.events[i].reactionId != null)
                for (int j = 0; j < eSys.events[i].reactionId.Length; j++)
                    ReactionController.instance.InvokeReaction(eSys.events[i].reactionId[j]);

            eSys.events[i].eventToInvoke.Invoke();
        }

    }

}
