// Room helpers for the interaction tests: a room played with its tasks, screen points of world positions, asset-bar items.
using System;
using Interfaces.Inventory;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

public static class DRoom
{
    /// <summary>
    /// Play sets this before build runs, so Sound, Item and Collectable can use it inside build.
    /// </summary>
    public static SingleLevel Level;

    // Boots, gives the first level these task collections, builds the room's content and plays the level.
    public static GameScene Play(Action<Transform> build, params TaskCollection[] tasks)
    {
        var scene = Game.Boot();
        Level = scene.levels[0];
        // These replace the level's tasks. With none given the level has an empty task list.
        Level.taskCollection = tasks;
        var room = Rooms.New("Room");
        build(room);
        // The room is registered only after build, so everything build added is part of it.
        Rooms.Register(Level, room);
        return Rooms.Play(scene);
    }

    // The task's condition runs this reaction id when it completes.
    public static TaskCollection Task(string name, ConditionEvent conditionEvent, string reactionId, params string[] interactableNames)
    {
        var task = Rooms.Task(name, conditionEvent, interactableNames);
        // Only the first condition of the first task gets the id. Done reads that same condition.
        task.tasks[0].conditions[0].reactionID = reactionId;
        return task;
    }

    public static bool Done(TaskCollection task) => task.tasks[0].conditions[0].completed;

    // A reaction entry of the object for that id.
    public static ReactionObject.ReactionEvent Reaction(GameObject go, string id, ReactionObject.ReactionType type)
    {
        // An existing ReactionObject is reused, so several entries for one object share a single
        // component.
        var reactions = go.GetComponent<ReactionObject>() ?? go.AddComponent<ReactionObject>();
        reactions.AddReactionEvent();
        // AddReactionEvent appends, so the last entry is the new one.
        var reaction = reactions.reactionEvents[reactions.reactionEvents.Count - 1];
        reaction.reactionId = id;
        reaction.reactionType = type;
        // A fresh UnityEvent lets tests add listeners to the entry.
        reaction.multiEvent = new UnityEngine.Events.UnityEvent();
        return reaction;
    }

    // A sound of the level, loaded into the SoundManager's pool with the level.
    public static void Sound(SoundItem item) => Addressables.Register(item.ToString(), AudioClip.Create(item.ToString(), 44100 * 5, 1, 44100, false), Level.levelName, "FXSounds");

    /// <summary>
    /// Clips registered by Sound hold 44100 * 5 samples at 44100 Hz, which is five seconds. They
    /// still play at any check made sooner, unless stopped.
    /// </summary>
    public static bool Playing(SoundItem item) => SoundManager.instance.mySoundPool[item].AudioSource.isPlaying;

    public static Vector3 Screen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));

    public static void Drag(Vector2 from, Vector2 to)
    {
        Vector3 a = Screen(from.x, from.y), b = Screen(to.x, to.y);
        Host.Drag(a.x, a.y, b.x, b.y);
    }

    // A child of a room object: its graphics (CollectableObject shows child 0 in the room and child 1 on its way to the bar).
    public static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    // A zoom zone with its picture (it may hold the click objects of zones inside it).
    public static Transform Zone(Transform parent, string id)
    {
        var zone = new GameObject(id).AddComponent<ZoomZone>();
        zone.transform.SetParent(parent, false);
        zone.zoomZoneId = id;
        Child(zone, "Picture");
        return zone.transform;
    }

    // An asset-bar item of the level (tap to select, pull out to drag), as its prefab holds it: the counter (child 0),
    // the amount text, the crafting mark and the items of its parts.
    public static InventoryObjectCollection Item(SingleLevel level, string name, int completeIndex = 1, params string[] parts)
    {
        var item = NewItem(name, completeIndex);
        // The counter is only used by items built from parts.
        item.hasCounter = parts.Length > 0;
        foreach (var part in parts)
        {
            var partItem = NewItem(part, 1);
            partItem.transform.SetParent(item.transform, false);
            // Part items start hidden under their main item.
            partItem.gameObject.SetActive(false);
        }
        Addressables.Register(name, item.gameObject, AddressablesHolder.AddressableType.AssetBarAssets.ToString(), level.levelName);
        // The registered prefab is kept inactive.
        item.gameObject.SetActive(false);
        return item;
    }

    static InventoryObjectCollection NewItem(string name, int completeIndex)
    {
        var go = new GameObject(name, typeof(RectTransform));
        ((RectTransform)go.transform).sizeDelta = new Vector2(150f, 150f);
        var item = go.AddComponent<InventoryObjectCollection>();
        item.interactableName = name;
        item.completeIndex = completeIndex;
        go.AddComponent<Animator>();
        go.AddComponent<SelectableInventoryObject>();
        go.AddComponent<DraggableInventoryObject>();
        // Child 0 is the counter, with the amount text inside it.
        var counter = new GameObject("Counter", typeof(RectTransform), typeof(Image));
        counter.transform.SetParent(go.transform, false);
        item.amountText = new GameObject("Amount", typeof(RectTransform)).AddComponent<Text>();
        item.amountText.transform.SetParent(counter.transform, false);
        item.mainCraftingObjectIndicator = new GameObject("CraftingMark", typeof(RectTransform));
        item.mainCraftingObjectIndicator.transform.SetParent(go.transform, false);
        return item;
    }

    // A room object that goes to the asset bar when tapped, and its item.
    public static InventoryObjectCollection Collectable(Transform room, string name, Vector2 position, int completeIndex = 1)
    {
        Child(Rooms.Interactable<Interfaces.Interactable.CollectableObject>(room, name, position), "Graphics");
        return Item(Level, name, completeIndex);
    }
}
