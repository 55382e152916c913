/*
 * Exposes methods that other callers can use to set Animator bools, play an attached legacy
 * Animation, and fire numbered UnityEvents. Event calls also reach the shared BgEventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BgAnimationEditor : MonoBehaviour
{
    [Header("Events")]
    public List<UnityEvent> events;

    public BgEventSystem eventSystem;

	public void SetAnimatorBoolTrue(string name) {
        // With no Animator on this object the call does nothing.
        Animator anim = GetComponent<Animator>();
        if (anim == null)
            return;

        anim.SetBool(name, true);
	}

    public void SetAnimatorBoolFalse(string name)
    {
        Animator anim = GetComponent<Animator>();
        if (anim == null)
            return;

        anim.SetBool(name, false);
    }

    public void InvokeEvent(int eventIndex)
    {
        // The index goes to eventSystem before the range check, so an index beyond the local list
        // still reaches it.
        eventSystem.InvokeEvents(eventIndex);
        if (eventIndex >= events.Count)
            return;

        events[eventIndex].Invoke();
    }

    public void InvokeAll()
    {
        for (int i = 0; i < events.Count; i++)
        {
            events[i].Invoke();
        }

        // The local events fire first, then the event system's no-argument overload.
        eventSystem.InvokeEvents();
    }

    public void TriggerAll()
    {
        InvokeAll();
    }

    public void PlayAnimation()
    {
        if (GetComponent<Animation>())
        {
            GetComponent<Animation>().Play();
        }
    }
}
