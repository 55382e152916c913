/*
 * Stores the most recently awakened instance in a static field and passes object names on to the
 * listeners of a serializable string UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class MultiEventController : MonoBehaviour
{
    public static MultiEventController instance;
    public MyMultiEvent multiEvent;

    [Serializable]
    public class MyMultiEvent : UnityEvent<string>
    {
    }

    private void Awake()
    {
        instance = this;
    }

    public void InvokeMultiEvent(string objName)
    {
        multiEvent.Invoke(objName);
    }
}
