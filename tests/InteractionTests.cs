/*
 * Drives room input through simulated pointer, key and UI actions and checks the results by
 * assertion. Each case builds a room with DRoom.Play, usually with a task whose condition names an
 * interactable. It then feeds input through Host and reads back task completion, InputManager
 * state, sound and camera values. The first case sends press and release separately, so it can
 * check what the press alone triggers before the release lets the task finish.
 */
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using Xunit;

public class InteractionTests
{
    [Fact]
    public void PointerInput_APressReachesTheMinigameControllersAndTheInteractableWithTheClickParticleAndSound()
    {
        // Counts calls to the lamp's click action; the press alone must raise it exactly once.
        int pressed = 0;
        var task = Rooms.Task("clickLamp", ConditionEvent.Clicked, "Lamp");
        DRoom.Play(room =>
        {
            Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(2, 1)).gameObject.AddComponent<BG_OnClickAction>();
            DRoom.Sound(SoundItem.pc_left_click);
        }, task);
        // The lamp is looked up by name in the playing scene, so the listener goes on the live
        // component.
        GameObject.Find("Lamp").GetComponent<BG_OnClickAction>().eventToInvoke.AddListener(() => pressed++);
        // Converts the lamp's world point (2, 1) to a screen point so the press lands on it.
        var p = DRoom.Screen(2, 1);
        Host.MouseDown(p.x, p.y);
        Assert.Equal(1, pressed);
        Assert.True(InputManager.instance.clickParticle.isPlaying);
        Assert.True(DRoom.Playing(SoundItem.pc_left_click));
        // The click particle must sit at the lamp's world point with z 0, within 0.01 units.
        Assert.True((new Vector3(2, 1, 0) - InputManager.instance.clickParticle.transform.position).magnitude < 0.01f);
        // The task is checked only after the release, once the press effects have been asserted.
        Host.MouseUp(p.x, p.y);
        Assert.True(DRoom.Done(task));
    }

    [Fact]
    public void BlockInput_TapsAreIgnoredWhileInputIsBlocked()
    {
        var task = Rooms.Task("clickLamp", ConditionEvent.Clicked, "Lamp");
        DRoom.Play(room => Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(2, 1)), task);
        // The blocker overlay stays up until Host.Run advances the full second, so the first tap
        // must not complete the task and the second must.
        InputManager.instance.DisableInputsForDuration(1f);
        Assert.True(InputManager.instance.UI_blocker.activeSelf);
        Host.Tap("Lamp");
        Assert.False(DRoom.Done(task));
        Host.Run(1f);
        Assert.False(InputManager.instance.UI_blocker.activeSelf);
        Host.Tap("Lamp");
        Assert.True(DRoom.Done(task));
    }

    [Fact]
    public void Camera_DragPansAndTheWheelZoomsClampedToTheBackground()
    {
        var scene = DRoom.Play(room => { });
        var cam = scene.camera.transform;
        // The expected x after this rightward drag lies between -10.4 and -4, so dragging right
        // moves the camera toward negative x.
        Host.Drag(900, 540, 1300, 540);
        Host.Run(1f);
        Assert.InRange(cam.position.x, -10.4f, -4f);
        // Four wide drags overshoot on purpose, and x must settle on the clamp at -10.4 to two
        // decimals.
        for (int i = 0; i < 4; i++) Host.Drag(300, 540, 1700, 540);
        Host.Run(1f);
        Assert.Equal(-10.4f, cam.position.x, 2);
        // Scrolling in must shrink the orthographic size below 5.4.
        Host.Scroll(3f);
        Host.Run(1f);
        Assert.True(scene.camera.orthographicSize < 5.4f);
        // Two downward drags push y below 0, but y may not pass -(10 - orthographicSize) with 0.01
        // slack; for a size of 4 that floor is -6.
        Host.Drag(900, 300, 900, 900);
        Host.Drag(900, 300, 900, 900);
        Host.Run(1f);
        Assert.True(cam.position.y < 0f);
        Assert.True(cam.position.y >= -(10f - scene.camera.orthographicSize) - 0.01f);
    }

    [Fact]
    public void Camera_MissclickOnTheBackgroundIsCounted()
    {
        DRoom.Play(room => { });
        // A click with no interactable under it adds one to missClick.
        Host.Click(960, 540);
        Assert.Equal(1, Bg_FinishLevelEvents.instance.missClick);
    }

    [Fact]
    public void Shake_ShakingAnObjectRaisesObjectShaken()
    {
        var task = Rooms.Task("shakeTree", ConditionEvent.Shaken, "Tree");
        DRoom.Play(room => Rooms.Interactable<ShakeObject>(room, "Tree", new Vector2(2, 1)), task);
        var p = DRoom.Screen(2, 1);
        Host.MouseDown(p.x, p.y);
        // Moves the held pointer 40 pixels to either side of the press point on alternate frames,
        // eight frames in all, which ShakeObject must read as a shake.
        for (int i = 0; i < 8; i++) { Host.SetMouse(p.x + (i % 2 == 0 ? 40 : -40), p.y); Host.Frame(); }
        Host.MouseUp(p.x, p.y);
        Assert.True(DRoom.Done(task));
    }

    [Fact]
    public void Camera_AHintFliesToItsTargetAndADoneTaskFliesBack()
    {
        var scene = DRoom.Play(room => Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(6, -3)), Rooms.Task("lamp", ConditionEvent.Clicked, "Lamp"));
        Host.PressUI("HelpButton");
        Host.PressUI("HintButton");
        Host.Run(2f);
        // The hint centers the camera on the lamp at z -10 with size 3.9.
        Assert.Equal(new Vector3(6, -3, -10), scene.camera.transform.position);
        Assert.Equal(3.9f, scene.camera.orthographicSize, 3);
        Host.Tap("Lamp");
        Host.Run(2f);
        // After the task is done the camera returns to size 5.4 and y 0, but x stays at 6.
        Assert.Equal(new Vector3(6, 0, -10), scene.camera.transform.position);
        Assert.Equal(5.4f, scene.camera.orthographicSize, 3);
    }
}
