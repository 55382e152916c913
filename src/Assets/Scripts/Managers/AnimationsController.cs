/*
 * Forwards a string to listeners on a serializable UnityEvent, reachable through a static
 * reference.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class AnimationsController : MonoBehaviour
{
    public static AnimationsController instance;
    
    public MyAnimationsEvent animationsEvent;
    private void Awake() {
        // Each new instance's Awake overwrites this, so the latest one wins.
        instance = this;
    }

    public void InvokeAnimation(string animator)
    {
        animationsEvent.Invoke(animator);
    }
    
    [Serializable]
    public class MyAnimationsEvent : UnityEvent<string>
    {
        
    }
}
