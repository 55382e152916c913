/*
 * Runs a tap-to-jump minigame in which the ghost jumps between two limit transforms while spikes
 * slide toward an end point one at a time, in list order. The restart button resets the ghost, the
 * spikes and the score. After one second it marks the ghost alive and starts the spike chain. Each
 * spike move lasts 1.9 seconds, and the index advances only if the ghost is still alive. The alive
 * flag and the score live on the Bg_Ghost and Bg_Ghost_Limit singletons. WinCheck ends the
 * minigame once the score passes 14.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EP.Utils.Events;
using DG.Tweening;
using UnityEngine;

public class BG_Tap_And_Jump : MiniGameInputController
{
   /// <summary>
   /// Assigned in Awake, so this points at whichever instance woke most recently.
   /// </summary>
   public static BG_Tap_And_Jump instance;

   [SerializeField] private GameObject ghost, jumpButton, press, pressed;
   public List<GameObject> spikes;
   public Transform endSpikes;
   public Transform ghostUpLimit, ghostDownLimit;
   public GameObject restartButton;
   /// <summary>
   /// Keeps the running spike coroutine so SpikesMove can stop it before starting another, which
   /// keeps a single chain running.
   /// </summary>
   public IEnumerator moveSpikes;
   public GameObject animStart;
   public Animator skyAnim;
   public GameObject hintObj;

   /// <summary>
   /// Index into spikes of the spike being moved; reset to 0 on enable and on restart.
   /// </summary>
   public int spikeIndex;
   
   public BgEventSystem onTap;
   public BgEventSystem onStart;
   public BgEventSystem onLost;

   public bool canPlay;

   public Sequence mySequence;

   private void Awake()
   {
      instance = this;
   }


   /// <summary>
   /// Every enable resets the colliders, rotation, index, score and spike positions, so each
   /// showing of the minigame starts from the same state.
   /// </summary>
   public override void OnEnable()
   {
      base.OnEnable();
      animStart.gameObject.SetActive(true);
      jumpButton.GetComponent<Collider2D>().enabled = true;
      restartButton.GetComponent<Collider2D>().enabled = true;
      ghost.transform.DORotate(new Vector3(0, 0, 0), 0.2f);
      spikeIndex = 0;
      Bg_Ghost_Limit.instance.RestartScore();
      for (int i = 0; i < spikes.Count; i++)
      {
         spikes[i].transform.localPosition = new Vector3(3.75f,0.555f,0f);
      }
   }

   public override void Pressed(Vector3 position, RaycastHit2D hitObject)
   {
      base.Pressed(position, hitObject);
      // Buttons are matched by name, not by reference, and a jump is accepted only while the ghost
      // is alive.
      if (hitObject.transform.name == jumpButton.transform.name && Bg_Ghost.instance.alive)
      {
         onTap.InvokeEvents();
         Jump();
         StartCoroutine(PressCorutine());
      }

      if (hitObject.transform.name == restartButton.transform.name)
      {
         onStart.InvokeEvents();
         animStart.gameObject.SetActive(false);
         skyAnim.SetTrigger("sky");
         RestartMg();
      }
      
   }
   
   
   private void Jump()
   {
      StartCoroutine(JumpCorutine());
   }

   private IEnumerator PressCorutine()
   {
      press.SetActive(false);
      pressed.SetActive(true);
      yield return new WaitForSeconds(1.2f);
      press.SetActive(true);
      pressed.SetActive(false);

   }
   
   
   /// <summary>
   /// The jump collider stays off for the whole 1.2 s cycle, which blocks a second jump mid-air;
   /// each 0.6 s wait outlasts its 0.5 s tween, so the rise ends before the fall starts.
   /// </summary>
   private IEnumerator JumpCorutine()
   {
    
      jumpButton.GetComponent<Collider2D>().enabled = false;
      ghost.transform.DOMoveY(ghostUpLimit.position.y,0.5f).SetEase(Ease.Linear);
      yield return new WaitForSeconds(0.6f);
      ghost.transform.DOMoveY(ghostDownLimit.position.y,0.5f).SetEase(Ease.Linear);
      yield return new WaitForSeconds(0.6f);
      jumpButton.GetComponent<Collider2D>().enabled = true;

   }

   public void SpikesMove()
   {
      // The chain ends only when the index exceeds the count; at exactly Count the coroutine still
      // waits 1.9 s without moving a spike, then increments past Count.
      if (spikeIndex>spikes.Count)
         return;
      
      if (moveSpikes != null)
         StopCoroutine(moveSpikes);

      moveSpikes = null;
      
      moveSpikes = SpikesMoveCorutine();
      StartCoroutine(moveSpikes);
      
   }
   
   
   public IEnumerator SpikesMoveCorutine()
   {
      // After a loss this pauses the chain until RestartCorutine sets alive back to true.
      yield return new WaitUntil(() => Bg_Ghost.instance.alive);
      
      mySequence = DOTween.Sequence();
      if (spikeIndex < spikes.Count)
      {
         mySequence.Append(spikes[spikeIndex].transform.DOMoveX(endSpikes.position.x,1.9f).SetEase(Ease.Linear));
      }
      
      // Matches the 1.9 s tween, so the next spike starts only when this one arrives.
      yield return new WaitForSeconds(1.9f);
      
      if (Bg_Ghost.instance.alive)
      {
         spikeIndex += 1;
         SpikesMove();
      }
   }
   
   private void RestartMg()
   {
      // Inputs stay off for the one-second reset and are re-enabled in RestartCorutine.
      InputManager.instance.DisableInputs();
      ghost.transform.DORotate(new Vector3(0, 0, 0), 0.5f);
      ghost.transform.DOMoveY(ghostDownLimit.position.y,0.5f).SetEase(Ease.Linear);
      spikeIndex = 0;
      Bg_Ghost_Limit.instance.RestartScore();
      for (int i = 0; i < spikes.Count; i++)
      {
         spikes[i].transform.localPosition = new Vector3(3.75f,0.555f,0f);
      }
      StartCoroutine(RestartCorutine());
   }
   
   private IEnumerator RestartCorutine()
   {
      yield return new WaitForSeconds(1f);
      // Setting alive also releases any SpikesMoveCorutine waiting at its WaitUntil.
      Bg_Ghost.instance.alive = true;
      restartButton.GetComponent<Collider2D>().enabled = false;
      InputManager.instance.EnableInputs();
      SpikesMove();
      
   }

   public void WinCheck()
   {
      // The comparison is strict, so a score of 15 is the first that wins.
      if (Bg_Ghost_Limit.instance.score>14)
      {
         animStart.gameObject.SetActive(false);
         jumpButton.gameObject.SetActive(false);
         restartButton.gameObject.SetActive(false);
         Debug.Log("<color=cyan> GOTOV MG </color>");
         MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
      }
        
   }

   public void MgHint()
   {
      Debug.Log("<color=cyan> Hint </color>");
      HintManager.instance.MgSpendHint();
      HintHandController.instance.ShowPointerClickOnPosition(hintObj);
   }
   
   
}
