/*
 * Drives a Spine-animated character through idle, yawn, click-reaction, walk and get-in-bed
 * sequences, each run as a coroutine stored in a field so a later sequence can stop it. The yawn
 * coroutine restarts itself each cycle, so once started the character yawns every ten seconds
 * until PCNegativReaction, PcInBed, PcWalk or PcWalkLastLvl stops it; the reaction and walk
 * sequences restart it when they finish. The animating flag blocks new click reactions while one
 * plays. Spine events named footstep and footstep2 are turned into footstep sounds.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using EP.Utils;

public class BG_PC_Helper : MiniGameInputController
{

    IEnumerator yawn;

    IEnumerator inBed;

    IEnumerator walk;

    /// <summary>
    /// When false, Start adds the collider and begins yawning at once; when true, both wait until
    /// PCYawn is called.
    /// </summary>
    public bool notStandardPosition;

    IEnumerator reaction;

    [SerializeField] Transform endMove;
    [SerializeField] Transform lastLvlEndMove;

    /// <summary>
    /// Set on a click and cleared at the end of the reaction coroutine, so presses during the
    /// reaction are ignored.
    /// </summary>
    [ReadOnly] public bool animating = false;

    public Spine.Unity.SkeletonAnimation characterCover;

    Spine.Unity.SkeletonAnimation character;

    void Start()
    {
        character = GetComponent<Spine.Unity.SkeletonAnimation>();
        // Subscribed here because character is still null during the first OnEnable, which runs
        // before Start.
        character.state.Event += State_Event;
        animating = false;

        if (notStandardPosition == false)
        {
            gameObject.AddComponent<BoxCollider2D>();
            PCYawn();
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if(animating == true) { return; }
        // Matches by transform name, so any hit object with the same name as this one also
        // triggers the reaction.
        if (hitObject.transform.name == transform.name)
        {
            animating = true;
            Debug.Log("<color=cyan> Karakter </color>");
            PCNegativReaction();
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        if (character != null)
            character.state.Event += State_Event;
        SkinMnager.Instance.SetGameplaySkin(GetComponent<Spine.Unity.SkeletonAnimation>().Skeleton);
    }

    public override void OnDisable()
    {
        base.OnDisable();


        // Pairs with the subscription made in Start or OnEnable so the handler is not left on the
        // skeleton state while the object is disabled.
        character.state.Event -= State_Event;
    }

    void State_Event(Spine.TrackEntry trackEntry, Spine.Event e)
    {


        if (e.Data.Name == "footstep")
        {
            SoundManager.instance.FadeInSound(SoundItem.pc_footstep_1, 0.2f, 1f);
        }
        if (e.Data.Name == "footstep2")
        {
            SoundManager.instance.FadeInSound(SoundItem.pc_footstep_2, 0.2f, 1f);
        }

    }

    public void PCNegativReaction()
    {
        // Stops the idle yawn loop and any walk so their animations do not play over the click
        // reaction.
        if (yawn != null)
        {
            StopCoroutine(yawn);
        }
        yawn = null;

        if (walk != null)
        {
            StopCoroutine(walk);
        }
        walk = null;

        reaction = PcNegativeReaction();
        StartCoroutine(reaction);
    }

    IEnumerator PcNegativeReaction()
    {
        yield return null;

        SoundManager.instance.PlaySound(SoundItem.pc_click);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_click", loop = false });
        SoundManager.instance.PlaySound(SoundItem.pc_click, false);

        // Holds for 0.86 s while pc_click plays, then counts the interaction toward achievements,
        // returns to looping idle, re-allows clicks and restarts the yawn loop.
        yield return new WaitForSeconds(0.860f);

        SELDELOR.Achievements.AchievementsManager.Instance.CompleteActions(SELDELOR.Achievements.AchievementsManager.AchievementType.CharacterInteraction, 1);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_idle", loop = true });
        animating = false;
        yawn = PcYawnCorutine();
        StartCoroutine(yawn);
    }

    public void PCYawn()
    {
        // For a non-standard position the collider and clickability are set up here rather than in
        // Start.
        if (notStandardPosition == true)
        {
            animating = false;
            gameObject.AddComponent<BoxCollider2D>();
        }
        yawn = PcYawnCorutine();
        StartCoroutine(yawn);
    }

    IEnumerator PcYawnCorutine()
    {
        // Each cycle waits 10 s, plays pc_yawn with its sound, waits 3.333 s, returns to looping
        // idle, then stores a fresh copy of this coroutine in yawn so the stop calls elsewhere
        // reach the current instance.
        yield return new WaitForSeconds(10f);

        SoundManager.instance.PlaySound(SoundItem.pc_yawn);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_yawn", loop = false });
        SoundManager.instance.PlaySound(SoundItem.pc_yawn, false);

        yield return new WaitForSeconds(3.333f);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_idle", loop = true });

        yawn = PcYawnCorutine();
        StartCoroutine(yawn);
    }

    public void PcInBed()
    {
        // Disabling the collider means the character can no longer be clicked once in bed.
        if (gameObject.GetComponent<Collider2D>())
        {
            gameObject.GetComponent<Collider2D>().enabled = false;
        }

        // Clearing the Spine state makes the bed animation start immediately instead of being
        // queued after idle or yawn.
        GetComponent<Spine.Unity.SkeletonAnimation>().ClearState();

        if (yawn != null)
        {
            StopCoroutine(yawn);
        }
        yawn = null;

        if (walk != null)
        {
            StopCoroutine(walk);
        }
        walk = null;

        SoundManager.instance.PlaySnoring();
        inBed = PcInBedCorutine();
        StartCoroutine(inBed);
    }

    IEnumerator PcInBedCorutine()
    {
        yield return new WaitForSeconds(0.01f);
        SoundManager.instance.PlaySound(SoundItem.pc_bed);
        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_get_in_bed", loop = false });
        // Getting in bed ends play for the level: the gameplay menu closes and the level timer is
        // stopped.
        UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
        Bg_GameplayTimer.instance.StopTimer();
    }

    public void PcWalk(float walkTime)
    {
        // Clears animation state before the walk so pc_walk is not queued behind whatever was
        // playing.
        GetComponent<Spine.Unity.SkeletonAnimation>().ClearState();

        if (yawn != null)
        {
            StopCoroutine(yawn);
        }
        yawn = null;

        walk = PcWalkCorutine(walkTime);
        StartCoroutine(walk);
    }

    IEnumerator PcWalkCorutine(float walkTime)
    {
        yield return new WaitForSeconds(0.01f);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_walk", loop = true });

        // Only X is tweened, linearly over walkTime; the wait below matches that duration, so idle
        // and the yawn loop resume as the walk ends.
        transform.DOMoveX(endMove.position.x, walkTime).SetEase(Ease.Linear);

        yield return new WaitForSeconds(walkTime);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_idle", loop = false });

        yawn = PcYawnCorutine();
        StartCoroutine(yawn);
    }

    public void PcWalkLastLvl(float walkTime)
    {
        GetComponent<Spine.Unity.SkeletonAnimation>().ClearState();

        if (yawn != null)
        {
            StopCoroutine(yawn);
        }
        yawn = null;

        walk = PcWalkLastLvlCorutine(walkTime);
        StartCoroutine(walk);
    }

    IEnumerator PcWalkLastLvlCorutine(float walkTime)
    {
        yield return new WaitForSeconds(0.01f);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_walk", loop = true });

        // Unlike the regular walk, this one moves on both axes toward lastLvlEndMove, using two
        // separate tweens of equal length.
        transform.DOMoveX(lastLvlEndMove.position.x, walkTime).SetEase(Ease.Linear);
        transform.DOMoveY(lastLvlEndMove.position.y, walkTime).SetEase(Ease.Linear);

        yield return new WaitForSeconds(walkTime);

        GetComponent<Spine.Unity.SkeletonAnimation>().EP_SpineAddAnimation(new EP.Utils.SpineHelper.SpineAnimation() { animation = "pc_idle", loop = false });

        yawn = PcYawnCorutine();
        StartCoroutine(yawn);
    }

    public void SetOrderInLayer(int orderInLayer)
    {
        GetComponent<MeshRenderer>().sortingOrder = orderInLayer;
    }

    public void RotateScaleX()
    {
        // Negating X scale mirrors the character horizontally; a second call restores the original
        // facing.
        Vector3 currentScale = transform.localScale;
        transform.localScale = new Vector3(-currentScale.x, currentScale.y, currentScale.z);
    }
}
