/*
 * Runs the Inspector-assigned UnityEvent when a press handled by the input base class hits this
 * same GameObject, logging the hit object's name first.
 */
using UnityEngine;
using UnityEngine.Events;

public class BG_OnClickAction : MiniGameInputController
{
    public UnityEvent eventToInvoke;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (hitObject && hitObject.transform.gameObject == gameObject.transform.gameObject)
        {
            Debug.Log("Hit Object: " + hitObject.transform.gameObject.name);
            eventToInvoke.Invoke();
        }
    }
}
