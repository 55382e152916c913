/*
 * Drives a code-entry puzzle built from child KeypadSlot objects. On Start each slot is given its
 * correct value, taken from the character at the same position in code. Check runs after input:
 * once every slot reports correct, it disables the slots, raises the keypad completion event and
 * tells ReactionController. ShowHint and getFirstWrong share hintActive so that each later Check
 * moves the hint hand to the next wrong slot.
 */
using System.Collections.Generic;
using Interfaces.Generic;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Serialization;

public class Keypad : InteractableObject
{
    [ReadOnly]
    public string code;

    private List<KeypadSlot> slots = new List<KeypadSlot>();
    private bool hintActive;

    void Start()
    {
        // Only direct children are scanned, so slot order follows the hierarchy order, and that
        // order decides which code character each slot must match.
        slots = new List<KeypadSlot>();
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<KeypadSlot>())
                slots.Add(transform.GetChild(i).GetComponent<KeypadSlot>());
        }

        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].SetCorrectIndex(GetIntFromString(i));
        }
    }

    int GetIntFromString(int index)
    {
        char[] codeChars = code.ToCharArray();
        
        try
        {
            return int.Parse(codeChars[index].ToString());
        }
        catch (System.Exception )
        {
            // A non-digit character is read as a letter, case-insensitively, so A maps to 0 and Z
            // to 25; for example, code "3B" gives slot values 3 and 1. Any other character
            // rethrows the parse error.
            for (int i = 0; i < 26; i++)
            {
                char c = (char)(65 + i);
                if (codeChars[index].ToString().ToUpper().Equals(c.ToString()))
                {
                    return i;
                }
            }
            throw;
        }
    }

    public void Check()
    {
        // While a hint is running, each Check refreshes it, so the hand moves on as soon as the
        // current slot becomes correct.
        if (hintActive)
            ShowHint();
        for (int i = 0; i < slots.Count; i++)
        {
            if (!slots[i].getCorrect())
                return;
        }
        
        Debug.Log("<color=green>Code is correct</color>");
        
        // The slots are disabled before the completion event and the reaction call, so no further
        // input reaches them.
        for (int i = 0; i < slots.Count; i++)
            slots[i].isActive = false;
        CompleteKeypad();
        
        ReactionController.instance.keypadCurrentEvent(GetInteractableName(), slots);
    }

    public void ShowHint()
    {
        int indexFirstWrong = getFirstWrong();
        for (int i = 0; i < slots.Count; i++)
        {
            // Only the first wrong slot stays interactive, which forces the player to follow the
            // hinted order.
            if (i == indexFirstWrong)
                slots[i].isActive = true;
            else
                slots[i].isActive = false;
        }
        // When no slot is wrong, every slot has just been disabled, the hand animation is stopped
        // and the hint mode ends.
        if (indexFirstWrong == -1)
        {
            Debug.Log("<color=blue>Keypad hint done!</color>");
            HintHandController.instance.StopAllCoroutines();
            hintActive = false;
            return;
        }

        if (!hintActive)
        {
            hintActive = true;
        }

        Debug.Log("Show pointer on slot = " +slots[indexFirstWrong].name, slots[indexFirstWrong].gameObject);

        HintHandController.instance.StopAllCoroutines();
        HintHandController.instance.StartCoroutine(HintHandController.instance.HandCollectedAnimation(slots[indexFirstWrong].transform.GetChild(0).transform.position));
    }

    private int getFirstWrong()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            if (!slots[i].getCorrect())
                return i;
        }

        return -1;
    }

    public void CompleteKeypad()
    {
        InteractableObjectEvents.instance.completeKeypad.Invoke(this);
    }

}
