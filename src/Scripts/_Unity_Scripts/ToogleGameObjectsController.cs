/*
 * Passes an object name from any caller, through a static instance, to listeners wired to a string
 * event.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.Events;

public class ToogleGameObjectsController : MonoBehaviour
{
    public static ToogleGameObjectsController instance;
 
    [System.Serializable]
    public class MyToggleEvent : UnityEvent<string>
    { }
 
    public MyToggleEvent toggleEvent;

    void Awake()
    {
        // Each Awake overwrites this, so the last instance to wake wins.
        instance = this;
    }

    public void ToggleGameObject(string objName)
    {
        toggleEvent.Invoke(objName);
    }
}
