/*
 * Static helpers that drive Spine skeletons: they set slot attachments and skins, queue animations
 * on track 0 and seek a track to a fraction of its length. The animation overloads share one
 * sequence: return 0 on a null component, call Initialize(false), optionally schedule a freeze for
 * SkeletonGraphic, optionally clear track 0 and reset to the setup pose, queue with AddAnimation,
 * then Update(0f) so the new state applies without advancing time. Freezing is deferred one frame
 * through a coroutine hosted on InputManager.instance and does nothing when that instance is
 * absent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using System;

namespace EP.Utils
{
    public static class SpineHelper{

		[Serializable]
		public struct SpineSlotAttachment{
			public string slotName;
			public string attachment;
		}

		/// <summary>
		/// The slot is looked up first so a missing name is logged and the method returns before
		/// any change is made.
		/// </summary>
		public static void EP_SetSlotAttachment(Skeleton skeleton, SpineHelper.SpineSlotAttachment slotAttachment, bool setToSetupPose = false)
		{
			Slot slot = skeleton.FindSlot(slotAttachment.slotName);
			
			if (slot == null)
			{
				Debug.LogError("Slot {" + slotAttachment.slotName + "} is null");
				return;
			}
			
			// An empty attachment name clears the slot by setting its attachment to null, while a
			// non-empty one is resolved by name through SetAttachment.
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
				// Resetting to the setup pose after the attachment change puts bones and slots
				// back to their setup values.
				skeleton.SetToSetupPose();
			}

			skeleton.Update(0f);
		}
		
		/// <summary>
		/// Same steps as the struct overload, with the slot and attachment passed as separate
		/// strings; the default empty attachment clears the slot.
		/// </summary>
		public static void EP_SetSlotAttachment(Skeleton skeleton, string slotName, string attachment="", bool setToSetupPose = false)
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

			skeleton.Update(0f);
		}

		public static void EP_SpineSetSkin(this SkeletonAnimation skeletonAnimation, string skin)
		{
			skeletonAnimation.skeleton.SetSkin(skin);
		}

		public static void EP_SpineSetSkin(this SkeletonGraphic skeletonGraphics, string skin)
		{
			skeletonGraphics.Skeleton.SetSkin(skin);
		}

		[Serializable]
		public struct SpineAnimation
		{
			public string animation;
			public bool loop;
		}
		
		/// <summary>
		/// Returns the summed durations of all queued clips, not counting delay; for clips of 1.0s
		/// and 0.5s it returns 1.5.
		/// </summary>
		public static float EP_SpineAddAnimation(this SkeletonAnimation skeletonAnim, SpineAnimation[] animation, bool clearTracks = true, float delay = 0f)
		{
			if (skeletonAnim == null)
			{
				return 0f;
			}
			
			// Initialize(false) does not rebuild an already initialized component, so
			// AnimationState is ready before it is used below.
			skeletonAnim.Initialize(false);
			float delaysum = 0;
			if(clearTracks)
			{
				// Clearing track 0 before the setup pose makes the queued clips start from an
				// empty track rather than after whatever was playing.
				skeletonAnim.AnimationState.ClearTrack(0);
				skeletonAnim.skeleton.SetToSetupPose();
			}

			for(int i = 0; i < animation.Length; i++)
			{
				// Each clip is appended after the previous one on track 0, and each is given the
				// same delay value.
				delaysum += skeletonAnim.AnimationState.AddAnimation(0, animation[i].animation, animation[i].loop, delay).Animation.Duration;
			}

			skeletonAnim.Update(0f);
			
			return delaysum;
			
		}
		
		public static float EP_SpineAddAnimation(this SkeletonAnimation skeletonAnim, SpineAnimation animation, bool clearTracks = true, float delay = 0f)
		{
			if (skeletonAnim == null)
			{
				return 0f;
			}
			skeletonAnim.Initialize(false);
			
			float delaysum = 0;
			if(clearTracks)
			{
				skeletonAnim.AnimationState.ClearTrack(0);
				skeletonAnim.skeleton.SetToSetupPose();
			}

			TrackEntry track = skeletonAnim.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay);
			delaysum += track.Animation.Duration;
			skeletonAnim.Update(0f);
			
			return delaysum;
		}
		
		public static float EP_SpineAddAnimation(this SkeletonAnimation skeletonAnim, SpineAnimation animation, Spine.AnimationState.TrackEntryDelegate onStart, 
			Spine.AnimationState.TrackEntryDelegate onComplete,bool clearTracks = true, float delay = 0f)
		{
			if (skeletonAnim == null)
			{
				return 0f;
			}
			skeletonAnim.Initialize(false);
			
			float delaysum = 0;
			if(clearTracks)
			{
				skeletonAnim.AnimationState.ClearTrack(0);
				skeletonAnim.skeleton.SetToSetupPose();
			}

			TrackEntry track = skeletonAnim.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay);
			// The delegates are attached to this entry only, so they fire for this clip and not
			// for later entries on the track.
			track.Start += onStart;
			track.Complete += onComplete;
			delaysum += track.Animation.Duration;

			
			skeletonAnim.Update(0f);
			
			return delaysum;
		}

		public static float EP_SpineAddAnimation(this SkeletonGraphic graph, SpineAnimation[] animation, bool clearTracks = true, bool freeze = false, float delay = 0f)
		{
			if (graph == null)
			{
				return 0f;
			}
			graph.Initialize(false);
			// The freeze takes effect a frame later, after this method has already queued and
			// updated the animations.
			EP_FreezeGraphic(graph, freeze);
			
			float delaysum = 0;
			if(clearTracks)
			{
				graph.AnimationState.ClearTrack(0);
				graph.Skeleton.SetToSetupPose();
			}
			
			for(int i = 0; i < animation.Length; i++)
			{
				delaysum += graph.AnimationState.AddAnimation(0, animation[i].animation, animation[i].loop, delay).Animation.Duration;
			}
			
			graph.Update(0f);
			
			return delaysum;
			
		}
		
		public static float EP_SpineAddAnimation(this SkeletonGraphic graph, SpineAnimation animation, Spine.AnimationState.TrackEntryDelegate onStart, 
			Spine.AnimationState.TrackEntryDelegate onComplete, bool clearTracks = true, bool freeze = false, float delay = 0f)
		{
			if (graph == null)
			{
				return 0f;
			}
			graph.Initialize(false);
			EP_FreezeGraphic(graph, freeze);
			
			float delaysum = 0;
			if(clearTracks)
			{
				graph.AnimationState.ClearTrack(0);
				graph.Skeleton.SetToSetupPose();
				// This overload also applies the setup pose at once with an Update(0f) before it
				// queues the clip.
				graph.Update(0f);
			}
			
			TrackEntry track = graph.AnimationState.AddAnimation(0, animation.animation, animation.loop, delay);
			track.Start += onStart;
			track.Complete += onComplete;
			// Unlike the other overloads, the result includes delay; a 2s clip with a 0.5s delay
			// returns 2.5.
			delaysum += (track.Animation.Duration + delay);
			
			graph.Update(0f);
			
			return delaysum;
			
		}

		public static float EP_SpineAddAnimation(this SkeletonGraphic graph, string animation, bool loop, bool clearTracks = true, bool freeze = false, float delay = 0f)
		{
			if (graph == null)
			{
				return 0f;
			}
			graph.Initialize(false);
			EP_FreezeGraphic(graph, freeze);
			
			float delaysum = 0;
			if(clearTracks)
			{
				graph.AnimationState.ClearTrack(0);
				graph.Skeleton.SetToSetupPose();
			}

			delaysum += graph.AnimationState.AddAnimation(0, animation, loop, delay).Animation.Duration;
			
			graph.Update(0f);
			
			return delaysum;
		}

		public static Spine.AnimationState EP_SpineCurrentAnimationState(SkeletonGraphic graph)
		{
			if (graph == null)
			{
				return null;
			}
			// Initializing first ensures the returned AnimationState exists even if the component
			// has not yet run its own setup.
			graph.Initialize(false);
			return graph.AnimationState;
		}
		
		public static Spine.AnimationState EP_SpineCurrentAnimationState(SkeletonAnimation graph)
		{
			if (graph == null)
			{
				return null;
			}
			graph.Initialize(false);
			return graph.AnimationState;
		}
        
		public static void EP_SetAnimationAtPercent(SkeletonGraphic graph, SpineAnimation animation, float percent, bool freeze = true)
		{
			if (graph == null)
			{
				return;
			}
			graph.Initialize(false);
			EP_FreezeGraphic(graph, freeze);
			
			// SetAnimation replaces the current entry on track 0 instead of queueing behind it.
			TrackEntry e = graph.AnimationState.SetAnimation(0, animation.animation, animation.loop);
			// The track time is a fraction of AnimationEnd; with an end of 2s and percent 0.25 it
			// becomes 0.5s.
			e.TrackTime = e.AnimationEnd * percent;

			graph.Update(0f);
		}
		
		private static void EP_FreezeGraphic(SkeletonGraphic graph, bool freeze)
		{
			if (InputManager.instance)
			{
				InputManager.instance.StartCoroutine(Freeze(graph, freeze));
			}
		}

		private static void EP_FreezeAnimation(this SkeletonAnimation graph, bool freeze)
		{
			if (InputManager.instance)
			{
				InputManager.instance.StartCoroutine(Freeze(graph, freeze));
			}
		}

		private static IEnumerator Freeze(SkeletonGraphic graph, bool freeze)
		{
			// Waiting one frame lets the component run a frame in its current state before the
			// freeze value is applied.
			yield return null;
			
			graph.freeze = freeze;
		}
		
		private static IEnumerator Freeze(SkeletonAnimation graph, bool freeze)
		{
			yield return null;
			// A SkeletonAnimation is frozen by disabling the component, so freeze true sets
			// enabled to false.
			graph.enabled = !freeze;
		}

		public static void EP_SkipToLastFrameSpine(SkeletonGraphic spine)
		{
			// Moves the current entry on track 0 to 99% of its AnimationEnd, so a 2s clip jumps to
			// 1.98s.
			spine.AnimationState.GetCurrent(0).TrackTime = spine.AnimationState.GetCurrent(0).AnimationEnd * 0.99f;
			spine.Update(0f);
		}
    }
}
