// Minigames in tests, played in the first level: its tasks are to complete or to skip the minigame "Mg", an
// achievement row that counts MinigameCompleted, and the minigame's root (a MinigameObject) built from the game's classes.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Interfaces.Interactable;
using Interfaces.Tasks;
using SELDELOR.Achievements;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public static class LevelMinigame
{
    static TaskCollection won, skipped;
    static AchievementController row;
    static StringWriter log;
    public static MinigameObject mgo;

    // The level is played; returns the minigame's root, inactive until Open.
    public static Transform Root(params TaskCollection[] more)
    {
        var scene = Game.Boot();
        // The log is replaced on every call and captured after Boot, so NoErrors sees only what
        // this level prints from here on.
        Console.SetOut(log = new StringWriter());
        // Both tasks target "Mg", the name given to the root's InteractableCollection below; won
        // must stay first and skipped second, since Won, Skip and Finished read tasks[0] of each.
        won = Rooms.Task("won", ConditionEvent.CompleteMiniGame, "Mg");
        skipped = Rooms.Task("skipped", ConditionEvent.MiniGameSkipped, "Mg");
        scene.levels[0].taskCollection = new[] { won, skipped }.Concat(more).ToArray();
        Rooms.Play(scene);
        row = Game.AchievementRow(AchievementsManager.AchievementType.MinigameCompleted);
        var root = SceneBuilder.Obj("Mg");
        // Components added to an inactive object get no Awake or OnEnable until it is activated,
        // so the fields set below are in place before MinigameObject first runs in Open.
        root.SetActive(false);
        mgo = root.AddComponent<MinigameObject>();
        root.GetComponent<InteractableCollection>().interactableName = "Mg";
        mgo.registerOnEnable = true;
        SceneBuilder.Set(mgo, "mgAchievement", true);
        return root.transform;
    }

    // A piece of the minigame at a local position, with a box collider of that size (none for 0).
    public static GameObject Piece(Transform parent, string name, float x, float y, float size = 1f)
    {
        var go = SceneBuilder.Obj(name, parent);
        go.transform.localPosition = new Vector3(x, y);
        if (size > 0) go.AddComponent<BoxCollider2D>().size = Vector2.one * size;
        return go;
    }

    // A piece whose tap invokes the action (BG_OnClickAction, as the scene wires it).
    public static GameObject Button(Transform parent, string name, float x, float y, UnityAction action)
    {
        var go = Piece(parent, name, x, y);
        go.AddComponent<BG_OnClickAction>().eventToInvoke.AddListener(action);
        return go;
    }

    // A value of a serialized (maybe private) class or struct of the game as Unity's serializer makes it, its fields then
    // set by name as the inspector would.
    static readonly MethodInfo serializer = typeof(GameObject).Assembly.GetType("UnityEngine.Cloner").GetMethod("InitSerializedFields", BindingFlags.NonPublic | BindingFlags.Static);
    public static T New<T>(params object[] fields) => (T)New(typeof(T), fields);
    public static object New(Type type, params object[] fields)
    {
        var o = Activator.CreateInstance(type, true);
        // The serializer runs first, so the values passed in replace its defaults; fields come as
        // name, value pairs, and an odd count or an unknown name throws.
        serializer.Invoke(null, new object[] { o, 0 });
        for (int i = 0; i < fields.Length; i += 2)
            type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, fields[i + 1]);
        return o;
    }

    /// <summary>
    /// Builds an array typed by element, so items of a private nested type can be passed as
    /// objects; an item of another type makes SetValue throw.
    /// </summary>
    public static Array Array(Type type, params object[] items)
    {
        var a = System.Array.CreateInstance(type, items.Length);
        for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
        return a;
    }

    public static void Open(Transform root)
    {
        root.gameObject.SetActive(true);
        mgo.EnableMiniGame();
        // Registration with MinigameController happens as the object is enabled; 0.3 s of play
        // lets it settle before currentMinigame is checked.
        Host.Run(0.3f);
        Assert.Same(mgo, MinigameController.instance.currentMinigame);
        Assert.True(mgo.isActive);
    }

    public static void Tap(GameObject go)
    {
        var p = Host.ScreenPointOf(go);
        Host.Click(p.x, p.y);
    }

    // Presses the piece, drags it to the world point, holds there a moment and lets go.
    public static void Drag(GameObject go, Vector3 to)
    {
        var a = Host.ScreenPointOf(go);
        var b = Camera.main.WorldToScreenPoint(to);
        Host.MouseDown(a.x, a.y);
        // Twelve steps of one frame each, so the piece passes through the points between; at i = 6
        // the pointer is halfway from a to b.
        for (int i = 1; i <= 12; i++)
        {
            Host.SetMouse(Mathf.Lerp(a.x, b.x, i / 12f), Mathf.Lerp(a.y, b.y, i / 12f));
            Host.Frame();
        }
        // Three still frames at the target before release, so the drop is read at b.
        Host.Frames(3);
        Host.MouseUp(b.x, b.y);
    }

    // The finish: completeMinigame met the level's condition, MinigameCompleted counted once, closed after 0.5 s.
    public static void Won()
    {
        Assert.True(won.tasks[0].conditions[0].completed);
        Assert.True(mgo.isActive);
        // 0.6 s is just past the 0.5 s close delay.
        Host.Run(0.6f);
        Assert.False(mgo.isActive);
        Assert.Equal(1, row.CurrentStat);
        NoErrors();
    }

    // The skip as the help dialog gives it, then the minigame's own finish.
    public static void Skip(float seconds = 0.5f)
    {
        HintManager.instance.SkipMiniGameClicked();
        // Waits up to the given seconds for the win condition.
        Host.RunUntil(() => Finished, seconds);
        Assert.True(skipped.tasks[0].conditions[0].completed);
        Won();
    }

    public static bool Finished => won.tasks[0].conditions[0].completed;

    public static void NoErrors()
    {
        var text = log.ToString();
        int at = text.IndexOf("Exception:");
        // Shows at most 1500 characters from the first "Exception:"; Math.Min keeps Substring
        // inside the text when less remains.
        Assert.True(at < 0, at < 0 ? "" : text.Substring(at, Math.Min(1500, text.Length - at)));
    }
}

// A counter target as a room makes one (CounterObject is abstract): a tap counts it, the finish marks it.
public class TapCounterObject : CounterObject
{
    public bool finished;
    /// <summary>
    /// Only a click counts; a release that ends a drag has isClick false.
    /// </summary>
    public override void OnRelese(Vector3 position, bool isClick) { if (isClick) TryIncriseCounter(); }
    public override void Finish() { finished = true; }
}
