/*
 * Runs a puzzle of rotating circles: tapping a circle turns it by its own step and also turns each
 * of its listed neighbours by a set amount. A tap goes to RotateCircle, which starts one rotation
 * coroutine for the tapped circle. That coroutine starts one more per neighbour, and each
 * coroutine adds a flag to rotationCheck and sets it when its turn is done. WinCheck waits for
 * every flag, then lets taps resume unless every circle sits on one of its two correct angles; in
 * that case it fires the completion event and informs the controller. Skipping moves each circle
 * in turn to its first correct angle and then finishes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BG_Tap_Pipes : MiniGameInputController
{
    /// <summary>
    /// neighbourRotation is in degrees and is added to the neighbour circle each time the owning
    /// circle is tapped; a negative value turns the other way.
    /// </summary>
    [System.Serializable]
    public struct Neighbour
    {
        public float neighbourRotation;
        public Transform neighbour;
    }

    [System.Serializable]
    public struct CircleAngle
    {
        public GameObject circle;
        [Space] public float tapRotation;
        [Range(0, 360)] public float correctAngle;
        [Range(0, 360)] public float correctAngleSecond;
        [HideInInspector] public float originalAngle;
        /// <summary>
        /// currentAngle is the tracked angle in degrees, wrapped into 0 to 360 after each turn; a
        /// circle counts as solved when it exactly equals correctAngle or correctAngleSecond.
        /// </summary>
        [Range(0, 360)] public float currentAngle;
        /// <summary>
        /// Sets the turn speed: a 90 degree step at 180 per second takes 0.5 seconds.
        /// </summary>
        [Range(0, 360)] public float degreePerSec;
        [Space] public Neighbour[] neighbour;
        public BgEventSystem onCorrect;
        public BgEventSystem onWrong;
    }

    /// <summary>
    /// When isUsingSelfController is false, Pressed ignores taps, and rotation has to come through
    /// a direct call to RotateCircle.
    /// </summary>
    [Header("Bg Circle Tap Rotation With Neighbor")] public bool isUsingSelfController;
    public CircleAngle[] circle;
    [Space] public BgEventSystem onCompleted;
    public BgEventSystem onClick;
    public BgEventSystem onRotate;

    /// <summary>
    /// Cleared for the whole of one tap, neighbours included, and set again by WinCheck only while
    /// the puzzle is unsolved, so after a win no further taps are accepted.
    /// </summary>
    bool canRotate = true;
    /// <summary>
    /// Holds one flag per rotation coroutine started by the current tap; the list is rebuilt on
    /// each accepted tap.
    /// </summary>
    private List<bool> rotationCheck;
    /// <summary>
    /// Index of the tapped circle; neighbour coroutines read its neighbour array through this
    /// index.
    /// </summary>
    private int parentCircleId;

    public bool CanPlay { get => canPlay; set => canPlay = value; }
    public bool canPlay = true;

    private void Start()
    {
        for (int i = 0; i < circle.Length; i++)
        {
            // The C# remainder keeps the sign, so -450 becomes -90, not 270.
            circle[i].tapRotation = circle[i].tapRotation % 360;
            circle[i].originalAngle = circle[i].currentAngle;
            // Sets the visual rotation from currentAngle, so the two agree before the first tap.
            circle[i].circle.transform.localRotation = Quaternion.Euler(0, 0, circle[i].currentAngle);
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        Debug.Log("Pat 1 " + !hitObject);
        if (!isUsingSelfController || !hitObject) return;
        // Input stays closed until RotateCircle refuses the tap or finds no matching circle, or
        // until the rotations and WinCheck have run.
        InputManager.instance.DisableInputs();
        RotateCircle(hitObject.collider.transform);
    }

    public void RotateCircle(Transform circleToRotate)
    {
        if (canRotate == false || canPlay == false)
        {
            InputManager.instance.EnableInputs();
            return;
        }
        canRotate = false;
        rotationCheck = new List<bool>();
        for (int i = 0; i < circle.Length; i++)
        {
            // A hit counts only if the collider is on the circle object itself; any other hit
            // falls through and reopens input.
            if (circleToRotate.gameObject == circle[i].circle)
            {
                parentCircleId = i;
                onClick.InvokeEvents();
                onRotate.InvokeEvents();
                // StartCoroutine runs the rotation coroutine up to its first yield straight away,
                // so the flags for this circle and its neighbours exist before WinCheck, started
                // next, reads the list.
                StartCoroutine(CircleRotationCo(index: i, rotNeighbour: true));
                StartCoroutine(WinCheck());
                return;
            }
        }
        InputManager.instance.EnableInputs();
        canRotate = true;
    }

    IEnumerator CircleRotationCo(int index, bool isNeighbour = false, bool rotNeighbour = false)
    {
        rotationCheck.Add(false);
        var rotId = rotationCheck.Count - 1;

        int childId = 0;

        // For a neighbour call, index is a position in the tapped circle's neighbour array, not a
        // circle index. It is mapped to the circle with the same GameObject, and childId stays 0
        // if none matches.
        if (isNeighbour)
        {
            for (int i = 0; i < circle.Length; i++)
            {
                if (circle[parentCircleId].neighbour[index].neighbour.gameObject == circle[i].circle)
                {
                    childId = i;
                    break;
                }
            }
        }
        if (rotNeighbour)
        {
            // Neighbour coroutines are started with rotNeighbour false, so turning spreads only
            // one level.
            for (int i = 0; i < circle[index].neighbour.Length; i++)
            {
                StartCoroutine(CircleRotationCo(index: i, isNeighbour: true));
            }
        }
        float elapsed = 0;
        float rotTime;
        Quaternion start;
        Quaternion end;
        if (isNeighbour)
        {
            // The duration is the absolute step divided by the speed, so a step takes the same
            // time in either direction.
            rotTime = Mathf.Abs(circle[parentCircleId].neighbour[index].neighbourRotation / circle[childId].degreePerSec);
            start = circle[childId].circle.transform.localRotation;
            // The step is applied on top of the current local rotation; it is not set as an
            // absolute angle.
            end = start * Quaternion.Euler(0,0,circle[parentCircleId].neighbour[index].neighbourRotation);
        }
        else
        {
            rotTime = Mathf.Abs(circle[index].tapRotation / circle[index].degreePerSec);
            start = circle[index].circle.transform.localRotation;
            end = start * Quaternion.Euler(0,0,circle[index].tapRotation);
        }
        InputManager.instance.DisableInputs();
        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;
            if (isNeighbour)
            {
                circle[childId].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            else
            {
                circle[index].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            yield return new WaitForEndOfFrame();
        }

        // Input reopens as each single turn ends; WinCheck reopens it again once every turn of the
        // tap has finished.
        InputManager.instance.EnableInputs();

        if (isNeighbour)
        {
            // Wrapping example: 30 plus -90 gives -60, which becomes 300.
            circle[childId].currentAngle = (circle[childId].currentAngle + circle[parentCircleId].neighbour[index].neighbourRotation) % 360;
            if (circle[childId].currentAngle < 0)
            {
                circle[childId].currentAngle = 360 + circle[childId].currentAngle;
            }
        }
        else
        {
            circle[index].currentAngle = (circle[index].currentAngle + circle[index].tapRotation) % 360;
            if (circle[index].currentAngle < 0)
            {
                circle[index].currentAngle= 360 + circle[index].currentAngle;
            }
        }
        int checkId = isNeighbour ? childId : index;
        // Uses exact float equality, so a circle is correct only if its summed steps land exactly
        // on one of the two angles.
        if (circle[checkId].currentAngle == circle[checkId].correctAngle || circle[checkId].currentAngle == circle[checkId].correctAngleSecond)
        {
            circle[checkId].onCorrect.InvokeEvents();
        }
        else
        {
            circle[checkId].onWrong.InvokeEvents();
        }

        rotationCheck[rotId] = true;

    }

    IEnumerator WinCheck()
    {
        // The flags are first read one frame after the tap and then polled once per frame until
        // none is false.
        yield return new WaitForEndOfFrame();
        bool isChecking = true;
        while (isChecking)
        {
            yield return new WaitForEndOfFrame();
            isChecking = false;

            foreach (var isFinished in rotationCheck)
            {
                if (!isFinished)
                {
                    isChecking = true;
                    break;
                }
            }
        }

        InputManager.instance.EnableInputs();

        // Any circle that is on neither correct angle ends the check and lets taps back in; only a
        // full match reaches completion.
        for (int i = 0; i < circle.Length; i++)
        {
            if (circle[i].correctAngle != circle[i].currentAngle && circle[i].correctAngleSecond != circle[i].currentAngle)
            {
                canRotate = true;
                yield break;
            }
        }
        if (onCompleted != null)
        {
            onCompleted.InvokeEvents();
        }
        if (this.GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(this.GetComponent<MinigameObject>());
        }
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        StartCoroutine(RotateSkip());
        MinigameController.instance.IsMiniGameActive();
    }

    IEnumerator CallSkip()
    {
        yield return null;
        onCompleted.InvokeEvents();
        MinigameController.instance.Finish();
    }

    /// <summary>
    /// Closes input, then for each circle in turn waits 0.3 seconds and turns it over 0.3 seconds
    /// to the absolute angle correctAngle; three circles take about 1.8 seconds. CallSkip then
    /// finishes the game a frame later.
    /// </summary>
    IEnumerator RotateSkip()
    {
        InputManager.instance.DisableInputs();
        for (int i = 0; i < circle.Length; i++)
        {
            float time = 0;
            Quaternion from = circle[i].circle.transform.localRotation;
            // Only correctAngle is used here, so every circle ends on its first correct angle.
            Quaternion to = Quaternion.Euler(0, 0, circle[i].correctAngle);
            yield return new WaitForSeconds(0.3f);
            while (time < 0.3f)
            {
                time += Time.deltaTime;
                circle[i].circle.transform.localRotation = Quaternion.Lerp(from, to, time / 0.3f);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
        }
        InputManager.instance.EnableInputs();
        StartCoroutine(CallSkip());
    }
    /// <summary>
    /// Does nothing unless the controller reports an active minigame; includeEvents decides whether
    /// onCompleted fires before Finish.
    /// </summary>
    public void FinishMinigame(bool includeEvents)
    {
        if (MinigameController.instance.IsMiniGameActive())
        {
            if (includeEvents)
            {
                onCompleted.InvokeEvents();
            }
            MinigameController.instance.Finish();

        }
    }
    /// <summary>
    /// Spends a hint and points at the first circle, in array order, that is on neither correct
    /// angle; when every circle is solved, no hint is spent.
    /// </summary>
    public void HintMg()
    {
        for (int i = 0; i < circle.Length; i++)
        {
            if (circle[i].correctAngle != circle[i].currentAngle && circle[i].correctAngleSecond != circle[i].currentAngle)
            {
                HintManager.instance.MgSpendHint();
                HintHandController.instance.ShowPointerClickOnPosition(circle[i].circle, false, false);
                return;
            }
        }
    }
}
