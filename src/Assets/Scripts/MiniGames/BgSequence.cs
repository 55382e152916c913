/*
 * Runs a tap-in-order minigame. Each tap on a sequence object shows its press marker, increments
 * clicked, and stamps that count into any correctSequence entry whose object has the same name. A
 * check 0.4 s after each tap compares the stamps with positions 1, 2, 3 once there have been
 * enough taps. A full match finishes the minigame; anything else clears every marker and stamp.
 * WaitForTime, once running, clears the same state after 25 seconds without a tap and then
 * restarts itself, and the skip path finishes the minigame as a win would, without the order
 * check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSequence : MiniGameInputController
{
    public bool canPlay = true;
    public BgEventSystem onFinish;

    [System.Serializable]
    public struct Sequence
    {
        public GameObject sequenceObj;
        public GameObject sequencePress;
        public BgEventSystem onTap;
        [HideInInspector]
        public bool isActive;
    }
    public Sequence[] sequence;
    /// <summary>
    /// Number of taps since the last reset; it is also the stamp written into correctSequence.
    /// </summary>
    public int clicked = 0;
    /// <summary>
    /// Idle time counted by WaitForTime; Pressed sets it back to 0.
    /// </summary>
    private float time = 0;
    
    [System.Serializable]
    public struct CorrectCombination
    {
        public GameObject obj;
        [ReadOnly]
        public int combNum;
    }
    public CorrectCombination[] correctSequence;

    IEnumerator onEnableTimer;
    public override void OnEnable()
    {
        base.OnEnable();
    }
    IEnumerator WaitForTime()
    {
        // Waits until canPlay is true, then a further 7.5 s, before idle counting starts.
        yield return new WaitUntil(()=>canPlay == true);
        yield return new WaitForSeconds(7.5f);
        time = 0;
            Debug.Log("<color=cyan> WaitForTime </color>");
        // Every tap zeroes time, so the clear below runs only after 25 seconds without a tap.
        while (time < 25)
        {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
            Debug.Log("<color=cyan> Timer Finished!!!!!!! </color>");
        for (int i = 0; i < sequence.Length; i++)
            {
                Debug.Log("<color=cyan> Usao u for </color>");
                sequence[i].sequencePress.gameObject.SetActive(false);
            }
            for (int i = 0; i < correctSequence.Length; i++)
            {
                correctSequence[i].combNum = 0;
            }
            clicked = 0;
        // Starts a fresh copy of itself, so the idle check keeps repeating.
        StartCoroutine(WaitForTime());
    }
    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }
    


    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("<color=cyan>Start</color>");
        
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        Debug.Log("<color=cyan>Pressed</color>");
        // A RaycastHit2D converts to false when the raycast hit nothing, so taps on empty space
        // are ignored.
        if (canPlay == true && hitObject)
        {
            Debug.Log("<color=cyan> Pressed, 1.timer= "+ time + "</color>");
            time = 0;
            Debug.Log("<color=cyan> Pressed, 2.timer= "+ time + "</color>");
            
            

            for (int i = 0; i < sequence.Length; i++)
            {
                // Objects are matched by name, not by reference, so sequence and correctSequence
                // entries must share names with the tapped collider's GameObject.
                if ((hitObject.collider).name == (sequence[i].sequenceObj.transform.name)  )
                {
                    sequence[i].sequencePress.gameObject.SetActive(true);
                    clicked++;
                    sequence[i].onTap.InvokeEvents();

                    for (int j = 0; j < correctSequence.Length; j++)
                    {
                        if ((hitObject.collider).name == (correctSequence[j].obj.transform.name) )
                        {
                            // An object that is tapped again gets the newer count, which
                            // overwrites its earlier stamp.
                            correctSequence[j].combNum = clicked;
                        }
                    }
                }

            }

            // Every tap schedules its own check, so rapid taps are judged on the state at the
            // moment each check runs.
            StartCoroutine(WaitForWinCheck());
            
        }
    }
    IEnumerator WaitForWinCheck()
    {
        yield return new WaitForSeconds(0.4f);
        if (canPlay) WinCheck();
    }
    public void WinCheck()
    {
        Debug.Log("<color=cyan> Usao u WinCheck </color>");
        int winCount = 0;
        // Nothing is judged until there have been at least as many taps as correct steps.
        if (clicked >= correctSequence.Length)
        {
            int j = 0;
            int k = 1;
            // Entry j must carry stamp j + 1. With correctSequence [A, B, C], tapping A, B, C
            // stamps 1, 2, 3 and wins. Tapping B, A, C stamps A = 2, B = 1, C = 3, which scores
            // only 1, so the state is reset.
            while (j < correctSequence.Length)
            {
                if(k == correctSequence[j].combNum){
                    winCount++;
                }
                j++;
                k++;
            }
            if (winCount == correctSequence.Length)
            {
                Debug.Log("<color=cyan> Gotov mg </color>");
                for (int i = 0; i < sequence.Length; i++)
                    {
                        sequence[i].sequencePress.gameObject.SetActive(false);
                    }
                // Turning off the colliders stops further raycast hits on the sequence objects
                // after the win.
                for (int i = 0; i < sequence.Length; i++)
                {
                    (sequence[i].sequenceObj.gameObject.GetComponent<BoxCollider2D>()).enabled = false;
                }
                onFinish.InvokeEvents();
                canPlay = false;
                
        
                // Completion is reported only if this GameObject carries a MinigameObject.
                if (GetComponent<MinigameObject>())
                {
                    MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());  
                }
            
                return;
            }
            else
            {
                Debug.Log("<color=cyan> Usao u else </color>");
                for (int i = 0; i < sequence.Length; i++)
                {
                    sequence[i].sequencePress.gameObject.SetActive(false);
                }
                for (int i = 0; i < correctSequence.Length; i++)
                {
                    correctSequence[i].combNum = 0;
                }
                clicked = 0;
            }
        }
    }
    public void Restart()
    {
        for (int i = 0; i < sequence.Length; i++)
        {
            sequence[i].sequencePress.gameObject.SetActive(false);
        }
        for (int i = 0; i < correctSequence.Length; i++)
        {
            correctSequence[i].combNum = 0;
        }
        clicked = 0;
    }
    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        onFinish.InvokeEvents();
        canPlay = false;
        for (int i = 0; i < sequence.Length; i++)
        {
            (sequence[i].sequenceObj.gameObject.GetComponent<BoxCollider2D>()).enabled = false;
        }
        if (GetComponent<MinigameObject>())
        {
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());  
        }
    }
}
