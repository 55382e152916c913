/*
 * Holds serializable, inspector-edited data for a tutorial step and its dialog targets. isActive
 * and isDone are read-only in the inspector and are set at runtime by BG_TutorialObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MyBox;

[System.Serializable]
public class BG_TutorialStep
{

    [ReadOnly]
    public bool isActive;
    [ReadOnly]
    public bool isDone;

    /// <summary>
    /// When true, ActivateTutorial does not start LateActivateTutorialFirebase for this step.
    /// </summary>
    public bool dontShowInFTU;

    /// <summary>
    /// Matched against saved completed IDs and ActivateTutorial arguments; lookups take the first
    /// match, so duplicates shadow later steps.
    /// </summary>
    public int tutorialID;

    public float showDelay;

    [TextArea(0, 3)]
    public string text;

    public ScriptableText localizedText;

    [Tooltip("List Of UI Targets in Tutorial Dialog")]
    public BG_TutorialTarget firstTarget;
    public BG_TutorialTarget secondTarget;

    public BgEvent onFinishEvent;
}

[System.Serializable]
public class BG_TutorialTarget
{
    public enum TargetLocation { TUTORIAL_DIALOG_OBJECT, SCENE, TARGET_IN_ZZ };
    public TargetLocation targetLocation;

    public int targetID;

    public bool useCutout;
    public Vector2 cutoutScaleOffset;

    public bool tapToContinue;

    public bool isZoomTutorial;
    [ConditionalField("isZoomTutorial", false)] public float blockDuration;

    public Vector2 windowOffset;
}
