/*
 * Runs one tutorial step on screen each time the dialog is enabled. It reads the active step from
 * BG_TutorialObject, sets the text, finds the object the hint hand points at and blocks input.
 * StartTutorial then moves the camera, places the window and cutout, and either starts a looping
 * hand animation or offers a tap-to-continue button. Inputs and tutorialButton come back after a
 * delay, and FinishTutorial reports the step done. OnDisable stops the hand loop and resets the
 * animators, hand alpha and tap button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Inspector pairing of a numeric ID with an object. Steps name targets by targetID, and each
/// lookup takes the first entry whose ID matches.
/// </summary>
[System.Serializable]
public class TutorialTargetObject
{
    public int targetId;
    public GameObject targetObject;
}
public class BG_TutorialDialog : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last dialog to wake is the one other code reaches.
    /// </summary>
    public static BG_TutorialDialog instance;
    public float startTutorialDelay;
    public TextMeshProUGUI tutorialText;
    /// <summary>
    /// Integer both hand animators read: the click loop sets 1 and then 2, and -1 resets.
    /// </summary>
    string animatorParameter = "animIndex"; //hand animation key change

    /// <summary>
    /// Object the hand and cutout go to for the current step. It is only overwritten when a target
    /// matches, so with no match it keeps the previous step's object.
    /// </summary>
    GameObject tutorialHandPosition;
    Vector3 inactivePosition = new Vector3(1000, 1000, 0);
    /// <summary>
    /// End point of the hand's swipe; like tutorialHandPosition, it keeps its old value when no
    /// second target matches.
    /// </summary>
    Vector3 targetPosition = new Vector3(1000, 1000, 0);
    public GameObject cutout;
    public Button tutorialButton;  //invisible button covering whole screen
    public Button tutorialButton_tap_to_continue;  //invisible button covering whole screen

    public GameObject hintHand;
    public SpriteRenderer hintHandImage;
    public Animator hintHandAnimator;
    public Animator hintHandAnimatorZoom; //new ZZ animator

    public List<TutorialTargetObject> tutorialTargets;

    [Space(15)]
    public GameObject tutorialWindow;
    /// <summary>
    /// Captured in Awake so each step's windowOffset is added to the original position rather than
    /// piling up across steps.
    /// </summary>
    Vector3 tutorialWindowStartPos; 
    /// <summary>
    /// Handle of the running hand cycle; each cycle replaces it with the next, so OnDisable always
    /// stops the live one.
    /// </summary>
    private Coroutine currentHintHandCoroutine;

    private void Awake()
    {
        instance = this;
        tutorialWindowStartPos = tutorialWindow.transform.localPosition;
    }
    void OnEnable()
    {
        // Kept non-interactable until StartTutorial's closing delay ends, so it cannot be pressed
        // while the step is being set up.
        tutorialButton.interactable = false;
        SetupTutorial();
    }

    void OnDisable()
    {
        if (currentHintHandCoroutine != null)
            StopCoroutine(currentHintHandCoroutine);

        if (hintHandAnimator != null)
            hintHandAnimator.SetInteger(animatorParameter, -1);

        if (hintHandAnimatorZoom != null)
            hintHandAnimatorZoom.SetInteger(animatorParameter, -1);//new ZZ animator

        if (hintHandImage != null)
            hintHandImage.color = new Color(hintHandImage.color.r, hintHandImage.color.g, hintHandImage.color.b, 0);

        if (tutorialButton_tap_to_continue != null)
            tutorialButton_tap_to_continue.gameObject.SetActive(false);

        if (cutout != null)
            cutout.transform.position = tutorialTargets[4].targetObject.transform.position;

    }

    void SetupTutorial()
    {

        // Nothing happens without a tutorial object or once it is done; in that case inputs are
        // not disabled either.
        if (BG_TutorialObject.instance && !BG_TutorialObject.instance.GetIsDone())
        {
            if (tutorialText != null && BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {

                // Localized text wins; the step's plain text is the fallback.
                if (BG_TutorialObject.instance.GetActiveTutorialStep().localizedText != null)
                {
                    tutorialText.text = BG_TutorialObject.instance.GetActiveTutorialStep().localizedText.textData;
                }
                else
                {
                    tutorialText.text = BG_TutorialObject.instance.GetActiveTutorialStep().text;
                }

            }

            // POZICIJA RUCE !!!!//////////////////////////////////////
            if (BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {
                // firstTarget.targetLocation picks the source: this dialog's list,
                // BG_TutorialObject's scene list, or the interactable from the zoom zone.
                if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.TUTORIAL_DIALOG_OBJECT)
                {
                    if (tutorialTargets.Count > 0)
                    {
                        foreach (TutorialTargetObject targetObj in tutorialTargets)
                        {
                            if (targetObj.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetID)
                            {
                                tutorialHandPosition = targetObj.targetObject;
                                break;
                            }
                        }
                    }
                }
                else if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.SCENE)
                {
                    if (BG_TutorialObject.instance.tutorialTargets.Count > 0)
                    {
                        foreach (TutorialTargetObject targetObj in BG_TutorialObject.instance.tutorialTargets)
                        {
                            if (targetObj.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetID)
                            {
                                tutorialHandPosition = targetObj.targetObject;
                                break;
                            }
                        }
                    }
                }
                else if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.TARGET_IN_ZZ)
                {

                    Debug.Log("zz object: " + BG_TutorialObject.instance.GetInteractableFromZoomZone().name);

                    tutorialHandPosition = BG_TutorialObject.instance.GetInteractableFromZoomZone();
                }
            }

            // Input stays off until the end of StartTutorial, which re-enables it.
            InputManager.instance.DisableInputs();
            StartCoroutine("StartTutorial");
        }
    }

    IEnumerator StartTutorial()
    {
        yield return new WaitUntil(() => BG_TutorialObject.instance != null);

        if (!BG_TutorialObject.instance.GetIsDone() && BG_TutorialObject.instance.GetActiveTutorialStep() != null)
        {
            if (BG_TutorialObject.instance.GetActiveTutorialStep() != null)
            {

                // Resets to the Awake position before adding this step's offset. For example, a
                // start of (0,200) plus an offset of (50,-100) gives (50,100).
                tutorialWindow.transform.localPosition = tutorialWindowStartPos;
                tutorialWindow.transform.localPosition += (Vector3)BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.windowOffset;

            }

            // The camera pans only to scene targets, and not while a zoom zone is open.
            if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.targetLocation == BG_TutorialTarget.TargetLocation.SCENE && !ZoomZoneController.instance.isSomethingOpened())
            {
                CameraMoveController.instance.MoveCameraToPosition(tutorialHandPosition.transform.position, false);
            }

            // Waits out any camera move plus a short pause, so the hand and cutout appear after
            // the view has settled.
            yield return new WaitUntil(() => !CameraMoveController.instance.isCameraMoving());
            yield return new WaitForSeconds(0.1f);

            // Cutout steps show a single pointer click through HintHandController and size the
            // cutout as one plus cutoutScaleOffset. For example, x and y offsets of 0.5 give a
            // scale of (1.5, 1.5, 1).
            if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.useCutout)
            {
                HintHandController.instance.ShowPointerClickOnPosition(tutorialHandPosition, true, false);
                cutout.gameObject.SetActive(true);
                cutout.transform.localScale = Vector3.one;
                cutout.transform.localScale += (Vector3)BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.cutoutScaleOffset;
            }
            else if (!BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.useCutout)
            {
                // Steps without a cutout run the self-restarting hand cycle instead and hide the
                // cutout.
                currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(tutorialHandPosition, true)); // <---- ruka pritiskanje u loopu
                cutout.gameObject.SetActive(false);
            }


            // Tap-to-continue steps stop the hint and show the alternate button. Zoom steps first
            // start the zoom demo and keep the button hidden for blockDuration seconds.
            if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.tapToContinue)
            {
                if (tutorialButton_tap_to_continue != null) //alternate invisible tap button to close tutorial where you dont have to press inside the cutout
                {
                    if (BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.isZoomTutorial)
                    {
                        BG_TutorialObject.instance.StartZoomInOut();

                        StartCoroutine(LateActivateTapToContinueButton(BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.blockDuration));
                    }
                    else
                        tutorialButton_tap_to_continue.gameObject.SetActive(true);
                }
                HintHandController.instance.StopHint();
            }
            else if (tutorialButton_tap_to_continue != null)
            {
                tutorialButton_tap_to_continue.gameObject.SetActive(false);
            }

        }

        // Runs even when the step branch was skipped, moving the cutout onto the current hand
        // target if there is one.
        if (cutout != null && tutorialHandPosition != null)
            cutout.transform.position = tutorialHandPosition.transform.position;

        // Zoom steps keep input blocked for blockDuration, matching the delayed tap button; all
        // other steps wait one second.
        if (BG_TutorialObject.instance.GetActiveTutorialStep() != null && BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.isZoomTutorial)
        {
            yield return new WaitForSeconds(BG_TutorialObject.instance.GetActiveTutorialStep().firstTarget.blockDuration);
        }
        else
            yield return new WaitForSeconds(1f);

        InputManager.instance.EnableInputs();
        tutorialButton.interactable = true;
    }

    /// <summary>
    /// Used by zoom steps so the button cannot be pressed before the demo's block time ends.
    /// </summary>
    IEnumerator LateActivateTapToContinueButton(float blockTime)
    {
        yield return new WaitForSeconds(blockTime);
        if (tutorialButton_tap_to_continue != null)
            tutorialButton_tap_to_continue.gameObject.SetActive(true);

    }

    /// <summary>
    /// One hint cycle: after 0.7 s the hand sits on the target and plays state 1, and the swipe end
    /// is looked up from secondTarget. After 2 s the hand slides there over one second, plays state
    /// 2 after 0.7 s, and then resets to -1 after 2 s. That makes about 6.4 s per cycle, or 5.4 s
    /// without the swipe.
    /// </summary>
    IEnumerator PointerClickOnPosition(GameObject posObject, bool loop = false)
    {
       

            yield return new WaitForSeconds(0.7f);

        // POZICIJA RUCE / POST TUTORIAL STEP CLICK BUG FIX ///////////////
        hintHand.transform.position = tutorialHandPosition.transform.position;



            hintHandAnimator.SetInteger(animatorParameter, 1);//hand animation key change

            if (!BG_TutorialObject.instance.GetIsDone())
            {
                if (BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.TUTORIAL_DIALOG_OBJECT)
                {
                    if (tutorialTargets.Count > 0)
                    {
                        foreach (TutorialTargetObject targetObj in tutorialTargets)
                        {
                            if (targetObj.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetID)
                            {
                                targetPosition = targetObj.targetObject.transform.position;
                                break;
                            }
                        }

                    }
                }
                else if (BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.SCENE)
                {
                    if (BG_TutorialObject.instance.tutorialTargets.Count > 0)
                    {
                        foreach (TutorialTargetObject targetObj in BG_TutorialObject.instance.tutorialTargets)
                        {
                            if (targetObj.targetId == BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetID)
                            {
                                targetPosition = targetObj.targetObject.transform.position;
                                break;
                            }
                        }
                    }
                }
                else if (BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.TARGET_IN_ZZ)
                {
                    targetPosition = BG_TutorialObject.instance.GetInteractableFromZoomZone().transform.position;
                }
            }

            yield return new WaitForSeconds(2f);

            bool swipeToSecondTarget = true; //force hide hand when swipe
            // A dialog-list second target with an ID of zero or less means no swipe; the hand
            // stays put and only the animation states play.
            if (BG_TutorialObject.instance && BG_TutorialObject.instance.GetActiveTutorialStep() != null && BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetLocation == BG_TutorialTarget.TargetLocation.TUTORIAL_DIALOG_OBJECT && BG_TutorialObject.instance.GetActiveTutorialStep().secondTarget.targetID <= 0)
            {
                swipeToSecondTarget = false;
            }

            if (swipeToSecondTarget)
            {
                // The lerp factor time/duration runs from 0 toward 1, so at 0.5 s the hand is
                // halfway between the two targets.
                for (float time = 0f, duration = 1f; time < duration; time += Time.deltaTime)
                {
                    hintHand.transform.position = Vector3.Lerp(tutorialHandPosition.transform.position, targetPosition, time / duration);
                    yield return new WaitForEndOfFrame();
                }
            }

            yield return new WaitForSeconds(0.7f);

            hintHandAnimator.SetInteger(animatorParameter, 2); //hand animation key change

            yield return new WaitForSeconds(2f);

            hintHandAnimator.SetInteger(animatorParameter, -1);//hand animation key change
            // Puts the hand back on the start so the next cycle begins at the target.
            hintHand.transform.position = tutorialHandPosition.transform.position;

            if (loop)
            {
                // Each cycle starts the next as a new coroutine and stores its handle, so stopping
                // currentHintHandCoroutine ends the chain.
                currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(posObject, loop));
            }
    }


    /// <summary>
    /// The index goes straight into animIndex on the zoom animator; OnDisable resets it with -1.
    /// </summary>
    public void PlayZoomInOutHandAnimation(int index) //0 in, 1 out
    {
        
        hintHandAnimatorZoom.SetInteger(animatorParameter, index);
    }

    /// <summary>
    /// Reports the active step as finished to BG_TutorialObject. Calls made while more than one
    /// finger is down are ignored, and so are calls after the tutorial is done.
    /// </summary>
    public void FinishTutorial()
    {
        if(Input.touchCount > 1 )  //wierd multiple alpha zoom in out clicks FIX
        {
            return;
        }

        if (!BG_TutorialObject.instance.GetIsDone())
        {
            BG_TutorialObject.instance.FinishActiveTutorial();
        }
    }
}
