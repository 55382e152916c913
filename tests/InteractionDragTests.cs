/*
 * Plays rooms through the DRoom and Rooms helpers and drives simulated pointer input to check
 * dragging. It covers an object following the pointer, camera scrolling at the screen edge, and
 * asset-bar items dropped on targets by a drag or by a tap followed by a tap. It also covers enter
 * and exit reactions while passing a target, and the drop-on-enter and return-to-origin variants.
 * Each test builds its room in the lambda given to DRoom.Play, then adds listeners on the live
 * objects and asserts on task completion, object state and counted events. KeyAndLock is the
 * shared setup of the drop tests.
 */
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class InteractionDragTests
{
    // A key in the room that goes to the asset bar when tapped and can be dropped from there; a lock to drop it on.
    static void KeyAndLock(Transform room)
    {
        // The key is both collectable and droppable, and it has a kinematic Rigidbody2D, so
        // trigger contacts register while physics forces leave it still.
        var key = Rooms.Interactable<CollectableObject>(room, "Key", new Vector2(-3, 1));
        key.gameObject.AddComponent<DroppableObject>();
        key.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        DRoom.Child(key, "Graphics");
        // Registers the asset-bar item of the same name, whose instantiated copy the drop tests
        // drag or tap as "Key(Clone)".
        DRoom.Item(DRoom.Level, "Key");
        var spot = Rooms.Interactable<DropSpotObject>(room, "Lock", new Vector2(2, 1));
        spot.useEnterExitEvents = true;
        // The lock's entry reacts only to an interactable named "Key", and its fresh UnityEvents
        // let a test attach listeners to the live lock.
        spot.triggerEvents.Add(new TriggerEvents { interactableName = "Key", onTriggerEnter = new UnityEvent(), onTriggerExit = new UnityEvent() });
    }

    [Fact]
    public void Drag_TheObjectFollowsThePointerAndHidesOnRelease()
    {
        DRoom.Play(room => Rooms.Interactable<DraggableObject>(room, "Leaf", new Vector2(0, 0)));
        var leaf = GameObject.Find("Leaf");
        var a = DRoom.Screen(0, 0); var b = DRoom.Screen(3, -2);
        Host.MouseDown(a.x, a.y);
        // Ten steps of a tenth each, with one frame per step, so step 5 puts the pointer halfway
        // between a and b. The position check after step 10 allows 0.01 world units.
        for (int i = 1; i <= 10; i++) { Host.SetMouse(a.x + (b.x - a.x) * i / 10, a.y + (b.y - a.y) * i / 10); Host.Frame(); }
        Assert.True((leaf.transform.position - new Vector3(3, -2, 0)).magnitude < 0.01f);
        Host.MouseUp(b.x, b.y);
        // The leaf found before must still exist after release but be inactive.
        Assert.False(leaf.activeSelf);
    }

    [Fact]
    public void Drag_HoldingAnObjectAtTheScreenEdgeScrollsTheCamera()
    {
        var scene = DRoom.Play(room => Rooms.Interactable<DraggableObject>(room, "Leaf", new Vector2(0, 0)));
        Host.MouseDown(960, 540);
        // The pointer stays held far to the right for a full second without release, and the
        // camera is expected to have moved past x 0.5.
        Host.SetMouse(1900, 540);
        Host.Run(1f);
        Assert.True(scene.camera.transform.position.x > 0.5f);
    }

    [Fact]
    public void Drop_AnItemDraggedOutOfTheBarOntoItsTargetIsUsedUp()
    {
        var task = Rooms.Task("unlock", ConditionEvent.DroppedOn, "Key", "Lock");
        int entered = 0;
        DRoom.Play(KeyAndLock, Rooms.Task("getKey", ConditionEvent.Collected, "Key"), task);
        // The listener goes on the live lock after Play, and entered must end at exactly 1, so one
        // drop fires a single enter.
        GameObject.Find("Lock").GetComponent<DropSpotObject>().triggerEvents[0].onTriggerEnter.AddListener(() => entered++);
        Host.Tap("Key");
        // Two seconds leave time for the collected key to reach the bar before its item is
        // dragged.
        Host.Run(2f);
        var target = DRoom.Screen(2, 1);
        // The bar shows a copy of the registered item, hence the (Clone) suffix Unity gives
        // instantiated objects.
        Host.DragUI("Key(Clone)", target.x, target.y, 30);
        Host.Run(0.5f);
        Assert.Equal(1, entered);
        Assert.True(DRoom.Done(task));
        // After the drop the bar item is hidden and nothing stays selected.
        Assert.False(AssetBar.instance.GetAssetInAssetbar("Key").gameObject.activeSelf);
        Assert.Null(AssetBar.instance.selected);
    }

    [Fact]
    public void Drop_TappingATargetWithTheSelectedItemDropsIt()
    {
        var task = Rooms.Task("unlock", ConditionEvent.DroppedOn, "Key", "Lock");
        DRoom.Play(KeyAndLock, Rooms.Task("getKey", ConditionEvent.Collected, "Key"), task);
        Host.Tap("Key");
        Host.Run(2f);
        Host.TapUI("Key(Clone)");
        // One tap on the bar item selects it, and tapping the lock then drops it with no drag at
        // all.
        Assert.Equal("Key(Clone)", AssetBar.instance.selected.name);
        Host.Tap("Lock");
        Assert.True(DRoom.Done(task));
        Assert.Null(AssetBar.instance.selected);
    }

    [Fact]
    public void Drop_TappingATargetThatIsCollectableToo_TheSelectedItemsDropBlocksTheCollect()
    {
        var task = Rooms.Task("fill", ConditionEvent.DroppedOn, "Key", "Basket");
        var getBasket = Rooms.Task("getBasket", ConditionEvent.Collected, "Basket");
        DRoom.Play(room =>
        {
            KeyAndLock(room);
            var basket = Rooms.Interactable<CollectableObject>(room, "Basket", new Vector2(2, -2));
            DRoom.Child(basket, "Graphics");
            // The basket is also a drop spot, so one tap could either collect it or take the
            // selected key. The asserts require the drop to win and getBasket to stay open.
            basket.gameObject.AddComponent<DropSpotObject>();
            DRoom.Item(DRoom.Level, "Basket");
        }, Rooms.Task("getKey", ConditionEvent.Collected, "Key"), task, getBasket);
        Host.Tap("Key");
        Host.Run(2f);
        Host.TapUI("Key(Clone)");
        Host.Tap("Basket");
        Assert.True(DRoom.Done(task));
        Assert.False(DRoom.Done(getBasket));
    }

    [Fact]
    public void Drop_ADroppableObjectRunsItsReactionsOnEnteringAndLeavingATarget()
    {
        var reactions = new System.Collections.Generic.List<string>();
        DRoom.Play(room =>
        {
            KeyAndLock(room);
            var key = room.Find("Key").GetComponent<DroppableObject>();
            // Removing the CollectableObject leaves a plain droppable key that is dragged straight
            // from the room instead of through the bar.
            Object.DestroyImmediate(key.GetComponent<CollectableObject>());
            key.useEnterExitEvents = true;
            key.triggerEvents.Add(new Interfaces.Interactable.TriggerEvents { interactableName = "Lock", onEnterReactionID = "near", onExitReactionID = "away" });
        });
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id));
        // The path from (-3,1) to (6,1) crosses the lock at (2,1) and leaves it, so near and then
        // away are hinted. Afterwards the key is gone, since GameObject.Find returns null for
        // inactive or destroyed objects.
        DRoom.Drag(new Vector2(-3, 1), new Vector2(6, 1));
        Assert.Equal(new[] { "near", "away" }, reactions);
        Assert.False(GameObject.Find("Key"));
    }

    [Fact]
    public void Drop_AnOnEnterObjectDropsAsItEntersItsTarget()
    {
        var task = Rooms.Task("coin", ConditionEvent.DroppedOn, "Coin", "Slot");
        DRoom.Play(room =>
        {
            // Only the coin gets a Rigidbody2D, which Unity needs on one side of a 2D trigger
            // contact.
            Rooms.Interactable<DroppableOnEnterObject>(room, "Coin", new Vector2(-3, 1)).gameObject.AddComponent<Rigidbody2D>();
            Rooms.Interactable<DropSpotObject>(room, "Slot", new Vector2(0, 1));
        }, task);
        var a = DRoom.Screen(-3, 1);
        Host.MouseDown(a.x, a.y);
        // The pointer moves 300 pixels right and stays held, and the task must complete without
        // any MouseUp.
        Host.SetMouse(a.x + 300, a.y);
        Host.Run(0.2f);
        Assert.True(DRoom.Done(task));
    }

    [Fact]
    public void Drop_ADraggableOnDropObjectReturnsFromAWrongTargetAndDropsOnTheRightOne()
    {
        var task = Rooms.Task("plug", ConditionEvent.DroppedOn, "Plug", "Socket");
        DRoom.Play(room =>
        {
            foreach (var (name, y) in new[] { ("Plug", 1), ("Spare", -1) })
            {
                var plug = Rooms.Interactable<DraggableOnDropObject>(room, name, new Vector2(-3, y));
                // Each plug also gets a DraggableObject, and returnToOrigin is set on both.
                plug.gameObject.AddComponent<DraggableObject>();
                plug.gameObject.AddComponent<Rigidbody2D>();
                plug.returnToOrigin = true;
            }
            Rooms.Interactable<DropSpotObject>(room, "Vase", new Vector2(0, -3));
            Rooms.Interactable<DropSpotObject>(room, "Socket", new Vector2(3, 1));
        }, task);
        DRoom.Drag(new Vector2(-3, -1), new Vector2(0, -3));
        Host.Run(0.2f);
        // Spare was dropped on the vase, a spot the task doesn't name. After 0.2 s it must be back
        // exactly at its start (-3,-1,0).
        Assert.Equal(new Vector3(-3, -1, 0), GameObject.Find("Spare").transform.position);
        DRoom.Drag(new Vector2(-3, 1), new Vector2(3, 1));
        Assert.True(DRoom.Done(task));
    }
}
