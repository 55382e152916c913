/*
 * Keeps a dragged object on the straight segment from startPosition to endPosition and turns its
 * place on that segment into a fraction in value. Start works out the clamp ranges and the line's
 * slope and intercept, MouseDown records where the pointer and object began, and MouseDrag offsets
 * from those and projects the result back onto the line. Each frame Update recomputes value, and
 * the first time it reaches triggerPoint while the object is active, the collider is switched off
 * and a reaction named after the interactable is invoked. With moveOnClick set, dragging is
 * bypassed and a click instead animates the object from start to end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interfaces.Interactable
{

    public class DraggableOnLineObject : ClickableObject
    {
        public Vector3 startPosition = new Vector3(-1, 0, 0);
        public Vector3 endPosition = new Vector3(1, 0, 0);
        [HideInInspector]
        public Vector3 myCurrentPosition = new Vector3(0, 0, 0);
        /// <summary>
        /// lineFormula holds slope in x and intercept in y (y = x * slope + intercept); xLimits and
        /// yLimits hold min in x and max in y.
        /// </summary>
        private Vector2 lineFormula, xLimits, yLimits;
        public bool xIsPreferred;
        public float triggerPoint = 0.75f;
        private Vector3 mouseStartPosition, objectStartPosition;
        /// <summary>
        /// Fraction of the way from startPosition toward endPosition, measured on one axis only.
        /// </summary>
        [ReadOnly] public float value;
        bool trigger;
        private Collider2D myColl;
        public bool moveOnClick;
        private void Awake()
        {
            myColl = GetComponent<Collider2D>();
            GetValue();
        }

        void Update()
        {
            if (moveOnClick)
                return;
            // A negative triggerPoint turns off both the value update and the trigger check.
            if (triggerPoint >= 0)
            {
                GetValue();
                HandleTriggerPoint();
            }
        }
        private void HandleTriggerPoint()
        {
            // Clearing isActive here makes the reaction fire only once.
            if (value >= triggerPoint && isActive)
            {
                myColl.enabled = false;
                ReactionController.instance.InvokeReaction(GetInteractableName(), ReactionObject.CompletionType.Normal);
                isActive = false;
            }
        }

        private void GetValue()
        {
            Vector2 totalDistance = endPosition - startPosition;
            totalDistance = returnAbsVector2(totalDistance);
            // The Vector3 to Vector2 conversion drops z, so depth never affects value.
            Vector2 currentDistance = transform.position - startPosition;
            currentDistance = returnAbsVector2(currentDistance);
            if (currentDistance != Vector2.zero)
            {
                // Example: start (-1,0), end (1,0), object at (0.5,0) gives total (2,0) and
                // current (1.5,0), so value = 1.5 / 2 = 0.75, the default trigger point. Distances
                // are absolute, so being on either side of startPosition counts the same.
                if (xIsPreferred || totalDistance.y == 0)
                {
                    value = currentDistance.x / totalDistance.x;
                }
                else
                {
                    value = currentDistance.y / totalDistance.y;
                }
            }
            else
            {
                value = 0;
            }
        }

        private Vector2 returnAbsVector2(Vector2 vectorToReturn)
        {
            return new Vector2(Mathf.Abs(vectorToReturn.x), Mathf.Abs(vectorToReturn.y));
        }

        /// <summary>
        /// Unity calls this when the component is reset in the editor; it centres a two-unit
        /// horizontal segment on the current position.
        /// </summary>
        void Reset()
        {
            Debug.Log("Reset");
            myCurrentPosition = transform.position;
            startPosition = myCurrentPosition - new Vector3(1, 0, 0);
            endPosition = myCurrentPosition + new Vector3(1, 0, 0);
        }

        void Start()
        {
            // Sorting each axis into min and max keeps the Mathf.Clamp ranges valid whichever way
            // the segment points.
            xLimits.x = Mathf.Min(startPosition.x, endPosition.x);
            xLimits.y = Mathf.Max(startPosition.x, endPosition.x);

            yLimits.x = Mathf.Min(startPosition.y, endPosition.y);
            yLimits.y = Mathf.Max(startPosition.y, endPosition.y);

            if ((endPosition.x - startPosition.x) == 0)
            {
                Debug.Log("Proveriti sa petrom");
                lineFormula.x = 1000;
            }
            else lineFormula.x = (endPosition.y - startPosition.y) / (endPosition.x - startPosition.x);

            // Example: start (0,0), end (2,1) gives slope 0.5 and intercept 1 - 0.5 * 2 = 0.
            lineFormula.y = endPosition.y - lineFormula.x * endPosition.x;
            Debug.Log(lineFormula.x);
            Debug.Log(lineFormula.y);
        }
        public override void MouseDown(Vector3 mousePosition)
        {
            if (moveOnClick)
                return;
            mouseStartPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            objectStartPosition = this.transform.position;
        }

        public override void MouseDrag(Vector3 mousePosition)
        {
            base.MouseDrag(mousePosition);
            if (moveOnClick)
                return;
            Vector3 mouseEndPosition = InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            // Moves the object by the pointer's world-space offset since MouseDown, then snaps it
            // onto the line.
            Vector3 objectEndPosition = objectStartPosition + (mouseEndPosition - mouseStartPosition);
            // A horizontal line (slope 0) can't be solved for x, so it always clamps x and derives
            // y.
            if (xIsPreferred || lineFormula.x == 0)
            {
                objectEndPosition.x = Mathf.Clamp(objectEndPosition.x, xLimits.x, xLimits.y);
                objectEndPosition.y = objectEndPosition.x * (lineFormula.x) + lineFormula.y;
            }
            else
            {
                objectEndPosition.y = Mathf.Clamp(objectEndPosition.y, yLimits.x, yLimits.y);
                // Example: slope 0.5, intercept 0, and y clamped to 0.8 give x = 0.8 / 0.5 = 1.6.
                objectEndPosition.x = (objectEndPosition.y - lineFormula.y) / lineFormula.x;
            }
            transform.position = new Vector3(objectEndPosition.x, objectEndPosition.y, transform.position.z);
        }

        /// <summary>
        /// Restores the position captured by the last MouseDown, not startPosition.
        /// </summary>
        public void ReturnToStartPosition()
        {
            transform.position = objectStartPosition;
        }

        public void UpdatePositionInEditor()
        {
            // myCurrentPosition is set by Reset.
            transform.position = myCurrentPosition;
        }

        bool startedAutoMove;
        public override void InteractableClicked()
        {
            base.InteractableClicked(); 
            if(moveOnClick)
            {
                // Repeated clicks during or after the move are ignored.
                if(startedAutoMove)
                {
                    return;
                }
                startedAutoMove = true;
                StartCoroutine("MoveToEnd");
            }
        }

        IEnumerator MoveToEnd()
        {
            float currentTime = 0;
            float duration = 0.3f;
            while(currentTime < duration)
            {
                // The move always starts at startPosition, wherever the object is now, and takes
                // 0.3 seconds.
                transform.position = Vector3.Lerp(startPosition, endPosition, currentTime/duration);
                currentTime += Time.deltaTime;
                yield return null;
            }
            // The loop exits before t reaches 1, so the object is snapped to the exact end here;
            // this path invokes no reaction.
            transform.position = endPosition;
            myColl.enabled = false;
            isActive = false;
        }
        
    }
}
