/*
 * Runs an onboarding sequence that starts eight seconds after Start and steps through the child
 * objects, showing only the child whose index matches the current step. Each MoveToNext call
 * advances one step and further calls are ignored for two seconds. Some steps toggle the aquarium
 * or play its Spine animation. Step9 ends onboarding by unblocking gameplay, opening the gameplay
 * menu and deactivating this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardingController : MonoBehaviour
{
    public GameObject aquariumObject;
    public GameObject aquariumSkeletonGraphic;
    private bool canMoveToNextStep;
    private OnBoardingStates currentState;

    public enum OnBoardingStates
    {
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
        Step7,
        Step8,
        Step9,
        Step10
    }

    private void Start()
    {
        StartCoroutine("EyesAnimation");
    }

    private System.Collections.IEnumerator EyesAnimation()
    {
        yield return new WaitForSeconds(8f);
        currentState = OnBoardingStates.Step1;
        canMoveToNextStep = true;
        // The state is set to Step1 and MoveToNext advances it at once, so the first child shown
        // is index 1 (Step2), not index 0.
        MoveToNext();
    }

    public void MoveToNext()
    {
        if (!canMoveToNextStep) return;

        currentState = (OnBoardingStates)(currentState + 1);

        canMoveToNextStep = false;

        for (int i = 0; i < 9; i++)
        {
            if (i == (int)currentState)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        if (currentState == OnBoardingStates.Step6)
        {
            aquariumObject.SetActive(true);
        }
        else if (currentState == OnBoardingStates.Step7)
        {
            aquariumSkeletonGraphic.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "Aquarium_Key_Action_2", false);
        }
        else if (currentState == OnBoardingStates.Step8)
        {
            aquariumObject.SetActive(false);
        }
        else if (currentState == OnBoardingStates.Step9)
        {

            UIManager.instance.UnblockGameplay();
            UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);

            gameObject.SetActive(false);
        }

        Invoke("EnableMoveToNext", 2);
    }

    void EnableMoveToNext()
    {
        canMoveToNextStep = true;
    }
}
