/*
 * Runs a shooting minigame in which two crosshair lines step across a grid of preset x and y
 * coordinates, and a shot removes the active ghost when both line indices match its cell. Ghosts
 * appear one at a time in array order. Each hit raises shootScore, which picks the next ghost to
 * show and ends the game once it equals the ghost count. Line moves and the shot call
 * DisableInputs before their animation and EnableInputs after it. A separate set of rotatable
 * circles turns by a fixed step per tap and fires per-circle correct or wrong events based on the
 * resulting angle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_ShootGhosts : MiniGameInputController
{
    public Transform shootButton;
    public Transform scope;

    public GameObject horizontalButton;
    public GameObject verticalButton;

    /// <summary>
    /// These are structs, so the code writes through circle[i] directly; copying an element into a
    /// local would drop its changes.
    /// </summary>
    public CircleAngle[] circle;

    private bool canRotate = true;
    /// <summary>
    /// Gets one false entry per rotation coroutine started since the last RotateCircle call, and
    /// that entry is set to true when the rotation finishes.
    /// </summary>
    private List<bool> rotationCheck;
    private int parentCircleId;

    public BgEventSystem onClick;


    public Ghosts[] ghosts;

    [Space(5)]
    public float horizontalMoveSpeed;
    public float verticalMoveSpeed;

    /// <summary>
    /// lines[0] moves along x using xPositions and lines[1] along y using yPositions; their
    /// currentPosition values name the grid cell that Shoot and the ghost checks read.
    /// </summary>
    public Lines[] lines;

    [Space(5)]
    public Positions[] xPositions;
    public Positions[] yPositions;

    [Header("Outside tv")]
    public Transform up;
    public Transform down;
    public Transform left;
    public Transform right;

    public BgEventSystem onRotateKog;
    public BgEventSystem onShoot;
    public BgEventSystem onCorrectPosition;

    /// <summary>
    /// Counts hits and is also the index of the ghost currently shown, so ghosts are hit in array
    /// order.
    /// </summary>
    private int shootScore = 0;

    private void Start()
    {
        for (int i = 0; i < circle.Length; i++)
        {
            // Keeps each tap step within (-360, 360); for example 450 becomes 90 and -400 becomes
            // -40.
            circle[i].tapRotation %= 360;
            circle[i].originalAngle = circle[i].currentAngle;
            // The visible rotation starts from currentAngle, the same value that CircleRotationCo
            // adds each step to.
            circle[i].circle.transform.localRotation = Quaternion.Euler(0f, 0f, circle[i].currentAngle);
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // Matches by name, not by reference, so any hit object with the shoot button's name also
        // fires a shot.
        if (hitObject.transform.name == shootButton.name)
        {
            Shoot();
        }
    }

    private void Shoot()
    {
        onShoot.InvokeEvents();

        InputManager.instance.DisableInputs();

        int firstInd = lines[0].currentPosition;
        int secondInd = lines[1].currentPosition;

        // The scope is placed from the stored coordinates of the current cell, not from the line
        // transforms.
        scope.position = new Vector3(xPositions[lines[0].currentPosition].xOry, yPositions[lines[1].currentPosition].xOry, 0);

        for (int i = 0; i < ghosts.Length; i++)
        {

            // Every active ghost on the cell counts, though SetGhosts keeps at most one active.
            if (ghosts[i].isActive && ghosts[i].xPositionIndex == firstInd && ghosts[i].yPositionIndex == secondInd)
            {
                shootScore++;

                ghosts[i].isActive = false;
            }

        }

        scope.gameObject.SetActive(true);

        // Input stays disabled until the coroutine has waited 0.7 seconds, hidden the scope and
        // called EnableInputs.
        StartCoroutine(ShootCorutine());
    }

    private IEnumerator ShootCorutine()
    {
        yield return new WaitForSeconds(0.7f);

        scope.gameObject.SetActive(false);

        InputManager.instance.EnableInputs();

        SetGhosts();
    }

    private void SetGhosts()
    {
        for (int i = 0; i < ghosts.Length; i++)
        {
            ghosts[i].ghost.gameObject.SetActive(false);
        }

        // Shows the ghost at index shootScore next; with three ghosts and shootScore 1 the second
        // is shown, and at shootScore 3 none is shown and WinCheck ends the game.
        if (shootScore <= ghosts.Length - 1)
        {
            ghosts[shootScore].ghost.gameObject.SetActive(true);

            ghosts[shootScore].isActive = true;
        }
        WinCheck();
    }

    private void WinCheck()
    {
        // Exact equality holds because shootScore grows by one per hit and a hit ghost is no
        // longer active.
        if (shootScore == ghosts.Length)
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    public void MoveHorizontal()
    {
        StartCoroutine(MoveHorizontalLine());
    }

    private IEnumerator MoveHorizontalLine()
    {
        Vector3 startPosition = lines[1].line.position;
        Vector3 endPosition;

        // Index 3 is the last row. From there the line leaves toward the up marker, jumps to the
        // down marker, then slides in to row 0, so a wrap takes twice as long as a normal step.
        if (lines[1].currentPosition == 3)
        {
            // currentPosition is updated before the animation, so during the move it already names
            // the target row.
            lines[1].currentPosition = 0;
            endPosition = new Vector3(lines[1].line.position.x, yPositions[0].xOry, lines[1].line.position.z);

            float time = 0;

            InputManager.instance.DisableInputs();
            // horizontalMoveSpeed is a duration in seconds per phase, so a larger value moves
            // slower.
            while (time < horizontalMoveSpeed)
            {
                lines[1].line.position = Vector3.Lerp(startPosition, up.transform.position, time / horizontalMoveSpeed);
                time += Time.deltaTime;
                yield return null;
            }

            lines[1].line.position = down.position;

            float time1 = 0;
            while (time1 < horizontalMoveSpeed)
            {
                lines[1].line.position = Vector3.Lerp(down.position, endPosition, time1 / horizontalMoveSpeed);
                time1 += Time.deltaTime;
                yield return null;
            }
            InputManager.instance.EnableInputs();
        }
        else
        {
            lines[1].currentPosition++;
            endPosition = new Vector3(lines[1].line.position.x, yPositions[lines[1].currentPosition].xOry, lines[1].line.position.z);

            float time = 0;
            InputManager.instance.DisableInputs();
            while (time < horizontalMoveSpeed)
            {
                lines[1].line.position = Vector3.Lerp(startPosition, endPosition, time / horizontalMoveSpeed);
                time += Time.deltaTime;
                yield return null;
            }
            InputManager.instance.EnableInputs();
        }

        // After the move, onCorrectPosition fires if the crosshair now sits on an active ghost's
        // cell.
        int firstInd = lines[0].currentPosition;
        int secondInd = lines[1].currentPosition;

        for (int i = 0; i < ghosts.Length; i++)
        {
            if (ghosts[i].isActive && ghosts[i].xPositionIndex == firstInd && ghosts[i].yPositionIndex == secondInd)
            {
                onCorrectPosition.InvokeEvents();
            }
        }
    }

    public void MoveVertical()
    {
        StartCoroutine(MoveVerticalLine());
    }

    private IEnumerator MoveVerticalLine()
    {
        Vector3 startPosition = lines[0].line.position;
        Vector3 endPosition;

        // Index 7 is the last of eight columns; the wrap mirrors MoveHorizontalLine, leaving
        // toward right and re-entering from left.
        if (lines[0].currentPosition == 7)
        {
            lines[0].currentPosition = 0;
            endPosition = new Vector3(xPositions[0].xOry, lines[0].line.position.y, lines[0].line.position.z);

            float time = 0;
            InputManager.instance.DisableInputs();
            while (time < verticalMoveSpeed)
            {
                lines[0].line.position = Vector3.Lerp(startPosition, right.transform.position, time / verticalMoveSpeed);
                time += Time.deltaTime;
                yield return null;
            }

            lines[0].line.position = left.position;

            float time1 = 0;
            while (time1 < verticalMoveSpeed)
            {
                lines[0].line.position = Vector3.Lerp(left.position, endPosition, time1 / verticalMoveSpeed);
                time1 += Time.deltaTime;
                yield return null;
            }
            InputManager.instance.EnableInputs();
        }
        else
        {
            lines[0].currentPosition++;
            endPosition = new Vector3(xPositions[lines[0].currentPosition].xOry, lines[0].line.position.y, lines[0].line.position.z);

            float time = 0;
            InputManager.instance.DisableInputs();
            while (time < verticalMoveSpeed)
            {
                lines[0].line.position = Vector3.Lerp(startPosition, endPosition, time / verticalMoveSpeed);
                time += Time.deltaTime;
                yield return null;
            }
            InputManager.instance.EnableInputs();
        }

        int firstInd = lines[0].currentPosition;
        int secondInd = lines[1].currentPosition;

        for (int i = 0; i < ghosts.Length; i++)
        {
            if (ghosts[i].isActive && ghosts[i].xPositionIndex == firstInd && ghosts[i].yPositionIndex == secondInd)
            {
                onCorrectPosition.InvokeEvents();
            }
        }
    }

    public void RotateCircle(Transform circleToRotate)
    {
        // When rotation is blocked, input is re-enabled before returning.
        if (!canRotate)
        {
            InputManager.instance.EnableInputs();
            return;
        }

        // A fresh list per tap, so rotationCheck only tracks rotations started from this call.
        rotationCheck = new List<bool>();

        for (int i = 0; i < circle.Length; i++)
        {
            if (circleToRotate.gameObject == circle[i].circle)
            {
                parentCircleId = i;
                onClick.InvokeEvents();
                // Only the tapped circle turns; isNeighbour is false, so the coroutine writes to
                // circle[index].
                StartCoroutine(CircleRotationCo(i, false, true));
                return;
            }
        }
        // A transform that matches no circle only restores input.
        InputManager.instance.EnableInputs();
        canRotate = true;
    }

    private IEnumerator CircleRotationCo(int index, bool isNeighbour = false, bool rotNeighbour = false)
    {
        rotationCheck.Add(false);
        int rotId = rotationCheck.Count - 1;

        int childId = 0;

        float elapsed = 0f;
        // Duration comes from step size and speed: a 90 degree step at 180 degrees per second
        // takes 0.5 seconds. Abs keeps it positive for negative steps.
        float rotTime = Mathf.Abs(circle[index].tapRotation / circle[index].degreePerSec);
        Quaternion start = circle[index].circle.transform.localRotation;
        // Multiplying rotates relative to the current orientation, so repeated taps accumulate.
        Quaternion end = start * Quaternion.Euler(0f, 0f, circle[index].tapRotation);

        onRotateKog.InvokeEvents();
        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;
            if (isNeighbour)
            {
                // childId is always 0 here, so this branch animates circle[0] using the start and
                // end of circle[index].
                circle[childId].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            else
            {
                circle[index].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            yield return new WaitForEndOfFrame();
        }

        // The logical angle is tracked from tapRotation rather than read back from the transform,
        // and is wrapped into [0, 360): 30 plus -90 gives -60, which becomes 300.
        circle[index].currentAngle = (circle[index].currentAngle + circle[index].tapRotation) % 360;

        if (circle[index].currentAngle < 0)
        {
            circle[index].currentAngle = 360 + circle[index].currentAngle;
        }

        // This is an exact float comparison, so a correct angle has to be reachable by summing
        // tapRotation steps from the starting currentAngle.
        if (circle[index].currentAngle == circle[index].correctAngle || circle[index].currentAngle == circle[index].correctAngleSecond)
        {
            circle[index].onCorrect.InvokeEvents();
        }
        else
        {
            circle[index].onWrong.InvokeEvents();
        }

        rotationCheck[rotId] = true;
    }

    public void HintMg()
    {
        int suggestFirst = -1;
        int suggestSecond = -1;
        // The loop keeps the last active ghost. If none is active both values stay -1, no index
        // equals them, and the hint points at horizontalButton.
        for (int i = 0; i < ghosts.Length; i++)
        {
            if (ghosts[i].isActive)
            {
                suggestFirst = ghosts[i].xPositionIndex;
                suggestSecond = ghosts[i].yPositionIndex;
            }
        }

        HintManager.instance.MgSpendHint();

        // Checks the x index first, then y, and points at the shoot button only once both match
        // the ghost's cell.
        if (lines[0].currentPosition != suggestFirst)
        {
            HintHandController.instance.ShowPointerClickOnPosition(horizontalButton);
        }
        else if (lines[1].currentPosition != suggestSecond)
        {
            HintHandController.instance.ShowPointerClickOnPosition(verticalButton);
        }
        else
        {
            HintHandController.instance.ShowPointerClickOnPosition(shootButton.gameObject);
        }
    }

    [System.Serializable]
    public class Ghosts
    {
        public Spine.Unity.SkeletonAnimation ghost;

        /// <summary>
        /// Index into xPositions, compared with lines[0].currentPosition; yPositionIndex pairs with
        /// yPositions and lines[1].
        /// </summary>
        public int xPositionIndex;
        public int yPositionIndex;

        public bool isActive;
    }

    [System.Serializable]
    public class Lines
    {
        public Transform line;
        public int currentPosition;
    }

    [System.Serializable]
    public class Positions
    {
        public Transform position;
        /// <summary>
        /// Holds an x coordinate for xPositions entries and a y coordinate for yPositions entries.
        /// </summary>
        public float xOry;
    }

    [System.Serializable]
    public struct CircleAngle
    {
        public GameObject circle;

        [Space]
        public float tapRotation;
        [Range(0, 360)]
        public float correctAngle;
        [Range(0, 360)]
        public float correctAngleSecond;
        [Range(0, 360)]
        public float currentAngle;
        [Range(0, 360)]
        public float degreePerSec;
        public BgEventSystem onCorrect;
        public BgEventSystem onWrong;
        [HideInInspector]
        public float originalAngle;

    }

}
