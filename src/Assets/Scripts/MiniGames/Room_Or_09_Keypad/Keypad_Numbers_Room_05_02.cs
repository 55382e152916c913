/*
 * Drives one scrolling number wheel of a keypad puzzle. The wheel's state is a float scroll
 * position in which each whole value is an index into numbers. Keypad_Room_05_02 forwards Pressed,
 * then Holding, then Released to the wheel that was hit. Dragging moves the wheel with the
 * pointer. Releasing after a drag snaps it to a whole number, and a click steps it forward by one.
 * Every time the wheel settles, CheckFinish reports whether currentIndex equals finishIndex and
 * raises checkFinishEvent, so the parent keypad can test all wheels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Keypad_Numbers_Room_05_02 : MonoBehaviour
{
    public int ID;
    /// <summary>
    /// Index of the number the wheel rests on. It changes only when the wheel settles, not during a
    /// drag.
    /// </summary>
    public int currentIndex;
    public int finishIndex;
    public GameObject[] numbers;
    public UnityEvent checkFinishEvent;
    /// <summary>
    /// Clicks that arrive while AnimateClick is running are counted here and played one after
    /// another.
    /// </summary>
    private int counter;
    private Coroutine tempCor;
    private bool allFinished;
    public Transform startPos;
    public Transform endPos;
    public Transform hidePos;

    /// <summary>
    /// Scroll position kept in the range -0.5 to numbers.Length-0.5. It wraps by numbers.Length at
    /// either end, so it rounds to a valid index.
    /// </summary>
    private float currentScrollValue;
    private float startScrollValue;

    private Vector3 startingHoldPosition;
    private float previousDiff;
    private float yDiff;
    private float deltaDiff;

    private bool clickEnabled = true;
    private bool clickIsActive;

    public float scrollSpeedFactor = 0.8f;

    private void Start()
    {
        // Reports the starting index to the minigame, so a wheel that already shows its finish
        // number counts as done.
        CheckFinish();
    }

    private void OnEnable()
    {
        // Moves the current number into the visible slot each time the wheel is enabled.
        numbers[currentIndex].transform.position = endPos.position;
    }

    public void SoundEffect()
    {
        if (Keypad_Room_05_02.instance)
        {
            Keypad_Room_05_02.instance.InvokeSoundEvent();
        }
    }

    internal void Pressed(Vector3 position)
    {
        // While a hint is playing, a wheel that already shows its finish number ignores input.
        // Released then replays the hint instead.
        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
        {
            return;
        }
        SoundEffect();
        // A new press re-arms clicking and stops any snap in progress. Holding measures the drag
        // from this press, starting at the current scroll value.
        clickIsActive = false;
        clickEnabled = true;
        StopCoroutine("ScrollToClosestNumber");
        startingHoldPosition = position;
        startScrollValue = currentScrollValue;
    }

    internal void Holding(Vector3 position)
    {
        // After a click release, drag updates are ignored until the next press.
        if (clickIsActive)
            return;

        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
        {
            return;
        }
        previousDiff = yDiff;
        yDiff = Camera.main.ScreenToWorldPoint(position).y - Camera.main.ScreenToWorldPoint(startingHoldPosition).y;

        // A movement of more than 0.1 world units turns the gesture into a drag. It cancels the
        // click animation, drops queued clicks and disables the click for this press.
        if (Mathf.Abs(yDiff) > 0.1f && clickEnabled)
        {
            StopCoroutine("AnimateClick");
            tempCor = null;
            counter = 0;
            clickEnabled = false;
        }

        if (!clickEnabled)
        {
            // deltaDiff records the last frame's movement. ScrollToClosestNumber later reads it to
            // decide which way to snap.
            deltaDiff = yDiff - previousDiff;
            // Dragging up lowers the value. With factor 0.8, moving 1.25 units up takes the wheel
            // from 3 to 2.
            currentScrollValue = startScrollValue - yDiff * scrollSpeedFactor;

            if (currentScrollValue > numbers.Length-0.5f)
            {
                // The drag origin is shifted by the same amount, so later frames continue smoothly
                // from the wrapped value.
                currentScrollValue -= numbers.Length;
                startScrollValue -= numbers.Length;
            }
            if (currentScrollValue < -0.5)
            {
                currentScrollValue += numbers.Length;
                startScrollValue += numbers.Length;
            }

            // changeIndex is false here, so currentIndex keeps its old value while the finger is
            // still moving.
            SetNumbersPosition(currentScrollValue, false);
        }
    }

    public void Released(Vector3 position, bool isClick)
    {
        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
        {
            MinigameController.instance.currentMinigame.RepeatKeypadHint();
            return;
        }

        if (isClick && clickEnabled)
        {
            ReactionController.instance.hint.Invoke("KeypadClick",ReactionObject.CompletionType.Simulation);
            clickIsActive = true;
            // If a click animation is already running, the click is only counted and runs after
            // the current step.
            if(tempCor != null)
            {
                counter++;
                return;
            }
            tempCor = StartCoroutine("AnimateClick");
        }
        else
        {
            ReactionController.instance.hint.Invoke("KeypadClick", ReactionObject.CompletionType.Simulation);
            StartCoroutine("ScrollToClosestNumber");
        }
    }

    private IEnumerator AnimateClick()
    {
        float startScroll = currentScrollValue;
        // Steps to the next whole number: 3.0 goes to 4. At the top, 9 goes to 10, which wraps to
        // 0 when there are ten numbers.
        float endScroll = ((int)startScroll) + 1f;
        float maxTime = 0.08f;
        float currentTime = 0;

        while (currentTime < maxTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
            currentScrollValue = Mathf.Lerp(startScroll, endScroll, currentTime / maxTime);
            if (currentScrollValue > numbers.Length-0.5f)
            {
                currentScrollValue -= numbers.Length;
            }
            if (currentScrollValue < -0.5)
            {
                currentScrollValue += numbers.Length;
            }
            SetNumbersPosition(currentScrollValue);
        }
        currentScrollValue = endScroll;

        if (currentScrollValue > numbers.Length-0.5f)
        {
            currentScrollValue -= numbers.Length;
        }
        if (currentScrollValue < -0.5)
        {
            currentScrollValue += numbers.Length;
        }

        SetNumbersPosition(currentScrollValue);
        CheckFinish();

        // Starts the next queued step unless the keypad has finished.
        if (counter > 0 && !allFinished)
        {
            counter--;
            tempCor = StartCoroutine("AnimateClick");
        }
        else
        {
            tempCor = null;
        }
    }

    private IEnumerator ScrollToClosestNumber()
    {
        Debug.Log("Keypad: ScrollToClossestNumber deltaDiff: " + deltaDiff);
        // The snap target depends on the direction of the last drag movement. For 3.3, a downward
        // flick (deltaDiff below -0.1) goes to 4, otherwise to 3. For 2.8, an upward flick
        // (deltaDiff at least 0.1) goes to 2, otherwise to 3.
        int closest = Mathf.RoundToInt(currentScrollValue);
        float targetValue = 0;
        if (currentScrollValue>closest)
        {
            if (deltaDiff<-0.1f)
            {
                targetValue = closest + 1;
                Debug.Log("Keypad: ScrollToClossestNumber +1");
            }
            else
            {
                targetValue = closest;
            }
        }
        else
        {
            if (deltaDiff < 0.1f)
            {
                targetValue = closest;
            }
            else
            {
                targetValue = closest - 1;
                Debug.Log("Keypad: ScrollToClossestNumber -1");
            }
        }

        float maxTime = 0.08f;
        float currentTime = 0;
        float startValue = currentScrollValue;
        while (currentTime < maxTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
            currentScrollValue = Mathf.Lerp(startValue, targetValue, currentTime / maxTime);
            if (currentScrollValue > numbers.Length-0.5f)
            {
                currentScrollValue -= numbers.Length;
            }
            if (currentScrollValue < -0.5)
            {
                currentScrollValue += numbers.Length;
            }
            SetNumbersPosition(currentScrollValue);
        }

        // A target of -1 or numbers.Length is wrapped by the checks below. For example, -1 becomes
        // 9 with ten numbers.
        currentScrollValue = targetValue;

        if (currentScrollValue > numbers.Length-0.5f)
        {
            currentScrollValue -= numbers.Length;
        }
        if (currentScrollValue < -0.5)
        {
            currentScrollValue += numbers.Length;
        }

        SetNumbersPosition(currentScrollValue);
        CheckFinish();
    }

    private void SetNumbersPosition(float currentScrollValueParam, bool changeIndex = true)
    {
        int numberIndex = Mathf.RoundToInt(currentScrollValueParam);
        if (changeIndex)
        {
            currentIndex = numberIndex;
        }
        int prevNumberIndex = numberIndex - 1;
        if (prevNumberIndex < 0)
        {
            prevNumberIndex = numbers.Length-1;
        }
        int nextNumberIndex = numberIndex + 1;
        if (nextNumberIndex >= numbers.Length)
        {
            nextNumberIndex = 0;
        }
        // Example with endPos y 0 and startPos y -1, so totalDist is 1. A scroll value of 3.2 puts
        // number 3 at y 0.2, number 2 at 1.2 and number 4 at -0.8.
        float offsetFromZero = currentScrollValueParam - numberIndex; //from -0.5 to +0.5
        float totalDist = endPos.localPosition.y - startPos.localPosition.y;
        float currentPosYForThisNum = endPos.localPosition.y + (totalDist * offsetFromZero);
        float currentPosYForPrevNum = currentPosYForThisNum + totalDist;
        float currentPosYForNextNum = currentPosYForThisNum - totalDist;
        numbers[numberIndex].transform.localPosition = new Vector3(0, currentPosYForThisNum, 0);
        numbers[prevNumberIndex].transform.localPosition = new Vector3(0, currentPosYForPrevNum, 0);
        numbers[nextNumberIndex].transform.localPosition = new Vector3(0, currentPosYForNextNum, 0);
        // Only the current number and its two neighbours stay in view. Every other number is moved
        // to hidePos.
        for (int i = 0; i < numbers.Length; i++)
        {
            if (i!=numberIndex && i!=nextNumberIndex && i!=prevNumberIndex)
            {
                numbers[i].transform.position = hidePos.position;
            }
        }
    }

    private void CheckFinish()
    {
        if (MinigameController.instance.currentMinigame != null)
        {
            // Reports this wheel's step to the minigame under ID, then raises checkFinishEvent so
            // the keypad can check all wheels.
            MinigameController.instance.currentMinigame.SetStepDone(ID, currentIndex == finishIndex ? true : false);
        }
        checkFinishEvent.Invoke();
    }

    public void AllFinished()
    {
        // Stops queued click steps from starting once the keypad is finished.
        allFinished = true;
    }
}
