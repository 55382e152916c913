/*
 * Checks the order in which three vinyls go onto the gramophone. Each Sequence entry holds an
 * expected combNum and the one actually given, and 0 means not yet given. WinCheck resets the
 * whole game on any given value that doesn't match, and finishes once three entries match. State
 * is shared with Bg_Vinyls_Collider: its dropped counter chooses which vinyl the hint points at,
 * and RestartMg resets that counter.
 */
using EP.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class Bg_Vinyls_Sequence : MiniGameInputController
{
	public static Bg_Vinyls_Sequence instance;

	public bool canPlay;

	public Sequence[] sequence;

    public GameObject dropHint;

	public BgEventSystem onTap;

	[Serializable]
	public struct Sequence 
	{
		public GameObject sequenceObj;
		public bool dropped;
		/// <summary>
		/// correctCombNum is the expected value and combNum the value given. A combNum of 0 means
		/// unset, and WinCheck skips such entries.
		/// </summary>
		public int correctCombNum; 
		public int combNum;

		public bool done;

		[HideInInspector]
		public bool isActive;
	}

	public int winCheck;

	public IEnumerator hint;

    void Awake()
    {
		instance = this;
    }

	public void WinCheck()
	{
		int correctCount=0;

		for (int i = 0; i < sequence.Length; i++)
		{
			if (sequence[i].combNum!=0)
			{
				if (sequence[i].correctCombNum==sequence[i].combNum)
				{
					if (sequence[i].combNum!=0)
					{
						correctCount++;
					}
				}
				else
				{
					// RestartMg zeroes every combNum, so the entries after this one are skipped
					// for the rest of the loop.
					RestartMg();
				}
			}
		}

		// The target is a fixed 3, whatever the length of sequence.
		if (correctCount==3)
		{
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
		}
	}

	/// <summary>
	/// Clears combNum and done on every entry and sets the collider's dropped count back to 0, so
	/// ShowHint starts again from the first vinyl. It then sends the undo reaction and plays the
	/// empty gramophone animation.
	/// </summary>
	void RestartMg()
	{
		for (int i = 0; i < sequence.Length; i++)
		{
			sequence[i].combNum = 0;
			sequence[i].done = false;
			
		}
		
		Bg_Vinyls_Collider.instance.dropped = 0;

		ReactionController.instance.InvokeReaction("restartMg_07_01", ReactionObject.CompletionType.Undone);

		Bg_Vinyls_Collider.instance.vinyl.GetComponent<SkeletonAnimation>().EP_SpineAddAnimation(new SpineHelper.SpineAnimation { animation = "gramophone_empty", loop = false });
	}

	public void CheckHint()
	{
		// Only every second call goes on. For example, calls that make winCheck 1 or 3 return
		// here, and calls that make it 2 or 4 proceed.
		winCheck++;

		if (winCheck % 2 != 0)
		{
			return;
		}


		int numberOfsteps=0;
		int indexStep=0;

        for (int i = 0; i < sequence.Length; i++)
        {
            if (sequence[i].correctCombNum == sequence[i].combNum)
            {
                numberOfsteps++;
            }
        
        }

        for (int i = 0; i < sequence.Length; i++)
        {
            if (sequence[i].done)
            {
				indexStep++;
            }
        }

		// Progress counts as consistent when the number of matching entries equals the number
		// marked done. If not, the game is reset. The extra increment makes the recursive call
		// land on an even count, so it doesn't return early. After the reset every combNum is 0
		// and nothing is done, so if every correctCombNum is nonzero, both counts are 0 and the
		// hint is shown.
		if (numberOfsteps == indexStep)
        {
            HintManager.instance.MgSpendHint();
			

			// Any running hint coroutine is stopped first, so only one hint plays at a time.
			if (hint != null)
            {
				StopCoroutine(hint);
            }

			hint = null;

			hint = ShowHint();

			StartCoroutine(hint);
		}
        else
        {
			RestartMg();

			winCheck++;
			CheckHint();
        }
		
	}

	/// <summary>
	/// Stops any running drag-hand coroutine, then shows a drag hint toward dropHint for the vinyl
	/// that matches the current dropped count (0, 1 or 2). For any other count it shows nothing.
	/// </summary>
	public IEnumerator ShowHint()
	{
		if (HintHandController.instance.dragingObjectsHandCoroutine!=null)
        {
			StopCoroutine(HintHandController.instance.dragingObjectsHandCoroutine);

		}

		HintHandController.instance.dragingObjectsHandCoroutine = null;

        if (Bg_Vinyls_Collider.instance.dropped == 0)
        {
            HintHandController.instance.ShowDragHint2("vinyl_5_purple_pick", dropHint);
        }
        else if (Bg_Vinyls_Collider.instance.dropped == 1)
        {
            HintHandController.instance.ShowDragHint2("vinyl_4_orange_pick", dropHint);

        }
        else if (Bg_Vinyls_Collider.instance.dropped == 2)
        {
            HintHandController.instance.ShowDragHint2("vinyl_2_blue_pick", dropHint);
        }

		yield return null;
    }

}
