/*
 * Drives a UI ghost that drifts across the screen and multiplies when clicked. MoveGhost restarts
 * one endless coroutine that sends the RectTransform to the opposite horizontal limit from
 * Bg_Troubles.instance, at a random height, and picks a new target on arrival. GhostClick clones
 * the whole object while ghostNum is below maxGhostNum and sets the clone moving. It plays the
 * angry click animation on both ghosts until GhostAnim switches them to a looping idle.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;


public class BgGhostTrouble : MonoBehaviour
{
    Coroutine moveGhost;
    public SkeletonGraphic ghost;
    public ParticleSystem ghostParticle;

    GameObject newGhost;
    public void MoveGhost(int speed)
    {
        // Stopping the old coroutine keeps two loops from writing anchoredPosition at once.
        if (moveGhost != null)
        {
            StopCoroutine(moveGhost);
        }
        moveGhost = null;
        moveGhost = StartCoroutine(MoveGhostCo(speed));
    }

    IEnumerator MoveGhostCo(int speed)
    {
        float durationMove = 0;
        Vector2 startPos = Vector2.zero;
        Vector2 endPos = Vector2.zero;

        float time = 0;


        bool positionReached = true;
        while (true)
        {

            if (positionReached)
            {
                positionReached = false;

                time = 0;
                startPos = gameObject.GetComponent<RectTransform>().anchoredPosition;

                // A ghost left of x 0 heads to rightLimit, otherwise to leftLimit; x exactly 0
                // goes to leftLimit.
                if (startPos.x < 0)
                {
                    endPos = new Vector2(Bg_Troubles.instance.rightLimit, Random.Range(Bg_Troubles.instance.bottomLimit, Bg_Troubles.instance.topLimit));

                }
                else
                {
                    endPos = new Vector2(Bg_Troubles.instance.leftLimit, Random.Range(Bg_Troubles.instance.bottomLimit, Bg_Troubles.instance.topLimit));

                }

                // The distance sets the travel time, which is distance / speed seconds: 800 units
                // at speed 400 take 2 s.
                durationMove = Vector3.Distance(startPos, endPos);
            }

            time += Time.deltaTime;

            if (time >= (durationMove / speed))
            {
                positionReached = true;

            }

            // Vector2.Lerp clamps t at 1, so the frame that overshoots lands exactly on endPos.
            gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startPos, endPos, time / (durationMove / speed));

            yield return null;

        }

    }

    public void GhostClick()
    {
        if (Bg_Troubles.instance.ghostNum < Bg_Troubles.instance.maxGhostNum)
        {

            SoundManager.instance.PlaySound(SoundItem.ghost_spook);
            ghost.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "ghost_idle_angry_click", false);
            SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.MonsterInteraction);

            Debug.Log("<color=cyan> GhostClick </color>");

            // Instantiate does not copy running coroutines, so the clone needs its own MoveGhost
            // call below.
            newGhost = Instantiate(gameObject, transform.position, Quaternion.identity);


            Debug.Log("<color=cyan> GhostClick </color>");

            Bg_Troubles.instance.ghostNum += 1;
            Debug.Log("<color=cyan> GhostClick </color>");

            newGhost.GetComponent<RectTransform>().SetParent(Bg_Troubles.instance.ghostsParent.transform);

            // SetParent keeps the world transform by default, which can change local scale under
            // the new parent; resetting to one undoes that.
            newGhost.GetComponent<RectTransform>().localScale = Vector3.one;
            // Integer Random.Range excludes its max, so the speed is 200 to 399.
            newGhost.GetComponent<BgGhostTrouble>().MoveGhost(Random.Range(200, 400));
            newGhost.GetComponent<BgGhostTrouble>().ghost.GetComponent<SkeletonGraphic>().AnimationState.
                    SetAnimation(0, "ghost_idle_angry_click", false);

            StartCoroutine(GhostAnim(newGhost));

        }

    }

    IEnumerator GhostAnim(GameObject newGhost)
    {
        yield return new WaitForSeconds(1.2f);
        ghost.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "ghost_idle_angry", true);
        newGhost.GetComponent<BgGhostTrouble>().ghost.GetComponent<SkeletonGraphic>().AnimationState.
                    SetAnimation(0, "ghost_idle_angry", true);
    }


}
