/*
 * Drives one scrolling digit wheel of a keypad. currentScrollValue is a fractional position in
 * numbers, and SetNumbersPosition centres the nearest entry at endPos with one neighbour above and
 * below, sending every other entry to hidePos. Calls come in the order Pressed, Holding, Released.
 * Dragging moves the wheel directly, a tap advances it one entry through AnimateClick, and
 * releasing a drag settles it on a whole entry through ScrollToClosestNumber. After each settle,
 * CheckFinish reports to the current minigame whether this wheel, identified by ID, shows
 * finishIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class KeypadNumbers_Room_02_02 : MonoBehaviour
{
	public int ID;
    public int currentIndex;
    public int finishIndex;
    public GameObject[] numbers;
    public UnityEvent checkFinishEvent;

    /// <summary>
    /// Taps received while AnimateClick is running; each one triggers one more step after the
    /// current step.
    /// </summary>
    private int counter;
    /// <summary>
    /// The running AnimateClick, or null when no step is under way.
    /// </summary>
    private Coroutine tempCor;
    private bool allFinished;
    public Transform startPos;
    public Transform endPos;
    public Transform hidePos;

    /// <summary>
    /// Fractional wheel position: 4.0 centres numbers[4], and 4.5 is halfway toward numbers[5].
    /// </summary>
    private float currentScrollValue;

    private float startScrollValue;
    private Vector3 startingHoldPosition;
    /// <summary>
    /// yDiff is the vertical drag distance from the press point in world units, and previousDiff is
    /// its value at the previous Holding call. deltaDiff is their difference, which
    /// ScrollToClosestNumber reads as the flick direction.
    /// </summary>
    private float previousDiff, yDiff, deltaDiff;
    /// <summary>
    /// Set when a tap is released; Holding ignores movement until the next Pressed clears it.
    /// </summary>
    private bool clickIsActive = false;
    /// <summary>
    /// Stays true until the drag passes 0.1 world units; while it is true, a release is treated as
    /// a tap.
    /// </summary>
    private bool clickEnabled = true;
    public float scrollSpeedFactor = 0.8f;

    // Start is called before the first frame update
    void Start()
    {
         // Reports the starting entry once, so the minigame has this step's state from the
         // beginning.
         CheckFinish();
    }
    private void OnEnable() {
        // Places the current entry at the display spot in world space whenever the wheel is
        // enabled.
        numbers[currentIndex].transform.position = endPos.position;
    }
    public void SoundEffect()
    {
        // Plays the click sound only if the keypad singleton exists.
        if (Keypad_Room_02_02.instance)
        {
            Keypad_Room_02_02.instance.InvokeSoundEvent();
        }
    }
    internal void Pressed(Vector3 position)
    {
        // While a hint is playing, a wheel already on its target ignores input.
        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
        {
            return;
        }
        SoundEffect();
        
        clickIsActive = false;

        clickEnabled = true;

        // A stop by string matches the string-based start in Released, so a settle in progress
        // stops when a new press begins.
        StopCoroutine("ScrollToClosestNumber");
        
        startingHoldPosition = position;
        // The drag is measured from this value, so dragging resumes from the wheel's current
        // position.
        startScrollValue = currentScrollValue;
    }
    internal void Holding(Vector3 position)
    {
        if (clickIsActive)
        {
            return;
        }
        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
        {
            return;
        }

        previousDiff = yDiff;
        yDiff = Camera.main.ScreenToWorldPoint(position).y - Camera.main.ScreenToWorldPoint(startingHoldPosition).y;
        // Moving more than 0.1 world units vertically turns the gesture into a drag, which stops
        // any tap step and drops queued taps.
        if (Mathf.Abs(yDiff) > 0.1f && clickEnabled)
        {
            StopCoroutine("AnimateClick");
            tempCor = null;
            counter = 0;
            clickEnabled = false;
        }
        
        if (!clickEnabled)
        {
            deltaDiff = yDiff - previousDiff;
            // A downward drag gives a negative yDiff and therefore raises the scroll value.
            currentScrollValue = startScrollValue - (yDiff * scrollSpeedFactor);
            // The wrap shifts startScrollValue as well, so the next Holding call has no jump. With
            // 10 numbers, 9.7 becomes -0.3 and the start value drops by 10.
            if (currentScrollValue > numbers.Length - 0.5f)
            {
                currentScrollValue -= numbers.Length;
                startScrollValue -= numbers.Length;
            }
            if (currentScrollValue < -0.5f)
            {
                currentScrollValue += numbers.Length;
                startScrollValue += numbers.Length;
            }
            // Passing false leaves currentIndex alone during the drag; it changes only when the
            // wheel settles.
            SetNumbersPosition(currentScrollValue,false);
        }

    }
    public void Released(Vector3 position, bool isClick)
    {
        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
        {
            MinigameController.instance.currentMinigame.RepeatKeypadHint();
            return;
        }
        // A release is a tap only if the gesture never turned into a drag.
        if (isClick && clickEnabled)
        {
            ReactionController.instance.hint.Invoke("KeypadClick", ReactionObject.CompletionType.Simulation);
            clickIsActive = true;
            if (tempCor != null)
            {
                // A tap during a running step is queued rather than starting a second coroutine.
                counter += 1;
                return;
            }
            else
            {
                tempCor = StartCoroutine("AnimateClick");
            }
        }
        else
        {
            ReactionController.instance.hint.Invoke("KeypadClick", ReactionObject.CompletionType.Simulation);
            StartCoroutine("ScrollToClosestNumber");
        }
    }
    IEnumerator AnimateClick()
    {
        float startScroll = currentScrollValue;
        // The cast truncates toward zero, so a tap from 5.0 goes to 6 and a tap from -0.3 goes to
        // 1.
        float endScroll = (int)startScroll + 1;
        float maxTime = 0.08f;
        float currentTime = 0;
        
        while (currentTime < maxTime)
        {
            currentTime += Time.deltaTime;
            yield return null;
            currentScrollValue = Mathf.Lerp(startScroll, endScroll, currentTime / maxTime);
            if (currentScrollValue > numbers.Length - 0.5f)
            {
                currentScrollValue -= numbers.Length;
            }
            if (currentScrollValue < -0.5f)
            {
                currentScrollValue += numbers.Length;
            }
            SetNumbersPosition(currentScrollValue);
        }

        // Sets the end value directly and wraps it; with 10 numbers, a step from 9 ends at 10 and
        // wraps to 0.
        currentScrollValue = endScroll;
        if (currentScrollValue > numbers.Length - 0.5f)
        {
            currentScrollValue -= numbers.Length;
        }
        if (currentScrollValue < -0.5f)
        {
            currentScrollValue += numbers.Length;
        }
        SetNumbersPosition(currentScrollValue);
        CheckFinish();
        // Queued taps run one after another until AllFinished has been called.
        if (counter > 0 && !allFinished)
        {
            counter -= 1;
            tempCor = StartCoroutine("AnimateClick");
        }
        else
        {
            tempCor = null;
        }
    }
    IEnumerator ScrollToClosestNumber()
    {
        Debug.Log("Keypad: ScrollToClossestNumber deltaDiff: " + deltaDiff.ToString());
        int closest = Mathf.RoundToInt(currentScrollValue);
        float targetValue = 0f;

        if (currentScrollValue > closest) // kratak prevlac dole
        {
            // Above the rounded entry, a last move downward faster than 0.1 carries one entry
            // further: 5.3 with deltaDiff -0.2 settles on 6, and with deltaDiff 0 it goes back to
            // 5.
            if (deltaDiff < -0.1f)
            {   
                targetValue = closest + 1;
                Debug.Log("Keypad: ScrollToClossestNumber +1");
            }
            else
            {
                targetValue = closest;
            }
        }
        else //kratak prevlac gore
        {
            // At or below the rounded entry, an upward move of at least 0.1 goes one entry back:
            // 4.8 with deltaDiff 0.2 settles on 4.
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
            currentScrollValue = Mathf.Lerp(startValue, targetValue, currentTime/maxTime);
            if (currentScrollValue > numbers.Length - 0.5f)
            {
                currentScrollValue -= numbers.Length;
            }
            if (currentScrollValue < -0.5f)
            {
                currentScrollValue += numbers.Length;
            }
            SetNumbersPosition(currentScrollValue);
        }

        // The target may be -1 or numbers.Length; the wrap below maps these to the last and first
        // entries.
        currentScrollValue = targetValue;
        if (currentScrollValue > numbers.Length - 0.5f)
        {
            currentScrollValue -= numbers.Length;
        }
        if (currentScrollValue < -0.5f)
        {
            currentScrollValue += numbers.Length;
        }
        SetNumbersPosition(currentScrollValue);
        CheckFinish();
    }
    void SetNumbersPosition(float currentScrollValueParam, bool changeIndex = true)
    {
        // The callers keep the value between -0.5 and numbers.Length - 0.5 before it is rounded to
        // an index here.
        int closerIndex = Mathf.RoundToInt(currentScrollValueParam);
        if (changeIndex)
        {
            currentIndex = closerIndex;
        }
        
        // Neighbour indices wrap, so the top neighbour of entry 0 is the last entry and the bottom
        // neighbour of the last entry is entry 0.
        int topIndex = closerIndex - 1;
        if (topIndex < 0)
        {
            topIndex = numbers.Length - 1;
        }
        int botIndex = closerIndex + 1;
        if (botIndex >= numbers.Length)
        {
            botIndex = 0;
        }

        float positionDiff = currentScrollValueParam - closerIndex;
        
        float distanceForMove = endPos.localPosition.y - startPos.localPosition.y;
        // The centred entry sits at endPos plus the fraction times one step. With endPos.y 0,
        // startPos.y -1 and a value of 2.25, numbers[2] is at 0.25, numbers[1] at 1.25 and
        // numbers[3] at -0.75.
        float closerPieceNewPositionY = endPos.localPosition.y + (distanceForMove * positionDiff);
        float topPieceNewPositionY = closerPieceNewPositionY + distanceForMove;
        float botPieceNewPositionY = closerPieceNewPositionY - distanceForMove;

        numbers[closerIndex].transform.localPosition = new Vector3(0,closerPieceNewPositionY,0);
        numbers[topIndex].transform.localPosition = new Vector3(0,topPieceNewPositionY,0);
        numbers[botIndex].transform.localPosition = new Vector3(0,botPieceNewPositionY,0);
        for (int i = 0; i < numbers.Length; i++)
        {

        
            if (i != closerIndex && i != botIndex && i != topIndex)
            {
                // Hidden entries go to hidePos in world space, while the three visible entries are
                // set in local space.
                numbers[i].transform.position = hidePos.position;
            }
        }

    }


    void CheckFinish()
    {
        if (MinigameController.instance.currentMinigame != null)
        {
            // Marks this wheel's step as done only while it shows finishIndex, and as not done
            // otherwise.
            MinigameController.instance.currentMinigame.SetStepDone(ID, currentIndex == finishIndex? true:false);
        }
        // Listeners run after every settle, whether or not the target is shown.
        checkFinishEvent.Invoke();
    }
    public void AllFinished()
    {
        // Prevents queued taps from starting further steps.
        allFinished = true;
    }
}
