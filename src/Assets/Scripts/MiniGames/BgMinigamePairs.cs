/*
 * Runs a match-the-pairs minigame in which firstPairs[i] and secondPairs[i] form a pair.
 * SelectPart records up to two picks in static fields that every instance shares, and Check
 * compares the picks by their list indices. A match runs RemoveCor, which drops both entries from
 * their lists, shrinks the two objects and then calls CheckWin. A miss runs DeselectCor, which
 * clears the picks and hides their markers after a short delay. The game is won once firstPairs is
 * empty, and the win is reported to MinigameController.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class BgMinigamePairs : MiniGameInputController
{
    public bool inScene;
    [Header("Minigame Pairs:")]
    public bool canPlay = true;
    public float shuffleTime;
    public List<GameObject> firstPairs;
    public List<GameObject> secondPairs;
    /// <summary>
    /// Starting local positions of the firstPairs parts, captured once in InitializeGame; Shuffle
    /// reorders these slots and moves the remaining parts onto them.
    /// </summary>
    private List<Vector3> localPositions;

    /// <summary>
    /// Static, so the current picks are shared by all instances of this class; InitializeGame
    /// resets both to null.
    /// </summary>
    public static GameObject firstClicked;
    public static GameObject secondClicked;
    public float destroyAnimationDuration = 0.25f;
    public EventToInvoke onFoundPairEvent;
    public BgEventSystem onClick;

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }
    void Awake()
    {
        Debug.Log("<color=cyan> Awake </color>");
        InitializeGame();
    }
    private void InitializeGame()
    {
        firstClicked = null;
        secondClicked = null;
        // Captured before any part is removed, so there is one slot per original firstPairs part.
        localPositions = firstPairs.Select(x => x.transform.localPosition).ToList();
        if (inScene)
        {
            // If the controller singleton is not set yet during Awake, registration is retried
            // once at the end of the frame.
            if (MinigameController.instance != null)
            {
                MinigameController.instance.currentMinigame = GetComponent<MinigameObject>();
            }
            else
            {
                StartCoroutine("LateInitializeGame");
            }
        }
    }
    private IEnumerator LateInitializeGame()
    {
        yield return new WaitForEndOfFrame();
        if (MinigameController.instance != null)
        {
            MinigameController.instance.currentMinigame = GetComponent<MinigameObject>();
        }
    }
    public void SelectPart(GameObject part)
    {
        if (!canPlay)
            return;
        InputManager.instance.DisableInputs();
        onClick.InvokeEvents();
        Debug.Log("<color=cyan> Selektovan obejkat sa imenom </color>" + part.gameObject.name);
        // Picking the already selected part again cancels the selection instead of pairing the
        // part with itself.
        if (firstClicked == part){
            Deselect();
            return;
        }
        // The first child acts as the selection marker; DeselectSecond hides it again.
        part.gameObject.transform.GetChild(0).gameObject.SetActive(true);
        if (firstClicked == null)
        {
            firstClicked = part;
            return;
        }
        secondClicked = part;
        Check();
    }
    public void Check()
    {
        Debug.Log("<color=orange>BG: First :</color>" + firstClicked.name + " second: " + secondClicked.name);
        // Pairs match by index. With firstPairs [A, B] and secondPairs [X, Y], picking Y then B
        // gives firstPairs.IndexOf(B) = 1 and secondPairs.IndexOf(Y) = 1, which is a match. The -1
        // test rejects picks such as X then Y, where both lookups return -1 and would otherwise
        // compare equal.
        if (firstPairs.IndexOf(secondClicked) == secondPairs.IndexOf(firstClicked) && (firstPairs.IndexOf(secondClicked) != -1))
        {
            Remove();
            return;  
        }
        // This is the same test with the order reversed, for when the firstPairs part was picked
        // first.
        if (firstPairs.IndexOf(firstClicked) == secondPairs.IndexOf(secondClicked) && (firstPairs.IndexOf(firstClicked) != -1))
        {
            Remove();
            return;
        }
        Debug.Log("<color=orange> Bg: Wrong pair </color>");
        Deselect();
        return;
    }
    public void Deselect(){
        StartCoroutine(DeselectCor());
    }
    /// <summary>
    /// Waits a frame, then clears both picks at once so the next pick starts a new pair, while the
    /// markers fade out through DeselectSecond.
    /// </summary>
    private IEnumerator DeselectCor(){
        yield return new WaitForEndOfFrame();
        if(firstClicked != null){
            StartCoroutine(DeselectSecond(firstClicked));
        }
        if(secondClicked != null){
            StartCoroutine(DeselectSecond(secondClicked));
        }
        firstClicked = null;
        secondClicked = null;
        
    }
    public IEnumerator DeselectSecond(GameObject deselectObj){
        yield return new WaitForSeconds(0.4f);
        // After 0.4 s the marker is hidden only if the object has not been picked again in the
        // meantime, so a quick re-pick keeps its marker on.
        if(deselectObj != firstClicked && deselectObj != secondClicked){
            deselectObj.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
    private void Remove()
    {
        StartCoroutine(RemoveCor());
        return;
    }
    private IEnumerator RemoveCor()
    {
        yield return new WaitForEndOfFrame();
        // Removing from both lists together keeps the remaining entries aligned, so index i still
        // pairs firstPairs[i] with secondPairs[i].
        RemoveFromList();
        StartCoroutine(RemovePartAnimation(firstClicked));
        StartCoroutine(RemovePartAnimation(secondClicked));
        // Picks are cleared and CheckWin runs after one destroyAnimationDuration, while the shrink
        // itself is still running.
        yield return new WaitForSeconds(destroyAnimationDuration); 
        firstClicked = null;
        secondClicked = null;
        CheckWin();
    }
    private IEnumerator RemovePartAnimation(GameObject part)
    {
        InputManager.instance.DisableInputsForDuration(destroyAnimationDuration);
        // The shrink starts only after a delay of destroyAnimationDuration; with 0.25, the part
        // shrinks from 0.25 s to about 0.5 s after the match.
        yield return new WaitForSeconds(destroyAnimationDuration);
        float curr_time = 0;
        // Scale goes to zero on x and y, while z stays at 1.
        Vector3 target = new Vector3(0, 0, 1);
        Vector3 start = part.transform.localScale;
        while (curr_time < destroyAnimationDuration)
        {
            curr_time += Time.deltaTime;
            part.transform.localScale = Vector3.Lerp(start, target, curr_time/destroyAnimationDuration);
            yield return null;
        }
    }
    private void RemoveFromList()
    {
        // The list that holds the first pick decides which list each pick is removed from.
        if (firstPairs.Contains(firstClicked))
        {
            firstPairs.Remove(firstClicked);
            secondPairs.Remove(secondClicked);
        }
        else
        {
            secondPairs.Remove(firstClicked);
            firstPairs.Remove(secondClicked);
        }
    }
    private void CheckWin()
    {
        if (onFoundPairEvent != null)
        {
            // The found-pair event fires after its own delay on every match, including the last
            // one.
            StartCoroutine(InvokeEvents(onFoundPairEvent.delayTime, onFoundPairEvent.eventToTrigger));
        }
        if (Won())
        {
            CompleteMinigame();
        }
    }
    public void CompleteMinigame(){
        Debug.Log("<color=yellow> BG: Finished minigame pairs. </color>");
        InputManager.instance.EnableInputs();
        
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }
    private bool Won()
    {
        // Won also sets canPlay to false, so after a win SelectPart accepts no further picks.
        if (firstPairs.Count > 0)
        {
            return false;
        }
        canPlay = false;
        Debug.Log("<color=red> Gotov mg </color>");
        return true;
    }
    private IEnumerator InvokeEvents(float delay, UnityEvent ue)
    {
        yield return new WaitForSeconds(delay);
        ue.Invoke();
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        // Only while a minigame is active: every part still in either list is shrunk, and the
        // controller finishes without any pair checks.
        if (MinigameController.instance.IsMiniGameActive())
        {
            for (int i = 0; i < firstPairs.Count; i++)
            {
                StartCoroutine(RemovePartAnimation(firstPairs[i]));
            }
            for (int i = 0; i < secondPairs.Count; i++)
            {
                StartCoroutine(RemovePartAnimation(secondPairs[i]));
            }
            MinigameController.instance.Finish();
        }
    }
    public void HintMgPairs()
    {
        Deselect();
        StartCoroutine(HintCorutine());
    }
    IEnumerator HintCorutine()
    {
        HintManager.instance.MgSpendHint();
        // Points at the first part left in firstPairs, so it needs at least one unmatched pair.
        HintHandController.instance.ShowPointerClickOnPosition(firstPairs[0], false, false);
        yield return null;
    }
    public void Shuffle()
    {
        StartCoroutine(ShuffleCtn());
    }
    IEnumerator ShuffleCtn()
    {
        // Random sort keys put the original slots in a random order. After removals, only the
        // first firstPairs.Count slots are used, and only firstPairs parts move.
        localPositions = localPositions.OrderBy(x => Random.value).ToList();
        Vector3[] startLocal = firstPairs.Select(x => x.transform.localPosition).ToArray();
        float t = .0f;
        float currentTime = 0f;
        while (currentTime < shuffleTime)
        {
            currentTime += Time.deltaTime;
            t = currentTime/shuffleTime;
            for (int i = 0; i < firstPairs.Count; i++)
            {
                firstPairs[i].transform.localPosition = Vector3.Lerp(startLocal[i], localPositions[i], t);
            }
            yield return null;
        }
        // Input is enabled again once every part has reached its new slot.
        InputManager.instance.EnableInputs();
    }
}
