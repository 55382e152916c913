/*
 * A drag-and-drop game: catch flies and move them to spots. Start stores each fly's local start
 * position. Pressing a fly cancels any running hint, stops its Animator and selects it with a grab
 * offset. Holding moves it inside the limit box. On release, the public correctDrop flag (only
 * read in this class) decides between dropping the fly onto the spot at the same index and
 * tweening it back. After four drops play stops and the minigame is reported finished. A hint taps
 * hintEye and then shows one fly's hint objects for 2.5 s.
 */
using DG.Tweening;
using EP.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_Flies_mg : MiniGameInputController
{
	public static Bg_Flies_mg instance;

	public bool canPlay = false;

	public bool CanPlay { get => canPlay; set => canPlay = value; }


	[Space]
	public List<Fly> flies;
	
	[SerializeField]
	private List<DropSpots> spots;

	[Space]
	[Header("Limits")]
	public GameObject up;
	public GameObject down;
	public GameObject left;
	public GameObject right;

	[Space]
	public BgEvent finish;

	[HideInInspector]
	public Spot selectedSpotType;
	[HideInInspector]
	public GameObject selectedFly;

	[HideInInspector]
	public bool correctDrop;
	/// <summary>
	/// Number of dropped flies. WinCheck needs exactly 4.
	/// </summary>
	int correct;

	int selectedIndex;

	[Serializable]
	public enum Spot 
	{
		blue,
		yellow,
		green,
		purple

	}

	[Serializable]
	public struct DropSpots
	{
		public GameObject spot;
		public Spot bloobType;
	}

	[Serializable]
	public struct Fly
	{
		public GameObject fly;
		/// <summary>
		/// Filled in Start from localPosition, and ReturnToPosition tweens back to it.
		/// </summary>
		public Vector3 startPosition;
		public Spot spotType;
		public bool done;
		public GameObject hintNet;
		public GameObject hintFly;
	}

	Vector3 drag_offset=Vector3.zero;

	Camera mainCam;

	public Spine.Unity.SkeletonAnimation hintEye;


	public BgEventSystem OnDrop;
	public BgEventSystem onStart;

    private void Start()
    {
		for (int i = 0; i < flies.Count; i++)
		{
			// Fly is a struct, so the list entry is copied, changed, and written back.
			Fly fly = flies[i];

			fly.startPosition = flies[i].fly.transform.localPosition;

			flies[i] = fly;
		}

		mainCam = Camera.main;
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Set on a fly press and cleared in ReturnToPosition. A failed drop sends a fly back only
	/// while this is set.
	/// </summary>
	bool clickedFly;

	public override void Pressed(Vector3 position, RaycastHit2D hitObject)
	{
		base.Pressed(position, hitObject);

		if (!CanPlay)
		{
			return;
		}

		if (!hitObject)
		{
			return;
		}

		HintHandController.instance.StopHint();

		for (int i = 0; i < flies.Count; i++)
		{
			// Flies are matched by name, with no break, so the last fly with a matching name
			// becomes the selection.
			if (flies[i].fly.transform.name == hitObject.transform.name)
			{
				// hintCor stays non-null after a hint finishes. Stopping it again and hiding that
				// fly's hint objects has no further effect then.
				if (hintCor != null)
				{
					StopCoroutine(hintCor);
					flies[hintIndex].hintFly.SetActive(false);
					flies[hintIndex].hintNet.SetActive(false);
				}

				// The Animator stays off from here until ReturnToPosition turns it back on.
				flies[i].fly.GetComponent<Animator>().enabled = false;

				onStart.InvokeEvents();

				selectedFly = flies[i].fly;

				selectedIndex = i;

				selectedSpotType = flies[i].spotType;

				drag_offset = flies[i].fly.transform.position - mainCam.ScreenToWorldPoint(position);

				clickedFly = true;
			}
		}

	}
	public override void Holding(Vector3 position)
	{
		base.Holding(position);

		if (!canPlay)
		{
			return;
		}

		if (selectedFly == null)
		{
			return;
		}

		selectedFly.transform.position = mainCam.ScreenToWorldPoint(position) + drag_offset;

		selectedFly.transform.position = new Vector3(Mathf.Clamp(selectedFly.transform.position.x, left.transform.position.x, right.transform.position.x), Mathf.Clamp(selectedFly.transform.position.y, down.transform.position.y, up.transform.position.y), selectedFly.transform.position.z);
	}
	public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
	{
		base.Released(position, isClick, releasedObject);

		if (!canPlay)
		{
			return;
		}

		

		if (selectedFly == null)
		{
			return;
		}

		
		if (correctDrop)
		{
			DropFly(selectedIndex);
		}
		else
		{
			if (clickedFly)
			{
				StartCoroutine(ReturnToPosition(selectedIndex));
			}
		}

		selectedFly = null;
		WinCheck();

	}

	IEnumerator ReturnToPosition(int selectedIndex)
    {
		clickedFly = false;

		flies[selectedIndex].fly.GetComponent<Collider2D>().enabled = false;

		// The fly tweens back over 1 s while its collider is off for 1.1 s, so it can't be grabbed
		// mid-flight.
		flies[selectedIndex].fly.transform.DOLocalMove(flies[selectedIndex].startPosition, 1).SetEase(Ease.Linear);

		yield return new WaitForSeconds(1.1f);

		flies[selectedIndex].fly.GetComponent<Collider2D>().enabled = true;

		flies[selectedIndex].fly.GetComponent<Animator>().enabled = true ;
		// The clip name is built from the 1-based index: fly 0 plays "fly_01" from its start.
		flies[selectedIndex].fly.GetComponent<Animator>().Play("fly_0"+(selectedIndex+1),-1,0f);
	}

	/// <summary>
	/// Marks the fly done (struct copy written back), switches its Spine animation to fly_static,
	/// turns off its collider and Animator, and moves it in 0.3 s to the spot with the same index.
	/// The spots list is read in parallel with flies.
	/// </summary>
	void DropFly(int index)
    {
		OnDrop.InvokeEvents();

		Fly fly = flies[index];

		fly.done = true;

		flies[index] = fly;

		flies[index].fly.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "fly_static";

		flies[index].fly.GetComponent<Collider2D>().enabled = false;

		flies[selectedIndex].fly.GetComponent<Animator>().enabled = false;

		flies[selectedIndex].fly.transform.DOMove(spots[selectedIndex].spot.transform.position, .3f).SetEase(Ease.Linear);

		correct++;

	}

	void WinCheck()
    {
		// Play is turned off before finishing, so later presses are ignored.
		if (correct == 4)
        {
			CanPlay = false;

			
			MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());

        }
    }

	/// <summary>
	/// Hints only the first fly that isn't done. The hint itself is spent inside HintCorutine.
	/// </summary>
	public void HintMg()
    {
		for (int i = 0; i < flies.Count; i++)
		{
			if (flies[i].done==false)
			{
				hintIndex = i;
				hintCor = StartCoroutine(HintCorutine(hintIndex));

				return;
			}
		}
    }

	int hintIndex;
	Coroutine hintCor;
	/// <summary>
	/// Taps the eye pointer, waits 0.6 s, shows the fly's hint objects, and hides them again 2.5 s
	/// later. Pressing a fly cuts this short.
	/// </summary>
	IEnumerator HintCorutine(int index)
    {
		HintManager.instance.MgSpendHint();
		HintHandController.instance.ShowPointerClickOnPosition(hintEye.gameObject, false, false);
		yield return new WaitForSeconds(.6f);

		flies[index].hintFly.SetActive(true);
		flies[index].hintNet.SetActive(true);

		yield return new WaitForSeconds(2.5f);

		flies[index].hintFly.SetActive(false);
		flies[index].hintNet.SetActive(false);


	}

}
