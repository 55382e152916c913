/*
 * Checks clicking, collecting, selecting and keypad input on room objects, tapping them through
 * Host after the room is played. The click tests also cover a helper that, once toggled on, clicks
 * another object and opens a zoom zone, and a long press that pans the camera instead of clicking.
 * The collect test follows the item from the room to its asset-bar slot, and the keypad test steps
 * slot digits toward a code.
 */
using System.Collections.Generic;
using Interfaces.Interactable;
using Interfaces.Inventory;
using Interfaces.Tasks;
using UnityEngine;
using Xunit;

public class InteractionObjectTests
{
    [Fact]
    public void Click_ScriptedClicksOnEnableClickTheirObjectOrOpenItsZone()
    {
        // Completing flip runs the reaction id "flipped", which the clicker's Toggle entry below
        // answers.
        var flip = DRoom.Task("flip", ConditionEvent.Clicked, "flipped", "Switch");
        var lamp = Rooms.Task("lamp", ConditionEvent.Clicked, "Lamp");
        DRoom.Play(room =>
        {
            Rooms.Interactable<ClickEventObject>(room, "Switch", new Vector2(-2, 1));
            var clicker = new GameObject("Clicker").AddComponent<BGSimulateClick>();
            clicker.transform.SetParent(room, false);
            clicker.fakeClickObject = Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(2, 1)).gameObject;
            var opener = clicker.gameObject.AddComponent<BG_Open_ZZ>();
            opener.clickObject = Rooms.Interactable<ZoomZoneClickObject>(room, "Hatch", new Vector2(4, 1));
            ((ZoomZoneClickObject)opener.clickObject).zoomZoneId = "HatchZone";
            DRoom.Zone(room, "HatchZone");
            // The clicker starts inactive, so its click on the lamp and the opening of HatchZone
            // happen only after the flipped reaction toggles it on.
            clicker.gameObject.SetActive(false);
            DRoom.Reaction(clicker.gameObject, "flipped", ReactionObject.ReactionType.Toggle);
        }, flip, lamp);
        Host.Tap("Switch");
        Host.Run(0.5f);
        Assert.True(DRoom.Done(flip));
        Assert.True(DRoom.Done(lamp));
        Assert.Equal("HatchZone", ZoomZoneController.instance.GetOpenedZoomZoneId());
    }

    [Fact]
    public void Click_ALongPressIsAPanNotAClick()
    {
        var lamp = Rooms.Task("lamp", ConditionEvent.Clicked, "Lamp");
        var scene = DRoom.Play(room => Rooms.Interactable<ClickEventObject>(room, "Lamp", new Vector2(0, 0)), lamp);
        // Thirty steps over 200 pixels rightward count as a pan: the lamp stays unclicked and the
        // camera ends below x -0.5, opposite to the drag.
        Host.Drag(960, 540, 1160, 540, 30);
        Assert.False(DRoom.Done(lamp));
        Assert.True(scene.camera.transform.position.x < -0.5f);
    }

    [Fact]
    public void Collect_TheItemFliesToItsAssetBarSlotWithItsSoundAndIsAdded()
    {
        var task = Rooms.Task("getKey", ConditionEvent.Collected, "Key");
        DRoom.Play(room =>
        {
            var key = Rooms.Interactable<CollectableObject>(room, "Key", new Vector2(-3, 1));
            DRoom.Child(key, "Graphics");
            // Child 0 is the room graphic and child 1 is this inactive ToBar graphic, which the
            // assert after the tap expects to be shown.
            DRoom.Child(key, "ToBar").SetActive(false);
            DRoom.Item(DRoom.Level, "Key");
            DRoom.Sound(SoundItem.CollectSound);
        }, task);
        Host.Tap("Key");
        Assert.True(DRoom.Done(task));
        Assert.True(DRoom.Playing(SoundItem.CollectSound));
        var item = AssetBar.instance.GetAssetInAssetbar("Key");
        var key = AssetBar.instance.GetAssetInInteractables("Key");
        Assert.True(key.transform.GetChild(1).gameObject.activeSelf);
        // Two seconds cover the flight, after which the room key must sit on the bar item within
        // 0.01, hidden, while the item shows and is complete.
        Host.Run(2f);
        Assert.False(key.gameObject.activeSelf);
        Assert.True((key.transform.position - item.transform.position).magnitude < 0.01f);
        Assert.True(item.gameObject.activeSelf);
        Assert.True(item.isComplete());
    }

    [Fact]
    public void Select_TappingASelectableObjectSelectsAndDeselectsIt()
    {
        var events = new List<string>();
        DRoom.Play(room => Rooms.Interactable<SelectableObject>(room, "Box", new Vector2(2, 1)));
        InteractableObjectEvents.instance.interactableSelected.AddListener(o => events.Add("selected " + o.GetInteractableName()));
        InteractableObjectEvents.instance.interactableDeselected.AddListener(o => events.Add("deselected " + o.GetInteractableName()));
        Host.Tap("Box");
        // The wait separates the two taps: the first must select and the second deselect.
        Host.Run(0.5f);
        Host.Tap("Box");
        Assert.Equal(new[] { "selected Box", "deselected Box" }, events);
    }

    [Fact]
    public void Keypad_TheRightDigitsCompleteTheKeypad()
    {
        var task = Rooms.Task("open", ConditionEvent.CompleteKeypad, "Safe");
        string keypadEvent = null;
        DRoom.Play(room =>
        {
            var safe = Rooms.Interactable<Keypad>(room, "Safe", new Vector2(0, 0));
            // The safe's collider is removed so that only the slots take the taps.
            Object.DestroyImmediate(safe.GetComponent<Collider2D>());
            safe.code = "12";
            for (int s = 0; s < 2; s++)
            {
                // Slots at x -1 and 1 each get three digit children plus start and end markers,
                // with the start one unit above the slot.
                var slot = Rooms.Interactable<KeypadSlot>(safe.transform, "Slot" + s, new Vector2(s * 2 - 1, 0));
                var digits = new GameObject("Digits").transform;
                digits.SetParent(slot.transform, false);
                for (int d = 0; d < 3; d++) DRoom.Child(digits, "Digit" + d);
                slot.startPos = DRoom.Child(slot, "Start").transform;
                slot.endPos = DRoom.Child(slot, "End").transform;
                slot.startPos.localPosition = new Vector3(0, 1, 0);
            }
        }, task);
        // Records the keypad name joined with its slot count, expected as "Safe2".
        ReactionController.instance.keypadEvent.AddListener((name, slots) => keypadEvent = name + slots.Count);
        // Slot1 is tapped twice and Slot0 once, giving indices 1 and 2, which spell the code "12";
        // Slot1's currentIndex must be 2.
        foreach (var slot in new[] { "Slot1", "Slot0", "Slot1" }) { Host.Tap(slot); Host.Run(0.5f); }
        Assert.True(DRoom.Done(task));
        Assert.Equal("Safe2", keypadEvent);
        Assert.Equal(2, GameObject.Find("Slot1").GetComponent<KeypadSlot>().currentIndex);
    }
}
