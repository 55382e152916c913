/*
 * Static helpers for Spine skeletons shown as SkeletonAnimation or SkeletonGraphic. They set or
 * clear slot attachments, switch skins, queue animations on track 0 and seek to a point in an
 * animation. The queueing helpers share one sequence: return 0 on a null component, call
 * Initialize(false) so AnimationState exists, optionally clear track 0 and reset to the setup
 * pose, queue the animations, then call Update(0) so the new pose shows this frame. They return a
 * duration in seconds that callers can wait on. The SkeletonGraphic variants also set the freeze
 * flag one frame later through a coroutine on LevelManager.instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

namespace SELDELOR.Utils
{
    public static class BgSpineHelper
    {
        /// <summary>
        /// Animation name and loop flag, set in the inspector.
        /// </summary>
        [System.Serializable]
        public struct SpineAnimation
        {
            public string animation;
            public bool loop;
        }

        /// <summary>
        /// Slot name and the attachment to put in it; an empty attachment means clear the slot.
        /// </summary>
        [System.Serializable]
        public struct SpineSlotAttachment
        {
            public string slotName;
            public string attachment;
        }

        /// <summary>
        /// A missing slot logs an error and changes nothing. An empty attachment name sets the
        /// slot's attachment to null; otherwise the named attachment is set by slot name. Update(0)
        /// applies the result at once.
        /// </summary>
        public static void BG_SetSlotAttachment(Skeleton skeleton, SpineSlotAttachment slotAttachment, bool setToSetupPose = false)
        {
            Slot slot = skeleton.FindSlot(slotAttachment.slotName);
            
            if (slot == null)
            {
                Debug.LogError("Slot {" + slotAttachment.slotName + "} is null");
                return;
            }

            if (!slotAttachment.attachment.Equals(""))
            {
                skeleton.SetAttachment(slotAttachment.slotName, slotAttachment.attachment);
            }
            else
            {
                slot.Attachment = null;
            }

            if (setToSetupPose)
            { 
                skeleton.SetToSetupPose(); 
            }

            skeleton.Update(0.0f);
        }

        /// <summary>
        /// Same steps as the struct overload, taking the names directly; the default empty
        /// attachment clears the slot.
        /// </summary>
        public static void BG_SetSlotAttachment(Skeleton skeleton, string slotName, string attachment = "", bool setToSetupPose = false)
        {
            Slot slot = skeleton.FindSlot(slotName);

            if (slot == null)
            {
                Debug.LogError("Slot {" + slotName + "} is null");
                return;
            }

            if (!attachment.Equals(""))
            {
                skeleton.SetAttachment(slotName, attachment);
            }
            else
            {
                slot.Attachment = null;
            }

            if (setToSetupPose)
            {
                skeleton.SetToSetupPose();
            }

            skeleton.Update(0.0f);
        }

        /// <summary>
        /// Switches the skin by name on the component's skeleton.
        /// </summary>
        public static void BG_SpineSetSkin(this SkeletonAnimation skeletonAnimation, string skin)
        {
            skeletonAnimation.skeleton.SetSkin(skin);
        }

        public static void BG_SpineSetSkin(this SkeletonGraphic skeletonGraphics, string skin)
        {
            skeletonGraphics.Skeleton.SetSkin(skin);
        }
        

        /// <summary>
        /// Queues the entries in order on track 0, each with the same delay, and returns the sum of
        /// their durations without the delays. Example: durations 1.2 and 0.8 return 2.0.
        /// </summary>
        public static float BG_SpineAddAnimation(this SkeletonAnimation skeletonAnim, SpineAnimation[] animation, bool clearTracks = true, float delay = 0)
        {
            if (skeletonAnim == null)
                return 0;

            skeletonAnim.Initialize(false);

            float d = 0;

            if (clearTracks)
            {
                skeletonAnim.AnimationState.ClearTrack(0);
                skeletonAnim.skeleton.SetToSetupPose();
            }


            for (int i = 0; i < animation.Length; i++)
            {
                // With clearTracks false, these entries queue after whatever is already on track
                // 0.
                d += skeletonAnim.AnimationState.AddAnimation(0, animation[i].animation, animation[i].loop, delay).Animation.Duration;
            }

            skeletonAnim.Update(0f);

            return d;
        }

        /// <summary>
        /// Returns the queued animation's own duration; the delay is not added.
        /// </summary>
        public static float BG_SpineAddAnimation(this SkeletonAnimation skeletonAnim, SpineAnimation animation, bool clearTracks = true, float delay = 0f)
        {
            if (skeletonAnim == null)
                return 0;

            skeletonAnim.Initialize(false);
            float duration = 0;

            if (clearTracks)
            {
                skeletonAnim.AnimationState.ClearTrack(0);
                skeletonAnim.skeleton.SetToSetupPose();
            }

            TrackEntry entry = skeletonAnim.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay);

            float res = duration + entry.Animation.Duration;

            skeletonAnim.Update(0f);

            return res;
        }

        /// <summary>
        /// Same as the single overload, and also subscribes onComplete to the entry's Complete
        /// event; for a looping animation, Complete fires at the end of each loop.
        /// </summary>
        public static float BG_SpineAddAnimation(this SkeletonAnimation skeletonAnim, SpineAnimation animation, Spine.AnimationState.TrackEntryDelegate onComplete, bool clearTracks = true, float delay = 0f)
        {
            if (skeletonAnim == null)
                return 0;

            skeletonAnim.Initialize(false);
            float duration = 0;

            if (clearTracks)
            {
                skeletonAnim.AnimationState.ClearTrack(0);
                skeletonAnim.skeleton.SetToSetupPose();
            }

            TrackEntry entry = skeletonAnim.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay);

            entry.Complete += onComplete;

            float res = duration + entry.Animation.Duration;

            skeletonAnim.Update(0f);
            return res;
        }

        /// <summary>
        /// SkeletonGraphic version of the list queue. It returns the summed durations without the
        /// delays, and the freeze flag changes only on the next frame.
        /// </summary>
        public static float BG_SpineAddAnimation(this SkeletonGraphic graph, SpineAnimation[] animation, bool clearTracks = true, bool freeze = false, float delay = 0f)
        {
            if (graph == null)
                return 0;
            
            graph.Initialize(false);

            BG_FreezeGraphic(graph, freeze);
            float d = 0;

            if (clearTracks)
            {
                graph.AnimationState.ClearTrack(0);
                graph.Skeleton.SetToSetupPose();
            }


            for (int i = 0; i < animation.Length; i++)
            {
                d += graph.AnimationState.AddAnimation(0, animation[i].animation, animation[i].loop, delay).Animation.Duration;
            }

            graph.Update(0f);
            
            return d;
        }

        /// <summary>
        /// Unlike the list overloads, the result includes the delay: duration 1.5 with delay 0.5
        /// returns 2.0. After clearing, an extra Update(0) applies the setup pose before the new
        /// entry is queued.
        /// </summary>
        internal static float BG_SpineAddAnimation(this SkeletonGraphic graph, SpineAnimation animation, bool clearTracks = true, bool freeze = false, float delay = 0f)
        {
            if (graph == null)
                return 0;

            graph.Initialize(false);

            BG_FreezeGraphic(graph, freeze);

            float d = 0;

            if (clearTracks)
            {
                graph.AnimationState.ClearTrack(0);
                graph.Skeleton.SetToSetupPose();
                graph.Update(0f);
            }

            d += graph.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay).Animation.Duration + delay;
            
            graph.Update(0f);

            return d;
        }

        /// <summary>
        /// Same as the previous overload, plus an onComplete subscription on the queued entry.
        /// </summary>
        internal static float BG_SpineAddAnimation(this SkeletonGraphic graph, SpineAnimation animation, Spine.AnimationState.TrackEntryDelegate onComplete, bool clearTracks = true, bool freeze = false, float delay = 0f)
        {
            if (graph == null)
                return 0;

            graph.Initialize(false);

            BG_FreezeGraphic(graph, freeze);

            float d = 0;

            if (clearTracks)
            {
                graph.AnimationState.ClearTrack(0);
                graph.Skeleton.SetToSetupPose();
                graph.Update(0f);
            }

            TrackEntry entry = graph.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay);

            entry.Complete += onComplete;

            d += entry.Animation.Duration + delay;

            graph.Update(0f);

            return d;
        }

        /// <summary>
        /// Takes the name and loop flag directly and returns the duration without the delay.
        /// </summary>
        public static float BG_SpineAddAnimation(this SkeletonGraphic graph, string animation, bool loop, bool clearTracks = true, bool freeze = false, float delay = 0f)
        {
            if (graph == null)
                return 0;

            graph.Initialize(false);

            BG_FreezeGraphic(graph, freeze);

            float d = 0;

            if (clearTracks)
            {
                graph.AnimationState.ClearTrack(0);
                graph.Skeleton.SetToSetupPose();
            }

            d += graph.AnimationState.AddAnimation(0, animation, loop, delay).Animation.Duration;

            graph.Update(0f);

            return d;
        }

        /// <summary>
        /// Initializes first so the state exists before it is returned; a null component gives
        /// null.
        /// </summary>
        public static Spine.AnimationState BG_SpineCurrentAnimationState(SkeletonGraphic graph)
        {
            if (graph == null)
                return null;

            graph.Initialize(false);

            return graph.AnimationState;
        }

        public static Spine.AnimationState BG_SpineCurrentAnimationState(SkeletonAnimation graph)
        {
            if (graph == null)
                return null;

            graph.Initialize(false);

            return graph.AnimationState;
        }

        /// <summary>
        /// Replaces track 0 with the animation and seeks to a fraction of its end time, so percent
        /// runs from 0 to 1: 0.5 on a 2-second animation sets track time 1.0. Freeze defaults to
        /// true, which holds that pose from the next frame.
        /// </summary>
        public static void BG_SetAnimationAtPercent(SkeletonGraphic graph, SpineAnimation animation, float percent, bool freeze = true)
        {
            if (graph == null)
                return;

            graph.Initialize(false);

            BG_FreezeGraphic(graph, freeze);

            TrackEntry entry = graph.AnimationState.SetAnimation(0, animation.animation, animation.loop);

            entry.TrackTime = entry.AnimationEnd * percent;

            graph.Update(0.0f);
        }

        /// <summary>
        /// The flag changes one frame later, so Update(0) calls made after this in the same frame
        /// still run with the old value. Without LevelManager.instance, the flag is left unchanged.
        /// </summary>
        static void BG_FreezeGraphic(SkeletonGraphic graph, bool freeze)
        {
            IEnumerator FreezeNextFrame()
            {
                yield return null;
                graph.freeze = freeze;
            }

            if (LevelManager.instance)
                LevelManager.instance.StartCoroutine(FreezeNextFrame());
        }

        /// <summary>
        /// Same one-frame deferral for SkeletonAnimation: freeze true disables the component
        /// instead of setting a flag.
        /// </summary>
        static void BG_FreezeAnimation(this SkeletonAnimation graph, bool freeze)
        {
            IEnumerator FreezeNextFrame()
            {
                yield return null;
                graph.enabled = !freeze;
            }

            if (LevelManager.instance)
                LevelManager.instance.StartCoroutine(FreezeNextFrame());
        }

        /// <summary>
        /// Seeks the current track 0 entry to 99% of its end time and poses the skeleton. Track 0
        /// must have a current entry.
        /// </summary>
        public static void BG_SkipToLastFrameSpine(SkeletonGraphic spine)
        {
            spine.AnimationState.GetCurrent(0).TrackTime = spine.AnimationState.GetCurrent(0).AnimationEnd * 0.99f;
            spine.Update(0.0f);
        }
    }
}
