/*
 * Runs a bubble-and-ghost sequence. MoveBubble plays the blow animation, carries the bubble to
 * just above the ghost, parents the ghost to it and moves both to the window. If the window is not
 * broken, the bubble keeps going outside while shrinking, and the "ghostFinish" reaction fires. If
 * it is broken, the ghost is freed and drifts back to its start, and the bubble is hidden and
 * reset. The start positions are cached in Start, which must run before MoveBubble.
 */
using System.Collections;
using EP.Utils;
using Spine.Unity;
using UnityEngine;

public class Bg_BubbleAndGhost : MonoBehaviour
{

  
    [SerializeField] SkeletonAnimation bubble;
    [SerializeField] SkeletonAnimation ghost;
    [SerializeField] Transform windowPosition;
    [SerializeField] Transform outsidePosition;
    [SerializeField] float timeMove;

    public BgEventSystem resetGhost;
    public BgEventSystem ghostFinish;
    public BgEventSystem ghostBubblePop;

    /// <summary>
    /// Read only when the bubble reaches the window, so it can change during the earlier legs.
    /// </summary>
    public bool brokenWindow = true;

    Vector3 bubbleStartPosition;
    Vector3 ghostStartPosition;
    private void Start()
    {
        bubbleStartPosition = bubble.gameObject.transform.position;
        ghostStartPosition = ghost.gameObject.transform.position;
    }

    public bool BrokenWindow { get => brokenWindow; set => brokenWindow = value; }

    public void MoveBubble()
    {
        bubble.gameObject.SetActive(true);
        bubble.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "bubble_blow", loop = false});
        StartCoroutine(MoveBubbleCorutine());
    }

    IEnumerator MoveBubbleCorutine()
    {
        // Waits 2.33 s for the blow animation before the bubble moves.
        yield return new WaitForSeconds(2.33f);

        bubble.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "bubble_idle", loop = false});
        
        float time = 0;

        while(time < timeMove)
        {
            // The target is 1.7 units above the ghost's cached start, not its current position.
            bubble.transform.position = Vector3.Lerp(bubbleStartPosition,new Vector3(ghostStartPosition.x,ghostStartPosition.y + 1.7f,ghostStartPosition.z),time / timeMove);
            time += Time.deltaTime;

            yield return null;
        }

        ghost.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "ghost_idle_scared", loop = true});
        // Parenting makes the ghost ride along with the bubble during the following moves.
        ghost.transform.parent = bubble.transform;
        // Each leg starts from the bubble's actual position, because the previous loop ends just
        // before t reaches 1.
        Vector3 bubbleWithGhost = bubble.transform.position;
         time = 0;

        while(time < timeMove)
        {
            bubble.transform.position = Vector3.Lerp(bubbleWithGhost ,windowPosition.position,time / timeMove);
            time += Time.deltaTime;

            yield return null;
        }

        if(!brokenWindow)
        {
            time = 0;
            Vector3 bubbleWithGhostWindow = bubble.transform.position;
            while(time < timeMove)
            {
                bubble.transform.position = Vector3.Lerp(bubbleWithGhostWindow, outsidePosition.position,time / timeMove);
                // Scale goes from 1 down to 0.5 over the same time as the move outward.
                bubble.transform.localScale = Vector3.Lerp(Vector3.one,new Vector3(0.5f,0.5f,0.5f),time / timeMove);
                

                time += Time.deltaTime;

                yield return null;
            }
            ReactionController.instance.InvokeReaction("ghostFinish",ReactionObject.CompletionType.Normal);

        }

        else
        {
            RestartBubbleAndGhost();
        }
    }

    /// <summary>
    /// Reparents the ghost to this object, then hides the bubble and returns it to its start. Its
    /// scale is left unchanged, since only the other branch shrinks it.
    /// </summary>
    private void RestartBubbleAndGhost()
    {
        
        ghost.EP_SpineAddAnimation(new SpineHelper.SpineAnimation(){animation = "ghost_idle_angry", loop = true});

        ghost.transform.parent = transform;

        bubble.gameObject.SetActive(false);

        bubble.transform.position = bubbleStartPosition;

        StartCoroutine(ReturnGhost());
    }

    IEnumerator ReturnGhost()
    {
        float time = 0;
        Vector3 ghostPosition = ghost.transform.position;
        // The pop event fires before the ghost moves; resetGhost fires after the 2-second return.
        ghostBubblePop.InvokeEvents();
        while(time < 2)
        {
            ghost.transform.position = Vector3.Lerp(ghostPosition,ghostStartPosition,time / 2);
            time += Time.deltaTime;
            yield return null;
        }
        resetGhost.InvokeEvents();
    }
}
