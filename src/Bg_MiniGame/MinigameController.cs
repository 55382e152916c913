/*
 * A scene-wide singleton tracks the open minigame and reports its completion or skip. Callers set
 * the minigame with SetMinigame, Finish or SetEndFinish; finishing raises the interactable's
 * completeMinigame event, may count toward the minigame-completed achievement, then runs
 * onMinigameFinishAction. EnableMiniGame waits until the object is active in the hierarchy, marks
 * it active and, for minigames outside the scene, passes its keypad hint to the gameplay screen.
 */
using System.Collections;
using SELDELOR.Achievements;
using Interfaces.Interactable;
using UnityEngine;

/// <summary>Handles minigames.</summary>
public class MinigameController : MonoBehaviour
{
	public static MinigameController instance;
	public System.Action onMinigameFinishAction;
	[ReadOnly] public MinigameObject currentMinigame;

	void Awake()
	{
		// Each Awake overwrites the static reference, so the last instance to awake is the one
		// other code reaches.
		instance = this;
	}

	/// <summary>Finishes a minigame.</summary>
	public void Finish()
	{
		if (currentMinigame == null)
		{
			Debug.LogError("You must have an active mini game");
			return;
		}

		InteractableObjectEvents.instance.completeMinigame.Invoke(currentMinigame.GetComponent<InteractableObject>());

		if (currentMinigame.CountAsAchievement)
		{
			AchievementsManager.Instance.CompleteActions(AchievementsManager.AchievementType.MinigameCompleted, 1);
		}

		onMinigameFinishAction();
	}

	public void Finish(MinigameObject miniGameObject)
	{
		// The argument is stored before the null check, so passing null also clears the current
		// minigame.
		currentMinigame = miniGameObject;

		if (currentMinigame == null)
		{
			Debug.LogError("You must have an active mini game");
			return;
		}

		InteractableObjectEvents.instance.completeMinigame.Invoke(currentMinigame.GetComponent<InteractableObject>());

		if (currentMinigame.CountAsAchievement)
		{
			AchievementsManager.Instance.CompleteActions(AchievementsManager.AchievementType.MinigameCompleted, 1);
		}

		onMinigameFinishAction();
	}

	/// <summary>Skips a minigame.</summary>
	public void Skip()
	{
		if (currentMinigame == null)
		{
			Debug.LogError("You must have an active mini game");
			return;
		}

		InteractableObjectEvents.instance.skipMinigame.Invoke(currentMinigame.GetComponent<InteractableObject>());
	}

	public void SetMinigame(MinigameObject mgo = null)
	{
		currentMinigame = mgo;
	}

	public bool IsMiniGameOpened()
	{
		// Opened only means a minigame is set; IsMiniGameActive also needs its isActive flag,
		// which EnableMiniGameCo sets.
		return currentMinigame != null;
	}

	public bool IsMiniGameActive()
	{
		if (currentMinigame != null)
		{
			Debug.Log("<color=cyan> IsMiniGameActive </color>" + currentMinigame.name);
		}
		return currentMinigame != null && currentMinigame.isActive;
	}

	public bool IsInScene()
	{
		return currentMinigame != null && currentMinigame.isInScene;
	}

	public void SetEndFinish(MinigameObject minigameObject)
	{
		SetMinigame(minigameObject);
		Finish();
	}

	public void EnableMiniGame(MinigameObject minigameObject)
	{
		StartCoroutine(EnableMiniGameCo(minigameObject));
	}

	private IEnumerator EnableMiniGameCo(MinigameObject minigameObject)
	{
		// Polls once per frame until the object and all its parents are active.
		yield return new WaitUntil(() => minigameObject.gameObject.activeInHierarchy);

		Debug.Log("<color=cyan> EnableMiniGameCo </color>");
		minigameObject.isActive = true;
		
		if (!minigameObject.isInScene && minigameObject.isActive)
		{
			if (GameplayScreen.instance != null)
			{
				GameplayScreen.instance.MiniGameOpen(minigameObject.keypadHint);
			}
			else
			{
				// With no gameplay screen instance, the hint and a skip flag go into
				// GameplayScreen's static fields instead of a direct call.
				GameplayScreen.isKeypadNext = minigameObject.keypadHint;
				GameplayScreen.skipOnEnable = true;
			}
		}
	}
}
