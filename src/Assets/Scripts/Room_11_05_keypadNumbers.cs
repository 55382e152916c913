/*
 * Drives one scrolling number wheel of a keypad, where the numbers array forms a loop and the
 * float currentScrollValue places numbers[k] at the center when it equals k. A press records the
 * start point; once a hold moves more than 0.1 world units vertically the gesture becomes a drag
 * that scrolls freely, otherwise release counts as a click that steps one number forward, with
 * extra clicks queued in counter. A released drag snaps to a whole number, biased by the last
 * frame's movement. After each settle, CheckFinish reports to the current minigame, under ID,
 * whether currentIndex equals finishIndex. While a hint plays and this wheel already shows
 * finishIndex, input is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Room_11_05_keypadNumbers : MonoBehaviour
{

    public int ID;
    public int currentIndex;
    public int finishIndex;

    public GameObject[] numbers;
    public UnityEvent checkFinishEvent;

    int counter;
    Coroutine tempCor;
    bool allFinished;

    bool clickEnabled = true;
    public float scrollSpeedFactor = .8f;

    public Transform startPos, endPos, hidePos;

    float currentScrollValue;
    float startScrollValue;
    Vector3 startingHoldPosition;

    float previousDiff;
    float yDiff;
    float deltaDiff;

    bool clickIsActive;

    private void Start() {
        CheckFinish();
    }

    private void OnEnable()
    {
        // Puts the current number in the center slot marked by endPos.
        numbers[currentIndex].transform.position = endPos.position;
    }

    public void SoundEffect() {
        if (Room_11_05_Keypad.instance)
        {
            Room_11_05_Keypad.instance.InvokeSoundEvent();
        }
    }

	internal void Pressed(Vector3 position) {
        

        if(MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex) {
            return;
        }

        SoundEffect();

        clickIsActive = false;
        clickEnabled = true;
        // A new press cancels a snap still running, so the drag starts from where the wheel
        // actually is.
        StopCoroutine("ScrollToClosestNumber");

        startingHoldPosition = position;
        // The drag is relative to the value at press time.
        startScrollValue = currentScrollValue;
	}

    internal void Holding(Vector3 position)
    {

        if(clickIsActive) {
            return;
        }

        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex) {
            return;
        }

        previousDiff = yDiff;
        yDiff = Camera.main.ScreenToWorldPoint(position).y - Camera.main.ScreenToWorldPoint(startingHoldPosition).y;

        // Past the 0.1 threshold the gesture becomes a drag: the click animation is cancelled and
        // queued clicks are cleared.
        if(Mathf.Abs(yDiff) > .1f && clickEnabled) {
            StopCoroutine("AnimateClick");
            tempCor = null;
            counter = 0;
            clickEnabled = false;
        }

        if(!clickEnabled) {
            deltaDiff = yDiff - previousDiff;
            // Moving the pointer up lowers the value: yDiff 1 with factor 0.8 subtracts 0.8.
            currentScrollValue = startScrollValue - (yDiff * scrollSpeedFactor);

            // Keeps the value in -0.5 up to Length - 0.5, shifting the start too so the drag stays
            // continuous; with 10 numbers, 9.6 becomes -0.4.
            if(currentScrollValue > numbers.Length - .5f) {
                currentScrollValue -= numbers.Length;
                startScrollValue -= numbers.Length;
            }

            if(currentScrollValue < -.5) {
                currentScrollValue += numbers.Length;
                startScrollValue += numbers.Length;
            }

            // currentIndex is not changed while dragging; it updates only when a click or snap
            // settles.
            SetNumbersPosition(currentScrollValue, false);
        }
    }

    public void Released(Vector3 position, bool isClick)
    {
        if(MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex) {
            MinigameController.instance.currentMinigame.RepeatKeypadHint();
            return;
        }

        if (isClick && clickEnabled)
        {
            ReactionController.instance.hint.Invoke("KeypadClick", ReactionObject.CompletionType.Simulation);
            clickIsActive = true;
            // A click while the step animation runs is queued and replayed when it ends.
            if (tempCor != null)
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

    IEnumerator AnimateClick() {
        float startScroll = currentScrollValue;
        // Steps to the next whole number: 3.0 goes to 4; with 10 numbers, 9 goes to 10, which the
        // wrap turns into 0.
        float endScroll = ((int)startScroll + 1);

        float maxTime = .08f;
        float currentTime = 0;

        while(currentTime < maxTime) {
            currentTime += Time.deltaTime;
            yield return null;

            currentScrollValue = Mathf.Lerp(startScroll, endScroll, currentTime/maxTime);
            if (currentScrollValue > numbers.Length - .5f)
            {
                currentScrollValue -= numbers.Length;
            }

            if (currentScrollValue < -.5)
            {
                currentScrollValue += numbers.Length;
            }

            SetNumbersPosition(currentScrollValue);
        }
        currentScrollValue = endScroll;
        if (currentScrollValue > numbers.Length - .5f)
        {
            currentScrollValue -= numbers.Length;
        }

        if (currentScrollValue < -.5)
        {
            currentScrollValue += numbers.Length;
        }

        SetNumbersPosition(currentScrollValue);

        CheckFinish();

        // Replays one queued click at a time unless AllFinished has been called.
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

    IEnumerator ScrollToClosestNumber() {
        Debug.Log("Keypad: ScrollToClossestNumber deltaDiff: " + deltaDiff);

        // deltaDiff is the last frame's change in yDiff. A value above its rounded index after a
        // downward flick (below -0.1) advances one, e.g. 3.3 goes to 4; a value at or below it
        // after an upward flick (over 0.1) drops one. Otherwise it snaps to the rounded index.
        int closestIndex = Mathf.RoundToInt(currentScrollValue);
        float targetValue = 0;

        if(currentScrollValue > closestIndex) {
            if(deltaDiff < -.1f) {
                targetValue = closestIndex + 1;
                Debug.Log("Keypad: ScrollToClossestNumber +1");
            }
            else {
                targetValue = closestIndex;
            }
        }
        else {
            if(deltaDiff < .1f) {
                targetValue = closestIndex;
            }
            else {
                targetValue = closestIndex - 1;
                Debug.Log("Keypad: ScrollToClossestNumber -1");
            }
        }

        float maxTime = .08f;
        float currentTime = 0;
        float startValue = currentScrollValue;

        while(currentTime < maxTime) {
            currentTime += Time.deltaTime;
            yield return null;

            currentScrollValue = Mathf.Lerp(startValue, targetValue, currentTime / maxTime);
            if (currentScrollValue > numbers.Length - .5f) {
                currentScrollValue -= numbers.Length;
            }

            if (currentScrollValue < -.5) {
                currentScrollValue += numbers.Length;
            }

            SetNumbersPosition(currentScrollValue);
        }

        // Targets of -1 or Length are wrapped here; -1 with 10 numbers becomes 9.
        currentScrollValue = targetValue;
        if (currentScrollValue > numbers.Length - .5f) {
            currentScrollValue -= numbers.Length;
        }

        if (currentScrollValue < -.5) {
            currentScrollValue += numbers.Length;
        }

        SetNumbersPosition(currentScrollValue);

        CheckFinish();
    }

    void SetNumbersPosition(float currentScrollValueParam, bool changeIndex = true)
    {

        int centerIndex = Mathf.RoundToInt(currentScrollValueParam);

        if(changeIndex) {
            currentIndex = centerIndex;
        }

        int topIndex = centerIndex - 1;
        if (topIndex < 0)
        {
            topIndex = numbers.Length - 1;
        }

        int bottomIndex = centerIndex + 1;
        if (bottomIndex >= numbers.Length)
        {
            bottomIndex = 0;
        }

        // The fraction lies between -0.5 and 0.5; with a slot spacing of 1 and value 3.25,
        // numbers[3] sits 0.25 above endPos, numbers[2] 1.25 above and numbers[4] 0.75 below.
        float valueBetweenIndexes = currentScrollValueParam - centerIndex;
        float distanceForMove = (endPos.localPosition.y - startPos.localPosition.y);
        float ypos = (endPos.localPosition.y) + (distanceForMove * valueBetweenIndexes);
        float topYpos = ypos + distanceForMove;
        float bottomYpos = ypos - distanceForMove;

        numbers[centerIndex].transform.localPosition = new Vector3(0, ypos, 0);
        numbers[topIndex].transform.localPosition = new Vector3(0, topYpos, 0);
        numbers[bottomIndex].transform.localPosition = new Vector3(0, bottomYpos, 0);

        for (int i = 0; i < numbers.Length; i++) {
            if (i != centerIndex && i != bottomIndex && i != topIndex)
            {
                // Every number outside the three visible slots is parked at hidePos.
                numbers[i].transform.position = hidePos.position;
            }
        }
    }

    void CheckFinish()
    {
        if (MinigameController.instance.currentMinigame != null)
        {

		    Debug.Log("Test id " + ID);
            // Skipped when no minigame is current, but checkFinishEvent still fires.
            MinigameController.instance.currentMinigame.SetStepDone(ID, (currentIndex == finishIndex) ? true : false);
        }
	    checkFinishEvent.Invoke();
    }

    public void AllFinished() {
        allFinished = true;
    }
}
