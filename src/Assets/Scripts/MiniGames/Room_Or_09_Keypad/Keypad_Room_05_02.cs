/*
 * Coordinates all number wheels of the keypad minigame. It routes pointer input to the wheel that
 * was pressed and finishes the minigame once every wheel shows its finish number or the minigame
 * is skipped. Each wheel's checkFinishEvent calls back into CheckFinish. A static instance lets
 * wheels trigger the keypad's sound reactions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EP.Utils.MathHelper;
using EP.Utils.Events;

public class Keypad_Room_05_02 : MiniGameInputController
{
    public static Keypad_Room_05_02 instance;

    public Keypad_Numbers_Room_05_02[] numbers;
    private Keypad_Numbers_Room_05_02 keypadNumber;
    private bool finished;
    public string[] reactionId;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }
    
    void Awake()
    {
        // Subscribes in Awake so the listeners exist before each wheel's Start calls its own
        // CheckFinish.
        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].checkFinishEvent.AddListener(CheckFinish);
        }
    }

    public void InvokeSoundEvent()
    {
        StartCoroutine(InvokeDelayed());
    }

    private IEnumerator InvokeDelayed()
    {
        // A zero-second wait still defers the reactions until after the current frame.
        yield return new WaitForSeconds(0f);
        if (reactionId != null)
        {
            for (int i = 0; i < reactionId.Length; i++)
            {
                ReactionController.instance.InvokeReaction(reactionId[i],ReactionObject.CompletionType.Normal);
            }
        }
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (finished || !hitObject)
        {
            return;
        }
        // The pressed wheel is remembered so that Holding and Released go to it even if the
        // pointer moves off it.
        keypadNumber = hitObject.transform.GetComponent<Keypad_Numbers_Room_05_02>();
        
        if(keypadNumber!=null)
        {
            keypadNumber.Pressed(position);
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (finished)
        {
            return;
        }
        if (keypadNumber != null)
        {
            keypadNumber.Holding(position);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (finished)
        {
            return;
        }
        if (keypadNumber!=null)
        {
            keypadNumber.Released(position, isClick);
        }
        // Cleared after every release, so a later hold without a new press on a wheel does
        // nothing.
        keypadNumber = null;
    }

    public void CheckFinish()
    {
        for (int i = 0; i < numbers.Length; i++)
        {
            // Returns as soon as one wheel is off its finish number. Finish runs only when every
            // wheel matches.
            if (numbers[i].currentIndex != numbers[i].finishIndex)
                return;
        }
        Finish();
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        Finish();
    }
    private void Finish()
    {
        Debug.Log("<color=green> Finished </color>");
        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].AllFinished();
        }
        MinigameController.instance.Finish();
        // Once set, all further pointer input is ignored.
        finished = true;
    }
}
