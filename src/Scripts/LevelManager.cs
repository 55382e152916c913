/*
 * Loads the content of a level as a singleton. For each AddressablesHolder, it finds Addressables
 * locations by label and instantiates them under that holder, while driving the loading panel. If
 * any lookup or instantiation fails, it shows a no-internet dialog and retries every five seconds
 * from a clean slate. After a full pass, LoadingFinished sets up the gameplay controllers in a
 * fixed order, fires levelStarted and re-enables the UI. It also logs per-level analytics events
 * and starts level timers and troubles for start, restart and win.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using BG;
using BG.FirebaseAnalytics;
using Interfaces;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.UI;
using Interfaces.Interactable;
using Economy;
using TMPro;


public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last LevelManager to wake is the one other code reaches.
	/// </summary>
	public static LevelManager instance;
	public Text levelInfoText;
	public SingleLevel singleLevel;

	/// <summary>
	/// Both events are recreated in each Awake; OnEnable runs after Awake, so its AddListener calls
	/// attach to these new instances.
	/// </summary>
	public static UnityEvent levelStarted;
	public static UnityEvent levelFinished;

	/// <summary>
	/// Holds the ToString keys of locations already instantiated during the current level, so a
	/// location that matches several holders' labels is created only once. It is reset by the retry
	/// path and by DestroyCurrent.
	/// </summary>
	private List<string> instantiatedObjectNames;

	public int currentLvl;
	
	public int _tmplvL;

	public List<AddressablesHolder> holders;
	/// <summary>
	/// Counts holders finished in the current pass, capped at 5; completion is scheduled only when
	/// it equals holders.Count.
	/// </summary>
	private int holdersLoaded;
	
	/// <summary>
	/// Set when the failure dialog opens, so that LoadingFinished knows to close it.
	/// </summary>
	private bool didShowNoInternet;
	/// <summary>
	/// Static, so the first load in the session still loads sounds and calls GamePlayStarted even
	/// when the load type is FromScene.
	/// </summary>
	static bool IsFirstPlay = true;

	public IList<IResourceLocation> AssetLocations { get; } =
		new List<IResourceLocation>();

	[field: SerializeField]
	private List<GameObject> Assets { get; } = new List<GameObject>();
	
	
	/// <summary>
	/// True from LoadLevel until LoadingFinished completes.
	/// </summary>
	public static bool isCurrentlyLoadingLevel = false;
	

	public enum TypeOfLoading
	{
		Entry,
		FromScene,
		LevelFinished,
		ChooseLevel
	}
	
	private TypeOfLoading currentTypeOfLoading;
	
	private void Awake()
	{
		instance = this;

		levelStarted = new UnityEvent();
		levelFinished = new UnityEvent();
	}

	void OnEnable()
	{
		levelStarted.AddListener(LevelStartedListener);
		levelFinished.AddListener(LevelFinishedListener);
	}

	void OnDisable()
	{
		levelStarted.RemoveListener(LevelStartedListener);
		levelFinished.RemoveListener(LevelFinishedListener);
	}

	void LevelStartedListener()
	{

	}
	
	void LevelFinishedListener()
	{

	}

	// Start is called before the first frame update
	void Start()
	{
		instantiatedObjectNames = new List<string>();
	}

	/// <summary>
	/// lvlIndex is only stored in currentLvl; the content comes from the singleLevel field. The
	/// Help, Settings and coin buttons stay disabled until LoadingFinished.
	/// </summary>
	public void LoadLevel(int lvlIndex, TypeOfLoading typeOfLoading = TypeOfLoading.Entry)
	{
		
		Debug.Log("<color=cyan> Devon ucitan je nivo </color>" + lvlIndex.ToString());
		currentLvl = lvlIndex;
		
		currentTypeOfLoading = typeOfLoading;
		isCurrentlyLoadingLevel = true;

		Interfaces.Interactable.InteractionController.instance.Setup();
		if (GameplayScreen.instance != null)
		{
			GameplayScreen.instance.helpButton.GetComponent<Button>().interactable = false;
			GameplayScreen.instance.settingsButton.GetComponent<Button>().interactable = false;
			GameplayScreen.instance.coinBalanceButton.GetComponent<Button>().interactable = false;
		}

		// IsFirstPlay is cleared only in play mode, so in the editor outside play mode every
		// FromScene load still passes this check.
		if ((typeOfLoading != TypeOfLoading.FromScene ) || (IsFirstPlay == true))
		{
			if (Application.isPlaying)
			{
				IsFirstPlay = false;
				SoundManager.instance.LoadSoundsForLevel(singleLevel.levelName);
				SoundManager.instance.LoadMusicForWorld(singleLevel.levelWorld);
			}
		
			MixerController.instance.GamePlayStarted();
		}

		if (typeOfLoading == TypeOfLoading.FromScene)
		{
			MixerController.instance.OnMainScene();
		}
		
		StartCoroutine(LoadPrefabsFromAddressables(singleLevel.levelName, singleLevel.levelWorld));
		
	}

	/// <summary>
	/// The flags are checked in the order start, restart, leave, win, and only the first true one
	/// is handled. Level numbers are 1-based, while timerLvls and CheckTrouble are 0-based, so
	/// level 3 uses index 2. A negative lvl falls back to currentLvl.
	/// </summary>
	public void LevelLoadEvents(int lvl,bool start,bool restart,bool win,bool leave)
	{
		_tmplvL = lvl;
		Debug.Log("<color=cyan> vrednost lvla je  </color>" + lvl.ToString());
		if (_tmplvL < 0)
		{
			_tmplvL = currentLvl;
		}

		if (start)
		{
			FirebaseAnalyticsEvents.LogDependentEvent("lv_"+ _tmplvL.ToString() + "_start", FirebaseAnalyticsEvents.LogType.Regular_Or_Ftu, FirebaseAnalyticsEvents.Suffix.none, true);
			if (Bg_GameplayTimer.instance.timerLvls[_tmplvL - 1].timer)
			{
				Bg_GameplayTimer.instance.StartTimer(_tmplvL-1);
				UiElementsForLvl.instance.timer.SetActive(true);
			}
			else
			{
				UiElementsForLvl.instance.timer.SetActive(false);
			}
			Debug.Log("<color=cyan> Check StartLvl </color>" + (_tmplvL-1).ToString());
			Bg_Troubles.instance.CheckTrouble(_tmplvL-1);
			return;
		}

		if (restart)
		{
			FirebaseAnalyticsEvents.LogDependentEvent("lv_"+_tmplvL.ToString() + "_finished_restart", FirebaseAnalyticsEvents.LogType.Regular_Or_Ftu, FirebaseAnalyticsEvents.Suffix.none, false);
			if (Bg_GameplayTimer.instance.timerLvls[_tmplvL - 1].timer)
			{
				Bg_GameplayTimer.instance.StartTimer(_tmplvL-1);
				UiElementsForLvl.instance.timer.SetActive(true);
			}
			else
			{
				UiElementsForLvl.instance.timer.SetActive(false);
			}
			Bg_Troubles.instance.CheckTrouble(_tmplvL-1);
			return;
		}
		if (leave)
		{
			FirebaseAnalyticsEvents.LogDependentEvent("lv_"+_tmplvL.ToString() + "_finished_leave", FirebaseAnalyticsEvents.LogType.Regular_Or_Ftu, FirebaseAnalyticsEvents.Suffix.none, false);
			// Clearing _tmplvL stops OnApplicationQuit from logging a level.
			_tmplvL = 0;
			return;
		}
		if (win)
		{
			// The coroutine suspends at its WaitUntil, so the win event is logged before the next
			// level's start event.
			StartCoroutine(WaitToLoadNext());
			FirebaseAnalyticsEvents.LogDependentEvent("lv_"+_tmplvL.ToString() + "_finished_win", FirebaseAnalyticsEvents.LogType.Regular_Or_Ftu, FirebaseAnalyticsEvents.Suffix.none, false);
			
		}
	}

	private void OnApplicationQuit()
	{
		if (_tmplvL > 0)
		{
			Debug.Log("<color=cyan> lvl game_quit </color>" + _tmplvL.ToString());
		}
	}

	/// <summary>
	/// Treats _tmplvL + 1 as the next level; its 0-based index is _tmplvL. Example: a win on level
	/// 4 logs lv_5_start and uses timer index 4.
	/// </summary>
	IEnumerator WaitToLoadNext()
	{
		yield return 	new WaitUntil(()=>!LoadingPanel.instance.loading);
		Debug.Log("<color=cyan> Devon lvl start </color>" + (_tmplvL+1).ToString());
		FirebaseAnalyticsEvents.LogDependentEvent("lv_"+(_tmplvL+1).ToString() + "_start", FirebaseAnalyticsEvents.LogType.Regular_Or_Ftu, FirebaseAnalyticsEvents.Suffix.none, true);
		if (Bg_GameplayTimer.instance.timerLvls[_tmplvL ].timer)
		{
			Bg_GameplayTimer.instance.StartTimer(_tmplvL);
			UiElementsForLvl.instance.timer.SetActive(true);
		}
		else
		{
			UiElementsForLvl.instance.timer.SetActive(false);
		}
		Bg_Troubles.instance.CheckTrouble(_tmplvL);

	}

	/// <summary>
	/// Reset at the start of each pass; any failed location lookup or instantiation in that pass
	/// sets it to false.
	/// </summary>
	private bool allLoaded = true;
	/// <summary>
	/// Holders are processed one after another. Labels are intersected: an Environment holder
	/// matches locations tagged with both Environment and the world name, while other holder types
	/// need the type label and the level name.
	/// </summary>
	IEnumerator LoadPrefabsFromAddressables(string levelName, SingleLevel.Worlds singleLevelLevelWorld)
	{
		allLoaded = true;

		// instantiate backgrounds / environments
		holdersLoaded = 0;
		foreach (AddressablesHolder holder in holders)
		{
			if (holder == null)
			{
				continue;
			}

			List<string> labels = new List<string>();
			labels.Add(holder.type.ToString());
			if (holder.type != AddressablesHolder.AddressableType.Environment)
			{
				labels.Add(levelName);
			}
			else
			{
				labels.Add(singleLevelLevelWorld.ToString());
			}

			yield return SortWaitToCreate(labels, holder.transform);
		}

		if (allLoaded == false)
		{
			Debug.Log("loading.. failed show dialog");
			didShowNoInternet = true;
			UIManager.instance.showDialog.Invoke(DialogIDs.NoInternetLevelDialog);
			AssetManagementController.instance.NoInternetOnLevelLoadShown();
			// Retries until a pass succeeds, showing the dialog again on each failure.
			StartCoroutine(RepeatLoadPrefabsFromAddressables(levelName, singleLevelLevelWorld));
		} 
		else
		{
			Debug.Log("loading.. success 0 " +  holdersLoaded.ToString() +"  i  "+ holders.Count.ToString());
			if (holdersLoaded == holders.Count)
				{
					Debug.Log("loading.. success");
					// Runs LoadingFinished 0.3 seconds later through Invoke, so the name must
					// match the method.
					Invoke("LoadingFinished", 0.3f);
				}
		}
		
	}

	IEnumerator RepeatLoadPrefabsFromAddressables(string levelName, SingleLevel.Worlds singleLevelLevelWorld)
	{
		foreach (AddressablesHolder holder in holders)
		{
			// Removes index 0 each time because DestroyImmediate shifts the remaining children
			// down; the name list is then cleared so the retry instantiates everything again.
			for (int i = holder.transform.childCount - 1; i >= 0; i--)
			{
				DestroyImmediate(holder.transform.GetChild(0).gameObject);
			}
		}
		instantiatedObjectNames.Clear();

		yield return new WaitForSeconds(5f);
		StartCoroutine(LoadPrefabsFromAddressables(levelName, singleLevelLevelWorld));
	}
	
	/// <summary>
	/// Gathers the locations for one label into AssetLocations, logs their keys, waits 0.1 seconds,
	/// then loads them as GameObjects into Assets.
	/// </summary>
	public async Task InitAndWaitUntilLoaded(string label)
	{
		await AddressableLocationLoader.GetAll(label, AssetLocations);
		foreach (var location in AssetLocations)
		{
			Debug.Log(location.PrimaryKey);
		}

		await Task.Delay(System.TimeSpan.FromSeconds(0.1f));
		await CreateAddressablesLoader.ByLoadedAddress<GameObject>(AssetLocations, Assets);

		Debug.Log("InitAndWaitUntilLoaded FINISHED");
	}
	
	IEnumerator SortWaitToCreate(List<string> labels,Transform holder)
	{
		Debug.Log("SortWaitToCreate -----------------");
		// Intersection mode returns only locations that carry every label in the list.
		AsyncOperationHandle<IList<IResourceLocation>> locations = Addressables.LoadResourceLocationsAsync(labels.ToArray(), Addressables.MergeMode.Intersection, null);
		yield return locations;

		if (locations.Status != AsyncOperationStatus.Succeeded)
		{
			Debug.Log("loading.. locations failed");
			allLoaded = false;
		}
		else
		for (int i = 0; i < locations.Result.Count; i++)
		{
			if (!instantiatedObjectNames.Contains(locations.Result[i].ToString()))
			{
				instantiatedObjectNames.Add(locations.Result[i].ToString());
				// Instantiates under the holder with local placement, with trackHandle set to
				// true, which lets DestroyCurrent free each instance later through ReleaseInstance
				// on its GameObject.
				AsyncOperationHandle<GameObject> handle = Addressables.InstantiateAsync(locations.Result[i], holder, false,true);
				yield return handle;
				// A failure marks the pass as failed but does not stop the remaining locations
				// from loading.
				if (handle.Status != AsyncOperationStatus.Succeeded)
				{
					Debug.Log("loading.. handle failed " + locations.Result[i].ToString());
					allLoaded = false;
				}
			}
		}

		// The panel is shown after each holder. On the very first loading, the first holder also
		// triggers the "first" animation and hides the black image.
		if (LoadingPanel.instance.isFirstLoading)
		{
			LoadingPanel.instance.ShowLoading();
			
			if (holdersLoaded == 0)
			{
				LoadingPanel.instance.loadingFirstTimeObj.gameObject.GetComponent<Animator>().SetTrigger("first");
				LoadingPanel.instance.blackImage.gameObject.SetActive(false);
			}
		}
		else
		{
			LoadingPanel.instance.ShowLoading();
		}
		
		holdersLoaded++;
		if (holdersLoaded > 5)
		{
			holdersLoaded = 5;
		}
	}

	/// <summary>
	/// Closes the failure dialog, then runs controller setups in this order. The level is assigned
	/// to SingleLevelController before the setups that follow. levelStarted is invoked and the
	/// loading flag cleared only after all setups finish, and LevelOrder is notified last.
	/// </summary>
	void LoadingFinished()
	{
		AssetManagementController.instance.StopCheckingOnRepeat();
		if (didShowNoInternet)
		{
			didShowNoInternet = false;
			UIManager.instance.closeDialog.Invoke(DialogIDs.NoInternetLevelDialog);
		}


		Debug.Log("LoadingFinished");
		ReactionController.instance.FindInInteractables();
		ZoomZoneController.instance.Setup();
		if (levelInfoText != null) {
			levelInfoText.text = singleLevel.levelTextName;
		}

		SingleLevelController.instance.level = singleLevel;
		SingleLevelController.staticLevel = singleLevel;
		
		singleLevel.FixAquariumTasks();
		HintManager.instance.Setup();
		HintHandController.instance.Setup();
		SingleLevelController.instance.Setup();


		InteractionController.instance.SetupInteractableCollections();

		// Tasks are marked not completed before the "Level Loaded" reaction fires.
		ResetLevelTasks();
		if(Bg_Level_Tentacle.instance != null) Bg_Level_Tentacle.instance.ResetLevelTasks();

		ReactionController.instance.InvokeReaction("Level Loaded", ReactionObject.CompletionType.Normal);
		if (AssetBar.instance != null) {
			AssetBar.instance.Setup();
		}

		CameraMoveController.instance.Setup();
		EconomyManager.instance.Setup();
		
		singleLevel.SetLevelStartTime();
		
		levelStarted.Invoke();
		isCurrentlyLoadingLevel = false;
		if (GameplayScreen.instance != null)
		{
			GameplayScreen.instance.exitZoomZoneButton.interactable = true;
			GameplayScreen.instance.helpButton.GetComponent<Button>().interactable = true;
			GameplayScreen.instance.settingsButton.GetComponent<Button>().interactable = true;
			GameplayScreen.instance.coinBalanceButton.GetComponent<Button>().interactable = true;
		}
		
		LoadingPanel.instance.HideLoading();
		LevelOrder.instance.LevelLoaded();
	}

	private void ResetLevelTasks()
	{
		singleLevel.SetAllNotCompleted();
	}

	public SingleLevel GetLevelFromRecources(string world, string levelName){
		// Looks under Resources/Levels/<world>/<levelName>; the as-cast gives null when nothing is
		// found or the asset is not a SingleLevel.
		return Resources.Load("Levels/" + world + "/" + levelName) as SingleLevel;
	}

	public void DestroyCurrent()
	{
		

		AssetBar.instance.Deselect(false, true);

		foreach (AddressablesHolder holder in holders)
		{
			if (holder == null)
			{
				continue;
			}
				// Destroy is deferred to the end of the frame, so childCount and the indexes stay
				// stable and every child is released.
				for (int i = 0; i < holder.transform.childCount; i++)
				{
					Addressables.ReleaseInstance(holder.transform.GetChild(i).gameObject);
					Destroy(holder.transform.GetChild(i).gameObject);
				}
		}

		// A fresh list lets the next load instantiate the same locations again.
		instantiatedObjectNames = new List<string>();
	}

	/// <summary>
	/// Does the same release-and-destroy after a one-second delay, without deselecting the asset
	/// bar or resetting instantiatedObjectNames.
	/// </summary>
	IEnumerator WaitAndDestroyCurrent()
	{
		yield return new WaitForSeconds(1f);
		foreach (AddressablesHolder holder in holders)
		{
				for (int i = 0; i < holder.transform.childCount; i++)
				{
					Addressables.ReleaseInstance(holder.transform.GetChild(i).gameObject);
					Destroy(holder.transform.GetChild(i).gameObject);
				}
		}
	}
}
