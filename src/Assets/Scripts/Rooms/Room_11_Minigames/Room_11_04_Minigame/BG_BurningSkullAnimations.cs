/*
 * Drives the skull's Spine animations through two repeating cycles: a protected cycle that Start
 * begins and an unprotected cycle that SkullIdle begins. RemoveBubble stops the protected cycle,
 * plays the bubble vanish and after 2.6 seconds switches to the unprotected cycle. FlameOut stops
 * that cycle and plays the non-looping flames-out animation. Each cycle is one coroutine that
 * restarts itself and stores the new enumerator in its field, so StopCoroutine on that field
 * reaches the pass that is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using EP.Utils;

public class BG_BurningSkullAnimations : MonoBehaviour
{
    public SkeletonAnimation skull;

    /// <summary>
    /// Enumerators of the running protected and unprotected cycles, kept so they can be stopped.
    /// </summary>
    IEnumerator protectedIdle,idle;
    public BgEventSystem skullLaugh;
    public BgEventSystem skullBubbleVanish;

    void Start()
    {
        ProtectedIdle();
    }


    public void ProtectedIdle()
    {
        // Stopping first keeps a second call from running two protected cycles at once.
        if (protectedIdle != null)
        {
            StopCoroutine(protectedIdle);
        }

        protectedIdle = null;

        protectedIdle = ProtectedIdleCorutine();
        StartCoroutine(protectedIdle);
    }

    IEnumerator ProtectedIdleCorutine()
    {
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_idle_protected", loop = true},true,0
            );
        // One pass lasts 5 + 2.4 + 5 + 2.6 = 15 seconds, and the laugh event fires as the laugh
        // animation starts.
        yield return new WaitForSeconds(5f);
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_laugh_protected", loop = true},true,0
        );
        skullLaugh.InvokeEvents();
        yield return new WaitForSeconds(2.4f);
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_idle_protected", loop = true},true,0
        );
        yield return new WaitForSeconds(5f);
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_idle2_protected", loop = true},true,0
        );
        yield return new WaitForSeconds(2.6f);
        // The new pass replaces the field before this one ends, so later StopCoroutine calls reach
        // the live pass.
        protectedIdle =ProtectedIdleCorutine();
        StartCoroutine(protectedIdle);
    }

    public void RemoveBubble()
    {
        if (protectedIdle!=null)
        {
            StopCoroutine(protectedIdle);
        }
        StartCoroutine(RemoveBubbleCorutine());
    }

    IEnumerator RemoveBubbleCorutine()
    {
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_bubble_vanish", loop = true},true,0
        );
        skullBubbleVanish.InvokeEvents();
        yield return new WaitForSeconds(2.6f);
        SkullIdle();
    }
    
    public void SkullIdle()
    {
        // Both cycles are stopped before the unprotected one starts, so only one of them drives
        // the skull.
        if (protectedIdle!=null)
        {
            StopCoroutine(protectedIdle);
        }

        if (idle != null)
        {
            StopCoroutine(idle);
        }

        idle = null;
        
        idle = IdleCorutine();
        StartCoroutine(idle);

    }

    IEnumerator IdleCorutine()
    {
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_idle", loop = true},true,0
        );
        yield return new WaitForSeconds(5f);
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_laugh", loop = true},true,0
        );
        skullLaugh.InvokeEvents();
        yield return new WaitForSeconds(2.4f);
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_idle", loop = true},true,0
        );
        yield return new WaitForSeconds(5f);
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_idle2", loop = true},true,0
        );
        yield return new WaitForSeconds(2.6f);
        idle =IdleCorutine();
        StartCoroutine(idle);
    }

    public void FlameOut()
    {
        if (idle!=null)
        {
            StopCoroutine(idle);
            
        }
        
        SpineHelper.EP_SpineAddAnimation(
            skull,
            new SpineHelper.SpineAnimation() {animation = "skull_flames_out", loop = false},true,0
        );
    }
}
