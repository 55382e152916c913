/*
 * One scrolling number wheel of a keypad. Its position is the float currentScrollValue, kept
 * between -0.5 and numbers.Length - 0.5 and wrapping at both ends. SetNumbersPosition draws the
 * three nearest entries from it and hides the rest. SnailKeypad_2_1 forwards input here: a short
 * tap advances one step through AnimateClick, while a drag past 0.1 world units moves the wheel
 * directly, and ScrollToClosestNumber snaps it to a whole number on release. Each finished
 * animation calls CheckFinish, which reports whether currentIndex equals finishIndex and raises
 * checkFinishEvent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SnailKeypadNumber_2_1 : MonoBehaviour
{
    public int ID = 0;
    public int currentIndex;
    public int finishIndex;

    public GameObject[] numbers;
    public UnityEvent checkFinishEvent;

    /// <summary>
    /// Taps that arrive while AnimateClick is still running are counted here and replayed as one
    /// extra step each.
    /// </summary>
    private int counter = 0;
    private Coroutine tempCor;
    private bool allFinished;

    public Transform startPos;
    public Transform endPos;
    public Transform hidePos;
    
    private float currentScrollValue;
    private float startScrollValue;

    private Vector3 startingHoldPosition;

    private float previousDiff;
    private float yDiff;
    private float deltaDiff;

    public float scrollSpeedFactor = 0.8f;

    /// <summary>
    /// clickEnabled stays true until the pointer moves more than 0.1 world units vertically.
    /// clickIsActive is set by a tap release and makes Holding ignore input until the next press.
    /// </summary>
    bool clickEnabled = true;
    private bool clickIsActive = false;

    void Start()
    {
        CheckFinish();
    }
    
    private void OnEnable()
    {
        numbers[currentIndex].transform.position = endPos.position;
    }

    public void SoundEffect()
    {
        if (SnailKeypad_2_1.instance)
        {
            SnailKeypad_2_1.instance.InvokeSoundEvent();
        }
    }

    internal void Pressed(Vector3 position)
    {
        // While a hint plays, a wheel already on its finishIndex entry ignores the press, and its
        // release asks for the hint to be repeated instead.
        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex) return;
        SoundEffect();
        clickIsActive = false;
        clickEnabled = true;
        // A name-based stop only halts coroutines started by name, which is how
        // ScrollToClosestNumber is started, so a new press halts a snap in progress.
        StopCoroutine("ScrollToClosestNumber");
        startingHoldPosition = position;
        startScrollValue = currentScrollValue;
    }

    internal void Holding(Vector3 position)
    {
        if (clickIsActive)
            return;

        if (MinigameController.instance.currentMinigame.isHintPlaying() && currentIndex == finishIndex)
            return;

        previousDiff = yDiff;
        // Both points go through the main camera, so the offset is in world units; the 0.1
        // threshold and scrollSpeedFactor act on that offset.
        yDiff = Camera.main.ScreenToWorldPoint(position).y - Camera.main.ScreenToWorldPoint(startingHoldPosition).y;

        if (Mathf.Abs(yDiff) > 0.1f)
        {
            if (clickEnabled == true)
            {
                StopCoroutine("AnimateClick");
                tempCor = null;
                counter = 0;
                // From here on the press is a drag: the running tap animation and any queued taps
                // are dropped.
                clickEnabled = false;
            }
        }
        if (!clickEnabled)
        {
            deltaDiff = yDiff - previousDiff;
            // Dragging upward lowers the value. For example, a press at value 3 dragged up by 1.25
            // world units with factor 0.8 gives 3 - 1.0 = 2.
            currentScrollValue = startScrollValue - (yDiff * scrollSpeedFactor);

            // startScrollValue shifts by the same amount, so the next frame's formula lands on the
            // wrapped value. With 10 entries, 9.6 becomes -0.4.
            if (currentScrollValue > numbers.Length - 0.5f)
            {
                currentScrollValue -= numbers.Length;
                startScrollValue -= numbers.Length;
            }

            if (currentScrollValue < -0.5)
            {
                currentScrollValue += numbers.Length;
                startScrollValue += numbers.Length;
            }

            // Passing false keeps currentIndex unchanged during a drag; only the click and snap
            // animations update it.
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
        // A release counts as a tap only if the press never became a drag; every other release
        // snaps to the nearest number.
        if (isClick && clickEnabled)
        {
            ReactionController.instance.hint.Invoke("KeypadClick", ReactionObject.CompletionType.Simulation);

            clickIsActive = true;
            if (tempCor != null)
            {
                counter++;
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
        // Truncating gives the next whole step: 3.0 goes to 4, and on a 10-entry wheel 9.0 goes to
        // 10, which the wrap below turns into 0.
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

            if (currentScrollValue < -0.5)
            {
                currentScrollValue += numbers.Length;
            }

            SetNumbersPosition(currentScrollValue);
        }

        currentScrollValue = endScroll;

        if (currentScrollValue > numbers.Length - 0.5f)
        {
            currentScrollValue -= numbers.Length;
        }
        
        if (currentScrollValue < -0.5)
        {
            currentScrollValue += numbers.Length;
        }
        
        SetNumbersPosition(currentScrollValue);
        CheckFinish();

        // Queued taps run one after another as chained coroutines. Once AllFinished has been
        // called, any remaining queue is dropped.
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

    IEnumerator ScrollToClosestNumber()
    {
        Debug.Log("Keypad: ScrollToClossestNumber deltaDiff: " + deltaDiff);

        int currentInt = Mathf.RoundToInt(currentScrollValue);

        float targetValue = 0;

        // The target depends on which side of the nearest whole number the wheel stopped and on
        // the last frame's movement deltaDiff. A fast enough flick pushes one number further. For
        // example, at 3.3 with deltaDiff -0.2 the target is 4, and with deltaDiff 0 it is 3. At
        // 2.8 with deltaDiff 0.2 the target is 2.
        if (currentScrollValue > currentInt)
        {
            if (deltaDiff < -0.1f)
            {
                targetValue = currentInt + 1;
                Debug.Log("Keypad: ScrollToClossestNumber +1");
            }
            else
            {
                targetValue = currentInt;
            }
        }
        else
        {
            if (deltaDiff < 0.1f)
            {
                targetValue = currentInt;
            }
            else
            {
                targetValue = currentInt - 1;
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
            if (currentScrollValue > numbers.Length - 0.5f)
            {
                currentScrollValue -= numbers.Length;
            }
            
            if (currentScrollValue < -0.5)
            {
                currentScrollValue += numbers.Length;
            }
            
            SetNumbersPosition(currentScrollValue);
        }

        // A target of -1 or numbers.Length is wrapped back onto the wheel by the checks below.
        currentScrollValue = targetValue;

        if (currentScrollValue > numbers.Length - 0.5f)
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

    void SetNumbersPosition(float currentScrollValueParam, bool changeIndex = true)
    {

        int currentInt = Mathf.RoundToInt(currentScrollValueParam);

        if (changeIndex == true)
        {
            currentIndex = currentInt;
        }
        // nextInt, the entry one index lower, is placed one distanceForMove past the current
        // entry, and previousInt, one index higher, one distanceForMove before it; both wrap at
        // the array ends. With 10 entries at value 3.3, entry 3 sits at endPos.y + 0.3d, entry 2
        // at endPos.y + 1.3d and entry 4 at endPos.y - 0.7d, where d is endPos.y - startPos.y.
        int nextInt = currentInt - 1;
        
        if (nextInt < 0)
        {
            nextInt = numbers.Length - 1;
        }

        int previousInt = currentInt + 1;
        
        if (previousInt >= numbers.Length)
        {
            previousInt = 0;
        }

        float rest = currentScrollValueParam - currentInt;

        float distanceForMove = endPos.localPosition.y - startPos.localPosition.y;

        float currentScrollPosition = endPos.localPosition.y + distanceForMove * rest;
        float nextScrollPosition = currentScrollPosition + distanceForMove;
        float previousScrollPosition = currentScrollPosition - distanceForMove;

        numbers[currentInt].transform.localPosition = new Vector3(0, currentScrollPosition, 0);
        numbers[nextInt].transform.localPosition = new Vector3(0, nextScrollPosition, 0);
        numbers[previousInt].transform.localPosition = new Vector3(0, previousScrollPosition, 0);

        // Every other entry is parked at hidePos.
        for (int i = 0; i < numbers.Length; i++)
        {
            if (i != currentInt && i != previousInt && i != nextInt)
            {
                numbers[i].transform.position = hidePos.position;
            }
        }
    }

    void CheckFinish()
    {
        // Without a current minigame only the event is raised, so SnailKeypad_2_1 still checks for
        // completion.
        if (MinigameController.instance.currentMinigame != null)
        {
            MinigameController.instance.currentMinigame.SetStepDone(ID, currentIndex == finishIndex ? true : false);
        }
        checkFinishEvent.Invoke();
    }

    public void AllFinished()
    {
        allFinished = true;
    }


}
