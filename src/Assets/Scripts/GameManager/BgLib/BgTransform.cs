using System.Collections;
using DG.Tweening;
using MyBox;
using UnityEngine;

/// <summary>
/// Inspector-driven tweens for a transform, plus dragging, cursor-following and object-following on
/// pointer input. Play starts at most one rotation, at most one move, and an optional scale.
/// </summary>
public class BgTransform : Interfaces.Interactable.InteractableObject
{
    public enum Direction { CCW, CW } // Direction enum
    public enum Space { Local, Global } // Space enum

    private bool canFollowCursor = true;

    public bool playOnStart = false; // Flag to play on start
    public bool playOnEnable = false; // Flag to play on enable
    public float delayOnStart = 0f; // Delay on start
    public BgEventSystem onPlay; // Event system for on play

    public BgEventSystem onMouseDown; // Event system for on mouse down
    public BgEventSystem onMouseUp; // Event system for on mouse up

    [Space(20)]
    [Header("Rotate once for degree")]
    public bool rotateOnce = false; // Flag for rotate once
    [ConditionalField("rotateOnce")]
    public float rotateOnceDegree = 0f; // Degree for rotate once
    [ConditionalField("rotateOnce")]
    public float rotateOnceTime; // Time for rotate once

    [Header("Rotate to degree")]
    public bool rotateToDegree = false; // Flag for rotate to degree
    [ConditionalField("rotateToDegree")]
    public Space rotateToDegreeSpace = Space.Local; // Space for rotate to degree
    [ConditionalField("rotateToDegree")]
    public float rotateToDegreeDegree = 0f; // Degree for rotate to degree
    [ConditionalField("rotateToDegree")]
    public float rotateToDegreeTime; // Time for rotate to degree

    [Header("Rotate full circle")]
    public bool rotateFullCircle = false; // Flag for rotate full circle
    [ConditionalField("rotateFullCircle")]
    public Direction fullRotateDir; // Direction for the full circle rotation
    [ConditionalField("rotateFullCircle")]
    public bool rotateFullCircleDontStop = false; // Flag for rotating the full circle indefinitely
    [ConditionalField("rotateFullCircle")]
    public int numberOfRotations; // Number of rotations
    [ConditionalField("rotateFullCircle")]
    public float rotateFullCircleTime; // Time for full circle rotation

    [Header("Scale to")]
    public bool scaleTo = false; // Flag for scaling to a new size
    [ConditionalField("scaleTo")]
    public Vector3 scale = new Vector3(); // New scale
    [ConditionalField("scaleTo")]
    public float scaleToTime; // Time for scaling
    [ConditionalField("scaleTo")]
    public BgEventSystem onScaleToFinish;

    [Header("Move to position")]
    public bool moveToPosition = false; // Flag for moving to a new position
    [ConditionalField("moveToPosition")]
    public Space moveToPositionSpace = Space.Local; // Space for moving
    [ConditionalField("moveToPosition")]
    public Vector3 newPosition = new Vector3(); // New position
    [ConditionalField("moveToPosition")]
    public float moveToPositionTime; // Time for moving
    
    [Header("Move for")]
    public bool moveFor = false; // Flag for moving by an offset
    [ConditionalField("moveFor")]
    public Vector3 moveForPosition = new Vector3(); // Offset to move by
    [ConditionalField("moveFor")]
    public float moveForTime; // Time for moving

    [Header("Draggable On Line")]
    public bool dragg; // Flag for dragging the object on a line
    [ConditionalField("dragg")]
    public Transform startPosition; // Start position of drag
    [ConditionalField("dragg")]
    public Transform endPosition; // End position of drag
    private Vector3 mouseStartPosition; // position of the mouse when a drag started
    private Vector3 objectStartPosition; // position of the object when the drag started
    private Vector2 xLimits;
    private Vector2 yLimits;

    [Header("Follow Currsor")]
    public bool followCursor = false;
    [ConditionalField("followCursor")] 
    public Transform resetPosition;
    [ConditionalField("followCursor")][Tooltip("Set inactive object that will act as bounds, if it is not set there will be no boundaries")]
    public BoxCollider2D bounds;
    
    [Header("Follow Object")]
    public bool followObject = false;
    [ConditionalField("followObject")] 
    public bool followIfObjectIsActive = false;
    [ConditionalField("followObject")] 
    public bool copyVisibility;
    [ConditionalField("followObject")] 
    public Transform objToFollow;
    
    // Coroutines for various operations (based on the options above)
    private Coroutine rotationCo; // Coroutine for rotation
    private Coroutine scaleCo; // Coroutine for scaling
    private Coroutine moveCo; // Coroutine for moving
    private Vector3 originalPosition;
    void Start()
    {
        // Captured in the same space MoveToPositionCo writes to, because ReturnToStartPosition
        // passes this value back to it.
        if (moveToPositionSpace == Space.Global)
        {
            originalPosition = transform.position;
        }
        else
        {
            originalPosition = transform.localPosition;
        }
        if (playOnStart) 
        {
            // With no delay, Play runs in this same frame. Any other value, including a negative
            // one, goes through PlayCo.
            if(delayOnStart == 0)
                Play();
            else
                StartCoroutine(PlayCo());
        }
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so with both playOnStart and
    /// playOnEnable set, Play runs twice. delayOnStart applies here as well.
    /// </summary>
    void OnEnable()
    {
        if (playOnEnable)
        {
            if(delayOnStart == 0)
                Play();
            else
                StartCoroutine(PlayCo());
        }
    }

    // Coroutine to play after a delay
    IEnumerator PlayCo()
    {
        yield return new WaitForSeconds(delayOnStart); // Wait for the delay
        Play(); // Play
    }

    // Play method that triggers various actions
    public void Play()
    {
        onPlay.InvokeEvents();
        // Check each flag and call corresponding method
        if (rotateOnce)
        {
            RotateOnce();
        }
        else if (rotateToDegree)
        {
            RotateToDegree();
        }
        else if (rotateFullCircle)
        {
            RotateFullCircle();
        }

        if (scaleTo)
        {
            Scale();
        }

        // Likewise moveToPosition wins over moveFor. Both share moveCo, so one would stop the
        // other anyway.
        if (moveToPosition)
        {
            MoveToPosition();
        }
        else if (moveFor)
        {
            MoveFor();
        }

        // Drag limits come from the world positions of the two ends at the moment Play runs.
        // Moving the ends later has no effect until Play runs again.
        if (dragg)
        {
            xLimits.x = Mathf.Min(startPosition.position.x, endPosition.position.x);
            xLimits.y = Mathf.Max(startPosition.position.x, endPosition.position.x);
            
            yLimits.x = Mathf.Min(startPosition.position.y, endPosition.position.y);
            yLimits.y = Mathf.Max(startPosition.position.y, endPosition.position.y);
        }
    }

    // Method to rotate object once by a specified degree over a specified time
    #region SIMPLE BOOL MOVEMENTS
    
    public void RotateOnce()
    {
        // All rotations share rotationCo, so starting any rotation cuts off the one in progress at
        // its current angle.
        if (rotationCo != null)
        {
            StopCoroutine(rotationCo); // Stop current coroutine
        }
        rotationCo = StartCoroutine(RotateOnceCo()); // Start rotation coroutine
    }
    
    // Coroutine for rotating object once
    IEnumerator RotateOnceCo()
    {
        float elapsed = 0f; // Elapsed time
        Quaternion startRotation = transform.localRotation; // Start rotation
        // This is a relative turn about local Z. Quaternion.Lerp takes the shorter arc, so values
        // beyond 180 animate the other way round: 270 is shown as a -90 turn to the same end.
        Quaternion endRotation = startRotation * Quaternion.Euler(0, 0, rotateOnceDegree); // End rotation
        
        if (rotateOnceTime <= 0)
        {
            transform.localRotation = endRotation; // Immediately set to end rotation if time is less than or equal to 0
            yield break;
        }
        
        while (elapsed < rotateOnceTime)
        {
            elapsed += Time.deltaTime; // Update elapsed time
            // Lerp (interpolate) rotation
            transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsed / rotateOnceTime);
            yield return null;
        }
    }
    
    /// <summary>
    /// This goes through MouseDown, so it does nothing while canFollowCursor is false.
    /// </summary>
    public void FollowCurosr()
    {
        MouseDown(Input.mousePosition);
    }

    // Method to rotate to a specific degree over a specified time
    public void RotateToDegree()
    {
        if (rotationCo != null)
        {
            StopCoroutine(rotationCo); // Stop current coroutine
        }
        rotationCo = StartCoroutine(RotateToDegreeCo()); // Start rotation coroutine
    }

    // Coroutine for rotating to specific degree
    IEnumerator RotateToDegreeCo()
    {
        float elapsed = 0f; // Elapsed time
        Quaternion startRotation = transform.localRotation; // Start rotation

        if (rotateToDegreeSpace == Space.Global)
        {
            startRotation = transform.rotation;
        }

        // This is an absolute angle, so the X and Y rotation are set to 0 as well.
        Quaternion endRotation = Quaternion.Euler(0, 0, rotateToDegreeDegree); // End rotation
        
        if (rotateToDegreeTime <= 0)
        {
            if (rotateToDegreeSpace == Space.Global)
            {
                transform.rotation = endRotation; // Immediately set to end rotation if time is less than or equal to 0
            }
            else
            {
                transform.localRotation = endRotation; // Immediately set to end rotation if time is less than or equal to 0
            }
            yield break;
        }

        while (elapsed < rotateToDegreeTime)
        {
            elapsed += Time.deltaTime; // Update elapsed time
            // Lerp (interpolate) rotation
            if (rotateToDegreeSpace == Space.Global)
            {
                transform.rotation = Quaternion.Lerp(startRotation, endRotation, elapsed / rotateToDegreeTime);
            }
            else
            {
                transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsed / rotateToDegreeTime);
            }

            yield return null;
        }
    }

    // Method to rotate full circle
    public void RotateFullCircle()
    {
        if (rotationCo != null)
        {
            StopCoroutine(rotationCo); // Stop current coroutine
        }
        rotationCo = StartCoroutine(RotateFullCircleCo()); // Start rotation coroutine
    }
    
    // Coroutine for full circle rotation
    IEnumerator RotateFullCircleCo()
    {
        Quaternion startRotation = transform.localRotation; // Start rotation
        int rotatedTime = 0;
        // A whole turn cannot be done in one Lerp because its start and end are the same rotation.
        // Each turn is therefore two 180-degree halves of halfTime each.
        float halfTime = rotateFullCircleTime / 2;
        if (rotateFullCircleTime <= 0)
        {
            yield break; // Full turns end where they start, so there is nothing to show if time is less than or equal to 0
        }
        // With rotateFullCircleDontStop set, this runs until stopped or until the object is
        // deactivated. With numberOfRotations at 0 and no dontStop, it ends at once.
        while (rotateFullCircleDontStop || rotatedTime < numberOfRotations) // Repeat while dontStop flag is set or rotations remain
        {
            float elapsed = 0f; // Elapsed time
            Quaternion endRotation;
            if(fullRotateDir == Direction.CCW)
            {
                endRotation = startRotation * Quaternion.Euler(0, 0, -180); // End rotation for counterclockwise
            }
            else 
            {
                endRotation = startRotation * Quaternion.Euler(0, 0, 180); // End rotation for clockwise
            }
            
            while (elapsed < halfTime)
            {
                elapsed += Time.deltaTime; // Update elapsed time
                // Lerp (interpolate) rotation
                transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsed / halfTime);
                yield return null;
            }

            // Carries the first half's overshoot into the second half. For example, halfTime 0.5
            // and elapsed 0.52 start the second half at 0.02.
            elapsed %= halfTime;
            Quaternion newStart = endRotation;
            if(fullRotateDir == Direction.CCW)
            {
                endRotation *= Quaternion.Euler(0, 0, -180); // End rotation for counterclockwise
            }
            else 
            {
                endRotation *= Quaternion.Euler(0, 0, 180); // End rotation for clockwise
            }

            while (elapsed < halfTime)
            {
                elapsed += Time.deltaTime; // Update elapsed time
                // Lerp (interpolate) rotation
                transform.localRotation = Quaternion.Lerp(newStart, endRotation, elapsed / halfTime);
                yield return null;
            }

            // The two halves make 360 degrees, so the next turn restarts from the same
            // startRotation.
            rotatedTime++;
        }
    }
    
    // Method to scale object to a new size over a specified time
    public void Scale()
    {
        if (scaleCo != null)
        {
            StopCoroutine(scaleCo); // Stop current coroutine
        }
        scaleCo = StartCoroutine(ScaleCo()); // Start scale coroutine
    }
    
    // Coroutine for scaling
    IEnumerator ScaleCo()
    {
        float elapsed = 0f; // Elapsed time
        Vector3 startScale = transform.localScale; // Start scale
        if (scaleToTime <= 0)
        {
            transform.localScale = scale; // Immediately set to end scale if time is less than or equal to 0
        }
        else
        {
            while (elapsed < scaleToTime)
            {
                elapsed += Time.deltaTime; // Update elapsed time
                // Lerp (interpolate) scale
                transform.localScale = Vector3.Lerp(startScale, scale, elapsed / scaleToTime);
                yield return null;
            }
        }
        
        // Fires after both the instant path and the animated path. It does not fire if a new Scale
        // call stops this coroutine first.
        onScaleToFinish.InvokeEvents();
    }
    
    // Method to move to a new position over a specified time
    public void MoveToPosition()
    {
        if (moveCo != null)
        {
            StopCoroutine(moveCo); // Stop current coroutine
        }
        moveCo = StartCoroutine(MoveToPositionCo(newPosition)); // Start move coroutine
    }

    /// <summary>
    /// Not stored in moveCo, so it neither stops nor is stopped by MoveToPosition or MoveFor.
    /// Running them together makes them fight over the position.
    /// </summary>
    public void ReturnToStartPosition()
    {
        StartCoroutine(MoveToPositionCo(originalPosition));
    }
    
    // Coroutine for moving to new position
    IEnumerator MoveToPositionCo(Vector3 endPosition)
    {
        // Inside this method the endPosition parameter hides the Transform field of the same name.
        // Positions are read and written in moveToPositionSpace.
        float elapsed = 0f; // Elapsed time
        Vector3 startPos = transform.localPosition; // Start position
        if (moveToPositionSpace == Space.Global)
        {
            startPos = transform.position;
        }

        if (moveToPositionTime <= 0)
        {
            if (moveToPositionSpace == Space.Global)
            {
                transform.position = endPosition; // Immediately set to end position if time is less than or equal to 0
            }
            else
            {
                transform.localPosition = endPosition; // Immediately set to end position if time is less than or equal to 0
            }
            yield break;
        }

        while (elapsed < moveToPositionTime)
        {
            elapsed += Time.deltaTime; // Update elapsed time
            // Lerp (interpolate) position
            if (moveToPositionSpace == Space.Global)
            {
                transform.position = Vector3.Lerp(startPos, endPosition, elapsed / moveToPositionTime);
            }
            else
            {
                transform.localPosition = Vector3.Lerp(startPos, endPosition, elapsed / moveToPositionTime);
            }

            yield return null;
        }
    }
    
    // Method to move by an offset over a specified time
    public void MoveFor()
    {
        if (moveCo != null)
        {
            StopCoroutine(moveCo); // Stop current coroutine
        }
        moveCo = StartCoroutine(MoveForCo()); // Start move coroutine
    }
    
    // Coroutine for moving by an offset
    IEnumerator MoveForCo()
    {
        float elapsed = 0f; // Elapsed time
        Vector3 startPos = transform.localPosition; // Start position
        // This always works in local space, whatever moveToPositionSpace says. The offset is taken
        // from wherever the object is when the call starts, so repeated calls add up.
        Vector3 endPos = startPos + moveForPosition; // End position

        if (moveForTime <= 0)
        {
            transform.localPosition = endPos; // Immediately set to end position if time is less than or equal to 0
            yield break;
        }

        while (elapsed < moveForTime)
        {
            elapsed += Time.deltaTime; // Update elapsed time
            // Lerp (interpolate) position
            transform.localPosition = Vector3.Lerp(startPos, endPos, elapsed / moveForTime);
            yield return null;
        }
    }
    #endregion

    public void CanFollowCursor(bool state)
    {
        canFollowCursor = state;
    }

    public override void MouseDown(Vector3 mousePosition)
    {
        // This gate covers only MouseDown and FollowCurosr; MouseDrag still moves the object.
        if (!canFollowCursor) return;
        base.MouseDown(mousePosition);
        onMouseDown.InvokeEvents();
        if (dragg)
        {
            mouseStartPosition = Interfaces.Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            // Snaps the object to startPosition's X and Y on each press, keeping its own Z.
            transform.localPosition = new Vector3(startPosition.position.x, startPosition.position.y, transform.localPosition.z);
            objectStartPosition = transform.localPosition;
        }
    }

    public override void MouseDrag(Vector3 mousePosition)
    {
        base.MouseDrag(mousePosition);
        if (dragg)
        {
            var pos = new Vector3();
            Vector3 screenWorldPos = Interfaces.Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            pos = new Vector3(screenWorldPos.x, screenWorldPos.y, transform.position.z);
            // Each axis is clamped on its own, so the object stays inside the box spanned by the
            // two ends rather than on the line between them. Ends at (0,0) and (4,2) with the
            // cursor at (5,0) give (4,0).
            pos.x = Mathf.Clamp(pos.x, xLimits.x, xLimits.y);
            pos.y = Mathf.Clamp(pos.y, yLimits.x, yLimits.y);
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        }

        if (followCursor)
        {
            Vector3 screenWorldPos = Interfaces.Interactable.InteractionController.instance.interactionCamera.ScreenToWorldPoint(mousePosition);
            Vector3 pos = new Vector3(screenWorldPos.x, screenWorldPos.y, transform.position.z);
            if (bounds != null)
            {
                // A point inside the box is returned unchanged; a point outside is pulled to the
                // nearest point on the box.
                pos = bounds.bounds.ClosestPoint(pos);
            }
            transform.position = pos;
        }

        // Following only updates during MouseDrag calls, not every frame.
        if (followObject)
        {
            if (copyVisibility)
            {
                // Visibility is copied before the active check below, so the object hides and
                // shows with the target even on calls where it does not move.
                gameObject.SetActive(objToFollow.gameObject.activeInHierarchy);
            }
            if (followIfObjectIsActive && !objToFollow.gameObject.activeInHierarchy)
            {
                return;
            }
            transform.position = objToFollow.position;
        }
    }

    /// <summary>
    /// The argument is moved onto this object's world position; this object itself does not move.
    /// </summary>
    public void FollowObject(Transform obj)
    {
        obj.position = transform.position;
    }

    public void SetScaleXAxis(float val)
    {
        transform.localScale = new Vector3(val, transform.localScale.y, transform.localScale.z);
    }

    public void SetScaleYAxis(float val)
    {
        transform.localScale = new Vector3(transform.localScale.x, val, transform.localScale.z);
    }

    public void RotateObjectToAngle(float angle)
    {
        // Keeps the current X and Y Euler angles and replaces only Z.
        transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, angle);
    }
}
