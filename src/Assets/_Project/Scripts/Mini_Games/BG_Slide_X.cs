/*
 * Runs a drag mini-game in which tokens slide only along x. Pressed records which element's token
 * was hit; Holding reads that index and the canHolding flag to move the token and its dependent
 * tokens; Released clears the flag and runs Wincheck. The game is won when every token's local x
 * lies within allowedDiff of either of its two target values. Skipping snaps all tokens to their
 * first target, and a hint points at the first element that Wincheck last judged incorrect.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BG_Slide_X : MiniGameInputController
{
    public bool CanPlay { get => canPlay; set => canPlay = value; }
    public bool canPlay;

    [System.Serializable]
    public struct Dependents
    {
        public GameObject dependetnToken;
        /// <summary>
        /// Scales how far this token moves per unit the held token moves; a negative value makes it
        /// move the opposite way.
        /// </summary>
        public float speed;
    }

    [System.Serializable]
    public struct DragElements
    {
        public GameObject token;
        /// <summary>
        /// The two target x values are compared against the token's localPosition, while the drag
        /// limits below are in world space.
        /// </summary>
        public float correctXPosition1;
        public float correctXPosition2;
        public bool onCorrect;
        public Dependents[] dependentTokens;
    }

    [Space]
    public float allowedDiff;
    [Space]
    public DragElements[] elements;
    public GameObject leftLimit;
    public GameObject rightLimit;
    public GameObject leftHint;
    public GameObject rightHint;

    bool canHolding;

    /// <summary>
    /// Set by Pressed and read by Holding and Released, so it keeps the last pressed index after
    /// release.
    /// </summary>
    int holdingBallIndex;

    public BgEventSystem startHolding;
    public BgEventSystem stopHolding;

    float diff;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (canPlay == false)
            return;
        for (int i = 0; i < elements.Length; i++)
        {
            // Matching is by name, so tokens need distinct names; if several match, the last one
            // wins.
            if (hitObject.transform.name == elements[i].token.gameObject.transform.name)
            {
                HintHandController.instance.StopHint();
                startHolding.InvokeEvents();
                Debug.Log("<color=cyan> Pritisnuna loptica </color>");
                holdingBallIndex = i;
                canHolding = true;
            }

        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (canPlay == false)
            return;
        Debug.Log("<color=cyan> Holding </color>");
        if (canHolding)
        {
            float oldPosition = elements[holdingBallIndex].token.gameObject.transform.position.x;

            var screenToWorld = Camera.main.ScreenToWorldPoint(position);

            elements[holdingBallIndex].token.gameObject.transform.position = new Vector3(screenToWorld.x, elements[holdingBallIndex].token.transform.position.y, elements[holdingBallIndex].token.transform.position.z);

            // Clamping after the move keeps the token between the world x of the two limit
            // objects.
            elements[holdingBallIndex].token.gameObject.transform.position = new Vector3(Mathf.Clamp(elements[holdingBallIndex].token.gameObject.transform.position.x, leftLimit.transform.position.x, rightLimit.transform.position.x), elements[holdingBallIndex].token.transform.position.y, elements[holdingBallIndex].token.transform.position.z);

            float newPosition = elements[holdingBallIndex].token.gameObject.transform.position.x;

            // Example: the token goes from x 1.0 to 1.5, so diff is -0.5; a dependent with speed 2
            // is shifted by -(-0.5 * 2) = +1.0, moving the same way at twice the rate.
            diff = oldPosition - newPosition;

            for (int i = 0; i < elements[holdingBallIndex].dependentTokens.Length; i++)
            {
                elements[holdingBallIndex].dependentTokens[i].dependetnToken.gameObject.transform.position = new Vector3(elements[holdingBallIndex].dependentTokens[i].dependetnToken.gameObject.transform.position.x - (diff * elements[holdingBallIndex].dependentTokens[i].speed), elements[holdingBallIndex].dependentTokens[i].dependetnToken.gameObject.transform.position.y, elements[holdingBallIndex].dependentTokens[i].dependetnToken.gameObject.transform.position.z);

                // Each dependent is clamped to the same limits separately, so it can stop at a
                // limit while the held token keeps moving.
                elements[holdingBallIndex].dependentTokens[i].dependetnToken.gameObject.transform.position = new Vector3(Mathf.Clamp(elements[holdingBallIndex].dependentTokens[i].dependetnToken.transform.position.x, leftLimit.transform.position.x, rightLimit.transform.position.x), elements[holdingBallIndex].dependentTokens[i].dependetnToken.transform.position.y, elements[holdingBallIndex].dependentTokens[i].dependetnToken.transform.position.z);
            }

        }

    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (canPlay == false)
            return;
        // stopHolding fires only when the release lands on an object named like the last held
        // token; Wincheck runs after every release.
        if (releasedObject.transform.name == elements[holdingBallIndex].token.gameObject.transform.name)
        {
            stopHolding.InvokeEvents();
        }
        canHolding = false;
        Wincheck();
    }

    private void Wincheck()
    {
        Debug.Log("<color=red> WinCheck </color>");
        int correctCount = 0;
        for (int i = 0; i < elements.Length; i++)
        {
            // Example: with correctXPosition1 2, allowedDiff 0.3 and local x 2.2, the gap is 0.2,
            // so the token counts as correct.
            if (Mathf.Abs(elements[i].token.gameObject.transform.localPosition.x - elements[i].correctXPosition1) < allowedDiff || Mathf.Abs(elements[i].token.gameObject.transform.localPosition.x - elements[i].correctXPosition2) < allowedDiff)
            {
                elements[i].onCorrect = true;
                correctCount++;
                Debug.Log("<color=red> broj tacnih </color>" + correctCount.ToString());
            }
            else
            {
                elements[i].onCorrect = false;
            }

            // The count can equal the length only once the last element has been checked, so the
            // finish is reported from that iteration.
            if (correctCount == elements.Length)
            {
                if (this.gameObject.GetComponent<MinigameObject>()) 
                {
                    canPlay = false;
                    Debug.Log("<color=cyan> GOTOV MG </color>");
                    MinigameController.instance.SetEndFinish(this.gameObject.GetComponent<MinigameObject>());
                }
            }
        }
    }

    IEnumerator SkipMove()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            // Only the first target is used, and one token is placed per frame.
            elements[i].token.transform.localPosition = new Vector3(elements[i].correctXPosition1, elements[i].token.transform.localPosition.y, elements[i].token.transform.localPosition.z);
            yield return new WaitForEndOfFrame();
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        StartCoroutine(SkipMove());
        // Input is blocked at once, while the coroutine is still placing tokens.
        canPlay = false;
        if (MinigameController.instance.IsMiniGameActive())
        {
            MinigameController.instance.Finish();
        }
    }

    public void HintMgSlide()
    {
        StartCoroutine(HintCorutine());
    }

    private IEnumerator HintCorutine()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            // onCorrect reflects the last Wincheck, so an element that has never been checked is
            // treated as unsolved.
            if (elements[i].onCorrect == false)
            {
                HintManager.instance.MgSpendHint();
                Debug.Log("<color=red> Hint za </color>" + i.ToString());
                // The first element gets the left hint target and every other element the right
                // one; break limits each call to a single hint.
                if (i == 0)
                {
                    HintHandController.instance.ShowDragHint(elements[i].token, leftHint);
                }
                else
                {
                    HintHandController.instance.ShowDragHint(elements[i].token, rightHint);
                }
                break;
            }
        }
        
        yield return new WaitForSeconds(1);
    }
}
