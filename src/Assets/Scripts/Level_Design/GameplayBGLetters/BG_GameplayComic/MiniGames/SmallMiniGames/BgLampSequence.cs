/*
 * Runs a lamp-order puzzle: lamps must be pressed in the order listed in correctSequence. Each
 * press hides that lamp's press object, increments clicked and stores that count as combNum on the
 * matching correctSequence entry. After 0.4 s, WinCheck compares the stored positions with the
 * expected order, restarting on the first mismatch and finishing when all entries match.
 * BeforeHint replays the sequence animation with a Spine hint and locks the lamps while it plays.
 * hintPlaying is set while lamps are locked and cleared when they unlock, which keeps hints from
 * overlapping.
 */
using static EP.Utils.SpineHelper;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BG;


public class BgLampSequence : MiniGameInputController
{

    public SkeletonAnimation hint;
    Animator sequenceAnim;
    public GameObject animSequence;
    public bool canPlay = false;

    [Serializable]
    public struct Sequence
    {
        public GameObject sequenceObj;
        public GameObject sequencePress;
        [HideInInspector]
        public bool isActive;
    }

    [Serializable]
    public struct CorrectCombination
    {
        /// <summary>
        /// combNum is the press number at which this object was hit; 0 means not pressed since the
        /// last reset.
        /// </summary>
        public GameObject obj;
        [ReadOnly]
        public int combNum;
    }

    public Sequence[] sequence;
    public CorrectCombination[] correctSequence;
    /// <summary>
    /// Presses since the last reset; also the press number written into combNum.
    /// </summary>
    public int clicked = 0;

    public BgEventSystem onTap;
    public BgEventSystem onRestart;

    /// <summary>
    /// Idle timer, set back to zero by presses and by hint playback.
    /// </summary>
    private float time;

    private IEnumerator onEnableTimer;
    private IEnumerator firstTimeSequence;

    bool hintPlaying = false;

    public bool CanPlay
    {
        set
        {
            canPlay = value;
        }
        get
        {
            return canPlay;
        }
    }

    
    void Start()
    {
        EnableLampsAndCollider();

    }

    /// <summary>
    /// Ignored while lamps are locked for a hint or sequence playback.
    /// </summary>
    public void BeforeHint()
    {
        if (!hintPlaying)
        {
            StartCoroutine(BeforeHintCorutine());
        }
    }

    /// <summary>
    /// Locks the lamps and plays the sequence after 0.3 s, clearing the recorded positions. After
    /// 5.2 s it restarts the lamp animation and unlocks the lamps with clicked at 0, so presses
    /// made before the hint no longer count.
    /// </summary>
    private IEnumerator BeforeHintCorutine()
    {
        time = 0;
        DisableLampsAndColliders();
        yield return new WaitForSeconds(0.3f);
        PlaySequence();
        for (int i = 0; i < correctSequence.Length; i++)
        {
            correctSequence[i].combNum = 0;
        }

        yield return new WaitForSeconds(5.2f);
        sequenceAnim.SetTrigger("restart_lamps");
        EnableLampsAndCollider();
        clicked = 0;
        time = 0;
    }

    /// <summary>
    /// The pop, look and end animations last 0.6 + 4.2 + 0.36 = 5.16 s. Started 0.3 s into
    /// BeforeHintCorutine, the hint is hidden just before that coroutine unlocks the lamps.
    /// </summary>
    private IEnumerator HintSpine()
    {
        hint.gameObject.SetActive(true);
        hint.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation
        {
            animation = "hint_drag_pop",
            loop = false
        });
        yield return new WaitForSeconds(0.6f);

        hint.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation
        {
            animation = "hint_drag_look",
            loop = false
        });
        yield return new WaitForSeconds(4.2f);

        hint.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation
        {
            animation = "hint_drag_end",
            loop = false
        });
        yield return new WaitForSeconds(0.36f);
        hint.gameObject.SetActive(false);
    }

    private IEnumerator WaitForTime()
    {
        time = 0;
        canPlay = true;
        while (time < 25.0f)
        {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        if(!hintPlaying)
        {
            DisableLampsAndColliders();
            yield return new WaitForSeconds(0.3f);
            PlaySequence();
            for (int i = 0; i < correctSequence.Length; i++)
            {
                correctSequence[i].combNum = 0;
            }
            yield return new WaitForSeconds(4.92f);
            EnableLampsAndCollider();
            clicked = 0;
        }
    }

    private IEnumerator FirstSequenceCorutine()
    {
        hintPlaying = true;
        yield return new WaitForSeconds(2f);
        sequenceAnim = animSequence.gameObject.GetComponent<Animator>();
        sequenceAnim.SetTrigger("lamps");
        yield return new WaitForSeconds(4.95f);
        EnableLampsAndCollider();
    }

    public void PlaySequence()
    {
        StartCoroutine(HintSpine());
        // The animator is fetched here so sequenceAnim is set before BeforeHintCorutine triggers
        // restart_lamps on it.
        sequenceAnim = animSequence.gameObject.GetComponent<Animator>();
        sequenceAnim.SetTrigger("lamps");
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // Lamps are matched by collider name against object names, so names must be unique among
        // lamps.
        if (canPlay && hitObject)
        {
            for (int i = 0; i < sequence.Length; i++)
            {
                if (hitObject.collider.name == sequence[i].sequenceObj.transform.name)
                {
                    // Any press on a lamp resets the idle timer.
                    time = 0;
                    sequence[i].sequencePress.gameObject.SetActive(false);
                    clicked++;
                    onTap.InvokeEvents();
                    for (int j = 0; j < correctSequence.Length; j++)
                    {
                        if(hitObject.collider.name == correctSequence[j].obj.transform.name)
                        {
                            // Pressing the same lamp again overwrites its combNum with the newer
                            // press number, because its collider stays enabled.
                            correctSequence[j].combNum = clicked;
                        }
                    }

                    StartCoroutine(WaitForWinCheck());
                }
            }
        }
    }

    /// <summary>
    /// The delay lets the press feedback show before a possible restart. The check is skipped if
    /// canPlay was cleared in the meantime.
    /// </summary>
    private IEnumerator WaitForWinCheck()
    {
        yield return new WaitForSeconds(0.4f);
        if (canPlay) WinCheck();
    }

    /// <summary>
    /// Entry i must have been pressed as press i+1, checked only for the first clicked entries, so
    /// a correct partial order just counts matches. With order A, B, C, pressing A then B gives
    /// combNum 1, 2, 0 and two matches. Pressing A then C leaves B at 0 at position 2, which
    /// restarts the puzzle: press objects reappear and all positions and clicked are cleared.
    /// </summary>
    public void WinCheck()
    {
        int winCheck = 0;
        int i = 0;
        int j = 1;
        while (i < clicked && i < correctSequence.Length)
        {
            if (j == correctSequence[i].combNum)
            {
                winCheck++;
            }
            else
            {
                onRestart.InvokeEvents();
                for (int k = 0; k < sequence.Length; k++)
                {
                    sequence[k].sequencePress.gameObject.SetActive(true);
                }
                for (int k = 0; k < correctSequence.Length; k++)
                {
                    correctSequence[k].combNum = 0;
                }
                clicked = 0;
                break;
            }
            i++;
            j++;
        }

        // Every entry matched in order, so the puzzle locks itself (animation off, press objects
        // hidden, colliders off, canPlay false) before reporting the finish.
        if (winCheck == correctSequence.Length)
        {
            animSequence.SetActive(false);

            for (int i1 = 0; i1 < sequence.Length; i1++)
            {
                sequence[i1].sequencePress.gameObject.SetActive(false);
            }

            for (int i1 = 0; i1 < sequence.Length; i1++)
            {
                sequence[i1].sequenceObj.gameObject.GetComponent<BoxCollider2D>().enabled = false;
            }

            canPlay = false;
            if (GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
            }
        }
    }

    /// <summary>
    /// Sets hintPlaying so BeforeHint ignores requests while the lamps are locked.
    /// </summary>
    void DisableLampsAndColliders()
    {
        hintPlaying = true;
        for (int i = 0; i < sequence.Length; i++)
        {
            sequence[i].sequenceObj.GetComponent<BoxCollider2D>().enabled = false;
            sequence[i].sequencePress.gameObject.SetActive(false);
        }
    }

    void EnableLampsAndCollider()
    {
        hintPlaying = false;
        for (int i = 0; i < sequence.Length; i++)
        {
            sequence[i].sequenceObj.GetComponent<BoxCollider2D>().enabled = true;
            sequence[i].sequencePress.gameObject.SetActive(true);
        }
    }

    public void SpendHintMg()
    {
        HintManager.instance.MgSpendHint();
    }
}
