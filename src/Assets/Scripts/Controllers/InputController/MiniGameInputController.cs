/*
 * Base for minigame input handlers. Enabling one adds it to InputManager's list and disabling
 * removes it, so InputManager forwards press, hold, release and skip calls to the handlers that
 * are currently enabled. Subclasses override the empty virtual hooks. Pressed also raises the
 * shared static pressedEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class MiniGameInputController : MonoBehaviour
{
    public static UnityAction<RaycastHit2D> pressedEvent;
    public virtual void OnEnable()
    {
        pressedEvent += Test;
        Debug.Log("Tortano instanca " + (InputManager.instance != null) + " " + name);
        Debug.Log("Tortano instanca "+(InputManager.instance.miniGameInputControllers != null));
        InputManager.instance.miniGameInputControllers.Add(this);
    }

    public virtual void OnDisable()
    {
        pressedEvent -= Test;
        InputManager.instance.miniGameInputControllers.Remove(this);
    }

    public virtual void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        pressedEvent(hitObject);
    }
    public virtual void Holding(Vector3 position)
    {

    }

    public virtual void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {

    }

    public virtual void MiniGameSkipped(string miniGameId)
    { 
    }

    public void Test(RaycastHit2D hit)
    { 
    }

}
