/*
 * Coordinates a set of SnailKeypadNumber_2_1 wheels. It routes each press, hold and release to the
 * wheel hit by the press, listens to every wheel's checkFinishEvent, and finishes the minigame
 * once each wheel's currentIndex equals its finishIndex. Finishing tells every wheel to stop
 * chaining queued steps, and any input after that is ignored.
 */
using System.Collections;
using UnityEngine;

public class SnailKeypad_2_1 : MiniGameInputController
{
    public static SnailKeypad_2_1 instance;

    public SnailKeypadNumber_2_1[] numbers;

    private SnailKeypadNumber_2_1 keypadNumber;
    private bool finished = false;
    public string[] reactionId;

    void Start()
    {
        instance = this;
    }

    void Awake()
    {
        // Listeners are added in Awake, which runs before the wheels' Start; each wheel's first
        // CheckFinish raises the event in Start.
        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].checkFinishEvent.AddListener(CheckFinish);
        }
    }

    public void InvokeSoundEvent()
    {
        StartCoroutine(InvokeDelayed());
    }

    IEnumerator InvokeDelayed()
    {
        // Even with zero seconds, the reactions run when the coroutine resumes rather than inside
        // the press call that started it.
        yield return new WaitForSeconds(0f); // every hit is counted, delay is 0.
        if (reactionId != null)
        {
            for (int i = 0; i < reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(reactionId[i], ReactionObject.CompletionType.Normal);
            }
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (finished == true || !hitObject)
            return;

        keypadNumber = hitObject.transform.GetComponent<SnailKeypadNumber_2_1>();

        if (keypadNumber != null)
        {
            keypadNumber.Pressed(position);
        }
    }
    

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (finished == true)
            return;

        if (keypadNumber != null)
        {
            keypadNumber.Holding(position);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        
        if (finished == true)
            return;
        
        if (keypadNumber != null)
        {
            keypadNumber.Released(position, isClick);
        }
        // Clearing the wheel here means holds and releases reach no wheel until a new press hits
        // one.
        keypadNumber = null;
    }

    public void CheckFinish()
    {
        // An empty numbers array counts as finished.
        for (int i = 0; i < numbers.Length; i++)
        {
            if (numbers[i].currentIndex != numbers[i].finishIndex)
            {
                return;
            }
        }

        Finish();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        Finish();
    }

    void Finish()
    {
        Debug.Log("<color=green> Finished </color>");
        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].AllFinished();
        }
        MinigameController.instance.Finish();

        finished = true;
    }
}
