/*
 * Runs the level lifecycle against a booted game: spawning and loading a room, task conditions and
 * reactions, finishing, skipping and losing a level, the gameplay timer, moving between levels,
 * the level order and content downloads. Most cases call Game.Boot, give a level a task collection
 * and a room through LampRoom or Rooms, play it, act through Host and wait with Until. Until fails
 * the case unless Host.RunUntil sees its condition within the time limit. Progress lives in
 * PlayerPrefs keys read by State and Logged, so cases that boot twice on the same
 * Game.NewDataFolder see what the first boot stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bezier.BezierAnimation;
using Economy;
using Interfaces;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using Xunit;

public class LevelFlowTests : IDisposable
{
    // Each case ends its scene while its own data folder is still the current one.
    public void Dispose() => Host.Reset();

    // ---- helpers ----
    // A room with a lamp; clicking it completes a task whose collection fires the reaction (by default the level's finish).
    static TaskCollection LampRoom(SingleLevel level, string reaction = "Finish level", Action<Transform> more = null)
    {
        var task = Rooms.Task("clickLamp", ConditionEvent.Clicked, "Lamp");
        // Sets the reaction of the whole collection; the default "Finish level" is what ends the
        // level when the lamp is clicked, which Finish relies on.
        task.reactionID = reaction;
        // Replaces the level's collection list, so the lamp task is its only one; cases needing
        // more tasks assign taskCollection again afterward.
        level.taskCollection = new[] { task };
        var room = Rooms.New("Room");
        Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(2, 1));
        // Runs before Register, so objects the caller adds are part of the registered room.
        more?.Invoke(room);
        Rooms.Register(level, room);
        return task;
    }

    // What the room's inspector wired to a reaction: a ReactionObject whose event calls the action.
    static void On(string reactionId, UnityAction action)
    {
        // Each call makes its own Reactions object with one event entry, so several On calls with
        // the same id each add a separate listener.
        var reactions = new GameObject("Reactions").AddComponent<ReactionObject>();
        var reaction = new ReactionObject.ReactionEvent { reactionId = reactionId, reactionType = ReactionObject.ReactionType.Event, multiEvent = new UnityEvent() };
        reaction.multiEvent.AddListener(action);
        reactions.reactionEvents.Add(reaction);
        reactions.InitializeListeners();
    }

    // A level sound (its clip registered for the level) and whether it plays.
    static void Sound(SingleLevel level, SoundItem id) => Addressables.Register(id.ToString(), AudioClip.Create(id.ToString(), 441000, 1, 44100, false), level.levelName, "FXSounds");
    /// <summary>
    /// True only when the pool already holds a source for the id and that source is playing; a
    /// sound that never played reads false.
    /// </summary>
    static bool Playing(SoundItem id) => SoundManager.instance.mySoundPool.TryGetValue(id, out var source) && source.AudioSource.isPlaying;

    /// <summary>
    /// Plays the chosen level with a lamp room and taps the lamp; it returns only once LevelDone is
    /// open, and level is the index into scene.levels.
    /// </summary>
    static GameScene Finish(GameScene scene, int level = 0)
    {
        LampRoom(scene.levels[level]);
        Rooms.Play(scene);
        Host.Tap("Lamp");
        Until(() => scene.IsOpen(DialogIDs.LevelDone));
        return scene;
    }

    /// <summary>
    /// A level counts as loaded when it is LevelManager's current level and neither the manager nor
    /// the loading panel is still loading.
    /// </summary>
    static bool Loaded(SingleLevel level) => LevelManager.instance.singleLevel == level && !LevelManager.isCurrentlyLoadingLevel && !LoadingPanel.instance.loading;
    static int Coins => EconomyManager.instance.inventory.coinsBalance;
    /// <summary>
    /// A tile's state is the name of the first of its first four children that is active, such as
    /// "Completed", "Active", "Locked" or "Skipped".
    /// </summary>
    static string TileState(int level)
    {
        var tile = GameObject.Find("Level " + level + " btn").transform;
        return Enumerable.Range(0, 4).Select(tile.GetChild).First(t => t.gameObject.activeSelf).name;
    }

    // A web endpoint on this machine that answers every request: "internet on" for the game's internet check.
    sealed class LocalSite : IDisposable
    {
        /// <summary>
        /// Answers HTTP requests on a free loopback port.
        /// </summary>
        readonly HttpListener listener = new HttpListener();
        public readonly string url;
        /// <summary>
        /// Binds a TcpListener to port 0 so the OS picks a free loopback port, releases it, then
        /// listens for HTTP on that port.
        /// </summary>
        public LocalSite()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // Closes each request's response with no body until Close makes GetContextAsync throw,
            // which ends the loop without error.
            Task.Run(async () => { try { while (true) (await listener.GetContextAsync()).Response.Close(); } catch (Exception) { } });
        }
        public void Dispose() => listener.Close();
    }

    /// <summary>
    /// The limit defaults to 10 seconds.
    /// </summary>
    static void Until(Func<bool> condition, float seconds = 10f) => Assert.True(Host.RunUntil(condition, seconds));
    /// <summary>
    /// Sleeps 2 ms of real time per check, so work that runs outside Host time, such as HTTP
    /// requests to LocalSite, can finish.
    /// </summary>
    static void RealUntil(Func<bool> condition) => Until(() => { Thread.Sleep(2); return condition(); });
    /// <summary>
    /// First-time events are PlayerPrefs ints under "ftu_" plus the event name, where 1 means
    /// logged.
    /// </summary>
    static bool Logged(string firstTimeEvent) => PlayerPrefs.GetInt("ftu_" + firstTimeEvent) == 1;
    /// <summary>
    /// The key joins world and name with no separator; world "Room_01" and name "Room_01_01" give
    /// "LevelStateRoom_01Room_01_01".
    /// </summary>
    static string State(SingleLevel level) => PlayerPrefs.GetString("LevelState" + level.levelWorld + level.levelName);
    static Transform Holder(AddressablesHolder.AddressableType type) => LevelManager.instance.holders.First(h => h.type == type).transform;

    // ---- spawn and load ----
    [Fact]
    public void SpawnActiveLevel_InstantiatesTheRoomRunsTheLevelSetupAndLogsTheStart()
    {
        var scene = Game.Boot();
        var task = LampRoom(scene.levels[0]);
        Rooms.Play(scene);
        // The spawned room is the first child of the interactable-assets holder.
        var room = Holder(AddressablesHolder.AddressableType.InteractableAssets).GetChild(0);
        Assert.NotNull(room.Find("Lamp"));
        Assert.Same(scene.levels[0], SingleLevelController.instance.level);
        Assert.True(task.isActive);
        // Shown and logged level numbers start at 1: index 0 appears as "Level 1" and logs
        // lv_1_start.
        Assert.Equal("Level 1", GameObject.Find("LevelText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(Logged("lv_1_start"));
    }

    [Fact]
    public void SpawnActiveLevel_ALateBindingAtlasOfTheRoomLoadsFromTheCatalog()
    {
        Game.Boot();
        var atlas = new UnityEngine.U2D.SpriteAtlas { name = "Room_01_01_Atlas" };
        Addressables.Register(atlas.name, atlas);
        UnityEngine.U2D.SpriteAtlas given = null;
        // Requesting the atlas by name must be answered, within two frames, with the instance
        // registered under that name.
        UnityEngine.U2D.SpriteAtlasManager.RequestAtlas(atlas.name, a => given = a);
        Host.Frames(2);
        Assert.Same(atlas, given);
    }

    [Fact]
    public void FailedLoad_ShowsTheNoInternetDialogAndRetriesAfter5Seconds()
    {
        var scene = Game.Boot();
        LampRoom(scene.levels[0]);
        // int.MaxValue keeps each load failing until FailNext is set back to 0, so the first load
        // attempt must end in the dialog.
        Addressables.FailNext = int.MaxValue; // offline: the level's sounds and its room fail to load
        Host.PressUI("PlayButton");
        Until(() => scene.IsOpen(DialogIDs.NoInternetLevelDialog));
        Addressables.FailNext = 0;
        var holder = Holder(AddressablesHolder.AddressableType.InteractableAssets);
        // One second after loads recover, the room is still not spawned; the retry is expected
        // within 8 more seconds.
        Host.Run(1f);
        Assert.Equal(0, holder.childCount);
        Until(() => !scene.IsOpen(DialogIDs.NoInternetLevelDialog), 8f);
        Assert.True(LevelManager.instance.singleLevel == scene.levels[0] && !LevelManager.isCurrentlyLoadingLevel);
        Assert.NotNull(holder.GetChild(0).Find("Lamp"));
    }

    // ---- tasks ----
    [Fact]
    public void TaskConditions_CountDownFireTheReactionsActivateTheDependentCollectionAndUndo()
    {
        var scene = Game.Boot();
        var lamp = LampRoom(scene.levels[0], "LampDone");
        var condition = lamp.tasks[0].conditions[0];
        // An amount of 2 makes the first tap only count down; the second completes the condition
        // and canBeUnfinished lets a third tap undo it.
        condition.amount = 2;
        condition.reactionID = "LampOn";
        condition.canBeUnfinished = true;
        lamp.tasks[0].reactionID = "LampTask";
        var auto = Rooms.Task("auto", ConditionEvent.Clicked, "Auto");
        auto.reactionID = "AutoDone";
        lamp.autoFinishTasks.Add(new AutoFinishTasks { autoFinishTask = auto });     // finished along with the lamp, by its own reaction
        var next = Rooms.Task("next", ConditionEvent.Clicked, "Other");
        // next depends on lamp, so it stays inactive until lamp finishes and turns inactive again
        // when lamp is undone.
        next.dependentTasks.Add(lamp);
        scene.levels[0].taskCollection = new[] { lamp, next };
        var reactions = new List<string>();
        Rooms.Play(scene);
        // Records each reaction as "id:type" in firing order.
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id + ":" + type));
        Assert.False(next.isActive);

        Host.Tap("Lamp");
        Assert.False(condition.completed);
        Host.Tap("Lamp");
        Assert.True(condition.completed && lamp.isFinished && next.isActive);
        // Reactions fire from the inside out: condition, task, collection, then the auto-finished
        // collection.
        Assert.Equal(new[] { "LampOn:Normal", "LampTask:Normal", "LampDone:Normal", "AutoDone:Normal" }, reactions);

        Host.Tap("Lamp");
        Assert.False(condition.completed);
        Assert.False(lamp.isFinished || next.isActive);
        // The undo raises the condition's reaction again with type Undone, as the last entry.
        Assert.Equal("LampOn:Undone", reactions.Last());
    }

    [Fact]
    public void TaskConditions_ARestartedLevelClearsItsNonFlowConditions()
    {
        var scene = Game.Boot();
        var lamp = LampRoom(scene.levels[0], "LampDone", room => Rooms.Interactable<ClickEventObject>(room, "Bell", new Vector2(-2, 1)));
        // The bell condition sits outside the lamp's tasks, in nonFlowConditions; a click
        // completes it and a restart must clear it.
        var bell = new TaskCondition { conditionEvent = ConditionEvent.Clicked, interactableNames = new List<string> { "Bell" } };
        lamp.nonFlowConditions.Add(bell);
        Rooms.Play(scene);
        Host.Tap("Bell");
        Assert.True(bell.completed);

        Host.PressUI("SettingsButton");
        Host.PressUI("RestartButton");
        Host.PressUI("RestartYesButton");
        Until(() => Loaded(scene.levels[0]));
        Assert.False(bell.completed);
    }

    [Theory]
    [InlineData(ConditionEvent.Clicked)]
    [InlineData(ConditionEvent.Collected)]
    [InlineData(ConditionEvent.Selected)]
    [InlineData(ConditionEvent.Deselected)]
    [InlineData(ConditionEvent.DroppedOn)]
    [InlineData(ConditionEvent.StayInTime)]
    [InlineData(ConditionEvent.StayOnMove)]
    [InlineData(ConditionEvent.CompleteKeypad)]
    [InlineData(ConditionEvent.CompleteMiniGame)]
    [InlineData(ConditionEvent.MiniGameSkipped)]
    [InlineData(ConditionEvent.Shaken)]
    [InlineData(ConditionEvent.OpenZoomZone)]
    public void TaskConditions_EachEventCompletesItsCondition(ConditionEvent conditionEvent)
    {
        var scene = Game.Boot();
        // Naming both Item and Spot gives the two-object events, drops and stays, a target.
        var task = Rooms.Task("task", conditionEvent, "Item", "Spot");
        task.tasks[0].conditions[0].reactionID = "Done";
        scene.levels[0].taskCollection = new[] { task };
        var room = Rooms.New("Room");
        var item = Rooms.Interactable<DroppableObject>(room, "Item", new Vector2(2, 1));
        item.gameObject.AddComponent<CollectableObject>();
        // Item is droppable and collectable and has an asset bar entry, so each event kind below
        // has an object to pass.
        DRoom.Item(scene.levels[0], "Item");
        var spot = Rooms.Interactable<DropSpotObject>(room, "Spot", new Vector2(-2, 1));
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        var inventory = AssetBar.instance.GetAssetInAssetbar("Item");
        string reaction = null;
        // ??= keeps the first reaction only, so a later one cannot replace "Done".
        ReactionController.instance.hint.AddListener((id, type) => reaction ??= id);
        // The objects are looked up again after Play, from the live scene.
        item = UnityEngine.Object.FindObjectOfType<DroppableObject>();
        spot = UnityEngine.Object.FindObjectOfType<DropSpotObject>();
        var events = InteractableObjectEvents.instance;

        switch (conditionEvent)
        {
            case ConditionEvent.Clicked: events.interactableClicked.Invoke(item); break;
            case ConditionEvent.Collected: events.interactableCollected.Invoke(item); break;
            case ConditionEvent.Selected: events.inventorySelect.Invoke(inventory); break;
            // Deselected is raised by selecting the same bar entry twice.
            case ConditionEvent.Deselected: events.inventorySelect.Invoke(inventory); events.inventorySelect.Invoke(inventory); break;
            case ConditionEvent.DroppedOn: events.interactableDroppedOn.Invoke(item, spot); break;
            case ConditionEvent.StayInTime: events.interactableStayingInTime.Invoke(item, spot); break;
            case ConditionEvent.StayOnMove: events.interactableStayingOnMove.Invoke(item, spot); break;
            case ConditionEvent.CompleteKeypad: events.completeKeypad.Invoke(item); break;
            case ConditionEvent.CompleteMiniGame: events.completeMinigame.Invoke(item); break;
            case ConditionEvent.MiniGameSkipped: events.skipMinigame.Invoke(item); break;
            case ConditionEvent.Shaken: events.objectShaken.Invoke(item); break;
            // OpenZoomZone goes straight through SingleLevelController.CheckAndExecuteCondition
            // with the object's name rather than through an interactable event.
            case ConditionEvent.OpenZoomZone: SingleLevelController.instance.CheckAndExecuteCondition(ConditionEvent.OpenZoomZone, "Item"); break;
        }
        Host.Frame();
        Assert.True(task.tasks[0].conditions[0].completed);
        Assert.Equal("Done", reaction);
    }

    [Fact]
    public void Drops_AGoodDropFiresDropIsGoodAndConsumesOrKeepsTheItem_ABadOneReturnsIt()
    {
        var scene = Game.Boot();
        var key = Rooms.Task("dropKey", ConditionEvent.DroppedOn, "Key", "Door");
        var chair = Rooms.Task("dropChair", ConditionEvent.DroppedOn, "Chair", "Door");
        scene.levels[0].taskCollection = new[] { key, chair };
        var room = Rooms.New("Room");
        Rooms.Interactable<DroppableObject>(room, "Key", new Vector2(2, 1));
        // disableOnDrop false keeps the chair active after its good drop.
        Rooms.Interactable<DraggableOnDropObject>(room, "Chair", new Vector2(0, 1)).disableOnDrop = false;
        Rooms.Interactable<DropSpotObject>(room, "Door", new Vector2(-2, 1));
        Rooms.Interactable<DropSpotObject>(room, "Window", new Vector2(-4, 1));
        Rooms.Register(scene.levels[0], room);
        DRoom.Item(scene.levels[0], "Key");
        Rooms.Play(scene);
        var barKey = AssetBar.instance.GetAssetInAssetbar("Key");
        var drops = new List<string>();
        var events = InteractableObjectEvents.instance;
        events.dropIsGood.AddListener((item, spot) => drops.Add(item.name + ">" + spot.name));
        InteractableObject Find(string name) => UnityEngine.Object.FindObjectsOfType<InteractableObject>(true).First(o => o.name == name);
        InteractableObject keyItem = Find("Key"), chairItem = Find("Chair"), door = Find("Door");
        Vector3 keyAt = keyItem.transform.position;

        // Window is named by no task, so this drop raises no dropIsGood and completes nothing, yet
        // the key ends inactive; it is switched back on before the good drops.
        events.interactableDroppedOn.Invoke(keyItem, Find("Window"));
        Assert.Empty(drops);
        Assert.False(key.tasks[0].conditions[0].completed || keyItem.gameObject.activeSelf);
        keyItem.gameObject.SetActive(true);

        events.interactableDroppedOn.Invoke(keyItem, door);
        events.interactableDroppedOn.Invoke(chairItem, door);
        Assert.Equal(new[] { "Key>Door", "Chair>Door" }, drops);
        Assert.True(key.tasks[0].conditions[0].completed && chair.tasks[0].conditions[0].completed);
        Assert.False(keyItem.gameObject.activeSelf || barKey.gameObject.activeSelf);
        // The consumed key ends inactive, 200 units right and up of where it began, and its bar
        // entry is hidden.
        Assert.Equal(keyAt + new Vector3(200, 200, 0), keyItem.transform.position);
        Assert.True(chairItem.gameObject.activeSelf);
    }

    [Fact]
    public void AutoCollect_ATaskStepMovesTheItemIntoTheAssetBar()
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        var lamp = LampRoom(level, "GiveKey", room =>
        {
            var key = Rooms.Interactable<CollectableObject>(room, "Key", new Vector2(-2, 1));
            new GameObject("Graphics").transform.SetParent(key.transform, false);
            // The key starts inactive with a Graphics child, so only the AutoCollect call can
            // bring it into play.
            key.gameObject.SetActive(false);
        });
        var collect = Rooms.Task("collectKey", ConditionEvent.Collected, "Key");
        level.taskCollection = new[] { lamp, collect };
        DRoom.Item(level, "Key");
        Rooms.Play(scene);
        var barKey = AssetBar.instance.GetAssetInAssetbar("Key");
        var key = UnityEngine.Object.FindObjectOfType<CollectableObject>(true);
        // Ties the lamp collection's GiveKey reaction to the key's AutoCollect.
        On("GiveKey", key.AutoCollect);

        Host.Tap("Lamp");
        // Two seconds let the item reach the asset bar before the bar entry and the collect task
        // are checked.
        Host.Run(2f);
        Assert.True(collect.tasks[0].conditions[0].completed);
        Assert.True(barKey.gameObject.activeSelf);
        Assert.False(key.gameObject.activeSelf);
        Assert.Contains(barKey, AssetBar.instance.listOfAssets);
    }

    // ---- finishing a level ----
    [Fact]
    public void FinishLevel_CompletesItActivatesTheNextAndShowsLevelDone_TheNextRunShowsLevel2()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        // Registers the win stinger for this level so it can play on the finish.
        Sound(scene.levels[0], SoundItem.win_stinger_fx);
        Finish(scene);
        Assert.False(scene.IsOpen(DialogIDs.GamePlayMenu));
        Assert.Equal("Completed", State(scene.levels[0]));
        Assert.Equal("Active", State(scene.levels[1]));
        // A first finish stores a positive previousScore, unlike the replay case, which stores 0.
        Assert.True(PlayerPrefs.GetInt("previousScore") > 0);
        Assert.True(Playing(SoundItem.win_stinger_fx));
        Assert.Equal("LEVEL 1 DONE!", LevelDoneDialog.instance.levelDoneTextMeshPro.text);
        // skin.dat under persistentDataPath must mention the finished room's name.
        Assert.Contains("Room_01_01", File.ReadAllText(Application.persistentDataPath + "/skin.dat"));
        Assert.True(Logged("lv_1_finished_win"));

        // Booting again on the same data folder must resume at level 2.
        scene = Game.Boot(data);
        Assert.Equal("Level 2", MainMenuScreen.instance.selectedLelvel.text);
        Assert.Same(scene.levels[1], LevelManager.instance.singleLevel);
    }

    [Fact]
    public void SkipLevel_MarksItSkippedSpendsASkipAndLevelDoneSaysSkipped()
    {
        var scene = Game.Boot();
        int skips = EconomyManager.instance.inventory.skipsBalance;
        Rooms.Play(scene);
        Host.PressUI("HelpButton");
        Host.PressUI("SkipButton");
        Until(() => scene.IsOpen(DialogIDs.LevelDone));
        Assert.Equal("Skipped", State(scene.levels[0]));
        Assert.Equal("Active", State(scene.levels[1]));
        // Skipping uses one skip and still opens LevelDone, showing the skipped text in place of
        // the done text.
        Assert.Equal(skips - 1, EconomyManager.instance.inventory.skipsBalance);
        var done = LevelDoneDialog.instance;
        Assert.Equal("LEVEL 1 SKIPPED!", done.levelSkippedTextMeshPro.text);
        Assert.True(done.levelSkippedTextMeshPro.gameObject.activeSelf && !done.levelDoneTextMeshPro.gameObject.activeSelf);
    }

    [Fact]
    public void LevelDone_GrantsTheRewardOnCloseAndContinueStartsTheNextLevel()
    {
        var scene = Finish(Game.Boot());
        int coins = Coins;
        Host.PressUI("ContinueButton");
        // Continue grants the 25-coin first-finish reward at once, before the next level has
        // loaded.
        Assert.Equal(coins + 25, Coins);
        Until(() => scene.IsOpen(DialogIDs.GamePlayMenu) && Loaded(scene.levels[1]));
        Assert.Equal("Level 2", GameObject.Find("LevelText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Until(() => Logged("lv_2_start"));
    }

    [Fact]
    public void LevelDone_ARewardedVideoDoublesTheRewardAndHomeShowsTheMainMenu()
    {
        var scene = Finish(Game.Boot());
        int coins = Coins;
        // The level-end rewarded video, played with a null item, doubles the reward: the text
        // reads +50 and the home button grants 50 coins.
        Ads.AdsManager.instance.PlayVideoForItem(null, AdPlacementSettings.Location.LevelEnd);
        Host.Run(4f);
        Assert.Equal("+50", LevelDoneDialog.instance.rewardTextMeshPro.text);
        Host.PressUI("LevelDoneHomeButton");
        Assert.Equal(coins + 50, Coins);
        Until(() => scene.IsOpen(DialogIDs.MainMenu));
        Assert.Equal("Level 2", MainMenuScreen.instance.selectedLelvel.text);
    }

    [Fact]
    public void LevelDone_AReplayedLevelGivesTheSmallerRewardScoresNothingAndContinueReturnsToTheLevelChoice()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        // The first boot stores level 1 completed and level 2 active; the second boot on the same
        // folder reads that back.
        scene.levels[0].SetLevelState(SingleLevel.LevelState.Completed);
        scene.levels[1].SetLevelActive();
        scene = Game.Boot(data);
        LampRoom(scene.levels[0]);
        Host.PressUI("LevelsButton");
        Host.PressUI("Level 1 btn");
        Until(() => scene.IsOpen(DialogIDs.GamePlayMenu) && Loaded(scene.levels[0]));
        Host.Tap("Lamp");
        Until(() => scene.IsOpen(DialogIDs.LevelDone));
        int coins = Coins;
        Host.PressUI("ContinueButton");
        // A replayed level grants 10 coins and stores a previousScore of 0; Continue leads to the
        // level choice with the saved states unchanged.
        Assert.Equal(coins + 10, Coins);
        Assert.Equal(0, PlayerPrefs.GetInt("previousScore"));
        Until(() => scene.IsOpen(DialogIDs.ChooseLevel));
        Assert.Equal("Active", State(scene.levels[1]));
        Assert.Equal(new[] { "Completed", "Active", "Locked" }, new[] { 1, 2, 3 }.Select(TileState));
    }

    [Fact]
    public void AllLevelsCompleted_TheLastLevelsFinishOpensThatDialog()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        scene.levels[0].SetLevelState(SingleLevel.LevelState.Completed);
        scene.levels[1].SetLevelState(SingleLevel.LevelState.Completed);
        scene.levels[2].SetLevelActive();
        // Finishes index 2, the last of the three levels.
        scene = Finish(Game.Boot(data), 2);
        Host.PressUI("ContinueButton");
        Until(() => scene.IsOpen(DialogIDs.AllLevelsCompletedDialog));
        Assert.True(LevelOrder.allLevelsFinished);

        Host.PressUI("PlayAgainButton");
        // Play again returns to the main menu with level 3 loaded; openedDialogs must then hold
        // MainMenu alone.
        Host.Run(0.5f);
        Until(() => Loaded(scene.levels[2]));
        Assert.Equal(new[] { DialogIDs.MainMenu }, UIManager.instance.openedDialogs);
        // The next Play re-enters level 3, which can then be finished again.
        Host.PressUI("PlayButton");
        Until(() => scene.IsOpen(DialogIDs.GamePlayMenu) && Loaded(scene.levels[2]));
        Host.Tap("Lamp");
        Until(() => scene.IsOpen(DialogIDs.LevelDone));
    }

    [Fact]
    public void FinishLevelCleanup_ReturnsTheCameraStopsTheTimerAndTheBatAndCountsMisclicks()
    {
        var scene = Game.Boot();
        // Gives level 1 a 100-second timer so the finish can be seen stopping it.
        Bg_GameplayTimer.instance.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 100 };
        LampRoom(scene.levels[0]);
        Rooms.Play(scene);
        // Two clicks away from the lamp count as two misses.
        Host.Click(200, 900);
        Host.Click(300, 900);
        // Moves the camera off its rest point so the finish can be seen bringing it back to (0, 0,
        // -10).
        scene.camera.transform.position = new Vector3(1, 1, -10);
        Host.Tap("Lamp");
        Host.Run(1.5f);
        Assert.Equal(2, Bg_FinishLevelEvents.instance.missClick);
        Assert.Equal(new Vector3(0, 0, -10), scene.camera.transform.position);
        Assert.Equal(Status.Stopped, Bg_Troubles.instance.bezierPath[0].status);
        // The first path of Bg_Troubles must be stopped, and the time left must not change over
        // the next second.
        float left = Bg_GameplayTimer.instance.currentTime;
        Host.Run(1f);
        Assert.Equal(left, Bg_GameplayTimer.instance.currentTime);
    }

    // ---- the gameplay timer ----
    [Fact]
    public void GameplayTimer_CountsDownTicksUnder10SecondsAndStopsWhileSettingsAreOpen()
    {
        var scene = Game.Boot();
        var timer = Bg_GameplayTimer.instance;
        // With 14 seconds, 12.4 left shows "00:12", so the text drops the fraction; once under 9.5
        // the tick plays and the text takes endTimerColor.
        timer.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 14 };
        Sound(scene.levels[0], SoundItem.time_clock_tick);
        Rooms.Play(scene);
        Assert.True(UiElementsForLvl.instance.timer.activeSelf);
        Until(() => timer.currentTime < 12.5f);
        Assert.Equal("00:12", timer.timerText.text);
        // The countdown holds while settings are open and resumes after CloseButton.
        Host.PressUI("SettingsButton");
        float left = timer.currentTime;
        Host.Run(2f);
        Assert.Equal(left, timer.currentTime);
        Host.PressUI("CloseButton");
        Until(() => timer.currentTime < 9.5f);
        Assert.True(Playing(SoundItem.time_clock_tick));
        Assert.Equal(timer.endTimerColor, timer.timerText.color);
    }

    [Fact]
    public void TimeUp_OpensLevelLostWhoseRestartAndHomeWork()
    {
        var scene = Game.Boot();
        var timer = Bg_GameplayTimer.instance;
        // A 3-second timer runs out soon after play, opening LevelLost and playing time_is_up.
        timer.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 3 };
        Sound(scene.levels[0], SoundItem.time_is_up);
        Rooms.Play(scene);
        Until(() => scene.IsOpen(DialogIDs.LevelLost));
        Assert.False(scene.IsOpen(DialogIDs.GamePlayMenu));
        Assert.True(Playing(SoundItem.time_is_up));

        Host.PressUI("LevelLostRestartButton");
        Assert.False(scene.IsOpen(DialogIDs.LevelLost));
        // Restart puts the timer back to its starting 3 seconds at once and logs the restart; the
        // reloaded level times out again.
        Assert.Equal(3f, timer.currentTime);
        Assert.True(Logged("lv_1_finished_restart"));
        Until(() => scene.IsOpen(DialogIDs.GamePlayMenu) && Loaded(scene.levels[0]));
        Until(() => scene.IsOpen(DialogIDs.LevelLost));

        // Home from LevelLost closes it, shows the main menu and logs a leave.
        Host.PressUI("LevelLostHomeButton");
        Assert.False(scene.IsOpen(DialogIDs.LevelLost));
        Assert.True(scene.IsOpen(DialogIDs.MainMenu));
        Assert.True(Logged("lv_1_finished_leave"));
    }

    // ---- moving between levels ----
    [Fact]
    public void ChooseLevel_TilesShowTheLevelStatesAndATapOnAnOpenOneStartsIt()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        scene.levels[0].SetLevelState(SingleLevel.LevelState.Skipped);
        scene.levels[1].SetLevelActive();
        scene = Game.Boot(data);
        Host.PressUI("LevelsButton");
        Host.Run(0.5f);
        Assert.Equal(new[] { "Skipped", "Active", "Locked" }, new[] { 1, 2, 3 }.Select(TileState));
        // The locked level 3 tile does nothing and ChooseLevel stays open, while the skipped level
        // 1 still starts.
        Host.PressUI("Level 3 btn");
        Assert.True(scene.IsOpen(DialogIDs.ChooseLevel));
        Host.PressUI("Level 1 btn");
        Assert.False(scene.IsOpen(DialogIDs.ChooseLevel));
        Until(() => scene.IsOpen(DialogIDs.GamePlayMenu) && Loaded(scene.levels[0]));
        Assert.False(scene.IsOpen(DialogIDs.MainMenu));
        Assert.True(Logged("lv_1_start"));
    }

    [Fact]
    public void NextPreviousAndLeave_SpawnTheAdjacentLevelAndHomeReturnsToTheActiveOne()
    {
        var scene = Game.Boot();
        Rooms.Play(scene);
        // Next goes from index 0 to 1 and Previous back to 0; Previous from index 0 goes to the
        // last level, index 2.
        Host.PressUI("NextLevelButton");
        Until(() => Loaded(scene.levels[1]));
        Host.PressUI("PreviousLevelButton");
        Until(() => Loaded(scene.levels[0]));
        Host.PressUI("PreviousLevelButton");
        Until(() => Loaded(scene.levels[2]));
        Host.PressUI("SettingsButton");
        // Home from level 3 brings back the main menu with level 1 loaded and still Active, and
        // logs leaving level 3.
        Host.PressUI("HomeButton");
        Until(() => scene.IsOpen(DialogIDs.MainMenu) && Loaded(scene.levels[0]));
        Assert.Equal("Active", scene.levels[0].GetLevelStateDirectly());
        Assert.True(Logged("lv_3_finished_leave"));
    }

    [Fact]
    public void LevelOrder_AJsonOrderInPlayerPrefsReordersTheLevels()
    {
        string data = Game.NewDataFolder();
        Game.Boot(data);
        // The stored order takes effect on the next boot: defaultLevels follow it, while
        // finalLevels come out as 01, 03, 02.
        PlayerPrefs.SetString("DefaultLevelOrder", "{\"levelNames\":[\"Room_01_03\",\"Room_01_01\",\"Room_01_02\"]}");
        Game.Boot(data);
        Assert.Equal(new[] { "Room_01_03", "Room_01_01", "Room_01_02" }, Enumerable.Range(0, 3).Select(i => LevelOrder.instance.defaultLevels[i].levelName));
        Assert.Equal(new[] { "Room_01_01", "Room_01_03", "Room_01_02" }, LevelOrder.instance.finalLevels.Select(l => l.levelName));
    }

    [Fact]
    public void TestFlags_UnlockAllLevelsCompletesThemAndLockAllAfterFirstLocksThem()
    {
        var scene = Game.Boot();
        var order = LevelOrder.instance;
        // unlockAllLevels is set before FetchLevelOrderCompleted runs, after which all three tiles
        // show Completed.
        order.unlockAllLevels = true;
        order.FetchLevelOrderCompleted();
        Host.PressUI("LevelsButton");
        Host.Run(0.5f);
        Assert.Equal(new[] { "Completed", "Completed", "Completed" }, new[] { 1, 2, 3 }.Select(TileState));
        // LockAllLevelsAfterFirst leaves the first level Active and locks the others;
        // UnLockAllLevels marks all of them Completed.
        order.LockAllLevelsAfterFirst();
        Assert.Equal(new[] { SingleLevel.LevelState.Active, SingleLevel.LevelState.Locked, SingleLevel.LevelState.Locked }, scene.levels.Select(l => l.levelState));
        order.UnLockAllLevels();
        Assert.All(scene.levels, l => Assert.Equal(SingleLevel.LevelState.Completed, l.levelState));
    }

    // ---- downloads ----
    [Theory]
    [InlineData(false, NetworkReachability.ReachableViaLocalAreaNetwork, false, DialogIDs.AdditionalContentConnectToInternetDialog)]
    [InlineData(true, NetworkReachability.ReachableViaLocalAreaNetwork, false, DialogIDs.AdditionalContentWifiDialog)]
    [InlineData(true, NetworkReachability.ReachableViaCarrierDataNetwork, false, DialogIDs.AdditionalContentMobileDataDialog)]
    [InlineData(true, NetworkReachability.ReachableViaLocalAreaNetwork, true, DialogIDs.AdditionalContentClearSpaceDialog)]
    public void ContentWall_PlayShowsTheAdditionalContentDialogThatFits(bool internet, NetworkReachability reachability, bool lowStorage, DialogIDs dialog)
    {
        // Rows pick the dialog: without the local site the connect-to-internet dialog opens; with
        // it, LAN gives the Wi-Fi dialog, carrier data the mobile data dialog, and LAN with forced
        // low storage the clear-space dialog.
        var scene = Game.Boot();
        using var site = new LocalSite();
        var assets = AssetManagementController.instance;
        // Points testAddress at LocalSite so the game's internet check gets an answer.
        if (internet) SceneBuilder.Set(assets, "testAddress", site.url);
        Application.internetReachability = reachability;
        assets.forceLowStorage = lowStorage;
        // Levels 2 and 3 are marked not downloaded and listed as online, so Play meets the content
        // wall.
        scene.levels[1].downloadState = scene.levels[2].downloadState = SingleLevel.DownloadState.NotDownloaded;
        assets.onlineLevels.AddRange(new[] { scene.levels[1], scene.levels[2] });
        Host.PressUI("PlayButton");
        // Uses RealUntil because the internet check waits on LocalSite in real time.
        RealUntil(() => scene.IsOpen(dialog));
        // Puts reachability back to LAN for the cases that follow.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.False(scene.IsOpen(DialogIDs.MainMenu) || scene.IsOpen(DialogIDs.GamePlayMenu));
    }

    [Fact]
    public void ContentDownload_BehindTheWallOnWifiDownloadsTheOnlineLevels()
    {
        var scene = Game.Boot();
        using var site = new LocalSite();
        var assets = AssetManagementController.instance;
        SceneBuilder.Set(assets, "testAddress", site.url);
        // Level 3 has an Unknown download state and is listed online; the download is expected
        // after LevelDone's home button, with the site answering over LAN.
        scene.levels[2].downloadState = SingleLevel.DownloadState.Unknown;
        assets.onlineLevels.Add(scene.levels[2]);
        Rooms.Play(scene);
        Host.PressUI("HelpButton");
        Host.PressUI("SkipButton");
        Until(() => scene.IsOpen(DialogIDs.LevelDone));
        Host.PressUI("LevelDoneHomeButton");
        // Success shows as an empty onlineLevels list and Room_01_03's download state key reading
        // "Downloaded".
        RealUntil(() => assets.onlineLevels.Count == 0);
        Assert.Equal("Downloaded", PlayerPrefs.GetString("LevelDownloadStateRoom_01Room_01_03"));
        Until(() => scene.IsOpen(DialogIDs.MainMenu));
    }

    // ---- room widgets ----
    [Fact]
    public void ActivateTask_ReArmsTheDropSpotAndItsTask()
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        var drop = Rooms.Task("dropBook", ConditionEvent.DroppedOn, "Book", "Shelf");
        var lamp = LampRoom(level, "RearmShelf", room =>
        {
            var shelf = Rooms.Interactable<DropSpotObject>(room, "Shelf", new Vector2(-2, 1));
            // The shelf starts with its collider off, and the drop task is set inactive, finished
            // and completed by hand; the RearmShelf reaction must undo all of that.
            shelf.GetComponent<Collider2D>().enabled = false;
            var go = new GameObject("ActivateTask");
            go.transform.SetParent(room, false);
            var activate = go.AddComponent<Bg_Activate_Task>();
            activate.dropspotObj = shelf.gameObject;
            activate.dropTask = drop;
        });
        level.taskCollection = new[] { lamp, drop };
        Rooms.Play(scene);
        var spot = UnityEngine.Object.FindObjectOfType<DropSpotObject>();
        spot.isActive = false;
        drop.isActive = false;
        drop.isFinished = drop.tasks[0].isCompleted = drop.tasks[0].conditions[0].completed = true;
        On("RearmShelf", UnityEngine.Object.FindObjectOfType<Bg_Activate_Task>().ActivateItemAndTask);

        Host.Tap("Lamp");
        Host.Frame();
        Assert.True(spot.GetComponent<Collider2D>().enabled && spot.isActive);
        Assert.True(drop.isActive);
        Assert.False(drop.isFinished || drop.tasks[0].isCompleted || drop.tasks[0].conditions[0].completed);
    }

    [Fact]
    public void RoomHudWidgets_ShowFromTheRoomAndResetWhenTheRoomGoes()
    {
        var scene = Game.Boot();
        LampRoom(scene.levels[0], "Heat", room =>
        {
            var go = new GameObject("HudUi");
            go.transform.SetParent(room, false);
            go.AddComponent<SetLvlUI>();
        });
        Rooms.Play(scene);
        var ui = UnityEngine.Object.FindObjectOfType<SetLvlUI>();
        // Four listeners share the Heat reaction, so one lamp tap shows the Room_03_01 widget at
        // heat 1 (object and particle at index 1), shows the Room_06_04 widget and hides the asset
        // bar.
        On("Heat", ui.InvokeUIForRoom_03_01);
        On("Heat", () => ui.Heat_Room_03_01(1));
        On("Heat", ui.InvokeUIForRoom_06_04);
        On("Heat", ui.DisableAssetBar);
        var hud = UiElementsForLvl.instance;
        // Pre-filled to 0.5 so the reset to 0 on leaving the room can be seen.
        hud.bar_Room_06_04.fillAmount = 0.5f;

        Host.Tap("Lamp");
        Host.Frame();
        Assert.True(hud.uiElement_Room_03_01.activeSelf && hud.heats[1].activeSelf && hud.heatsParticle[1].isPlaying);
        Assert.True(hud.uiElement_Room_06_04.activeSelf);
        Assert.False(AssetBar.instance.gameObject.activeSelf);

        // Moving to level 2 takes the room away, and the widgets must then be hidden and the bar
        // zeroed.
        Host.PressUI("NextLevelButton");
        Until(() => Loaded(scene.levels[1]));
        Assert.False(hud.uiElement_Room_03_01.activeSelf || hud.heats[1].activeSelf || hud.uiElement_Room_06_04.activeSelf);
        Assert.Equal(0f, hud.bar_Room_06_04.fillAmount);
    }
}
