/*
 * Relays 2D physics contacts and trigger overlaps to lists of CollisionEvent entries set up in the
 * inspector. Each enter, stay and exit callback first drops any contact whose other collider's
 * name differs from onColideWith, then starts one delayed coroutine per entry of the matching
 * list. With specificInteractions on, currentlyInteractingWith works as a one-object lock: enter
 * fills it only when it is empty, stay fires only for the stored name, and exit clears it. Each
 * entry's coroutine waits its own delay, then filters by its specificObjects names before invoking
 * its UnityEvent.
 */
using MyBox;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;




/// <summary>
/// One reaction to a contact: after delayTime seconds its collisionEvent runs, as long as the
/// contacting object's name appears in specificObjects or that array is empty.
/// </summary>
[System.Serializable]
public class CollisionEvent
{
    /// <summary>
    /// Names are matched by exact, case-sensitive equality against the other GameObject's name, and
    /// blank entries are skipped.
    /// </summary>
    [Tooltip("Specific Object That Will Trigger Collision Event")]

    public string[] specificObjects;
    public bool changeSprite;
    [ConditionalField("changeSprite", false, true)]
    public GameObject objectToChange; // object used to render sprite on target. necessary if we don't have sprite render on current object
    [ConditionalField("changeSprite", false, true)]
    public Sprite newSprite; // sprite that will replace sprite on objectToChange
    /// <summary>
    /// The delay is counted with WaitForSeconds, so it follows Time.timeScale.
    /// </summary>
    [Space(20)]
    public float delayTime;
    public UnityEvent collisionEvent;
}

public class BgCollisionDetection : MonoBehaviour
{
    private struct SelectedCollider
    {
        public Collider2D collider;
        public Collision2D collision;
        public SpriteRenderer sr;

        public SelectedCollider(SpriteRenderer sr, Collider2D collider, Collision2D collision = null)
        {
            this.sr = sr;
            this.collider = collider;
            this.collision = collision;
        }
    }

    public bool specificInteractions = false;
    /// <summary>
    /// This must be the exact name of the other collider; every callback returns early on any other
    /// name.
    /// </summary>
    public string onColideWith;
    public bool singleCollision;
    public List<CollisionEvent> collisionEnterEvents;
    public List<CollisionEvent> collisionStayEvents;
    public List<CollisionEvent> collisionExitEvents;

    /// <summary>
    /// When specificInteractions is on, this holds the name of the object that claimed the lock,
    /// and "" when none has; it is shown in the inspector only for watching.
    /// </summary>
    [ConditionalField("specificInteractions", false, true), ReadOnly]
    public string currentlyInteractingWith = "";
    private bool canSelect = false;


    List<SelectedCollider> selection = new List<SelectedCollider>();
    int index = -1, selectedIndex = -1;
    bool canDrag = true;
    public void RigidBodyToStatic(Rigidbody2D r)
    {
        r.bodyType = RigidbodyType2D.Static;
    }
    public void RigidBodyToDynamic(Rigidbody2D r)
    {
        r.bodyType = RigidbodyType2D.Dynamic;
    }
    /// <summary>
    /// collision.collider is the incoming collider, so the name test is made against the object
    /// that hit this one.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.name != onColideWith)
        {
            return;
        }

        if (singleCollision)
        {

            return;
        }

        Debug.Log("Colisionnnnnnn" + collision.collider.name);

        if (specificInteractions)
        {
            // Only the first matching object claims the lock; another same-named object entering
            // while the lock is held fires nothing.
            if (currentlyInteractingWith == "")
            {
                currentlyInteractingWith = collision.gameObject.name;
                InvokeEvents(collisionEnterEvents, collision);
            }
        }
        else
        {
            InvokeEvents(collisionEnterEvents, collision);
        }

    }
    public void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.collider.name != onColideWith)
        {
            return;
        }

        if (singleCollision)
        {
            return;
        }
        if (specificInteractions)
        {
            // Unlike the trigger exit, this does not compare the stored name, so any exit that
            // passed the name filter releases the lock.
            if (currentlyInteractingWith != "")
            {

                currentlyInteractingWith = "";
                InvokeEvents(collisionExitEvents, collision);
            }
        }
        else
        {
            InvokeEvents(collisionExitEvents, collision);
        }

    }

    /// <summary>
    /// In the trigger version the argument is the other collider itself, with no contact data, so
    /// events go through TriggerEvents.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.name != onColideWith)
        {
            return;
        }

        if (singleCollision)
        {

            return;
        }


        Debug.Log("Colisionnnnnnn" + collision.name);

        if (specificInteractions)
        {
            if (currentlyInteractingWith == "")
            {
                currentlyInteractingWith = collision.gameObject.name;
                InvokeTriggerEvent(collisionEnterEvents, collision);
            }
        }
        else
        {
            InvokeTriggerEvent(collisionEnterEvents, collision);
        }
    }


    public void OnTriggerExit2D(Collider2D collision)
    {


        if (collision.name != onColideWith)
        {
            return;
        }

        if (singleCollision)
        {
            return;
        }


        if (specificInteractions)
        {
            if (currentlyInteractingWith != "")
            {
                // Only the object that claimed the lock can release it.
                if (currentlyInteractingWith == collision.gameObject.name)
                {
                    currentlyInteractingWith = "";
                    InvokeTriggerEvent(collisionExitEvents, collision);
                }
            }
        }
        else
        {
            InvokeTriggerEvent(collisionExitEvents, collision);
        }




    }


    /// <summary>
    /// Starts every entry's coroutine at once, so each delay is timed from this call and not from
    /// the previous entry.
    /// </summary>
    void InvokeEvents(List<CollisionEvent> ce, Collision2D coll)
    {
        foreach (CollisionEvent collisionEvent in ce)
        {

            StartCoroutine(CollisionEvents(collisionEvent, coll));
        }
    }
    void InvokeTriggerEvent(List<CollisionEvent> ce, Collider2D col)
    {
        foreach (CollisionEvent collisionEvent in ce)
        {

            StartCoroutine(TriggerEvents(collisionEvent, col));
        }
    }

    /// <summary>
    /// Unity calls this on every physics step while contact lasts, so each call starts fresh
    /// coroutines; with a 0.02 s step and a 0.5 s delayTime, about 25 per stay entry are pending at
    /// once.
    /// </summary>
    public void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.collider.name != onColideWith)
        {
            return;
        }

        if (singleCollision)
        {
            return;
        }

        if (specificInteractions)
        {
            if (currentlyInteractingWith != "")
            {
                if (currentlyInteractingWith == collision.gameObject.name)
                {

                    InvokeEvents(collisionStayEvents, collision);

                }
            }
        }
        else
        {

            InvokeEvents(collisionStayEvents, collision);

        }


    }

    public void SetColorTestRED(SpriteRenderer sr)
    {
        sr.color = Color.red;
    }

    public void SetColorTestGreen(SpriteRenderer sr)
    {
        sr.color = Color.green;
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.name != onColideWith)
        {
            return;
        }

        if (singleCollision)
        {
            return;
        }

        if (specificInteractions)
        {
            if (currentlyInteractingWith != "")
            {
                if (currentlyInteractingWith == collision.gameObject.name)
                {

                    InvokeTriggerEvent(collisionStayEvents, collision);

                }
            }
        }
        else
        {

            InvokeTriggerEvent(collisionStayEvents, collision);

        }


    }


    IEnumerator CollisionEvents(CollisionEvent ce, Collision2D coll)
    {
        // read before the delay: the collision may be reused or its object destroyed by then
        string collName = coll.gameObject.name;
        yield return new WaitForSeconds(ce.delayTime);

        // An empty array means no filter; otherwise the event runs at most once, on the first
        // listed name equal to collName. Example: {"", "Ball"} with collName "Ball" skips the
        // blank entry and invokes once.
        if (ce.specificObjects.Length > 0)
        {

            foreach (string specificObject in ce.specificObjects)
            {
                if (specificObject != "")
                {
                    if (specificObject == collName)
                    {
                        ce.collisionEvent.Invoke();
                        break;
                    }
                }
            }
        }
        else
        {

            ce.collisionEvent.Invoke();

        }

    }



    /// <summary>
    /// Uses the same delay-then-filter steps as CollisionEvents, taking the name from the trigger
    /// collider's GameObject.
    /// </summary>
    IEnumerator TriggerEvents(CollisionEvent ce, Collider2D coll)
    {
        // read before the delay: the collider's object may be destroyed by then
        string collName = coll.gameObject.name;
        yield return new WaitForSeconds(ce.delayTime);

        if (ce.specificObjects.Length > 0)
        {

            foreach (string specificObject in ce.specificObjects)
            {
                if (specificObject != "")
                {
                    if (specificObject == collName)
                    {
                        ce.collisionEvent.Invoke();
                        break;
                    }
                }
            }
        }
        else
        {

            ce.collisionEvent.Invoke();

        }

    }

    /// <summary>
    /// Uses the legacy Animation component: it swaps in the given default clip and plays it, and
    /// objects without that component are left unchanged.
    /// </summary>
    public void PlayAnimation(AnimationClip clip)
    {
        if (gameObject.GetComponent<Animation>())
        {
            gameObject.GetComponent<Animation>().clip = clip;
            gameObject.GetComponent<Animation>().Play();
        }

    }

}
