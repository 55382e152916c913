/*
 * Checks the hint system in small played levels. A test opens the help UI, presses a hint, and
 * then reads the hint balance, the hand's position and gesture, and the camera. The balance lives
 * in the EconomyManager inventory and is also saved as JSON under the PlayerPrefs key
 * "LocalUserInventory". Hand is HintHandController's transform, and Gesture is the animIndex
 * integer on the Animator of its first child. Level builds one room with a click task and a
 * clickable object for each named position. The cases cover tapping through tasks in turn, holding
 * the pointer, dialogs, zoom zones, mini-game skips and hints placed on single objects.
 */
using System.Collections.Generic;
using Economy;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using Xunit;

public class HintTests
{
    static Transform Hand => HintHandController.instance.transform;
    static int Gesture => Hand.GetChild(0).GetComponent<Animator>().GetInteger("animIndex");
    static Economy.Inventory.UserInventory Inventory => EconomyManager.instance.inventory;

    // A level whose tasks, in hint group 0 (but the last two: SingleLevel.FixAquariumTasks), are clicks on the named objects of one room.
    static (GameScene, Transform) Level(params (string name, Vector2 at)[] objects)
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        var room = Rooms.New("Room");
        var tasks = new List<TaskCollection>();
        foreach (var (name, at) in objects)
        {
            // Each object gets a click task named "click" + name and a ClickEventObject at its
            // position.
            tasks.Add(Rooms.Task("click" + name, ConditionEvent.Clicked, name));
            Rooms.Interactable<ClickEventObject>(room, name, at);
        }
        level.taskCollection = tasks.ToArray();
        Rooms.Register(level, room);
        return (scene, room);
    }

    [Fact]
    public void ShowHint_SpendsOneHintPerGroupFliesToTheObjectTapsItAndFollowsToTheNextTasksCollect()
    {
        var (scene, room) = Level(("Lamp", new Vector2(6, 2)), ("Book", new Vector2(-6, -2)), ("Door", Vector2.zero), ("Window", Vector2.zero));
        // Lamp's condition is given a reaction id, which is raised with BeforeHint when the hint
        // targets it, ahead of "Hint Used".
        scene.levels[0].taskCollection[0].tasks[0].conditions[0].reactionID = "Lamp glows";
        // Book's task becomes a collect task, so after Lamp is tapped the hint follows on to it.
        scene.levels[0].taskCollection[1].tasks[0].conditions[0].conditionEvent = ConditionEvent.Collected;
        Rooms.Play(scene);
        Inventory.hintsBalance = 2;
        var reactions = new List<(string, ReactionObject.CompletionType)>();
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add((id, type)));

        Host.PressUI("HelpButton");
        Host.PressUI("HintButton");
        Assert.Equal(1, Inventory.hintsBalance);
        Assert.Contains("\"hintsBalance\":1", PlayerPrefs.GetString("LocalUserInventory"));
        Assert.Equal(new[] { ("Lamp glows", ReactionObject.CompletionType.BeforeHint), ("Hint Used", ReactionObject.CompletionType.Simulation) }, reactions);
        Host.Run(1f);
        Assert.Equal(room.Find("Lamp").position, Hand.position);
        Assert.Equal((int)HintHandController.HandAnimationStates.TapLoop, Gesture);
        // The camera pans towards Lamp at x = 6.
        Assert.True(scene.camera.transform.position.x > 1f);

        // Pressing the hint button again while a hint is showing costs nothing.
        Host.PressUI("HintButton");
        Assert.Equal(1, Inventory.hintsBalance);

        // After Lamp is tapped, the hand moves on to Book with no further charge, so the balance
        // stays at 1.
        Host.Tap("Lamp");
        Host.Run(1.5f);
        Assert.Equal(room.Find("Book").position, Hand.position);
        Assert.Equal((int)HintHandController.HandAnimationStates.TapLoop, Gesture);
        Assert.Equal(1, Inventory.hintsBalance);
    }

    [Fact]
    public void HoldHint_WhileThePointerIsDownOrADialogIsOpenTheHandHidesAndTheHintWaits()
    {
        var (scene, room) = Level(("Lamp", new Vector2(6, 2)));
        Rooms.Play(scene);
        Inventory.hintsBalance = 2;
        Host.PressUI("HelpButton");
        Host.PressUI("HintButton");
        Host.Run(1f);
        Assert.Equal(room.Find("Lamp").position, Hand.position);

        // While the pointer is held down, the hand leaves the target and the hint is disabled. A
        // hint button press in that time does not bring the hand back.
        Host.MouseDown(100, 100);
        Assert.NotEqual(room.Find("Lamp").position, Hand.position);
        Assert.False(HintHandController.instance.IsHintEnabled());
        Host.PressUI("HintButton");
        Host.Run(1f);
        Assert.NotEqual(room.Find("Lamp").position, Hand.position);

        // After release, the waiting hint returns to Lamp within 1.5 s.
        Host.MouseUp(100, 100);
        Host.Run(1.5f);
        Assert.Equal(room.Find("Lamp").position, Hand.position);

        // An open settings dialog also disables the hint, and closing it enables the hint again.
        Host.PressUI("SettingsButton");
        Assert.False(HintHandController.instance.IsHintEnabled());
        Assert.NotEqual(room.Find("Lamp").position, Hand.position);
        Host.PressUI("CloseButton");
        Assert.True(HintHandController.instance.IsHintEnabled());
    }

    [Fact]
    public void ShowHint_ForATaskInAClosedZoomZoneTapsItsOpenerThenTheObjectInside()
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        var task = Rooms.Task("clickKey", ConditionEvent.Clicked, "Key");
        // The task's object lies inside the zoom zone DrawerZone, which is closed at the start.
        task.tasks[0].zoomZone = "DrawerZone";
        level.taskCollection = new[] { task };
        var room = Rooms.New("Room");
        Rooms.Interactable<ZoomZoneClickObject>(room, "Drawer", new Vector2(-5, 1)).zoomZoneId = "DrawerZone";
        var zone = new GameObject("DrawerZone");
        zone.transform.SetParent(room, false);
        zone.AddComponent<ZoomZone>().zoomZoneId = "DrawerZone";
        Rooms.Interactable<ClickEventObject>(zone.transform, "Key", new Vector2(0.5f, 0));
        Rooms.Register(level, room);
        Rooms.Play(scene);
        Inventory.hintsBalance = 2;

        Host.PressUI("HelpButton");
        Host.PressUI("HintButton");
        Assert.Equal(1, Inventory.hintsBalance);
        Host.Run(1f);
        // The first hint goes to the Drawer that opens the zone, with a single tap gesture, and
        // the camera pans left towards x = −5.
        Assert.Equal(room.Find("Drawer").position, Hand.position);
        Assert.Equal((int)HintHandController.HandAnimationStates.TapSingle, Gesture);
        Assert.True(scene.camera.transform.position.x < -1f);

        Host.Tap("Drawer");
        Host.Run(1f);
        Assert.Equal("DrawerZone", ZoomZoneController.instance.GetOpenedZoomZoneId());
        // Once the zone is open, a further hint points at Key inside it and costs nothing more.
        Host.PressUI("HintButton");
        Host.Run(1f);
        Assert.Equal(GameObject.Find("Key").transform.position, Hand.position);
        Assert.Equal(1, Inventory.hintsBalance);
    }

    [Fact]
    public void SkipMiniGame_BySkipSpendsOneAndByVideoSkipsWithoutOne()
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        level.taskCollection = new[] { Rooms.Task("skipPuzzle", ConditionEvent.MiniGameSkipped, "Puzzle") };
        var room = Rooms.New("Room");
        Rooms.Interactable<MinigameObject>(room, "Puzzle", Vector2.zero).registerOnEnable = true;
        Rooms.Register(level, room);
        Rooms.Play(scene);
        Host.Run(1f);
        int skipped = 0;
        // Counts only the "MiniGame Skipped" reactions.
        ReactionController.instance.hint.AddListener((id, type) => skipped += id == "MiniGame Skipped" ? 1 : 0);

        Host.PressUI("HelpButton");
        // Skipping with a skip completes the task, leaves skipsBalance at 0 (also saved), and
        // keeps the help dialog open.
        Host.PressUI("SkipMiniGameButton");
        Assert.Equal(1, skipped);
        Assert.True(level.taskCollection[0].tasks[0].conditions[0].completed);
        Assert.Equal(0, Inventory.skipsBalance);
        Assert.Contains("\"skipsBalance\":0", PlayerPrefs.GetString("LocalUserInventory"));
        Assert.Contains(DialogIDs.HelpDialog, UIManager.instance.openedDialogs);
        // With no skips left, the skip button can no longer be pressed, and the button that shows
        // the skips are missing appears.
        Assert.False(Host.PressUI("SkipMiniGameButton"));
        Assert.NotNull(GameObject.Find("SkipMiniGameMissingButton"));

        // The video route skips the mini-game between 1 s and 2.5 s after the press, and uses no
        // skip from the balance.
        Host.PressUI("skipMiniGameVideoButton");
        Host.Run(1f);
        Assert.Equal(1, skipped);
        Host.Run(1.5f);
        Assert.Equal(2, skipped);
        Assert.Equal(0, Inventory.skipsBalance);
    }

    [Fact]
    public void MinigameHint_SpendsAHintRefreshesTheLabelAndTapsTheNextStep()
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        level.taskCollection = new[] { Rooms.Task("flip", ConditionEvent.CompleteMiniGame, "Flip") };
        var room = Rooms.New("Room");
        var tile = new GameObject("Tile");
        tile.transform.SetParent(room, false);
        tile.transform.localPosition = new Vector3(3, 1, 0);
        var flip = Rooms.Interactable<MinigameObject>(room, "Flip", Vector2.zero).gameObject.AddComponent<BgClickFlip>();
        flip.flipObjects = new[] { new BgClickFlip.ObjectInfo { clickObject = tile, flipIsCorrect = true } };
        SceneBuilder.Button("FlipHintButton", room, null);
        Rooms.Register(level, room);
        Rooms.Play(scene);
        // The button is wired after Rooms.Play to the live BgClickFlip found by name.
        GameObject.Find("FlipHintButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(GameObject.Find("Flip").GetComponent<BgClickFlip>().Hint);
        Inventory.hintsBalance = 2;

        Host.PressUI("FlipHintButton");
        Assert.Equal(1, Inventory.hintsBalance);
        // The TrackHintRefresh label shows the new balance, 1, as soon as the hint is spent.
        Assert.Equal("1", Object.FindObjectOfType<TrackHintRefresh>().GetComponent<TMPro.TextMeshProUGUI>().text);
        Host.Run(1f);
        Assert.Equal(GameObject.Find("Tile").transform.position, Hand.position);
        Assert.Equal((int)HintHandController.HandAnimationStates.TapSingle, Gesture);
    }

    [Fact]
    public void ShowHintOnObject_PointsAtItUntilItIsTapped()
    {
        var scene = Game.Boot();
        var room = Rooms.New("Room");
        var clock = new GameObject("Clock");
        clock.transform.SetParent(room, false);
        clock.transform.localPosition = new Vector3(5, -1, 0);
        clock.AddComponent<BoxCollider2D>();
        clock.AddComponent<BG_ShowHint>();
        SceneBuilder.Button("ClockHintButton", room, null);
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        GameObject.Find("ClockHintButton").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(GameObject.Find("Clock").GetComponent<BG_ShowHint>().ShowHint);
        var at = GameObject.Find("Clock").transform.position;

        Host.PressUI("ClockHintButton");
        Host.Run(1f);
        // The hand stays on the clock for at least five seconds.
        Assert.Equal(at, Hand.position);
        Assert.True(scene.camera.transform.position.x > 1f);
        Host.Run(4f);
        Assert.Equal(at, Hand.position);

        // After the clock is tapped, pressing its hint button no longer sends the hand to it.
        Host.Tap("Clock");
        Host.PressUI("ClockHintButton");
        Host.Run(1f);
        Assert.NotEqual(at, Hand.position);
    }

    [Fact]
    public void HintPrototype_MovesOnToTheNextGroupOnceAGroupHasNothingOpen()
    {
        var (scene, _) = Level(("Lamp", new Vector2(6, 2)), ("Book", new Vector2(-6, -2)));
        // Book's task is moved to hint group 1, so group 0 holds only Lamp's task.
        scene.levels[0].taskCollection[1].hintGroup = 1;
        Rooms.Play(scene);
        Host.Tap("Lamp");
        Host.Run(0.5f);
        Assert.True(scene.levels[0].taskCollection[0].isFinished);
        var hints = new GameObject("HintController").AddComponent<HintController>();
        Host.Frame();
        // After Lamp's task is finished, two ShowHint calls end on Book's collection, because
        // group 0 has nothing left open.
        hints.ShowHint();
        hints.ShowHint();
        Assert.Equal("clickBook", hints.currentTaskCollectionName);
    }
}
