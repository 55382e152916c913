/*
 * Pair-matching minigame: firstPairs and secondPairs are parallel lists, where the object at index
 * k of one matches index k of the other. SelectPart shows the clicked part's first child as a
 * highlight, and on the second click Check accepts the pair in either click order. A match removes
 * both parts at the same index, which keeps the remaining entries aligned, then shrinks them away;
 * the game is won when firstPairs is empty. A wrong pair or a repeated click clears the selection
 * and hides the highlights after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class MG_pairs : MiniGameInputController
{
    public bool inScene;

    [Header("Minigame Pairs:")]
    public bool canPlay = true;
    
    public float destroyAnimationDuration = 0.25f;

    public List<GameObject> firstPairs;
    public List<GameObject> secondPairs;

    [HideInInspector] public EventToInvoke onFoundPairEvent;
    public BgEventSystem onClick;
    public BgEventSystem pairFoundEvent;

    /// <summary>
    /// Static, so shared by every instance; InitializeGame resets both in Awake.
    /// </summary>
    public static GameObject firstClicked, secondClicked;
    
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

    void InitializeGame()
    {
        firstClicked = null;
        secondClicked = null;

        // Registers this object as the controller's current minigame, retrying once at the end of
        // the frame if the controller does not exist yet.
        if (inScene)
        {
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

    IEnumerator LateInitializeGame()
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
        {
            return;
        }
        onClick.InvokeEvents();
        Debug.Log("<color=cyan> Selektovan obejkat sa imenom </color>" + part.gameObject.name);
        // Clicking the first selection again cancels it.
        if (firstClicked == part)
        {
            Deselect();
            return;
        }
        part.gameObject.transform.GetChild(0).gameObject.SetActive(true);

        if (firstClicked == null)
        {
            firstClicked = part;
            return;
        }
        secondClicked = part;
        Check();
    }

    public void Check() //da provjeri da li su upareni dijelovi ispravni ili ne
    {
        Debug.Log("<color=orange>BG: First :</color>" + firstClicked.name + " second: " + secondClicked.name );
        // Example: firstPairs [A, B], secondPairs [C, D]; clicking B then D fails here because
        // both lookups give -1, which the != -1 guard rejects, and passes the next test since B
        // and D both sit at index 1. Two parts from the same list fail both tests.
        if(firstPairs.IndexOf(secondClicked) == secondPairs.IndexOf(firstClicked) && firstPairs.IndexOf(secondClicked) != -1)
        {
            Remove();
        }
        else if(firstPairs.IndexOf(firstClicked) == secondPairs.IndexOf(secondClicked) && firstPairs.IndexOf(firstClicked) != -1)
        {
            Remove();
        }
        else
        {
            Debug.Log("<color=orange> Bg: Wrong pair </color>");
            Deselect();
        }
    }

    void Deselect()
    {
        StartCoroutine(DeselectCor());
    }

    IEnumerator DeselectCor()
    {
        yield return new WaitForEndOfFrame();
        if (firstClicked != null)
        {
            StartCoroutine(DeselectSecond(firstClicked));
        }
        if (secondClicked != null)
        {
            StartCoroutine(DeselectSecond(secondClicked));
        }
        firstClicked = null;
        secondClicked = null;
    }

    /// <summary>
    /// Hides the highlight after 0.4 s unless the object has been selected again in the meantime.
    /// </summary>
    public IEnumerator DeselectSecond(GameObject deselectObj)
    {
        yield return new WaitForSeconds(0.4f);
        if (deselectObj != firstClicked && deselectObj != secondClicked)
        {
            deselectObj.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    void Remove() //da ih ukloni iz liste nakon sto su tacni, pokrene animaciju za unistavanje i da onda proveri da li je igrac pobjedio
    {
        pairFoundEvent.InvokeEvents();
        StartCoroutine(RemoveCor());
    }

    /// <summary>
    /// With the default 0.25 s, selection is cleared and CheckWin runs about 0.25 s after the
    /// match, while the shrink itself runs from 0.25 s to 0.5 s.
    /// </summary>
    IEnumerator RemoveCor()
    {
        yield return new WaitForEndOfFrame();
        RemoveFromList();
        StartCoroutine(RemovePartAnimation(firstClicked));
        StartCoroutine(RemovePartAnimation(secondClicked));
        yield return new WaitForSeconds(destroyAnimationDuration); //provjerava win condition kontrolom
        firstClicked = null;
        secondClicked = null;
        CheckWin();
    }

    IEnumerator RemovePartAnimation(GameObject part) //pokrece animaciju za unistavanje dijela
    {
        // Input is disabled for one duration while the part waits, then the part shrinks to zero
        // x/y scale over a second duration.
        InputManager.instance.DisableInputsForDuration(destroyAnimationDuration);
        yield return new WaitForSeconds(destroyAnimationDuration);
        float curr_time = 0;
        Vector3 target = new Vector3(0f, 0f, 1f), start = part.transform.localScale;
        while(curr_time < destroyAnimationDuration)
        {
            curr_time += Time.deltaTime;
            part.transform.localScale = Vector3.Lerp(start, target, curr_time / destroyAnimationDuration);
            yield return null;
        }
    }

    void RemoveFromList() // uklanja dijelove sa liste
    {
        // firstClicked alone decides which list each part is in, since Check has confirmed that
        // the two parts come from opposite lists.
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

    void CheckWin() //provjerava win condition
    {
        // onFoundPairEvent, if set, fires after its delayTime for every found pair, before the win
        // test.
        if(onFoundPairEvent != null)
        {
            StartCoroutine(InvokeEvents(onFoundPairEvent.delayTime, onFoundPairEvent.eventToTrigger));
        }
        if (Won())
        {
            CompleteMinigame();
        }
    }

    public void CompleteMinigame()
    {
        Debug.Log("<color=yellow> BG: Finished minigame pairs. </color>");
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    bool Won()
    {
        // Empty firstPairs means every pair was found; canPlay false then ignores further clicks.
        if (firstPairs.Count > 0)
        {
            return false;
        }
        else
        {
            canPlay = false;
            Debug.Log("<color=red> Gotov mg </color>");
            return true;
        }
      
    }

    IEnumerator InvokeEvents(float delay, UnityEngine.Events.UnityEvent ue)
    {
        yield return new WaitForSeconds(delay);
        ue.Invoke();
    }
    
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);

        // While a minigame is active, shrinks every remaining part and finishes at once; the lists
        // stay filled.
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

    /// <summary>
    /// Points at firstPairs[0] and, 3.2 s later, at secondPairs[0], its partner by index alignment.
    /// </summary>
    IEnumerator HintCorutine()
    {
        HintManager.instance.MgSpendHint();
        HintHandController.instance.ShowPointerClickOnPosition(firstPairs[0],false, false);
        yield return new WaitForSeconds(3.2f);
        HintHandController.instance.ShowPointerClickOnPosition(secondPairs[0],false, false);
    }

}
