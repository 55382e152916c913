/*
 * Keeps a minigame's hint state on top of InteractableObject and tells GameplayScreen when the
 * minigame opens and closes. With keypadHint, the hint walks keypadSlots in order and points at
 * the first slot not yet done. With keypadButtonsHint, it points at the next unclicked entry in
 * hintButtons and advances on each press reported through MiniGameInputController.pressedEvent.
 * Wheels report progress through SetStepDone, which shows the hint again when a step is undone
 * while the hint plays. A minigame finish closes the screen after half a second.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces.Enums;
using Interfaces.Interactable;
using Interfaces.Structs;
using UnityEngine;
using UnityEngine.Events;

public class MinigameObject : InteractableObject
{
    [SerializeField] private bool mgAchievement = false;
    public bool keypadHint = false;
    public bool isInScene = false;
    [System.Serializable]
    public class KeypadSlot
    {
        public GameObject position;
        /// <summary>
        /// done is written only through SetStepDone; spendHint records that this slot's hint has
        /// already been charged.
        /// </summary>
        [ReadOnly] public bool done;
        public bool spendHint;
    }
    
    [System.Serializable]
    public class KeypadButtons
    {
        public List<HintedButtons> hintButtons;
        public List<GameObject> disableButtons;
    }
    
    [SerializeField]
    public KeypadSlot[] keypadSlots;
    private bool hintPlaying = false;
    public bool registerOnEnable = false;
    public bool keypadButtonsHint = false;
    public KeypadButtons keypadButtons;
    private IEnumerator lateKeypadButtonHintsFun;


    public bool CountAsAchievement => mgAchievement;
    
    public void SetStepDone(int ID, bool isDone = true)
    {
        // ID must be a valid keypadSlots index.
        keypadSlots[ID].done = isDone;
        if (hintPlaying)
        {
            if (!keypadSlots[ID].done)
            {
                ShowHint();
            }
        }
    }
    
    public void RepeatKeypadHint()
    {
        if (hintPlaying)
        {
            ShowHint();
        }
    }

    public bool isHintPlaying()
    {
        return hintPlaying;
    }

    public void ShowHint()
    {
        Debug.Log("<color=red> hint je u igri </color>");
        if (keypadHint)
        {
            hintPlaying = true;
            // Slot 0 is never charged; each later slot is charged once, when the loop first
            // reaches it, whether or not it is done. For example, with three slots where slots 0
            // and 1 are done, slots 1 and 2 are charged, the colliders of slots 0 and 1 are
            // disabled, and the pointer goes to slot 2.
            for (int i = 0; i < keypadSlots.Length; i++)
            {
                if (i != 0)
                {
                    if (!keypadSlots[i].spendHint)
                    {
                        keypadSlots[i].spendHint = true;
                        Economy.EconomyManager.instance.SpendHint();
                    }
                }
                
                if (!keypadSlots[i].done)
                {
                    HintHandController.instance.ShowPointerClickOnPosition(keypadSlots[i].position, true); 
                    return;
                }
                else
                {
                    keypadSlots[i].position.gameObject.GetComponent<BoxCollider2D>().enabled = false;
                }
                
            }

            // Reached only when every slot is done, which ends the hint.
            HintHandController.instance.StopHint();
            hintPlaying = false;
        }

        if (keypadButtonsHint)
        {
            if (lateKeypadButtonHintsFun != null)
            {
                StopCoroutine(lateKeypadButtonHintsFun);
                lateKeypadButtonHintsFun = null;
            }
            
            // hintPlaying is set back to false a few lines below, so after this branch
            // isHintPlaying reports false.
            hintPlaying = true;
            
            foreach (var disableButton in keypadButtons.disableButtons)
            {
                // All buttons become unclickable; LateKeypadButtonHintsFun then enables only the
                // button being pointed at.
                disableButton.GetComponent<Collider2D>().enabled = false;
            }
            
            for (int i = 0; i < keypadButtons.hintButtons.Count; i++)
            {
                keypadButtons.hintButtons[i].hintButton.GetComponent<Collider2D>().enabled = false;
                keypadButtons.hintButtons[i].isClicked = false;
            }
            HintHandController.instance.StopHint();
            hintPlaying = false;
            KeypadButtonHintsFun();
        }
    }

    public void KeypadButtonHintsFun()
    {
        // Removing the handler first keeps exactly one subscription however often this runs.
        MiniGameInputController.pressedEvent -= KeypadWithButtonsHint;
        MiniGameInputController.pressedEvent += KeypadWithButtonsHint;        
        lateKeypadButtonHintsFun = LateKeypadButtonHintsFun();
        StartCoroutine(lateKeypadButtonHintsFun);
    }

    IEnumerator LateKeypadButtonHintsFun()
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < keypadButtons.hintButtons.Count; i++)
        {
            if (keypadButtons.hintButtons[i] != null)
            {
                if (!keypadButtons.hintButtons[i].isClicked)
                {
                    // Resetting the flag lets the next press be handled. When no unclicked button
                    // remains, wasClicked stays true and later presses are ignored.
                    wasClicked = false;
                    keypadButtons.hintButtons[i].hintButton.GetComponent<Collider2D>().enabled = true;
                    HintHandController.instance.ShowPointerClickOnPosition(keypadButtons.hintButtons[i].hintButton, true);
                    break;
                }
            }
        }
    }

    bool wasClicked = false;
    public void KeypadWithButtonsHint(RaycastHit2D hit)
    {
        // Only the first press after each pointer is shown is handled; later presses wait for the
        // next pointer.
        if (wasClicked == false)
        {
            wasClicked = true;
        }
        else
        {
            return;
        }
        
        for (int i = 0; i < keypadButtons.hintButtons.Count; i++)
        {
            // Buttons are matched by GameObject name. A press on any other object marks nothing,
            // so the same button is pointed at again.
            if (hit && hit.transform.gameObject.name == keypadButtons.hintButtons[i].hintButton.gameObject.name)
            {
                if (!keypadButtons.hintButtons[i].isClicked)
                {
                    keypadButtons.hintButtons[i].isClicked = true;
                    keypadButtons.hintButtons[i].hintButton.GetComponent<Collider2D>().enabled = false;
                    break;
                }
            }
        }
        
        KeypadButtonHintsFun();
    }
    
    public void EnableMiniGame()
    {
        Debug.Log("<color=cyan> EnableMiniGame </color>");
        MinigameController.instance.EnableMiniGame(this);
    }
    
    private void OnEnable()
    {
        if (!isInScene) // Da nije mini igra u pozadini
        {
            if (isActive)
            {
                if (GameplayScreen.instance != null)
                {
                    // Without a GameplayScreen instance, the flags are stored statically for the
                    // screen to read later.
                    GameplayScreen.instance.MiniGameOpen(keypadHint || keypadButtonsHint);
                }
                else
                {
                    GameplayScreen.isKeypadNext = keypadHint;
                    GameplayScreen.skipOnEnable = true;
                }
            }
        }

        if (registerOnEnable)
        {
            MinigameController.instance.SetMinigame(this);
        }
        
        // Paired with the removal in OnDisable, so re-enabling the object does not add a second
        // handler.
        MinigameController.instance.onMinigameFinishAction += OnFinishAction;
        wasClicked = false;
    }

    private void OnDisable()
    {
        MiniGameInputController.pressedEvent -= KeypadWithButtonsHint;

        if (!isInScene) // Da nije mini igra u pozadini
        {
            if (isActive)
            {
                GameplayScreen.instance.MiniGameClose(false);
            }
        }


        MinigameController.instance.onMinigameFinishAction -= OnFinishAction;
    }
    
    void OnFinishAction()
    {
        StartCoroutine(OnFinishActionCo());
    }

    IEnumerator OnFinishActionCo()
    {
        yield return new WaitForSeconds(.5f);
        if (!isInScene) // Da nije mini igra u pozadini
        {
            if (isActive)
            {
                // Clearing isActive here keeps OnDisable from closing the screen a second time.
                isActive = false; 
                GameplayScreen.instance.MiniGameClose(false);
            }
        }
    }
}

/// <summary>
/// A hint button and whether it has been pressed during the current hint sequence.
/// </summary>
[System.Serializable]
public class HintedButtons
{
    public GameObject hintButton;
    public bool isClicked;
}
