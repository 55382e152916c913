/*
 * Runs the per-level hazards on the gameplay background: a bat that flies random Bezier paths and
 * cuts gameplay time unless clicked, ghosts, and a tentacle that reaches out to a UI item and
 * back. CheckTrouble reads the level's flags from levelsTroubles and starts or clears the bat and
 * ghosts. The bat is driven by one coroutine held in moveBat, and canBatMove, pauseBat, randomPath
 * and lastPathNum are shared between it and the click and stop handlers. Clicking the bat or
 * tentacle counts as a monster interaction achievement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELDELOR.Achievements;
using UnityEngine;
using UnityEngine.UI;
using Bezier.BezierAnimation;
using Random = UnityEngine.Random;

public class Bg_Troubles : MonoBehaviour
{

	
	[Serializable]
	public struct LevelTrouble
	{
		[Header("Bat_in_Level")]
		public bool batTrouble;
		
		[Space(5)]
		[Header("Ghost_in_Level")]
		public bool ghostTrouble;

		[Space(5)]
		[Header("tentacle_in_Level")]
		public bool tentacleTrouble;

	}
	
	public static Bg_Troubles instance;
	[Header("Bat")] 
	public GameObject bat;
	public ParticleSystem batClickParticle;
	public ParticleSystem batStelaTimeParticle;
	public ParticleSystem batStelaTimeParticle2;
	public Button batButton;
	public List<BezierCurveTransformAnimation> bezierPath;
	public bool pauseBat = true;
	[ReadOnly]
	public int lastPathNum = -1;
	public Coroutine moveBat;
	public bool canBatMove = true;
	public Coroutine moveTentacle;
	
	[Space(5)]
	[Header("Ghost")] 
	public GameObject ghost;
	public GameObject ghostsParent;
	public float topLimit;
	public float bottomLimit;
	public float leftLimit;
	public float rightLimit;
	public int ghostSpeed;
	[HideInInspector]
	public int ghostNum;
	
	public int maxGhostNum;

	[Space(5)]
	[Header("Tentacle")] 
	public GameObject tentacle;
	public RectTransform tentacleParent;
	public bool tentacleStopped;
	
	private Camera mainCamera;

	[SerializeField]
	private List<LevelTrouble> levelsTroubles;

	public int randomPath;
	[ReadOnly]
	public List<int> paths;
	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		mainCamera = Camera.main;
	}

	public void CheckTrouble(int lvlIndex)
	{
		// The bat is parked at the first point of path 0 on each level start, whether or not it
		// will fly.
		bat.GetComponent<RectTransform>().anchoredPosition =
			bezierPath[0].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
		if (levelsTroubles[lvlIndex].batTrouble)
		{
			pauseBat = true;
			lastPathNum = -1;
			BatMove();
		}
		else
		{
			StopBat();
		}
		// Ghosts are always cleared first, so a level without the ghost flag ends with none.
		DestroyGhosts();
		if (levelsTroubles[lvlIndex].ghostTrouble)
		{
			ghost.gameObject.SetActive(true);
			ghost.GetComponent<BgGhostTrouble>().ghost.gameObject.SetActive(true);
			ghost.GetComponent<BgGhostTrouble>().MoveGhost(ghostSpeed);
		}
	}

	private void BatMove()
	{
		if (moveBat != null)
		{
			StopCoroutine(moveBat);
		}

		// Resetting canBatMove lets the new coroutine start a flight even if a previous one was
		// stopped midway.
		canBatMove = true;
		moveBat = null;
		moveBat = StartCoroutine(GoToDestCo());
	}
	
	private IEnumerator GoToDestCo()
	{
		while (true)
		{
			if (canBatMove)
			{
				canBatMove = false;
				yield return new WaitForSeconds(1.5f);
				bat.GetComponent<RectTransform>().anchoredPosition =
					bezierPath[randomPath].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
				yield return new WaitForSeconds(6.5f);
				yield return new WaitUntil(() => pauseBat);
				// Flights happen only while more than 20 seconds remain; otherwise canBatMove
				// stays false and the coroutine idles until BatMove restarts it.
				if (Bg_GameplayTimer.instance.currentTime>20) 
				{
					
					paths = new List<int>();
					for (int i = 0; i < bezierPath.Count; i++)
					{
						paths.Add(i);
					}

					// Removes the last path from the candidates; with three paths and lastPathNum
					// 1, the choice is between 0 and 2.
					if (lastPathNum != -1)
					{
						for (int i = 0; i < bezierPath.Count; i++)
						{
							if (paths[i] == lastPathNum)
							{
								paths.RemoveAt(i);
								break;
							}
						}
					}

					int[] index = new int[paths.Count];
					for (int i = 0; i < paths.Count; i++)
					{
						index[i] = paths[i];
					}
					
					randomPath = index[Random.Range(0, index.Length)];
					lastPathNum = randomPath;
					bat.transform.GetChild(0).gameObject.SetActive(true);
					batButton.interactable = true;

					bezierPath[randomPath].target = bat.transform;
					bezierPath[randomPath].StartSegment(0);

					int currentSegmentIndex = -1;
					// currentSegmentIndex follows the animation's segmentIndex, so the loop exits
					// only once segmentIndex drops below the last index seen.
					while (currentSegmentIndex <= bezierPath[randomPath].segmentIndex)
					{
						if (bezierPath[randomPath].status != Status.Paused)
						{
							if (currentSegmentIndex < bezierPath[randomPath].segmentIndex)
							{
								currentSegmentIndex = bezierPath[randomPath].segmentIndex;
								var currentSegment = bezierPath[randomPath].activeSegment;
								// Mirrors the bat sprite to face the direction of travel of each
								// new segment.
								if (currentSegment.startPoint.position.x < currentSegment.endPoint.position.x)
								{
									bat.transform.GetChild(0).localScale = new Vector3(-0.4f, 0.4f, 0.4f);
								}
								else
								{
									bat.transform.GetChild(0).localScale = new Vector3(0.4f, 0.4f, 0.4f);
								}

							}
						}

						yield return null;
					}
					// Reached only when the bat finishes a path unclicked: it vanishes and the
					// gameplay timer is reduced.
					canBatMove = true;
					bat.transform.GetChild(0).gameObject.SetActive(false);
					batButton.interactable = false;
					batStelaTimeParticle.Play();
					batStelaTimeParticle2.Play();
					SoundManager.instance.PlaySound(SoundItem.click_bat_poof_fx);
					Bg_GameplayTimer.instance.ReduceTime();
				}

			}

			yield return null;
		}
	}

	public void BatClick()
	{
		if (moveBat != null)
		{
			StopCoroutine(moveBat);
		}

		bezierPath[randomPath].Stop();
		SoundManager.instance.PlaySound(SoundItem.click_bat_poof_fx);
		AchievementsManager.Instance.CompleteActions(AchievementsManager.AchievementType.MonsterInteraction, 1);
		StartCoroutine(RemoveBatCo());
	}

	public void StopBat()
	{
		if (moveBat != null)
		{
			StopCoroutine(moveBat);
		}

		bezierPath[randomPath].Stop();
		bat.transform.GetChild(0).gameObject.SetActive(false);
		batButton.interactable = false;
		batClickParticle.Play();
	}

	private IEnumerator RemoveBatCo()
	{
		bat.transform.GetChild(0).gameObject.SetActive(false);
		batButton.interactable = false;
		batClickParticle.Play();
		
		// BatOnStartPosition returns the bat to the start after 0.5 s, before the 1.5 s wait that
		// opens the next flight in the restarted coroutine.
		StartCoroutine(BatOnStartPosition());
		BatMove();
		
		yield return null;
	}

	private IEnumerator BatOnStartPosition()
	{
		yield return new WaitForSeconds(0.5f);
		bat.transform
			.GetComponent<RectTransform>().anchoredPosition =
			bezierPath[0].transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
	}

	public void DestroyGhosts()
	{
		ghost.SetActive(false);
		ghostNum = 0;
		for (int i = 0; i < ghostsParent.transform.childCount; i++)
		{
			// Destroy takes effect after the current frame, so the children stay in place and
			// indexing up to childCount visits every one.
			Destroy(ghostsParent.transform.GetChild(i).gameObject);
		}
	}

	public void RemoveGhosts()
	{
		ghost.GetComponent<BgGhostTrouble>().ghost.gameObject.SetActive(false);
		ghost.GetComponent<BgGhostTrouble>().ghostParticle.Play();		
		
		for (int i = 0; i < ghostsParent.transform.childCount; i++)
		{
			ghostsParent.transform.GetChild(i).GetComponent<BgGhostTrouble>().ghost.gameObject.SetActive(false);
			ghostsParent.transform.GetChild(i).GetComponent<BgGhostTrouble>().ghostParticle.Play();
		}
	}

	public void MoveTentacle(RectTransform item)
	{
		if (moveTentacle != null)
		{
			StopCoroutine(moveTentacle);
		}

		moveTentacle = null;
		// The item's world position becomes a screen point, then a local point in tentacleParent,
		// the space in which the tentacle's anchoredPosition is set.
		Vector2 tentaclePos = RectTransformUtility.WorldToScreenPoint(mainCamera, item.position);
		
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			tentacleParent,
			tentaclePos,
			mainCamera,
			out tentaclePos);
		
		
		SoundManager.instance.PlaySound(SoundItem.tentacle_click, false, 1f);
		moveTentacle = StartCoroutine(MoveTentacleCo(tentaclePos));
	}

	/// <summary>
	/// Moves the tentacle to endPosition over one second, holds one second, then moves it back to
	/// where it began over one second.
	/// </summary>
	private IEnumerator MoveTentacleCo(Vector2 endPosition)
	{
		Vector3 startPosition = tentacle.GetComponent<RectTransform>().anchoredPosition;

		float time = 0f;
		float duration = 1f;
		while (time < duration)
		{
			tentacle.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startPosition, endPosition, time / duration);
			time += Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		Vector3 startNewPosition = tentacle.GetComponent<RectTransform>().anchoredPosition;
		float newTime = 0f;
		float newDuration = 1f;
		while (newTime < newDuration)
		{
			tentacle.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startNewPosition, startPosition, newTime / newDuration);
			newTime += Time.deltaTime;
			yield return null;
		}

	}

	public void TentacleClick()
	{
		if (moveTentacle != null)
		{
			StopCoroutine(moveTentacle);
		}
		AchievementsManager.Instance.CompleteActions(AchievementsManager.AchievementType.MonsterInteraction, 1);
		tentacleStopped = true;
		SoundManager.instance.PlaySound(SoundItem.tentacle_reset, false, 1f);
		StartCoroutine(RemoveTentacleCo());
	}

	private IEnumerator RemoveTentacleCo()
	{
		Vector2 startPos = tentacle.GetComponent<RectTransform>().anchoredPosition;
		// The tentacle retreats straight down to y = -914 at 500 units per second; from y = 86 the
		// distance is 1000, so it takes 2 seconds.
		Vector2 endPos = new Vector2(startPos.x, -914f);
		
		float distance = Vector2.Distance(startPos, endPos);
		
		
		float time = 0f;
		while (time < distance / 500)
		{
			tentacle.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startPos, endPos, time / (distance / 500));
			time += Time.deltaTime;
			yield return null;
		}
		// tentacleStopped stays true from the click until the retreat ends.
		tentacleStopped = false;
	}
	
}
