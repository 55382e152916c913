/*
 * Tracks which of a level's tutorial steps are active and which are done. On Awake it waits for
 * LevelManager, loads the completed step IDs saved under the "<levelName>_TutorialSteps" key, and
 * marks those steps done. ActivateTutorial marks a step active and opens the tutorial dialog.
 * FinishActiveTutorial completes the first active step, closes the dialog, invokes the step's
 * finish event, saves the IDs and rechecks overall completion. The other methods are zoom-zone and
 * camera helpers that call other singletons only when they exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BG_TutorialObject : MonoBehaviour
{
    public static BG_TutorialObject instance;

    public List<BG_TutorialStep> tutorialSteps;

    public List<TutorialTargetObject> tutorialTargets;

    /// <summary>
    /// Null until SetupTutorialSteps runs past its wait, so FinishActiveTutorial must not be called
    /// before then.
    /// </summary>
    private List<int> completedTutorialSteps;

    private bool isDone;

    private bool isTutorialDone;

    private void Awake()
    {
        // Each Awake overwrites the static reference, so the most recently awakened object wins.
        instance = this;
        StartCoroutine("SetupTutorialSteps");
    } //BG_TutorialObject.Awake()

    private IEnumerator SetupTutorialSteps()
    {
        // Waits frame by frame, because the level name used in the save key comes from
        // LevelManager.
        yield return new WaitUntil(() => LevelManager.instance != null);
        if (LevelManager.instance != null)
        {
            if (LevelManager.instance.singleLevel != null)
            {
                if(PlayerPrefs.HasKey("" + LevelManager.instance.singleLevel.levelName + "_TutorialSteps"))
                    completedTutorialSteps = new List<int>(PlayerPrefsX.GetIntArray("" + LevelManager.instance.singleLevel.levelName + "_TutorialSteps"));
                else
                    completedTutorialSteps = new List<int>();
            }
            else
                completedTutorialSteps = new List<int>();
        }
        else
        {
            completedTutorialSteps = new List<int>();
        }

        // Steps absent from the saved list keep whatever isDone value they were serialized with.
        if (tutorialSteps.Count > 0)
        {
            foreach (BG_TutorialStep tutorialStep in tutorialSteps)
            {

                if (completedTutorialSteps.Count > 0)
                {
                    foreach (int completedStepID in completedTutorialSteps)
                    {
                        if (tutorialStep.tutorialID == completedStepID)
                        {
                            tutorialStep.isDone = true;
                        }
                    }
                }

            }
        }
    } //BG_TutorialObject.SetupTutorialSteps()

    public void ActivateTutorial(int id)
    {
        // Activation is ignored while two or more touches are down.
        if(Input.touchCount >= 2 )
        {
            return;
        }

        foreach (BG_TutorialStep tutorialStep in tutorialSteps)
        {
            if (tutorialStep.tutorialID == id)
            {
                // Only the first step with a matching id is considered; if it is already active or
                // done, nothing happens.
                if (tutorialStep.isActive || tutorialStep.isDone)
                {
                    break;
                }

                tutorialStep.isActive = true;
                if(!tutorialStep.dontShowInFTU)
                    StartCoroutine(LateActivateTutorialFirebase(id));

                UIManager.instance.showDialog.Invoke(DialogIDs.TutorialDialog);

                return;
            }
        }
    } //BG_TutorialObject.ActivateTutorial()

    /// <summary>
    /// Returns the first step with the id, or null if none has it.
    /// </summary>
    public BG_TutorialStep GetTutorialStep(int id)
    {
        foreach(BG_TutorialStep tutorialStep in tutorialSteps)
        {
            if(tutorialStep.tutorialID == id)
            {
                return tutorialStep;
            }
        }

        return null;
    }

    IEnumerator LateActivateTutorialFirebase(int id)
    {
        yield return new WaitUntil(() => BG_TutorialDialog.instance != null);
    }

    /// <summary>
    /// Returns the first step that is active and not done, or null.
    /// </summary>
    public BG_TutorialStep GetActiveTutorialStep()
    {
        BG_TutorialStep activeStep = null;

        foreach (BG_TutorialStep tutorialStep in tutorialSteps)
        {
            if (tutorialStep.isActive && !tutorialStep.isDone)
            {
                activeStep = tutorialStep;
                break;
            }
            else
            {
                activeStep = null;
            }
        }

        return activeStep;
    } //BG_TutorialObject.GetActiveTutorialStep()

    /// <summary>
    /// Only the first active, unfinished step is completed; the IDs are saved and CheckIfDone runs
    /// even when no step matched.
    /// </summary>
    public void FinishActiveTutorial()
    {
        foreach (BG_TutorialStep tutorialStep in tutorialSteps)
        {
            if (!tutorialStep.isDone && tutorialStep.isActive)
            {
                tutorialStep.isActive = false;
                tutorialStep.isDone = true;


                // Both branches add the id only when it is absent, so the saved array holds no
                // duplicates.
                if (completedTutorialSteps.Count > 0)
                {
                    if (!completedTutorialSteps.Contains(tutorialStep.tutorialID))
                    {
                        completedTutorialSteps.Add(tutorialStep.tutorialID);
                    }
                }
                else
                {
                    completedTutorialSteps.Add(tutorialStep.tutorialID);
                }

                UIManager.instance.closeDialog.Invoke(DialogIDs.TutorialDialog);
                HintHandController.instance.StopHint();

                // Runs after the dialog is closed and the hint is stopped, so anything the finish
                // event opens is not closed by this method.
                tutorialStep.onFinishEvent.Invoke();

                break;
            }
        }

        PlayerPrefsX.SetIntArray("" + LevelManager.instance.singleLevel.levelName + "_TutorialSteps", completedTutorialSteps.ToArray());

        CheckIfDone();
    } //BG_TutorialObject.FinishActiveTutorial()

    /// <summary>
    /// An empty step list counts as done; the "istutorialdone" flag is only ever set true here,
    /// never cleared.
    /// </summary>
    public void CheckIfDone()
    {
        bool allStepsDone = true;
        foreach (BG_TutorialStep tutorialStep in tutorialSteps)
        {
            if (!tutorialStep.isDone)
            {
                allStepsDone = false;
                break;
            }
        }
        isDone = allStepsDone;

        if(isDone)
        {
            PlayerPrefsX.SetBool("istutorialdone", true);
        }
    } //BG_TutorialObject.CheckIfDone()

    /// <summary>
    /// Recomputes first, so the result reflects isDone changes made elsewhere.
    /// </summary>
    public bool GetIsDone()
    {
        CheckIfDone();
        return isDone;
    }

    public void OpenZoomZone()
    {
        if(BG_ZZTutorialHelper.instance != null)
        {
            BG_ZZTutorialHelper.instance.OpenZoomZone();
        }
    }

    public void StartZoomInOut()
    {
        StartCoroutine(ZoomInOut());
    }

    /// <summary>
    /// The sequence waits 0.5 s, plays hand animation 0 while moving the camera to the origin,
    /// waits 1.5 s and hides the hand with -1. It then waits 0.5 s, plays animation 4 while
    /// resetting the camera, waits 1.5 s and hides the hand again. Each phase is skipped if either
    /// singleton is missing at that moment.
    /// </summary>
    IEnumerator ZoomInOut()
    {
        yield return new WaitForSeconds(0.5f);
        if(CameraMoveController.instance && BG_TutorialDialog.instance)
        {
            BG_TutorialDialog.instance.PlayZoomInOutHandAnimation(0);
            CameraMoveController.instance.MoveCameraToPosition(Vector3.zero, true);
            yield return new WaitForSeconds(1.5f);
            BG_TutorialDialog.instance.PlayZoomInOutHandAnimation(-1);
        }

        yield return new WaitForSeconds(0.5f);
        if (CameraMoveController.instance && BG_TutorialDialog.instance)
        {
            BG_TutorialDialog.instance.PlayZoomInOutHandAnimation(4);
            CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();
            yield return new WaitForSeconds(1.5f);
            BG_TutorialDialog.instance.PlayZoomInOutHandAnimation(-1);
        }
    }

    public void ResetCameraPosition()
    {
        if (CameraMoveController.instance)
        {
            CameraMoveController.instance.ResetCameraPostionAndZoomWithEvent();
        }
    }

    public void OnInteractableClickInZoomZone()
    {
        if(BG_ZZTutorialHelper.instance != null)
        {
            if(BG_ZZTutorialHelper.instance.zzInteractableForTutorial != null)
            {
                BG_ZZTutorialHelper.instance.zzInteractableForTutorial.GetComponent<Interfaces.Interactable.ClickEventObject>().InteractableClicked();
            }
        }
    }

   
    public GameObject GetInteractableFromZoomZone()
    {
        GameObject target = null;

        if(BG_ZZTutorialHelper.instance != null)
        {
            if(BG_ZZTutorialHelper.instance.zzInteractableForTutorial != null)
            {
                target = BG_ZZTutorialHelper.instance.zzInteractableForTutorial;
            }
        }

        return target;
    }

    public void OnLateInteractableClick(Interfaces.Interactable.ClickEventObject ceo)
    {
        StartCoroutine(LateInteractableClick(ceo));
    }

    /// <summary>
    /// Delays the click by 0.5 seconds.
    /// </summary>
    IEnumerator LateInteractableClick(Interfaces.Interactable.ClickEventObject ceo)
    {
        yield return new WaitForSeconds(0.5f);
        ceo.InteractableClicked();
    }
}
