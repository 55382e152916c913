/*
 * Drives the hint hand: three pointer sprites (a world hand on this object, an asset-bar hand and
 * a UI hand), each with an Animator and a Spine skeleton on its first child. ShowHint picks a
 * coroutine by condition type; the coroutine resolves target names to positions through
 * FindInteractablePosition, moves a hand there, plays Spine animations and Animator states on
 * timers, then hides the hand. A coroutine that cannot find its target calls HintManager to repeat
 * the hint. Hands are hidden by parking them at a far-off position rather than being disabled. Two
 * flags gate showing: a hold toggled by StopAndHoldHint/AllowHint and a level-finished latch
 * cleared by Setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EditorAttributes;
using EP.Utils;
using Interfaces.Interactable;
using Interfaces.Inventory;
using Interfaces.Tasks;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Scene singleton holding the hint hands, their running coroutines and the registries of
/// interactables and asset-bar items that hints look up by name.
/// </summary>
public class HintHandController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake becomes the one other code reaches.
    /// </summary>
    public static HintHandController instance;

    /// <summary>
    /// Animators on the first child of each hand; their integer parameter animIndex receives
    /// HandAnimationStates values.
    /// </summary>
    Animator handAnimator;
    Animator assetBarHandAnimator;
    Animator uiHandAnimator;

    /// <summary>
    /// Spine skeletons on the same first children; the coroutines queue named clips on them next to
    /// the Animator state changes.
    /// </summary>
    SkeletonAnimation hintSkeleton;
    SkeletonAnimation assetBarHandSkeleton;
    SkeletonAnimation uiHandSkeleton;

    /// <summary>
    /// Values are written as integers into animIndex, so the numbers must match the Animator's
    /// transitions; Default (0) is the resting state every hint returns to.
    /// </summary>
    public enum HandAnimationStates
    {
        Default = 0,
        TapLoop = 1,
        TapSingle = 2,
        ZoomIn = 3,
        Erase = 4,
        ZoomOut = 5,
        ZoomOutLoop = 6,
        DragIn = 7,
        DragOut = 8
    }

    /// <summary>
    /// Hands are hidden by moving them here instead of deactivating them, so coroutines and
    /// animators keep running.
    /// </summary>
    private Vector3 inactivePosition = new Vector3(1000, 1000, 0);

    private Transform myTransform;
    public Transform assetBarHand;
    public Transform uiHand;

    /// <summary>
    /// True from ShowHint until a hint coroutine finishes or StopHint runs; read by other code
    /// through isHintActive.
    /// </summary>
    bool hintActive;
    /// <summary>
    /// State for the eased move run in Update; set only by MoveTransform and cleared by StopHint,
    /// StopAndHoldHint or when the move time runs out.
    /// </summary>
    private bool moveToTarget;
    private Vector3 startPoint, endPoint;
    private float currentTime;
    private EasingFunction.Function function;

    private float timeToMove = 1;
    private EasingFunction.Ease typeOfMove = EasingFunction.Ease.Linear;
    /// <summary>
    /// Latched by LevelFinished and cleared only by Setup; while set, IsHintEnabled stays false
    /// regardless of AllowHint.
    /// </summary>
    private bool disableHintCompletely = false;
    /// <summary>
    /// Hold flag: StopAndHoldHint clears it and AllowHint sets it again.
    /// </summary>
    bool hintHandEnabled = true;
    
    /// <summary>
    /// Main hint coroutine; kept so StopHint and StopAndHoldHint can stop it, and replaced when a
    /// looping pointer restarts itself.
    /// </summary>
    private Coroutine currentHintHandCoroutine;
    /// <summary>
    /// Coroutine waiting for hints to become allowed again after ShowHint was refused.
    /// </summary>
    private Coroutine startStandardHintAfterEnable;
    /// <summary>
    /// Drag hints run under their own handle, so StopDraggingCorutine can stop them without
    /// touching the main hint.
    /// </summary>
    public Coroutine dragingObjectsHandCoroutine;

    private string animatorParameter = "animIndex";
    
    /// <summary>
    /// Registering here, before any Start runs, lets other components read instance from their own
    /// Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Caches the hand components; assetBarHand and uiHand must be assigned and have a child, or
    /// these lookups throw.
    /// </summary>
    private void Start()
    {
        myTransform = GetComponent<Transform>();
        hintSkeleton = transform.GetChild(0).GetComponent<SkeletonAnimation>();
        assetBarHandSkeleton = assetBarHand.GetChild(0).GetComponent<SkeletonAnimation>();
        uiHandSkeleton = uiHand.GetChild(0).GetComponent<SkeletonAnimation>();
        handAnimator = transform.GetChild(0).GetComponent<Animator>();
        assetBarHandAnimator = assetBarHand.GetChild(0).GetComponent<Animator>();
        uiHandAnimator = uiHand.GetChild(0).GetComponent<Animator>();
    }

    /// <summary>
    /// Resets the controller for a new level: clears the finished latch, re-caches the animators,
    /// stops every coroutine on this component and hides all three hands.
    /// </summary>
    public void Setup()
    {
        disableHintCompletely = false;
        myTransform = GetComponent<Transform>();
        handAnimator = myTransform.GetChild(0).GetComponent<Animator>();
        assetBarHandAnimator = assetBarHand.GetChild(0).GetComponent<Animator>();
        uiHandAnimator = uiHand.GetChild(0).GetComponent<Animator>();
        // StopAllCoroutines also ends coroutines that are not held in any field, such as
        // externally started HandCollectedAnimation runs.
        StopAllCoroutines();
        myTransform.position = inactivePosition;
        assetBarHand.position = inactivePosition;
        uiHand.position = inactivePosition;
        StopHint();
    }

    public bool isHintActive()
    {
        return hintActive;
    }

    /// <summary>
    /// Only records the move; Update performs it frame by frame on this object's transform, never
    /// on the asset-bar or UI hand.
    /// </summary>
    void MoveTransform(Vector3 startPosition, Vector3 endPosition, float time, EasingFunction.Ease type)
    {
        startPoint = startPosition;
        endPoint = endPosition;
        timeToMove = time;
        typeOfMove = type;
        function = EasingFunction.GetEasingFunction(typeOfMove);
        currentTime = 0;
        moveToTarget = true;
    }

    /// <summary>
    /// Advances the eased move set up by MoveTransform.
    /// </summary>
    void Update()
    {
        if (moveToTarget)
        {
            currentTime += Time.deltaTime;
            // The elapsed fraction goes through the easing function before the lerp; with
            // timeToMove 0.8 and 0.4 s elapsed, the ratio is 0.5 and the hand sits at the eased
            // value of 0.5 between start and end.
            float t = function(0, 1, currentTime / timeToMove);
            myTransform.position = Vector3.Lerp(startPoint, endPoint, t);
            // Stops only after the time is exceeded, so the final frame passes a ratio slightly
            // above 1 to the easing function.
            if (currentTime > timeToMove)
            {
                moveToTarget = false;
            }
        }
    }

    /// <summary>
    /// Stops only the main hint coroutine and hides all hands; a waiting
    /// StartStandardHintAfterEnable and a drag coroutine are left running, and the waiting one
    /// fires once AllowHint lifts the hold.
    /// </summary>
    public void StopAndHoldHint()
    {
        hintHandEnabled = false;
        if (currentHintHandCoroutine != null)
        {
            StopCoroutine(currentHintHandCoroutine);
        }
        moveToTarget = false;
        int state = (int)HandAnimationStates.Default;
        handAnimator.SetInteger(animatorParameter, state);
        myTransform.position = inactivePosition;
        assetBarHandAnimator.SetInteger(animatorParameter, state);
        assetBarHand.position = inactivePosition;
        uiHandAnimator.SetInteger(animatorParameter, state);
        uiHand.position = inactivePosition;
    }

    public void AllowHint()
    {
        hintHandEnabled = true;
    }

    /// <summary>
    /// After this, ShowHint refuses every hint and queues the wait-for-enable coroutine, which
    /// keeps polling until Setup clears the latch.
    /// </summary>
    public void LevelFinished()
    {
        disableHintCompletely = true;
    }
    
    /// <summary>
    /// Both the hold and the level-finished latch must allow hints.
    /// </summary>
    public bool IsHintEnabled()
    {
        return hintHandEnabled && !disableHintCompletely;
    }

    /// <summary>
    /// Entry point from the hint system: interactableNames must hold one name for single-target
    /// conditions and at least two for DroppedOn, StayInTime and StayOnMove, since they are indexed
    /// directly.
    /// </summary>
    public void ShowHint(ConditionEvent conditionEvent, List<string> interactableNames)
    {
        // Clears any hint already shown, so only one main hint runs at a time.
        StopHint();
        // When hints are blocked, the request is not dropped; a coroutine waits for them to be
        // allowed and then asks for a fresh hint.
        if (!IsHintEnabled())
        {
            Debug.Log("<color=yellow>HH - PRST DOLE - NE MOZE HINT</color>");
            // Only one waiting coroutine is kept; a newer refused request replaces the older one.
            if (startStandardHintAfterEnable != null)
            {
                StopCoroutine(startStandardHintAfterEnable);
            }

            startStandardHintAfterEnable =
                StartCoroutine(StartStandardHintAfterEnable(conditionEvent, interactableNames));
            return;
        }

        // Set before dispatch; the coroutines clear it when they finish.
        hintActive = true;
        Debug.Log("<color=yellow>HH - SHOW HINT FOR CONDITION "+conditionEvent+"</color>");
        switch (conditionEvent)
        {
            case ConditionEvent.Clicked:
                currentHintHandCoroutine = StartCoroutine(HandClickAnimation(interactableNames[0]));
                break;
            case ConditionEvent.Collected:
                currentHintHandCoroutine = StartCoroutine(HandCollectedAnimation(interactableNames[0]));
                break;
            case ConditionEvent.Selected:
                currentHintHandCoroutine = StartCoroutine(HandSelectedAnimation(interactableNames[0]));
                break;
            case ConditionEvent.Deselected:
                currentHintHandCoroutine = StartCoroutine(HandDeselectedAnimation(interactableNames[0]));
                break;
            case ConditionEvent.DroppedOn:
                // First name is the item to drag, second is where it is dropped.
                currentHintHandCoroutine = StartCoroutine(HandDroppedOnAnimation(interactableNames[0], interactableNames[1]));
                break; 
            case ConditionEvent.StayInTime:
                currentHintHandCoroutine = StartCoroutine(HandStayInTimeAnimation(interactableNames[0], interactableNames[1]));
                break; 
            case ConditionEvent.StayOnMove:
                currentHintHandCoroutine = StartCoroutine(HandStayOnMoveAnimation(interactableNames[0], interactableNames[1]));
                break;
            case ConditionEvent.CompleteMiniGame:
                // Minigame and keypad hints are delegated to those components and start no hand
                // coroutine here.
                if (MinigameController.instance != null && MinigameController.instance.currentMinigame != null)
                {
                    MinigameController.instance.currentMinigame.ShowHint();
                }

                break;
            case ConditionEvent.CompleteKeypad:
                StartKeypadHint(interactableNames[0]);
                break;
            case ConditionEvent.OpenZoomZone:
                currentHintHandCoroutine = StartCoroutine(PointerZoomZoneOpen(interactableNames[0]));
                break;
            case ConditionEvent.MiniGameSkipped:
                Debug.LogError("There should not be a hint for skip");
                break;
            // Resets the active flag before throwing for condition types not handled above.
            default:
                hintActive = false;
                throw new ArgumentOutOfRangeException(nameof(conditionEvent), conditionEvent, null);
        }
    }

    /// <summary>
    /// Polls every 0.1 s of real time, so it keeps working when time scale is zero; the stored
    /// names are not replayed, and a new hint is requested instead.
    /// </summary>
    private IEnumerator StartStandardHintAfterEnable(ConditionEvent conditionEvent, List<string> interactableNames)
    {
        while (!IsHintEnabled())
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }

        // Waits for the frame to end before asking for a new hint.
        yield return new WaitForEndOfFrame();
        Debug.Log("CALLING SHOW HINT FROM COROUTINE");
        // Zoom zone hints are recomputed from the current zoom zone; everything else asks the hint
        // manager for the next condition from the blocked hint.
        if (conditionEvent == ConditionEvent.OpenZoomZone)
        {
            Debug.Log("CALLING SHOW HINT FROM COROUTINE 1");
            ZoomZoneController.instance.CheckCurrentZoomZone();
        }
        else
        {
            Debug.Log("CALLING SHOW HINT FROM COROUTINE 2");
            HintManager.instance.FindNextConditionFromBlockedHint();
        }
    }

    /// <summary>
    /// Shows a tap on one object, optionally repeating until stopped; ui selects the UI hand
    /// instead of the world hand.
    /// </summary>
    public void ShowPointerClickOnPosition(GameObject posObject, bool loop = false, bool ui = false)
    {
        StopHint();
        currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(posObject, loop, ui));
    }

    /// <summary>
    /// Taps two objects one after the other through the list form of PointerClickOnPosition.
    /// </summary>
    public void ShowPointerClickOnPosition(GameObject first, GameObject second, bool ui = false)
    {
        StopHint();
        currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(new List<GameObject>() {first, second}, ui));
    }

    /// <summary>
    /// Per object: 0.7 s wait, a tap for 2.5 s, hide, then 0.7 s gap, so two objects take about 7.8
    /// s.
    /// </summary>
    private IEnumerator PointerClickOnPosition(List<GameObject> hintObjects, bool ui = false)
    {
        // Nothing to show; clear the active flag and end at once.
        if (hintObjects == null || hintObjects.Count == 0)
        {
            hintActive = false;
            yield break;
        }

        foreach (var hintObject in hintObjects)
        {
            // Destroyed or missing entries are skipped without waiting.
            if (hintObject == null)
            {
                continue;
            }
            
            Debug.Log("PointerClickOnPosition:  [" + hintObject.name + "]");
            yield return new WaitForSeconds(0.7f);
            int state = (int) HandAnimationStates.TapSingle;
            // Enabled state is checked after the wait, so a hold during the wait suppresses
            // showing while the timing and hide steps still run.
            if (IsHintEnabled())
            {
                if (ui)
                {
                    uiHand.position = hintObject.transform.position;
                    uiHandSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                    {
                        animation = "hint_use", loop = false
                    });
                    uiHandAnimator.SetInteger(animatorParameter, state);
                }
                else
                {
                    myTransform.position = hintObject.transform.position;
                    hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                    {
                        animation = "hint_use", loop = false
                    });
                    handAnimator.SetInteger(animatorParameter, state);
                }
            }

            // The hide step runs whether or not the hand was shown, leaving the hand parked and
            // the animator at Default.
            yield return new WaitForSeconds(2.5f);
            state = (int) HandAnimationStates.Default;
            if (ui)
            {
                uiHandAnimator.SetInteger(animatorParameter, state);
                uiHand.position = inactivePosition;
            }
            else
            {
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
            }

            yield return new WaitForSeconds(0.7f);
        }

        hintActive = false;
    }

    /// <summary>
    /// Single-object tap with the same timing as the list form; with loop set it restarts itself
    /// instead of clearing the active flag.
    /// </summary>
    private IEnumerator PointerClickOnPosition(GameObject posObject, bool loop = false, bool ui = false)
    {
        Debug.Log("PointerClickOnPosition: " + posObject.name);
        yield return new WaitForSeconds(0.7f);
        if (posObject != null)
        {
            int state = (int) HandAnimationStates.TapSingle;
            if (IsHintEnabled())
            {
                if (ui)
                {
                    uiHand.position = posObject.transform.position;
                    uiHandSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                    {
                        animation = "hint_use", loop = false
                    });
                    uiHandAnimator.SetInteger(animatorParameter, state);
                }
                else
                {
                    myTransform.position = posObject.transform.position;
                    hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                    {
                        animation = "hint_use", loop = false
                    });
                    handAnimator.SetInteger(animatorParameter, state);
                }
            }

            yield return new WaitForSeconds(2.5f);
            state = (int) HandAnimationStates.Default;
            if (ui)
            {
                uiHandAnimator.SetInteger(animatorParameter, state);
                uiHand.position = inactivePosition;
            }
            else
            {
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
            }

            // Looping restarts after a 0.7 s gap and keeps going until StopHint or StopAndHoldHint
            // stops the stored coroutine.
            if (loop)
            {
                yield return new WaitForSeconds(0.7f);
                // The new run is stored in currentHintHandCoroutine so that stopping the handle
                // stops the latest iteration.
                currentHintHandCoroutine = StartCoroutine(PointerClickOnPosition(posObject, loop, ui));
            }
            else
            {
                hintActive = false;
            }
        }
        else
        {
            hintActive = false;
        }
    }

    /// <summary>
    /// Taps the target for 3 s on whichever hand matches where it lives: the asset-bar hand for
    /// asset-bar items, the world hand for scene interactables.
    /// </summary>
    IEnumerator HandClickAnimation(string interactableName)
    {
        Debug.Log("HandClickAnimation");

        yield return new WaitForSeconds(0.7f);
        bool isAssetBar;
        bool foundInteractable;
        // This call only learns whether the name is found and in which list; the position is
        // looked up again below.
        FindInteractablePosition(interactableName, out isAssetBar, out foundInteractable);
        if (foundInteractable)
        {
            if (isAssetBar)
            {
                // The two-out overload resolves the same name to the same position, here through
                // AssetBar.instance.returnPos.
                assetBarHand.position = FindInteractablePosition(interactableName, out foundInteractable);
                int state = (int) HandAnimationStates.TapLoop;
                assetBarHandSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                assetBarHandAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(3);
                state = (int) HandAnimationStates.Default;
                assetBarHandAnimator.SetInteger(animatorParameter, state);
                assetBarHand.position = inactivePosition;
                hintActive = false;
            }
            else
            {
                myTransform.position = FindInteractablePosition(interactableName, out foundInteractable);
                int state = (int) HandAnimationStates.TapLoop;
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(3);
                state = (int) HandAnimationStates.Default;
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
                hintActive = false;
            }

            HintFinished();
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }
    
    /// <summary>
    /// Puts the world hand on the target, waits 0.7 s, taps for 3 s and hides; a missing target
    /// leads to RepeatHint after a further 0.7 s.
    /// </summary>
    IEnumerator HandCollectedAnimation(string interactableName)
    {
        Debug.Log("HandCollectedAnimation");
        Debug.Log("COLLECT ANIM");
        bool foundInteractable;
        myTransform.position = FindInteractablePosition(interactableName, out foundInteractable);
        yield return new WaitForSeconds(0.7f);
        if (foundInteractable)
        {
            int state = (int) HandAnimationStates.TapLoop;
            hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
            {
                animation = "hint_use", loop = false
            });
            handAnimator.SetInteger(animatorParameter, state);
            yield return new WaitForSeconds(3);
            state = (int) HandAnimationStates.Default;
            handAnimator.SetInteger(animatorParameter, state);
            myTransform.position = inactivePosition;
            hintActive = false;
            HintFinished();
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Public variant for callers with a known position: taps there after 0.2 s for 3 s; it is not
    /// stored in currentHintHandCoroutine, so only StopAllCoroutines in Setup ends it.
    /// </summary>
    public IEnumerator HandCollectedAnimation(Vector3 newPos)
    {
        Debug.Log("HandCollectedAnimation");
        myTransform.position = newPos;
        yield return new WaitForSeconds(0.2f);
        int state = (int) HandAnimationStates.TapLoop;
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_use", loop = false
        });
        handAnimator.SetInteger(animatorParameter, state);
        yield return new WaitForSeconds(3);
        state = (int) HandAnimationStates.Default;
        handAnimator.SetInteger(animatorParameter, state);
        myTransform.position = inactivePosition;
        hintActive = false;
    }

    /// <summary>
    /// Single tap held for 1 s with no lead-in wait; a missing target leads to RepeatHint after 0.7
    /// s.
    /// </summary>
    IEnumerator HandSelectedAnimation(string interactableName)
    {
        Debug.Log("HandSelectedAnimation");
        bool foundInteractable;
        myTransform.position = FindInteractablePosition(interactableName, out foundInteractable);
        if (foundInteractable)
        {
            int state = (int) HandAnimationStates.TapSingle;
            hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
            {
                animation = "hint_use", loop = false
            });
            handAnimator.SetInteger(animatorParameter, state);
            yield return new WaitForSeconds(1);
            state = (int) HandAnimationStates.Default;
            handAnimator.SetInteger(animatorParameter, state);
            myTransform.position = inactivePosition;
            hintActive = false;
            HintFinished();
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Same sequence as HandSelectedAnimation.
    /// </summary>
    IEnumerator HandDeselectedAnimation(string interactableName)
    {
        Debug.Log("HandDeselectedAnimation");
        bool foundInteractable;
        myTransform.position = FindInteractablePosition(interactableName, out foundInteractable);
        if (foundInteractable)
        {
            int state = (int) HandAnimationStates.TapSingle;
            hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
            {
                animation = "hint_use", loop = false
            });
            handAnimator.SetInteger(animatorParameter, state);
            yield return new WaitForSeconds(1);
            state = (int) HandAnimationStates.Default;
            handAnimator.SetInteger(animatorParameter, state);
            myTransform.position = inactivePosition;
            hintActive = false;
            HintFinished();
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Drag hint from the first name to the second; the drop target is searched only among scene
    /// interactables because the inventory flag is false.
    /// </summary>
    IEnumerator HandDroppedOnAnimation(string interactableName0, string interactableName1)
    {
        Debug.Log("HandDroppedOnAnimation");
        bool foundInteractable;
        // The target is resolved now, before the waits, so its position is fixed at this moment.
        Vector3 targetPosition = FindInteractablePosition(interactableName1, out foundInteractable, false);
        yield return new WaitForSeconds(1.2f);
        
        // Waits until the camera stops so the drag is shown over a still view.
        while (CameraMoveController.instance.isCameraMoving())
        {
            yield return null;
        }
        if (foundInteractable)
        {
            bool isAssetBar;
            // This overload's out value is the found flag, so the variable named isAssetBar is
            // true whenever the first name is found in either list.
            myTransform.position = FindInteractablePosition(interactableName0, out isAssetBar);
            if (isAssetBar)
            {
                int state = (int) HandAnimationStates.DragIn;
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_drag_pop", loop = false
                });
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(.6f);
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_drag_look", loop = false
                });
                yield return new WaitForSeconds(1.33f);
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_drag_idle", loop = false
                });
                // Update runs the 0.8 s cubic move while this coroutine waits 1 s, so the move is
                // done before DragOut starts.
                MoveTransform(myTransform.position, targetPosition, 0.8f, EasingFunction.Ease.EaseInOutCubic);
                yield return new WaitForSeconds(1);
                state = (int) HandAnimationStates.DragOut;
                handAnimator.SetInteger(animatorParameter, state);
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_drag_look", loop = false
                });
                state = (int) HandAnimationStates.Default;
                yield return new WaitForSeconds(1.33f);
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_drag_end", loop = false
                });
                yield return new WaitForSeconds(.35f);
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
                hintActive = false;
                HintFinished();
            }
            else
            {
                yield return new WaitForSeconds(0.7f);
                RepeatHint();
            }
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Drag hint between two objects by reference; it runs under its own handle and does not set
    /// hintActive itself.
    /// </summary>
    public void ShowDragHint(GameObject first, GameObject second)
    {
        dragingObjectsHandCoroutine = StartCoroutine(ShowDragHintCorutine(first, second));
    }

    /// <summary>
    /// Sequence: 1.2 s wait, camera wait, pop, look, idle, glide, look, end, then hide and
    /// HintFinished.
    /// </summary>
    private IEnumerator ShowDragHintCorutine(GameObject first, GameObject second)
    {
        Vector3 targetPosition = second.transform.position;
        yield return new WaitForSeconds(1.2f);

        while (CameraMoveController.instance.isCameraMoving())
        {
            yield return null;
        }

        myTransform.position = first.transform.position;
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_pop", loop = false
        });
        yield return new WaitForSeconds(.6f);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_look", loop = false
        });
        yield return new WaitForSeconds(1.33f);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_idle", loop = false
        });
        float timeElapsed = 0;

        // Glide time is distance divided by 10, so the hand moves at 10 units per second: two
        // points 25 units apart take 2.5 s.
        float distance = Vector3.Distance(first.transform.position, targetPosition)/10;
        while (timeElapsed < distance)
        {
            myTransform.position = Vector3.Lerp(first.transform.position, targetPosition, timeElapsed / distance);
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_look", loop = false
        });
        yield return new WaitForSeconds(1.33f);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_end", loop = false
        });
        yield return new WaitForSeconds(.35f);
        myTransform.position = inactivePosition;
        hintActive = false;
        HintFinished();
    }
    
    /// <summary>
    /// Same as ShowDragHint, but the start is looked up by name through FindInteractablePosition,
    /// asset bar first.
    /// </summary>
    public void ShowDragHint2(string first, GameObject second)
    {
        dragingObjectsHandCoroutine = StartCoroutine(ShowDragHintCorutine2(first, second));
    }

    /// <summary>
    /// If the name is not found, the hand starts from Vector3.zero, the value
    /// FindInteractablePosition returns then.
    /// </summary>
    private IEnumerator ShowDragHintCorutine2(string interactableName, GameObject second)
    {
        Vector3 targetPosition = second.transform.position;
        yield return new WaitForSeconds(1.2f);

        while (CameraMoveController.instance.isCameraMoving())
        {
            yield return null;
        }

        bool foundInteractable;
        myTransform.position = FindInteractablePosition(interactableName,out foundInteractable);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_pop", loop = false
        });
        yield return new WaitForSeconds(.6f);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_look", loop = false
        });
        yield return new WaitForSeconds(1.33f);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_idle", loop = false
        });
        float timeElapsed = 0;

        // Glide time uses the distance from the start point at 10 units per second, as in
        // ShowDragHintCorutine.
        float distance = Vector3.Distance(myTransform.position, targetPosition)/10;
        while (timeElapsed < distance)
        {
            // Each frame lerps from the hand's current position, so the step is a growing fraction
            // of the remaining gap rather than a fixed speed.
            myTransform.position = Vector3.Lerp(myTransform.position, targetPosition, timeElapsed / distance);
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_look", loop = false
        });
        yield return new WaitForSeconds(1.33f);
        hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
        {
            animation = "hint_drag_end", loop = false
        });
        yield return new WaitForSeconds(.35f);
        myTransform.position = inactivePosition;
        hintActive = false;
        HintFinished();
    }

    /// <summary>
    /// Stops only the drag coroutine and clears its handle so a later StopHint does not try to stop
    /// it again.
    /// </summary>
    public void StopDraggingCorutine()
    {
        if (dragingObjectsHandCoroutine != null)
        {
            StopCoroutine(dragingObjectsHandCoroutine);
        }

        dragingObjectsHandCoroutine = null;
    }

    /// <summary>
    /// Animator-only drag-and-rub hint: DragIn, an eased move to the second target, Erase for 1.33
    /// s, DragOut, then Default; both names may resolve from the asset bar.
    /// </summary>
    IEnumerator HandStayInTimeAnimation(string interactableName0, string interactableName1)
    {
        Debug.Log("HandStayInTimeAnimation");
        bool foundInteractable;
        Vector3 targetPosition = FindInteractablePosition(interactableName1, out foundInteractable);
        yield return new WaitForSeconds(1.2f);
        if (foundInteractable)
        {
            bool isAssetBar;
            myTransform.position = FindInteractablePosition(interactableName0, out isAssetBar);
            if (isAssetBar)
            {
                int state = (int) HandAnimationStates.DragIn;
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(1);
                // Ease-in cubic move over 0.8 s, finished within the next 1 s wait.
                MoveTransform(myTransform.position, targetPosition, 0.8f, EasingFunction.Ease.EaseInCubic);
                yield return new WaitForSeconds(1);
                state = (int) HandAnimationStates.Erase;
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(1.33f);
                state = (int) HandAnimationStates.DragOut;
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(.66f);
                state = (int) HandAnimationStates.Default;
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
                hintActive = false;
                HintFinished();
            }
            else
            {
                yield return new WaitForSeconds(0.7f);
                RepeatHint();
            }
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Same timeline as HandStayInTimeAnimation, with a Spine tap clip queued at DragIn.
    /// </summary>
    IEnumerator HandStayOnMoveAnimation(string interactableName0, string interactableName1)
    {
        Debug.Log("HandStayOnMoveAnimation");
        bool foundInteractable;
        Vector3 targetPosition = FindInteractablePosition(interactableName1, out foundInteractable);
        yield return new WaitForSeconds(1.2f);
        if (foundInteractable)
        {
            bool isAssetBar;
            myTransform.position = FindInteractablePosition(interactableName0, out isAssetBar);
            if (isAssetBar)
            {
                int state = (int) HandAnimationStates.DragIn;
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(1);
                MoveTransform(myTransform.position, targetPosition, 0.8f, EasingFunction.Ease.EaseInCubic);
                yield return new WaitForSeconds(1);
                state = (int) HandAnimationStates.Erase;
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(1.33f);
                state = (int) HandAnimationStates.DragOut;
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(.66f);
                state = (int) HandAnimationStates.Default;
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
                hintActive = false;
                HintFinished();
            }
            else
            {
                yield return new WaitForSeconds(0.7f);
                RepeatHint();
            }
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Single tap held for 2.6 s on the asset-bar or world hand, chosen as in HandClickAnimation.
    /// </summary>
    IEnumerator PointerZoomZoneOpen(string interactableName)
    {
        Debug.Log("PointerZoomZoneOpen");
        yield return new WaitForSeconds(0.7f);
        bool foundInteractable;
        bool isAssetBar;
        FindInteractablePosition(interactableName, out isAssetBar, out foundInteractable);
        if (foundInteractable)
        {
            if (isAssetBar)
            {
                assetBarHand.position = FindInteractablePosition(interactableName, out foundInteractable);
                int state = (int)HandAnimationStates.TapSingle;
                assetBarHandSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                assetBarHandAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(2.6f);
                state = (int)HandAnimationStates.Default;
                assetBarHandAnimator.SetInteger(animatorParameter, state);
                assetBarHand.position = inactivePosition;
                hintActive = false;
            }
            else
            {
                myTransform.position = FindInteractablePosition(interactableName, out foundInteractable);
                int state = (int)HandAnimationStates.TapSingle;
                hintSkeleton.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation
                {
                    animation = "hint_use", loop = false
                });
                handAnimator.SetInteger(animatorParameter, state);
                yield return new WaitForSeconds(2.6f);
                state = (int)HandAnimationStates.Default;
                handAnimator.SetInteger(animatorParameter, state);
                myTransform.position = inactivePosition;
                hintActive = false;
            }

            HintFinished();
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            RepeatHint();
        }
    }

    /// <summary>
    /// Called when a hand sequence completes; cancels any pending Invoke of RepeatHint on this
    /// component.
    /// </summary>
    public void HintFinished()
    {
        Debug.Log("HintFinished");
        CancelInvoke("RepeatHint");
    }

    /// <summary>
    /// Hands back to HintManager after a target could not be found.
    /// </summary>
    private void RepeatHint()
    {
        HintManager.instance.RepeatHint();
    }

    /// <summary>
    /// Stops all three tracked coroutines, clears the active and move flags, resets animators to
    /// Default and parks every hand.
    /// </summary>
    public void StopHint()
    {
        if (currentHintHandCoroutine != null)
        {
            StopCoroutine(currentHintHandCoroutine);
        }

        if (startStandardHintAfterEnable != null)
        {
            StopCoroutine(startStandardHintAfterEnable);
        }

        if (dragingObjectsHandCoroutine != null)
        {
            StopCoroutine(dragingObjectsHandCoroutine);
        }

        // Reset here because the stopped coroutine never reaches its own reset.
        hintActive = false;
        moveToTarget = false;
        int state = (int) HandAnimationStates.Default;
        if (handAnimator != null)
        {
            handAnimator.SetInteger(animatorParameter, state);
        }

        myTransform.position = inactivePosition;
        if (assetBarHandAnimator != null)
        {
            assetBarHandAnimator.SetInteger(animatorParameter, state);
        }

        assetBarHand.position = inactivePosition;
        uiHandAnimator.SetInteger(animatorParameter, state);
        uiHand.position = inactivePosition;
    }

    /// <summary>
    /// Scene interactables searched by FindInteractablePosition, StartKeypadHint and
    /// canShowHintOnIt.
    /// </summary>
    [Foldout("assets bar interactables")]
    public List<InteractableCollection> interactableCollections;

    /// <summary>
    /// Asset-bar items; they are searched before scene interactables and entries with a parent are
    /// skipped.
    /// </summary>
    [Foldout("asset bar items")]
    public List<InventoryObjectCollection> inventoryCollections;

    /// <summary>
    /// Creates the list on first use; the same collection can be added more than once.
    /// </summary>
    public void AddInteractableCollection(InteractableCollection coll)
    {
        if (interactableCollections == null)
        {
            interactableCollections = new List<InteractableCollection>();
        }

        interactableCollections.Add(coll);
    }

    /// <summary>
    /// Removes one matching entry if the list exists.
    /// </summary>
    public void RemoveInteractableCollection(InteractableCollection coll)
    {
        if (interactableCollections != null)
        {
            interactableCollections.Remove(coll);
        }
    }

    public void AddInventoryCollection(InventoryObjectCollection coll)
    {
        if (inventoryCollections == null)
        {
            inventoryCollections = new List<InventoryObjectCollection>();
        }

        inventoryCollections.Add(coll);
    }

    public void RemoveInventoryCollection(InventoryObjectCollection coll)
    {
        if (inventoryCollections != null)
        {
            inventoryCollections.Remove(coll);
        }
    }

    /// <summary>
    /// Checks only asset-bar items without a parent; a match with completeIndex above 0 returns
    /// false at once; otherwise drag checks return whether the name was in the asset bar and other
    /// checks return true.
    /// </summary>
    public bool isZoomable(string interactableName, bool isDrag)
    {
        bool isAB = false;
        if (inventoryCollections != null)
        {
            foreach (var coll in inventoryCollections)
            {
                if (!coll.hasParent())
                {
                    if (coll.interactableName == interactableName)
                    {
                        Debug.Log("Found in asset bar");
                        isAB = true;
                    }

                    // Example: a name found with completeIndex 2 returns false for drags and
                    // non-drags alike.
                    if (coll.interactableName == interactableName && coll.completeIndex > 0)
                    {
                        return false;
                    }
                }
            }
        }

        if (!isAB)
        {
            Debug.Log("Not found in asset bar "+interactableName);
        }

        if (isDrag)
        {
            return isAB;
        }

        return true;
    }

    /// <summary>
    /// Asset-bar items come first (when the inventory flag is set) and take the asset bar's slot
    /// position; then scene interactables by name or zoom zone id; the first match wins.
    /// </summary>
    public Vector3 FindInteractablePosition(string interactableName, out bool isAssetBar, out bool foundInteractable, bool InventoryCollections = true)
    {
        foundInteractable = false;
        if (inventoryCollections != null && InventoryCollections)
        {
            foreach (var coll in inventoryCollections)
            {
                // Items with a parent are skipped.
                if (!coll.hasParent())
                {
                    if (coll.interactableName == interactableName)
                    {
                        foundInteractable = true;
                        Vector3 pivotOffset = Vector3.zero;
                        if (coll.GetComponent<InteractablePivotOffset>() != null)
                        {
                            pivotOffset = coll.GetComponent<InteractablePivotOffset>().pivotOffset;
                        }

                        isAssetBar = true;
                        // Position comes from AssetBar.instance.returnPos, not from the item's own
                        // transform.
                        return AssetBar.instance.returnPos(coll.gameObject, true);
                    }
                }
            }
        }

        if (interactableCollections != null)
        {
            foreach (var coll in interactableCollections)
            {
                // A scene interactable also matches when it carries a ZoomZoneClickObject whose
                // zoomZoneId equals the name, which is how zoom zone hints find their target.
                if (coll.interactableName == interactableName || (coll.GetComponent<ZoomZoneClickObject>()
                        && coll.GetComponent<ZoomZoneClickObject>().zoomZoneId.Equals(interactableName)))
                {
                    foundInteractable = true;
                    Vector3 pivotOffset = Vector3.zero;
                    if (coll.GetComponent<InteractablePivotOffset>() != null)
                    {
                        pivotOffset = coll.GetComponent<InteractablePivotOffset>().pivotOffset;
                    }

                    isAssetBar = false;
                    // Scene targets are offset by the optional InteractablePivotOffset so the hand
                    // points at a chosen spot.
                    return coll.transform.position + pivotOffset;
                }
            }
        }
        Debug.Log("nije nasao interactable: "+interactableName);
        // Not found: both flags false and Vector3.zero returned, so callers must check the found
        // flag before using the position.
        isAssetBar = false;
        return Vector3.zero;
    }
    
    /// <summary>
    /// Same search and order as the overload above without reporting which list matched; also
    /// returns Vector3.zero when nothing matches.
    /// </summary>
    public Vector3 FindInteractablePosition(string interactableName, out bool foundInteractable, bool InventoryCollections = true)
    {
        foundInteractable = false;
        if (inventoryCollections != null && InventoryCollections)
        {
            foreach (var coll in inventoryCollections)
            {
                if (!coll.hasParent())
                {
                    if (coll.interactableName == interactableName)
                    {
                        foundInteractable = true;
                        Vector3 pivotOffset = Vector3.zero;
                        if (coll.GetComponent<InteractablePivotOffset>() != null)
                        {
                            pivotOffset = coll.GetComponent<InteractablePivotOffset>().pivotOffset;
                        }

                        return AssetBar.instance.returnPos(coll.gameObject, true);
                    }
                }
            }
        }

        if (interactableCollections != null)
        {
            foreach (var coll in interactableCollections)
            {
                if (coll.interactableName == interactableName || (coll.GetComponent<ZoomZoneClickObject>()
                        && coll.GetComponent<ZoomZoneClickObject>().zoomZoneId.Equals(interactableName)))
                {
                    foundInteractable = true;
                    Vector3 pivotOffset = Vector3.zero;
                    if (coll.GetComponent<InteractablePivotOffset>() != null)
                    {
                        pivotOffset = coll.GetComponent<InteractablePivotOffset>().pivotOffset;
                    }

                    return coll.transform.position + pivotOffset;
                }
            }
        }

       return Vector3.zero;
    }

    /// <summary>
    /// Calls ShowHint on the Keypad of every scene interactable with this name; each match must
    /// have a Keypad component.
    /// </summary>
    private void StartKeypadHint(string interactableName)
    {
        if (interactableCollections != null)
        {
            foreach (var coll in interactableCollections)
            {
                if (coll.interactableName == interactableName)
                {
                    coll.GetComponent<Keypad>().ShowHint();
                }
            }
        }
    }

    /// <summary>
    /// Exact name match against scene interactables only; asset-bar items and zoom zone ids are not
    /// considered.
    /// </summary>
    public bool canShowHintOnIt(string interactableName)
    {
        for (int i = 0; i < interactableCollections.Count; i++)
        {
            if (interactableCollections[i].interactableName.Equals(interactableName))
            {
                return true;
            }
        }

        return false;
    }
}
