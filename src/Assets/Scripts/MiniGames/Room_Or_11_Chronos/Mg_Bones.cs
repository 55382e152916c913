/*
 * Runs a bone-placing minigame. Clicking a bone that is not yet done enlarges it, then tweens it
 * onto its target over one second. The moving bone is then swapped for a placed version, and a win
 * check runs. The win check finishes the minigame once every bone is done and its start object is
 * hidden. A hint zooms the camera to the first unplaced bone and shows a pointer there. The next
 * matching click then moves the camera to that bone again with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EP.Utils.Events;
using UnityEngine;

// BONES
public class Mg_Bones : MiniGameInputController
{
    public List<Bones> bones;
    public BgEventSystem onBoneClick;
    public BgEventSystem endBoneMove;
    [HideInInspector]
    public int bonesCollected;
    private bool zoom;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        for (int i = 0; i < bones.Count; i++)
        {
            // Bones are matched by the name of the hit object. Every not-done bone whose start
            // object has that name reacts.
            if (hitObject && hitObject.transform.name == bones[i].boneStart.transform.name && bones[i].done == false)
            {
                if (zoom)
                {
                    CameraMoveController.instance.MoveCameraToPosition(bones[i].boneStart.transform.position,false);
                    zoom = false;
                }
                onBoneClick.InvokeEvents();
                // Bones is a struct, so the list holds a copy. The flag is set on a local and
                // written back to the list.
                Bones bone = bones[i];
                bone.done = true;
                bones[i] = bone;
                bones[i].boneStart.GetComponent<SpriteRenderer>().sortingOrder = 10;
                // Doubles the x scale while keeping its sign, and sets y and z to 2, over 0.5 s.
                // MoveBone waits out this time first.
                bones[i].boneStart.transform.DOScale(new Vector3(2 * bones[i].boneStart.transform.localScale.x,2,2),0.5f).SetEase(Ease.Linear);
                StartCoroutine(MoveBone(i));
            }
        }
    }

    private IEnumerator MoveBone(int i)
    {
        yield return new WaitForSeconds(0.5f);
        bones[i].boneStart.transform.DOScale(bones[i].boneEnd.transform.localScale,1f).SetEase(Ease.Linear);
        bones[i].boneStart.transform.DOMove(bones[i].boneEnd.transform.position,1f).SetEase(Ease.Linear);
        bones[i].boneStart.transform.DORotate(new Vector3(0, 0, bones[i].boneEnd.transform.localEulerAngles.z), 1f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(1f);
        endBoneMove.InvokeEvents();
        bones[i].boneStart.SetActive(false);
        bones[i].bonePlaced.SetActive(true);
        WinCheck();
    }

    private void WinCheck()
    {
      // Recounted from zero on every call. A bone counts only after it is done and its start
      // object has been hidden at the end of MoveBone.
      bonesCollected = 0;
      for (int i = 0; i < bones.Count; i++)
      {
          if (bones[i].done && !bones[i].boneStart.activeSelf)
          {
              bonesCollected+=1;
          }
      }

      if (bonesCollected == bones.Count)
      {
          Debug.Log("<color=cyan> Gotov Mg </color>");
          MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
      }
    }

    public void HintMg()
    {
      for (int i = 0; i < bones.Count; i++)
      {
          // Hints at the first bone in list order that is not done. The zoom flag makes the next
          // click on a matching bone call the camera mover again with false.
          if (!bones[i].done)
          {
              zoom = true;
              CameraMoveController.instance.MoveCameraToPosition(bones[i].boneStart.transform.position,true);
              HintManager.instance.MgSpendHint();
              HintHandController.instance.ShowPointerClickOnPosition(bones[i].boneStart, false, false);
              return;
          }
      }
    }

    /// <summary>
    /// done becomes true at click time, before the move finishes.
    /// </summary>
    [Serializable]
    public struct Bones
    {
        public GameObject boneStart, boneEnd, bonePlaced;
        public bool done;
    }
}
