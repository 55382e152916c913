/*
 * Runs this object's configured reactions when ReactionController raises its hint event. Each
 * ReactionEvent whose id and completion type match the hint, and whose level matches when it is
 * level-dependent, is sent by type to a method that starts a delayed coroutine on
 * ReactionController.instance. Starting the coroutines there means deactivating this object does
 * not stop its pending reactions, and their handles go into reactionCoroutines so
 * StopAllCoroutinesFunction can stop them. InitializeListeners must run before hints can reach the
 * object, and OnDestroy unsubscribes. Spine reactions are also tracked in spineAnimCoroutines so a
 * reaction with overrideOtherAnims can stop earlier ones.
 */
using Interfaces;
using Interfaces.InteractableEvents._Events.ActionsToPerform;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using static Interfaces.InteractableEvents._Events.ActionsToPerform.AnimationToPerform;

public class ReactionObject : MonoBehaviour
{
    /// <summary>
    /// One configured reaction. A single flat class serves every ReactionType, and each dispatch
    /// method reads just the fields its type uses.
    /// </summary>
    [Serializable]
    public class ReactionEvent
    {
        /// <summary>
        /// When set, the event runs only while SingleLevelController's current level name equals
        /// levelName.
        /// </summary>
        public bool isLevelDependant;
        public string levelName;
        public CompletionType completionType;
        public ReactionType reactionType;
        /// <summary>
        /// Matched against the id passed with a hint. CustomAnimation reactions also pass it to
        /// CustomAnimationObject as the animation to play, and HasReactionWithID and CalculateDelay
        /// look events up by it.
        /// </summary>
        public string reactionId;
        public bool folded;
        public AnimParameterType parameterType;
        public string parameterName;
        /// <summary>
        /// Parsed with the invariant culture for Integer and Float parameters, so a float is
        /// written with a dot, e.g. "0.5". Trigger, Bool and String parameters ignore it.
        /// </summary>
        public string parameterValue;
        /// <summary>
        /// Seconds that every reaction coroutine waits before acting. CalculateDelay adds it to its
        /// estimate.
        /// </summary>
        public float delay;
        public bool closeAllZoomZones;
        public bool disableZoomZone;

        /// <summary>
        /// Overwritten with a random pick from randomSounds when playRandomSounds is set, so the
        /// event keeps the last sound picked.
        /// </summary>
        public SoundItem soundItem;
        /// <summary>
        /// Duration in seconds for both BlockClick (blocks input) and BlockCloseZoomZone (blocks
        /// closing zoom zones), and added by CalculateDelay for BlockClick.
        /// </summary>
        public float blockClickFor = 1;
        public bool loopSound;
        public float disableSoundAfter;
        public bool fadeInSound;
        public bool fadeOutSound;
        public float fadeInSoundLength;
        public float fadeOutSoundAfter;
        public float fadeOutSoundLength;
        public float soundVolume = 1;
        public bool playRandomSounds;
        public bool stopOtherSounds;

        public List<SoundItem> randomSounds = new List<SoundItem>();

        public string storyID;

        public GameObject objectToToggle;
        public string scriptName;
        public string functionName;

        /// <summary>
        /// When true, this object itself is toggled and objectToToggle is not looked at.
        /// </summary>
        public bool toogleSelf = true;
        /// <summary>
        /// Replaced by this object's SkeletonAnimation when spineAnimationOnThisObject is true;
        /// otherwise it must be assigned in the inspector.
        /// </summary>
        [SerializeField] public SkeletonAnimation objectWithSpineAnimation;
        public bool spineAnimationOnThisObject = true;
        [SerializeField, SpineAnimation("","",true)] public string animationName;

        [SpineSkin("", "skeletonDataAsset", true, false, true)] public string skinName;
        public float fadeSpeed = 0.03f;
        public float timeScale = 1;
        public bool loop;
        public bool playOnAwake;
        public bool enableObjectIfDisabled = true;
        public float animationSpeed = 1;
        public bool playRandomAnimations;
        public bool playRandomSpineSound;

        [Serializable]
        public class RandomSpineSound
        {
            public SoundItem randomSoundItem;
            public float randomDelay;
        }

        /// <summary>
        /// Indexed with the same random index as randomAnimationNames, so entry i pairs with
        /// animation i and the list needs at least as many entries.
        /// </summary>
        public List<RandomSpineSound> randomSpineSounds;
        [SerializeField, SpineAnimation("", "", true)] public string[] randomAnimationNames;
        public bool fadeIn;
        public bool disableAfterFadeOut;
        public bool overrideOtherAnims;
        public float fadeOutAfter;
        public float startFromFrame;

        public SpriteMaskInteraction maskInteraction;
        public CustomAction customAction;
        public AnimationClip animationClip;
        public float secounds;
        [SerializeField] public UnityEvent multiEvent;
    }
    /// <summary>
    /// Second key besides reactionId: a hint runs only events whose completion type matches.
    /// ReactionSimulator raises reactions with Simulation.
    /// </summary>
    public enum CompletionType
    {
        Normal, BeforeHint, Undone, Simulation
    }
    public enum ReactionType
    {
        Toggle, Animation, Event, CustomAnimation,
        PlaySound, CustomAction, BlockClick, SpineAnimation,
        Story, BlockCloseZoomZone, StopSound
    }
    /// <summary>
    /// Set by the spine coroutine to the animation name it chose.
    /// </summary>
    private string spineAnimationName;
    public List<ReactionEvent> reactionEvents;
    /// <summary>
    /// Spine coroutines recorded after their delay; this is the set that an overrideOtherAnims
    /// reaction stops.
    /// </summary>
    private List<Coroutine> spineAnimCoroutines = new List<Coroutine>();
    /// <summary>
    /// Handles of the coroutines this object starts on ReactionController, kept so
    /// StopAllCoroutinesFunction can stop them there.
    /// </summary>
    private List<Coroutine> reactionCoroutines = new List<Coroutine>();
    /// <summary>
    /// Guards against subscribing PlayHint twice, which would run each matching reaction twice per
    /// hint.
    /// </summary>
    private bool hasListeners = false;
    private int lastSoundPlayed = 0;

    void OnDestroy()
    {
        // Unsubscribes only in play mode, so destroying the object in the editor does not reach
        // ReactionController.instance.
        if (Application.isPlaying)
        {
            RemoveListeners();
        }
    }

    public void InitializeListeners()
    {
        if (!hasListeners)
        {
            hasListeners = true;
            ReactionController.instance.hint.AddListener(PlayHint);
        }
    }

    private void RemoveListeners()
    {
        hasListeners = false;
        ReactionController.instance.hint.RemoveListener(PlayHint);
    }

    /// <summary>
    /// Runs every event that matches both the id and the completion type, so one hint can fire
    /// several reactions, each on its own delay. Example: two Normal events with id "door", a
    /// Toggle with delay 0 and a PlaySound with delay 1, toggle at once and play the sound a second
    /// later.
    /// </summary>
    void PlayHint(string reactionId, CompletionType completionType)
    {
        for (int i = 0; i < reactionEvents.Count; i++)
        {
            if (reactionId == reactionEvents[i].reactionId && completionType == reactionEvents[i].completionType)
            {
                // Level-independent events pass; the others need levelName to equal the current
                // level's name.
                if (!reactionEvents[i].isLevelDependant || reactionEvents[i].levelName == Interfaces.SingleLevelController.instance.level.levelName)
                {
                    switch (reactionEvents[i].reactionType)
                    {
                        case ReactionType.Toggle:
                            ToggleObject(reactionEvents[i]);
                            break;
                        case ReactionType.Animation:
                            PlayAnimation(reactionEvents[i]);
                            break;
                        case ReactionType.Event:
                            MultiEvent(reactionEvents[i]);
                            break;
                        case ReactionType.CustomAnimation:
                            PlayCustomAnimation(reactionEvents[i]);
                            break;
                        case ReactionType.PlaySound:
                            PlaySoundReactionEvent(reactionEvents[i]);
                            break;
                        case ReactionType.BlockClick:
                            BlockClickEvent(reactionEvents[i]);
                            break;
                        case ReactionType.SpineAnimation:
                            PlaySpineAnimation(reactionEvents[i]);
                            break;
                        case ReactionType.StopSound:
                            StopSound(reactionEvents[i]);
                            break;
                        case ReactionType.BlockCloseZoomZone:
                            BlockCloseZoomZone(reactionEvents[i]);
                            break;
                        case ReactionType.Story:
                            ShowStory(reactionEvents[i]);
                            break;
                        default:
                            Debug.LogError("This hint type doesn't exist");
                            break;
                    }
                }
            }
        }
    }

    private void ToggleObject(ReactionEvent reactionEvent)
    {
        // Started on ReactionController rather than here, so toggling this object off does not cut
        // short its own pending reactions.
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeToggleObject(reactionEvent)));
    }

    private IEnumerator InvokeToggleObject(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);

        if (reactionEvent.toogleSelf)
        {
            // Flips the current active state, so firing the same toggle twice restores the
            // original state.
            gameObject.SetActive(!gameObject.activeSelf);
        }
        else if (reactionEvent.objectToToggle != null)
        {
            reactionEvent.objectToToggle.SetActive(!reactionEvent.objectToToggle.activeSelf);
        }
        else
        {
            Debug.LogError("Reaction object to toggle is empty!");
        }
    }

    private void PlayAnimation(ReactionEvent reactionEvent)
    {
        // These checks run at once, before the delay. With no Animator or no controller, the
        // reaction is dropped with a log.
        Animator animator = GetComponent<Animator>();
        if (animator == null)
        {
            Debug.Log("animator je null " + this.name);
            return;
        }

        if (animator.runtimeAnimatorController == null)
        {
            Debug.Log("animator controller je null " + this.name);
            return;
        }

        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeAnimationWithDelay(reactionEvent, animator)));
    }

    IEnumerator InvokeAnimationWithDelay(ReactionEvent reactionEvent, Animator animator)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        switch (reactionEvent.parameterType)
        {
            case AnimParameterType.Trigger:
                animator.SetTrigger(reactionEvent.parameterName);
                break;
            case AnimParameterType.Bool:
                // Bool parameters are flipped rather than set, so each firing alternates the
                // value.
                animator.SetBool(reactionEvent.parameterName, !animator.GetBool(reactionEvent.parameterName));
                break;
            case AnimParameterType.Integer:
                // A parameterValue that fails to parse throws here, which ends the coroutine
                // without setting the parameter.
                animator.SetInteger(reactionEvent.parameterName, Int32.Parse(reactionEvent.parameterValue, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case AnimParameterType.Float:
                animator.SetFloat(reactionEvent.parameterName, float.Parse(reactionEvent.parameterValue, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case AnimParameterType.String:
                // For String, parameterName is a state name; layer -1 plays the first state with
                // that name, restarted from normalized time 0.
                animator.Play(reactionEvent.parameterName, -1, 0);
                break;
        }
    }

    private void MultiEvent(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeMultiEvent(reactionEvent)));
    }

    IEnumerator InvokeMultiEvent(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        reactionEvent.multiEvent.Invoke();
    }

    
    private void PlayCustomAnimation(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeCustomAnimation(reactionEvent)));
    }

    IEnumerator InvokeCustomAnimation(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        // The component is looked up after the delay, so one added during the wait is still found.
        if (GetComponent<CustomAnimationObject>() == null)
        {
            Debug.LogError("Missing CustomAnimationObject on " + gameObject.name);
 
            yield break;
        }

        GetComponent<CustomAnimationObject>().PlayCustomAnimation(reactionEvent.reactionId);
    }

    private void PlaySoundReactionEvent(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeSoundWithDelay(reactionEvent)));
    }

    private void StopSound(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeStopSoundWithDelay(reactionEvent)));
    }

    IEnumerator InvokeStopSoundWithDelay(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        SoundManager.instance.StopReactionSound(reactionEvent);
    }

    IEnumerator InvokeSoundWithDelay(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        if (reactionEvent.playRandomSounds)
        {
            // Integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be
            // picked; with an empty list the indexer throws.
            reactionEvent.soundItem = reactionEvent.randomSounds[UnityEngine.Random.Range(0, reactionEvent.randomSounds.Count)];
        }
        // Sounds are dropped, not postponed, while the first loading is in progress.
        if (!LoadingPanel.instance.isFirstLoading)
        {
            SoundManager.instance.PlayReactionSound(reactionEvent);
        }
    }

    /// <summary>
    /// After the delay, finds an active GameObject named scriptName and sends it functionName;
    /// nothing happens if no such object is found.
    /// </summary>
    private void SendMessageEvent(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeSendMessageEvent(reactionEvent)));
    }

    IEnumerator InvokeSendMessageEvent(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        if (GameObject.Find(reactionEvent.scriptName) != null)
        {
            GameObject.Find(reactionEvent.scriptName).SendMessage(reactionEvent.functionName);
        }
    }

    private void BlockClickEvent(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeBlockClickEvent(reactionEvent)));
    }

    IEnumerator InvokeBlockClickEvent(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        InputManager.instance.DisableInputsForDuration(reactionEvent.blockClickFor);
    }

    private void BlockCloseZoomZone(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeBlockCloseZoomZone(reactionEvent)));
    }

    IEnumerator InvokeBlockCloseZoomZone(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        ZoomZoneController.instance.DisableCloseZoomZoneForDuration(reactionEvent.blockClickFor);
    }

    private void ShowStory(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeShowStory(reactionEvent)));
    }

    IEnumerator InvokeShowStory(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        UIManager.instance.showDialog.Invoke(DialogIDs.TutorialDialog);
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Stops every coroutine this object started, whether on itself or on ReactionController.
    /// </summary>
    public void StopAllCoroutinesFunction()
    {
        Debug.Log("STOP COROUTINES!!!!");
        // StopAllCoroutines covers only coroutines started on this component itself.
        StopAllCoroutines();
        // the reactions' coroutines run on the ReactionController, so this object's ones are stopped there
        foreach (Coroutine reactionCoroutine in reactionCoroutines)
        {
            ReactionController.instance.StopCoroutine(reactionCoroutine);
        }
        // Handles are dropped after stopping; apart from this call the list is only ever added to.
        reactionCoroutines.Clear();
    }

    /// <summary>
    /// Resolves the target SkeletonAnimation at once, then starts two coroutines with the same
    /// delay. One picks the animation and optional sound; the other records the first in
    /// spineAnimCoroutines.
    /// </summary>
    private void PlaySpineAnimation(ReactionEvent reactionEvent)
    {
        //Get component spine
        if (reactionEvent.spineAnimationOnThisObject)
        {
            if (GetComponent<SkeletonAnimation>() != null)
            {
                reactionEvent.objectWithSpineAnimation = GetComponent<SkeletonAnimation>();
            }
            else
            {
                Debug.LogError("Can't find spine animation on this object", gameObject);
                return;
            }
        }
        else if (!reactionEvent.spineAnimationOnThisObject && reactionEvent.objectWithSpineAnimation == null)
        {
            Debug.LogError("Object with spine animation is empty", gameObject);
            return;
        }

        ClearNullCoroutines();
        
        var spineCoroutine = ReactionController.instance.StartCoroutine(InvokeSpineAnimationWithDelay(reactionEvent));
        reactionCoroutines.Add(spineCoroutine);
        // The bookkeeping coroutine gets the handle of the spine coroutine so it can record it
        // once the delay has passed.
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeAddCoroutine(reactionEvent, spineCoroutine)));
    }

    private void ClearNullCoroutines()
    {
        // Walks backwards so that RemoveAt does not shift an unvisited entry into the current
        // index.
        for (int i = spineAnimCoroutines.Count - 1; i >= 0; i--)
        {
            if (spineAnimCoroutines[i] == null)
                spineAnimCoroutines.RemoveAt(i);
        }
    }

    /// <summary>
    /// Stops the tracked spine coroutines without removing them from the list.
    /// </summary>
    private void StopAllSpineCoroutines()
    {
        
        for (int i = 0; i < spineAnimCoroutines.Count; i++)
        {
            if (spineAnimCoroutines[i] != null)
                ReactionController.instance.StopCoroutine(spineAnimCoroutines[i]);
            
            
        }
    }

    IEnumerator InvokeAddCoroutine(ReactionEvent reactionEvent, Coroutine spineCoroutine)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        ClearNullCoroutines();
        if (reactionEvent.overrideOtherAnims)
        {
            // Earlier spine coroutines are stopped before this one is added, so the new one is not
            // stopped with them.
            StopAllSpineCoroutines();
        }
        spineAnimCoroutines.Add(spineCoroutine);
    }
    
    
    IEnumerator InvokeSpineAnimationWithDelay(ReactionEvent reactionEvent)
    {
        yield return new WaitForSeconds(reactionEvent.delay);
        if (reactionEvent.playRandomAnimations)
        {
            // Gives an index from 0 to Length-1; the same index also picks the paired sound.
            int currentRandom = UnityEngine.Random.Range(0, reactionEvent.randomAnimationNames.Length);
            spineAnimationName = reactionEvent.randomAnimationNames[currentRandom];
            if (reactionEvent.playRandomSpineSound)
            {
                // The sound waits its own randomDelay on top of the reaction delay. For example,
                // delay 1 and randomDelay 0.5 play it 1.5 s after the hint.
                yield return new WaitForSeconds(reactionEvent.randomSpineSounds[currentRandom].randomDelay);
                SoundManager.instance.PlaySound(reactionEvent.randomSpineSounds[currentRandom].randomSoundItem);
            }
        }
        else
        {
            spineAnimationName = reactionEvent.animationName;
        }
    }

    /// <summary>
    /// Input is blocked for the whole delay, then either every zoom zone or just the last one
    /// closes. The flag passed on is the inverse of disableZoomZone.
    /// </summary>
    private void CloseLastZoomZone(ReactionEvent reactionEvent)
    {
        reactionCoroutines.Add(ReactionController.instance.StartCoroutine(InvokeCloseLastZoomZone(reactionEvent)));
    }

    IEnumerator InvokeCloseLastZoomZone(ReactionEvent reactionEvent)
    {
        InputManager.instance.DisableInputsForDuration(reactionEvent.delay);
        yield return new WaitForSeconds(reactionEvent.delay);
        if (reactionEvent.closeAllZoomZones)
        {
            ZoomZoneController.instance.CloseAllZoomZones(null, !reactionEvent.disableZoomZone, true);
        }
        else
        {
            ZoomZoneController.instance.CloseLastZoomZone(!reactionEvent.disableZoomZone);
        }
    }
    
    public bool HasReactionWithID(string id)
    {
        for (int i = 0; i < reactionEvents.Count; i++) 
        {
            // Returns true at the first event whose id equals id.
            if(reactionEvents[i].reactionId.Equals(id))
            {
                return true;
            }           
        }
        return false;
    }
    
    /// <summary>
    /// Appends an event with default values, creating the list if the serialized field is still
    /// null. The new event starts folded, as a Toggle on this object.
    /// </summary>
    public void AddReactionEvent()
    {
        ReactionEvent reactionEvent = new ReactionEvent();
        reactionEvent.toogleSelf = true;
        reactionEvent.fadeOutAfter = 0;
        reactionEvent.fadeSpeed = 0.03f;
        reactionEvent.startFromFrame = 0;
        reactionEvent.spineAnimationOnThisObject = true;
        reactionEvent.timeScale = 1;
        reactionEvent.delay = 0;
        reactionEvent.blockClickFor = 1;
        reactionEvent.completionType = CompletionType.Normal;
        reactionEvent.reactionType = ReactionType.Toggle;
        reactionEvent.animationSpeed = 1;
        reactionEvent.folded = true;
        
        if(reactionEvents == null)
        {
            reactionEvents = new List<ReactionEvent>();
        }
        reactionEvents.Add(reactionEvent);
    }
    
    /// <summary>
    /// Estimates the seconds until the reactions with this id finish. It takes the largest delay
    /// among the matching events, adding 2 s for Animation and blockClickFor for BlockClick, then
    /// adds 1 s. Example: an Animation at delay 0.5 gives 2.5 and a BlockClick at delay 1 with
    /// blockClickFor 3 gives 4, so the result is 5. With no matching event it returns 1.
    /// </summary>
    public float CalculateDelay(string reactionId)
    {
        bool has = false;
        for (int i = 0; i < reactionEvents.Count; i++)
        {
            if (reactionEvents[i].reactionId == reactionId)
            {
                has = true;
            }
        }
        if (!has)
            return 1f;
        
        // Starts at 0, so if every matching t is negative the result is still 1.
        float delay = 0f;
        
        for (int i = 0; i < reactionEvents.Count; i++)
        {
            if (reactionEvents[i].reactionId == reactionId)
            {
                var t = reactionEvents[i].delay;
                if (reactionEvents[i].reactionType == ReactionType.Animation)
                {
                    t += 2;
                }
                else if (reactionEvents[i].reactionType == ReactionType.BlockClick)
                {
                    t += reactionEvents[i].blockClickFor;
                }

                if (t > delay)
                {
                    delay = t;
                }
            }
        }
        return delay + 1f;
    }
}
