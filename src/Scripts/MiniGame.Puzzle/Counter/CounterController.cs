/*
 * Runs a counting minigame. finalObjects holds the expected presses, built by repeating each
 * step's target repeat times. Each CounterObject reports its transform to IncriseCounter, which
 * removes a matching entry. An empty list finishes every counter object and the minigame. A wrong
 * press either resets all objects and the list or changes nothing, depending on the flags. Pointer
 * input from the base controller is forwarded to the pressed CounterObject until release.
 */
using System.Collections.Generic;
using UnityEngine;

public class CounterController : MiniGameInputController
{
    [System.Serializable]
    public class SingleStep
    {
        public Transform target;
        public int repeat = 1;
    }

    public List<SingleStep> allSteps;
    [Header("Controls settings")]
    public bool followOrder = false;
    public bool resetCounterOnMistake = false;
    public bool checkCorrectionAtTheEnd = false;

    public bool enableInteraction = false;

    public List<Transform> finalObjects;

    CounterObject pressed;
    CounterObject[] allCounterObjects;
    int mistakes;

    void Start()
    {
        SetupFinalList();
        // Counter objects are found under the parent, including inactive ones. Each one gets a
        // reference back to this controller, which TryIncriseCounter relies on.
        allCounterObjects = transform.parent.GetComponentsInChildren<CounterObject>(true);
        foreach (var item in allCounterObjects)
        {
            item.counterController = this;
        }
    }

    void SetupFinalList()
    {
        // Example: step A with repeat 2 and step B with repeat 1 give [A, A, B]. A repeat of 0 or
        // less adds nothing for that step.
        finalObjects = new List<Transform>();
        foreach (var item in allSteps)
        {
            for (int i = 0; i < item.repeat; i++)
            {
                finalObjects.Add(item.target);
            }
        }
        // Rebuilding the list also clears the mistake count, so mistakes are counted per attempt.
        mistakes = 0;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // This class only reads enableInteraction, so presses are ignored until something else
        // sets it.
        if (enableInteraction && hitObject.transform.GetComponent<CounterObject>())
        {
            pressed = hitObject.transform.GetComponent<CounterObject>();
            pressed.OnPressed(position);
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (enableInteraction && pressed != null)
        {
            pressed.OnHolding(position);
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (enableInteraction && pressed != null)
        {
            pressed.OnRelese(position, isClick);
            pressed = null;
        }
    }

    void Correct()
    {
        if (finalObjects.Count == 0)
        {
            foreach (var item in allCounterObjects)
            {
                item.Finish();
            }
            MinigameController.instance.Finish();
        }
    }

    void Mistake()
    {
        if (resetCounterOnMistake == true || checkCorrectionAtTheEnd == true)
        {
            foreach (var item in allCounterObjects)
            {
                item.Reset();
            }
            SetupFinalList();
        }
    }

    public bool IncriseCounter(Transform obj)
    {
        bool isCorrect = false;

        if (followOrder == true)
        {
            // In ordered mode only the head of the list counts, so with [A, A, B] pressing B first
            // is wrong.
            isCorrect = finalObjects[0] == obj;
            if (isCorrect == true)
            {
                finalObjects.RemoveAt(0);
            }
        }
        else
        {
            isCorrect = finalObjects.Contains(obj);
            if (isCorrect == true)
            {
                finalObjects.Remove(obj);
            }
        }

        if (checkCorrectionAtTheEnd == true)
        {
            if (isCorrect == false)
            {
                mistakes += 1;
            }
            // In end-checked mode, wrong presses accumulate, and the attempt resets once the
            // remaining count equals them. Trace with [A, A, B]: a wrong press gives 1 mistake
            // against 3 left, so Correct runs but nothing finishes yet. Pressing A leaves 2
            // against 1. Another wrong press makes 2 against 2, and everything resets.
            if (finalObjects.Count > 0 && finalObjects.Count == mistakes)
            {
                Mistake();
            }
            else
            {
                Correct();
            }
        }
        else
        {
            if (isCorrect == true)
            {
                Correct();
            }
            else
            {
                Mistake();
            }
        }
        return isCorrect;
    }
}
