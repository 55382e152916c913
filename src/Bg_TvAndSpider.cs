/*
 * Runs a minigame in three parts: pressing color buttons in a set order, tapping knobs that cut
 * the spider's legs and spray its eyes, and rotating circles to target angles. Pressed first feeds
 * each hit to the button sequence, which WinCheckButtonsCrtn checks a frame later, then disables
 * input and hands the hit to RotateCircle. A rotation starts one coroutine for the tapped circle
 * and one for each neighbour, and each marks its own slot in rotationCheck. WinCheck waits for
 * every slot before re-enabling input, and the minigame reports its end only when legs, eyes and
 * buttons are all finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_TvAndSpider : MiniGameInputController
{
    [Header("Bg Circle Tap Rotation With Neighbor")]
    public bool isUsingSelfController;
    /// <summary>
    /// HintMg points at circle[0] while legs remain and at circle[1] while eyes remain, so the
    /// order of this array matters.
    /// </summary>
    public CircleAngle[] circle;

    [Space]
    public Sequence[] sequence;

    [Space]
    public CorrectCombination[] correctSequence;

    [Space]
    public GameObject[] lamps;

    [Space]
    public Animator spider;
    public Animator[] spiderLegs;
    public Animator[] spiderEyes;

    [Space]
    public GameObject verticalStatic;
    public GameObject[] horizontalStatic1;
    public GameObject[] horizontalStatic2;

    [Space]
    public BgEventSystem onCompleted;
    public BgEventSystem onClick;
    public BgEventSystem onRotate;
    public BgEventSystem onColorButtonClick;
    public BgEventSystem onSpiderFinish;

    public bool canPlay = true;
    private bool canRotate = true;
    /// <summary>
    /// One slot per running rotation coroutine, false until that coroutine ends; rebuilt on every
    /// accepted tap and polled by WinCheck.
    /// </summary>
    private List<bool> rotationCheck;
    private int parentCircleId;

    /// <summary>
    /// Counts presses on sequence objects since the last reset; its value becomes the press order
    /// stored in combNum.
    /// </summary>
    private int clicked;
    private bool colorButtonFinishd;
    private int correctComb;

    private int legNum;
    private int eyeNum;

    private bool legsFinish;
    private bool eyesFinish;

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }

    private void Start()
    {
        for (int i = 0; i < circle.Length; i++)
        {
            // C# keeps the sign of %, so 450 becomes 90 and -450 becomes -90; negative values
            // still turn the other way.
            circle[i].tapRotation %= 360;
            circle[i].originalAngle = circle[i].currentAngle;
            circle[i].circle.transform.localRotation = Quaternion.Euler(0f, 0f, circle[i].currentAngle);
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!hitObject) return;

        if (colorButtonFinishd == false)
        {
            for (int i = 0; i < sequence.Length; i++)
            {
                if (hitObject.collider.name == sequence[i].sequenceObj.transform.name)
                {
                    clicked++;

                    for (int j = 0; j < correctSequence.Length; j++)
                    {
                        if (hitObject.collider.name == correctSequence[j].obj.transform.name)
                        {
                            onColorButtonClick.InvokeEvents();

                            // Records at which press this button was hit: pressing it as the third
                            // button stores 3.
                            correctSequence[j].combNum = clicked;

                            correctSequence[j].obj.transform.GetChild(0).gameObject.SetActive(true);
                        }
                    }

                    // The check waits a frame, so RotateCircle below runs first with the same hit.
                    StartCoroutine(WinCheckButtonsCrtn());
                }
            }
        }

        // Input stays off until RotateCircle re-enables it, either at once or after WinCheck has
        // seen every rotation end.
        InputManager.instance.DisableInputs();

        RotateCircle(hitObject.collider.transform);
    }

    private IEnumerator WinCheckButtonsCrtn()
    {
        yield return null;
        // j runs one ahead of i, so correctSequence[i] passes only if it was the (i+1)-th press:
        // with the order A, B, C, pressing A then C fails at index 1, because B still holds 0
        // where 2 is expected.
        for (int i = 0, j = 1; i < clicked; i++)
        {
            if (j == correctSequence[i].combNum)
            {
                // Entries confirmed on an earlier press are skipped, so correctComb counts each
                // button once.
                if (correctSequence[i].done == false)
                {
                    correctSequence[i].done = true;

                    correctComb++;

                    correctSequence[i].obj.GetComponent<Collider2D>().enabled = false;

                    // At two correct buttons the first half of the horizontal static clears and
                    // the second lamp lights; at five the vertical static clears and the third
                    // lamp lights.
                    if (correctComb == 2)
                    {
                        DisablePressed();

                        // horizontalStatic2 is indexed with horizontalStatic1's length, so both
                        // arrays need the same size.
                        for (int k = 0; k < horizontalStatic1.Length / 2; k++)
                        {
                            horizontalStatic1[k].SetActive(false);
                            horizontalStatic2[k].SetActive(false);
                        }

                        lamps[0].SetActive(false);
                        lamps[1].SetActive(true);
                    }

                    else if (correctComb == 5)
                    {
                        DisablePressed();

                        verticalStatic.SetActive(false);

                        lamps[1].SetActive(false);
                        lamps[2].SetActive(true);
                    }
                }
            }
            else
            {
                // Any out-of-order press resets the whole sequence: static and first lamp back on,
                // buttons clickable again, and every combNum and done cleared.
                for (int k = 0; k < horizontalStatic1.Length; k++)
                {
                    horizontalStatic1[k].SetActive(true);
                    horizontalStatic2[k].SetActive(true);
                }

                verticalStatic.SetActive(true);

                correctComb = 0;

                DisablePressed();

                lamps[0].SetActive(true);
                lamps[1].SetActive(false);
                lamps[2].SetActive(false);

                for (int k = 0; k < correctSequence.Length; k++)
                {
                    correctSequence[k].obj.GetComponent<Collider2D>().enabled = true;
                    correctSequence[k].combNum = 0;
                    correctSequence[k].done = false;
                }

                clicked = 0;
                break;
            }
            j++;
        }

        // Once all buttons are confirmed, the lamps and horizontal static go off, and WinCheck
        // runs to see whether the knobs are done too.
        if (correctComb == correctSequence.Length)
        {
            for (int l = 0; l < lamps.Length; l++)
            {
                lamps[l].SetActive(false);
            }

            for (int k = 0; k < horizontalStatic1.Length; k++)
            {
                horizontalStatic1[k].SetActive(false);
                horizontalStatic2[k].SetActive(false);
            }

            colorButtonFinishd = true;

            StartCoroutine(WinCheck());
        }
    }

    private void DisablePressed()
    {
        StartCoroutine(WaitDisablePressed());
    }

    /// <summary>
    /// After 0.4 s it hides child 0 of every button, the marker that Pressed switches on.
    /// </summary>
    private IEnumerator WaitDisablePressed()
    {
        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < correctSequence.Length; i++)
        {
            correctSequence[i].obj.transform.GetChild(0).gameObject.SetActive(false);
        }

        yield break;
    }

    public void RotateCircle(Transform circleToRotate)
    {

        // A tap while a rotation is still running, or while play is blocked, only restores input.
        if (!canRotate || !canPlay)
        {
            InputManager.instance.EnableInputs();
            return;
        }

        canRotate = false;

        // Each tap on the knob named legs_rotation_knob triggers cut on the next leg; the tap that
        // reaches the last leg also disables that knob's collider. The eyes knob works the same
        // way with spray.
        if (legsFinish == false)
        {
            if (circleToRotate.transform.name == "legs_rotation_knob")
            {
                spiderLegs[legNum].SetTrigger("cut");
                legNum++;
            }
            if (legNum == spiderLegs.Length)
            {
                circleToRotate.GetComponent<Collider2D>().enabled = false;
                legsFinish = true;
            }
        }

        if (eyesFinish == false)
        {
            if (circleToRotate.transform.name == "eyes_rotation_knob")
            {
                spiderEyes[eyeNum].SetTrigger("spray");
                eyeNum++;
            }
            if (eyeNum == spiderEyes.Length)
            {
                circleToRotate.GetComponent<Collider2D>().enabled = false;
                eyesFinish = true;
            }
        }

        // A fresh list for each tap; the coroutines started below add their slots to it.
        rotationCheck = new List<bool>();

        for (int i = 0; i < circle.Length; i++)
        {
            if (circleToRotate.gameObject == circle[i].circle)
            {
                parentCircleId = i;
                onClick.InvokeEvents();
                onRotate.InvokeEvents();
                StartCoroutine(CircleRotationCo(i, false, true));
                StartCoroutine(WinCheck());
                return;
            }
        }
        // The hit was not a circle, so nothing will call WinCheck; input and rotation are restored
        // here.
        InputManager.instance.EnableInputs();
        canRotate = true;
    }

    private IEnumerator CircleRotationCo(int index, bool isNeighbour = false, bool rotNeighbour = false)
    {
        // The slot is added before the first yield, so WinCheck, which waits a frame, already sees
        // it.
        rotationCheck.Add(false);
        int rotId = rotationCheck.Count - 1;

        int childId = 0;
        // For a neighbour, index is its position in the tapped circle's neighbour array and
        // childId is the matching entry in circle; childId stays 0 if none matches.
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

        // Only the tapped circle spawns neighbour rotations, and those pass rotNeighbour as false,
        // so the spread stops one level deep.
        if (rotNeighbour)
        {
            for (int i = 0; i < circle[index].neighbour.Length; i++)
            {
                StartCoroutine(CircleRotationCo(i, true));
            }
        }

        float elapsed = 0f;
        // Duration is the turn divided by the speed of the circle that moves: 90 degrees at 180
        // per second takes 0.5 s. A zero turn gives zero time and skips the loop.
        float rotTime = isNeighbour ? Mathf.Abs(circle[parentCircleId].neighbour[index].neighbourRotation / circle[childId].degreePerSec) : Mathf.Abs(circle[index].tapRotation / circle[index].degreePerSec);
        Quaternion start = isNeighbour ? circle[childId].circle.transform.localRotation : circle[index].circle.transform.localRotation;
        Quaternion end = start * Quaternion.Euler(0f, 0f, isNeighbour ? circle[parentCircleId].neighbour[index].neighbourRotation : circle[index].tapRotation);

        // Quaternion.Lerp clamps t to 1, so the last frame, where elapsed has passed rotTime,
        // lands exactly on end.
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

        if (isNeighbour)
        {
            // Keeps the stored angle in 0 to 360: 30 plus a -90 turn gives -60, which becomes 300.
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
                circle[index].currentAngle = 360 + circle[index].currentAngle;
            }
        }

        int checkId = isNeighbour ? childId : index;
        // Exact float comparison against either accepted angle, so the inspector angles must equal
        // sums the turns can reach.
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

    private IEnumerator WinCheck()
    {
        yield return new WaitForEndOfFrame();
        bool wait = true;
        // Polls each frame until every rotation started by this tap has set its slot to true.
        while (wait)
        {
            yield return new WaitForEndOfFrame();
            wait = false;

            foreach (bool isDone in rotationCheck)
            {
                if (!isDone)
                {
                    wait = true;
                    break;
                }
            }
        }

        // Runs on every WinCheck pass once legs and eyes are both done, not only the first.
        if (legsFinish && eyesFinish)
        {
            {
                onSpiderFinish.InvokeEvents();
                spider.SetTrigger("fallback");
            }
        }

        if (legsFinish && eyesFinish && colorButtonFinishd)
        {
            Debug.Log("<color=cyan> Gotov mg </color>");

            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }

        InputManager.instance.EnableInputs();

        // canRotate is restored only if some circle is still off its angles; when all of them
        // match, onCompleted fires and canRotate stays false, so RotateCircle ignores later taps.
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
    }

    /// <summary>
    /// Hints at the first unconfirmed button first, then at circle[0] until the legs finish, then
    /// at circle[1] until the eyes finish; it spends no hint, SpendHint does.
    /// </summary>
    public void HintMg()
    {
        if (colorButtonFinishd == false)
        {
            for (int i = 0; i < correctSequence.Length; i++)
            {
                if (correctSequence[i].done == false)
                {
                    HintHandController.instance.ShowPointerClickOnPosition(correctSequence[i].obj);
                    return;
                }
            }
        }
        else if (legsFinish == false)
        {
            HintHandController.instance.ShowPointerClickOnPosition(circle[0].circle);
        }
        else if (eyesFinish == false)
        {
            HintHandController.instance.ShowPointerClickOnPosition(circle[1].circle);
        }
    }

    public void SpendHint()
    {
        HintManager.instance.MgSpendHint();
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

        [Space]
        public Neighbour[] neighbour;
        public BgEventSystem onCorrect;
        public BgEventSystem onWrong;
        [HideInInspector]
        public float originalAngle;
    }

    [System.Serializable]
    public struct CorrectCombination
    {
        public GameObject obj;
        public bool done;
        [ReadOnly]
        public int combNum;
    }

    [System.Serializable]
    public struct Neighbour
    {
        /// <summary>
        /// Degrees the neighbour turns when its owning circle is tapped, at the neighbour's own
        /// degreePerSec.
        /// </summary>
        public float neighbourRotation;
        public Transform neighbour;
    }

    [System.Serializable]
    public struct Sequence
    {
        public GameObject sequenceObj;
        [HideInInspector]
        public bool isActive;
    }
}
