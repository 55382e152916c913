/*
 * Relays each animation event from this object's Spine SkeletonAnimation to ReactionController as
 * a reaction with the event's name. Start subscribes to the skeleton's state. Each event records
 * its name once in reactionId and starts a coroutine that invokes the reaction after a zero-second
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class BgSpineSkeletonEvents : MonoBehaviour
{
	[ReadOnly]
	public List<string> reactionId;

	public void Start()
	{
		if (GetComponent<SkeletonAnimation>() != null)
		{
			GetComponent<SkeletonAnimation>().state.Event += State_Event;
		}
	}

	void State_Event(TrackEntry trackEntry, Spine.Event e)
	{
		if (!reactionId.Contains(e.Data.Name))
		{
			reactionId.Add(e.Data.Name);
		}

		InvokeSoundEvent(e.Data.Name);
	}

	public void InvokeSoundEvent(string reaction)
	{
		StartCoroutine(InvokeDelayed(reaction));
	}

	IEnumerator InvokeDelayed(string reaction)
	{
		yield return new WaitForSeconds(0f);
		if (reactionId != null)
		{
			ReactionController.instance.InvokeReaction(reaction, ReactionObject.CompletionType.Normal);
		}
	}
}
