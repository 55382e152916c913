/*
 * Runs a doll puzzle. Pressing the doll raises a hand over half of moveDuration, opens a 2-second
 * window where only the needle collider is enabled, then lowers the hand. NeedlePicked ends the
 * minigame, and from then on presses and the OnEnable reset are skipped.
 */
using System.Collections;
using UnityEngine;

public class Bg_VoodooDoll : MiniGameInputController
{
    [SerializeField] GameObject clickDoll;
    [SerializeField] Collider2D clickDollCollider;
    [SerializeField] Transform movingHand;
    [SerializeField] BoxCollider2D needleCollider;

    [SerializeField] float downRotationPos;
    [SerializeField] float upRotationPos;

    [SerializeField] bool handDown;
    [SerializeField] bool handMoving;
    [SerializeField] bool needlePicked;

    [SerializeField] float moveDuration;

    /// <summary>
    /// Kept so a re-enable can stop an unfinished hand animation.
    /// </summary>
    Coroutine handMoveCrt;
    public override void OnEnable()
    {
        base.OnEnable();
        // Re-enabling before the needle is taken puts the hand down, makes the doll clickable
        // again and disables the needle.
        if (!needlePicked)
        {
            handDown = true;
            handMoving = false;
            clickDollCollider.enabled = true;
            needleCollider.enabled = false;
            if(handMoveCrt != null)
            {
                StopCoroutine(handMoveCrt);
            }
            
            movingHand.transform.rotation = Quaternion.Euler(movingHand.transform.rotation.eulerAngles.x, movingHand.transform.rotation.eulerAngles.y,
                downRotationPos);
        }
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (needlePicked || !hitObject)
            return;

        // handDown is false from the start of the animation until it finishes, so the doll cannot
        // restart it mid-cycle.
        if (clickDoll.transform.name == hitObject.transform.name && handDown)
        {
            handMoveCrt = StartCoroutine(HandClicked());
        }
    }

    IEnumerator HandClicked()
    {
        handDown = false;
        handMoving = true;

        float elapsed = 0f;
        // Each leg takes half of moveDuration. With moveDuration 1, a full cycle is 0.5 s up, a 2
        // s wait, then 0.5 s down.
        float moveTime = moveDuration /2f;
        while (elapsed < moveTime)
        {
            // Only z is interpolated, with x and y taken from the current rotation. The loop exits
            // before t reaches 1, so the last frame can stop just short of upRotationPos.
            movingHand.transform.rotation = Quaternion.Lerp(Quaternion.Euler(movingHand.transform.rotation.eulerAngles.x, movingHand.transform.rotation.eulerAngles.y,
                    downRotationPos),
                Quaternion.Euler(movingHand.transform.rotation.eulerAngles.x, movingHand.transform.rotation.eulerAngles.y,
                    upRotationPos), elapsed / moveTime);


            elapsed += Time.deltaTime;
            yield return null;
        }

        // The colliders swap so the needle can be clicked only while the hand is raised.
        clickDollCollider.enabled = false;
        needleCollider.enabled = true;

        yield return new WaitForSeconds(2f);

        needleCollider.enabled = false;
        clickDollCollider.enabled = true;

        elapsed = 0f;
        while (elapsed < moveTime)
        {
            movingHand.transform.rotation = Quaternion.Lerp(Quaternion.Euler(movingHand.transform.rotation.eulerAngles.x, movingHand.transform.rotation.eulerAngles.y,
                    upRotationPos),
                Quaternion.Euler(movingHand.transform.rotation.eulerAngles.x, movingHand.transform.rotation.eulerAngles.y,
                    downRotationPos), elapsed / moveTime);


            elapsed += Time.deltaTime;
            yield return null;
        }
        
        handDown = true;
        handMoving = false;

    }

    /// <summary>
    /// needlePicked blocks further presses and the OnEnable reset before the finish is reported.
    /// </summary>
    public void NeedlePicked()
    {
        needlePicked = true;
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
    }
    
}
