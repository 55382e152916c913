// Room content for tests: the game has no level prefabs of its own, so a test builds a small room from the game's
// classes, gives the level its task collections and registers the room in the Addressables catalog.
using System.Collections.Generic;
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class Rooms
{
    // A task collection of one task with one condition: the event on the named interactables.
    public static TaskCollection Task(string name, ConditionEvent conditionEvent, params string[] interactableNames)
    {
        var collection = ScriptableObject.CreateInstance<TaskCollection>();
        collection.name = collection.taskCollectionName = name;
        collection.isActive = true;
        var task = new SingleTask(name);
        // conditions[0] relies on a new SingleTask already holding one condition.
        task.conditions[0].conditionEvent = conditionEvent;
        task.conditions[0].interactableNames = new List<string>(interactableNames);
        collection.tasks = new List<SingleTask> { task };
        return collection;
    }

    // An interactable of the room: a collider, the InteractableCollection with its name and the behaviour T.
    public static T Interactable<T>(Transform room, string interactableName, Vector2 position) where T : InteractableObject
    {
        var go = new GameObject(interactableName);
        // With false, the parent's transform is not folded in, so the position set next is local
        // to the room.
        go.transform.SetParent(room, false);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider2D>();
        // GetComponent finds the InteractableCollection only if adding T brought one along; in a
        // room from New, T's Awake waits until the room is active, so the name is set first.
        var interactable = go.AddComponent<T>();
        go.GetComponent<InteractableCollection>().interactableName = interactableName;
        return interactable;
    }

    // A room root, inactive until it is registered, so that nothing in it wakes before the level loads it.
    public static Transform New(string name)
    {
        var room = new GameObject(name);
        room.SetActive(false);
        return room.transform;
    }

    // Registers the room as the level's content of that type, under the labels LevelManager asks for.
    public static void Register(SingleLevel level, Transform room, AddressablesHolder.AddressableType type = AddressablesHolder.AddressableType.InteractableAssets)
    {
        // The room is filed under its own name, with the type name and the level name as labels.
        Addressables.Register(room.name, room.gameObject, type.ToString(), level.levelName);
    }

    // The start up to a loaded level in the gameplay menu (the level's content registered before the call).
    public static GameScene Play(GameScene scene)
    {
        Host.PressUI("PlayButton");
        // Waits at most 10 s for the gameplay menu with every load finished, then runs half a
        // second more.
        Host.RunUntil(() => scene.IsOpen(DialogIDs.GamePlayMenu) && !LevelManager.isCurrentlyLoadingLevel && !LoadingPanel.instance.loading, 10f);
        Host.Run(0.5f);
        return scene;
    }
}
