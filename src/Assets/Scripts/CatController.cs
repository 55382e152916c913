/*
 * Animates a cat by writing integers to one Animator parameter from coroutines. Any mouse-button
 * release restarts a 20-second timer for Sleep and wakes the cat. The reaction methods are ignored
 * while animationInProgress or isSleeping is set; otherwise they play a clip and then call
 * ReturnToIdle, which loops randomly chosen idle clips. Coroutines are started by string name so
 * that StopCoroutine with the same name can end them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CatController : MonoBehaviour
{

    public static CatController instance;

    public Animator catAnimator;

    public bool isSleeping = false;
    /// <summary>
    /// Set while a clip must not be interrupted. The idle loop clears it 1 second into each idle
    /// clip, and from then on reactions are accepted again.
    /// </summary>
    bool animationInProgress = false;

    string animatorParameter = "AnimationIndex";
    public bool firstIdle = true;

    /// <summary>
    /// Click cooldown: after a click it stays false for 4.66 + 10 seconds, until CatClickedAnim
    /// finishes.
    /// </summary>
    bool canClickCat = true;

    /// <summary>
    /// Counts NegativeAction calls until a Negative reaction is due.
    /// </summary>
    int negativeCount = 0;

    void Awake()
    {
        instance = this;

        // Starts the inactivity timer and the idle loop as soon as the object wakes.
        Invoke("Sleep", 20f);
        ReturnToIdle();

    }

    public void CatClicked()
    {
        Debug.Log("CatClicked");
        if (!canClickCat)
            return;

        canClickCat = false;

        StartCoroutine("CatClickedAnim");
    }
    private IEnumerator CatClickedAnim()
    {
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 12);
        yield return new WaitForSeconds(4.66f);
        ReturnToIdle();
        yield return new WaitForSeconds(10f);
        canClickCat = true;
    }

	void Update ()
	{
        // A release anywhere on screen counts as activity, not only one on the cat.
        if (Input.GetMouseButtonUp(0))
        {
            CheckSleep();
        }
	}

    void CheckSleep()
    {
        // Cancelling first keeps a single Sleep pending, so the 20 seconds always count from the
        // latest release.
        CancelInvoke("Sleep");
        Invoke("Sleep", 20f);
        WakeUp();
    }

    public void Sleep()
    {
        if (animationInProgress || isSleeping)
            return;

        isSleeping = true;
        StartCoroutine("FallASleep");
    }
    public void WakeUp()
    {
        if (!isSleeping)
            return;

        isSleeping = false;
        StartCoroutine("WakeUpCor");
    }
    void ReturnToIdle()
    {
        StartCoroutine("ReturnToIdleCor");
    }
    IEnumerator FallASleep()
    {
        Debug.Log("FallASleep");
        // Stops the idle loop so it cannot overwrite the sleep values or start another idle cycle.
        StopCoroutine("ReturnToIdleCor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 4);
        yield return new WaitForSeconds(2.5f);
        catAnimator.SetInteger(animatorParameter, 2);
        yield return new WaitForSeconds(1f);
        // Clears the flag while the cat is still asleep; from here isSleeping alone blocks the
        // reactions.
        animationInProgress = false;

    }
    IEnumerator WakeUpCor()
    {
        Debug.Log("WakeUpCor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 3);
        yield return new WaitForSeconds(2.8f);
        // animationInProgress stays true here; ReturnToIdleCor clears it.
        ReturnToIdle();
    }
    IEnumerator ReturnToIdleCor()
    {
        animationInProgress = true;
        // Range(0, 100) on ints yields 0 to 99. Values 0 to 79 choose 11 (80%), 80 to 89 choose 0
        // and 90 to 99 choose 1. For example, 85 sets 0 and waits 1 + 5.66 seconds before the next
        // cycle.
        int random = UnityEngine.Random.Range(0, 100);
        if (random < 80)
        {
            catAnimator.SetInteger(animatorParameter, 11);
            yield return new WaitForSeconds(1f);
            animationInProgress = false;
            yield return new WaitForSeconds(3f);
        }
        else if (random < 90)
        {
            catAnimator.SetInteger(animatorParameter, 0);
            yield return new WaitForSeconds(1f);
            animationInProgress = false;
            yield return new WaitForSeconds(5.66f);
        }
        else
        {
            catAnimator.SetInteger(animatorParameter, 1);
            yield return new WaitForSeconds(1f);
            animationInProgress = false;
            yield return new WaitForSeconds(8.33f);
        }
        // Negative and Smile do not stop this coroutine. When one of them starts during the wait
        // it sets the flag, and this check then keeps a second idle loop from starting.
        if (!animationInProgress)
            ReturnToIdle();
    }

    public void Applause()
    {
        if (animationInProgress || isSleeping)
            return;

        // Stops the idle loop by name so its pending ReturnToIdle cannot run alongside the one
        // that ApplauseCor makes.
        StopCoroutine("ReturnToIdleCor");
        StartCoroutine("ApplauseCor");
    }
    public void FingerSnap()
    {
        if (animationInProgress || isSleeping)
            return;

        StopCoroutine("ReturnToIdleCor");
        StartCoroutine("FingerSnapCor");
    }
    public void FishCatch()
    {
        if (animationInProgress || isSleeping)
            return;

        StopCoroutine("ReturnToIdleCor");
        // An even 50/50 choice: 0 to 49 play FishCatch1Cor and 50 to 99 play FishCatch2Cor.
        int random = UnityEngine.Random.Range(0, 100);
        if (random < 50)
        {
            StartCoroutine("FishCatch1Cor");
        }
        else
        {
            StartCoroutine("FishCatch2Cor");
        }

    }
    public void FishCatch1()
    {

        // Skips the guards and ends every coroutine on this component, including the click
        // cooldown, which is why canClickCat is set back to true here.
        StopAllCoroutines();
        canClickCat = true;
        StartCoroutine("FishCatch1Cor");
    }
    public void FishCatch2()
    {
        StartCoroutine("FishCatch2Cor");
    }
    public void MouseCatch()
    {
        StopAllCoroutines();
        canClickCat = true;
        StartCoroutine("MouseCatchCor");
    }

    public void NegativeAction()
    {
        // Fires on every sixth call. Calls 1 to 5 only count, and the sixth makes 6 > 5, resets
        // the count to 0 and calls Negative. The reset happens even when Negative then ignores the
        // call because of its guard.
        negativeCount += 1;
        if (negativeCount > 5)
        {
            negativeCount = 0;
            Negative();
        }
    }

    public void Negative()
    {
        if (animationInProgress || isSleeping)
            return;

        StartCoroutine("NegativeCor");
    }

    public void Smile()
    {
        if (animationInProgress || isSleeping)
            return;

        StartCoroutine("SmileCor");
    }

    IEnumerator ApplauseCor()
    {
        Debug.Log("ApplauseCor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 6);
        yield return new WaitForSeconds(3.3f);
        ReturnToIdle();

    }
    IEnumerator FingerSnapCor()
    {
        Debug.Log("FingerSnapCor");
        animationInProgress = true;
        // Uses the same parameter value as ApplauseCor, but returns to idle after a shorter wait.
        catAnimator.SetInteger(animatorParameter, 6);
        yield return new WaitForSeconds(2.95f);
        ReturnToIdle();

    }

    IEnumerator FishCatch1Cor()
    {
        Debug.Log("FishCatch1Cor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 7);
        yield return new WaitForSeconds(3.8f);
        ReturnToIdle();

    }
    IEnumerator FishCatch2Cor()
    {
        Debug.Log("FishCatch2Cor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 8);
        yield return new WaitForSeconds(3.8f);
        ReturnToIdle();

    }
    IEnumerator MouseCatchCor()
    {
        Debug.Log("MouseCatchCor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 9);
        yield return new WaitForSeconds(3.8f);
        ReturnToIdle();

    }
    IEnumerator SmileCor()
    {
        Debug.Log("SmileCor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 10);
        yield return new WaitForSeconds(3f);
        ReturnToIdle();

    }

    IEnumerator NegativeCor()
    {
        Debug.Log("NegativeCor");
        animationInProgress = true;
        catAnimator.SetInteger(animatorParameter, 15);
        yield return new WaitForSeconds(3.9f);
        ReturnToIdle();

    }

}
