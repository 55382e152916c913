/*
 * Builds small rooms in code, with a tutorial component, step definitions and targets, then
 * registers them on the first level and plays them to check the tutorial dialog. Step creates a
 * step with a first target, an empty second target and a finish event that listeners can be added
 * to. Tutorial parents a tutorial object under the room. PlayLampTutorial builds the same lamp
 * room on each call. Finished steps are saved per room, so a second boot with the same data folder
 * checks that a step does not show again.
 */
using System.Collections.Generic;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Location = BG_TutorialTarget.TargetLocation;

public class TutorialTests
{
    static BG_TutorialStep Step(int id, string text, Location location, int targetId)
        => new BG_TutorialStep { tutorialID = id, text = text, firstTarget = new BG_TutorialTarget { targetLocation = location, targetID = targetId },
            secondTarget = new BG_TutorialTarget(), onFinishEvent = new BgEvent { eventToInvoke = new UnityEvent() } };

    static BG_TutorialObject Tutorial(Transform room, params BG_TutorialStep[] steps)
    {
        var tutorial = new GameObject("Tutorial").AddComponent<BG_TutorialObject>();
        tutorial.transform.SetParent(room, false);
        tutorial.tutorialSteps = new List<BG_TutorialStep>(steps);
        tutorial.tutorialTargets = new List<TutorialTargetObject>();
        return tutorial;
    }

    static GameScene PlayLampTutorial(string data)
    {
        var scene = Game.Boot(data);
        var room = Rooms.New("Room");
        var lamp = Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(2, 1));
        var step = Step(1, "Tap the lamp", Location.SCENE, 0);
        step.firstTarget.useCutout = true;
        // Target id 0 connects the step's first target to the lamp object, which is where the
        // cutout and the hand are placed.
        Tutorial(room, step).tutorialTargets.Add(new TutorialTargetObject { targetId = 0, targetObject = lamp.gameObject });
        Rooms.Register(scene.levels[0], room);
        return Rooms.Play(scene);
    }

    [Fact]
    public void TutorialStep_ShowsTextCutoutAndHand_FinishSavesTheStepAndFiresItsEvent()
    {
        string data = Game.NewDataFolder();
        var scene = PlayLampTutorial(data);
        int finished = 0;
        BG_TutorialObject.instance.GetTutorialStep(1).onFinishEvent.eventToInvoke.AddListener(() => finished++);
        // Opened with no active step (the intro's close or a story reaction does that), the dialog gives the inputs and its button back.
        UIManager.instance.showDialog.Invoke(DialogIDs.TutorialDialog);
        // When the dialog is opened with no active step, the UI blocker has to be off.
        Assert.True(Host.RunUntil(() => BG_TutorialDialog.instance.tutorialButton.interactable, 3f));
        Assert.False(InputManager.instance.UI_blocker.activeSelf);
        UIManager.instance.closeDialog.Invoke(DialogIDs.TutorialDialog);
        BG_TutorialObject.instance.ActivateTutorial(1);
        Assert.True(scene.IsOpen(DialogIDs.TutorialDialog));
        var dialog = BG_TutorialDialog.instance;
        Assert.Equal("Tap the lamp", dialog.tutorialText.text);
        Assert.True(Host.RunUntil(() => dialog.tutorialButton.interactable, 5f));
        var lamp = GameObject.Find("Lamp").transform.position;
        Assert.True(dialog.cutout.activeSelf);
        // Both the cutout and, after half a second, the hint hand are placed at the lamp's world
        // position.
        Assert.Equal(lamp, dialog.cutout.transform.position);
        Host.Run(0.5f);
        Assert.Equal(lamp, HintHandController.instance.transform.position);

        Host.PressUI("TutorialButton");
        Assert.False(scene.IsOpen(DialogIDs.TutorialDialog));
        Assert.Equal(1, finished);
        // Finishing a step closes the dialog and fires the step's event once. The step id is saved
        // in the room's int array and the tutorial is marked done.
        Assert.Equal(new[] { 1 }, PlayerPrefsX.GetIntArray("Room_01_01_TutorialSteps"));
        Assert.Equal(1, PlayerPrefs.GetInt("istutorialdone"));

        // On a second run with the same data, activating step 1 again does not open the dialog,
        // because the step is already saved as finished.
        scene = PlayLampTutorial(data);
        Host.Run(0.5f);
        BG_TutorialObject.instance.ActivateTutorial(1);
        Assert.False(scene.IsOpen(DialogIDs.TutorialDialog));
    }

    [Fact]
    public void ZoomZoneTutorial_ZoomsInAndOut_OpensTheTargetZoneAndMovesTheCloseButton()
    {
        var scene = Game.Boot();
        var room = Rooms.New("Room");
        var drawer = Rooms.Interactable<ZoomZoneClickObject>(room, "Drawer", new Vector2(-2, 0));
        drawer.zoomZoneId = "DrawerZZ";
        var zone = new GameObject("DrawerZZ").AddComponent<ZoomZone>();
        zone.zoomZoneId = "DrawerZZ";
        zone.transform.SetParent(room, false);
        var key = Rooms.Interactable<ClickEventObject>(zone.transform, "Key", new Vector2(1, -1));
        var marker = new GameObject("CloseMarker").AddComponent<BG_ZZCloseButtonPosition>();
        marker.transform.SetParent(zone.transform, false);
        marker.transform.localPosition = new Vector3(3, 2, 0);
        marker.CloseButton = marker.transform;
        // The helper links the drawer, which opens DrawerZZ, with the key that the second step
        // points at inside the zone.
        var helper = new GameObject("ZZTutorialHelper").AddComponent<BG_ZZTutorialHelper>();
        helper.transform.SetParent(room, false);
        helper.zoomZoneClickObject = drawer;
        helper.zzInteractableForTutorial = key.gameObject;
        // The zoom step targets object 4 of the dialog, blocks input for 4.5 seconds and ends on
        // tap-to-continue.
        var zoom = Step(1, "Pinch to zoom", Location.TUTORIAL_DIALOG_OBJECT, 4);
        zoom.firstTarget.tapToContinue = zoom.firstTarget.isZoomTutorial = true;
        zoom.firstTarget.blockDuration = 4.5f;
        var find = Step(2, "Find the key", Location.TARGET_IN_ZZ, 0);
        find.secondTarget.targetLocation = Location.TARGET_IN_ZZ;
        Tutorial(room, zoom, find);
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);

        var camera = Camera.main;
        float size = camera.orthographicSize;
        BG_TutorialObject.instance.ActivateTutorial(1);
        var hand = BG_TutorialDialog.instance.hintHandAnimatorZoom;
        // Hand animation 0 zooms the camera in, so the orthographic size shrinks. Animation 4
        // zooms back out to the starting size, checked to two decimal places.
        Assert.True(Host.RunUntil(() => hand.GetInteger("animIndex") == 0, 3f));
        Host.Run(1f);
        Assert.True(camera.orthographicSize < size);
        Assert.True(Host.RunUntil(() => hand.GetInteger("animIndex") == 4, 3f));
        Host.Run(1f);
        Assert.Equal(size, camera.orthographicSize, 2);
        Assert.True(Host.RunUntil(() => GameObject.Find("TapToContinueButton") != null, 5f));
        Host.PressUI("TapToContinueButton");
        Assert.False(scene.IsOpen(DialogIDs.TutorialDialog));

        BG_TutorialObject.instance.ActivateTutorial(2);
        // OpenZoomZone opens DrawerZZ through the helper's drawer. The zone's close button then
        // moves to the marker, compared on x and y only.
        BG_TutorialObject.instance.OpenZoomZone();
        Assert.Equal("DrawerZZ", ZoomZoneController.instance.GetOpenedZoomZoneId());
        Host.Run(1f);
        Assert.Equal((Vector2)GameObject.Find("CloseMarker").transform.position, (Vector2)BG_ZZCloseButton.instance.transform.position);
        Assert.Equal(GameObject.Find("Key").transform.position, BG_TutorialDialog.instance.hintHand.transform.position);
        Assert.True(Host.RunUntil(() => BG_TutorialDialog.instance.tutorialButton.interactable, 3f));
        Host.Run(3f);
        Assert.Equal(GameObject.Find("Key").transform.position, BG_TutorialDialog.instance.hintHand.transform.position); // the swipe ends on its second target
        Host.PressUI("TutorialButton");
        // Both step ids are saved, in the order they were finished.
        Assert.Equal(new[] { 1, 2 }, PlayerPrefsX.GetIntArray("Room_01_01_TutorialSteps"));
    }
}
