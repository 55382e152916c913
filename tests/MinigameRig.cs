// A minigame in a room for tests: the level's room holds a zoom zone with the minigame (its MinigameObject and its
// MiniGameInputController) and the object that opens the zone. The level's task waits for CompleteMiniGame on it, and an
// achievement row counts MinigameCompleted. The log is kept, to see that no exception ended a move.
using System;
using System.IO;
using System.Linq;
using Interfaces.Tasks;
using SELDELOR.Achievements;
using UnityEngine;
using Xunit;

public class MinigameRig
{
    public GameScene scene;
    public Transform pieces;
    public MinigameObject minigame;
    public MiniGameInputController game;
    public TaskCondition condition;
    public AchievementController achievement;
    readonly StringWriter log = new StringWriter();
    readonly string name;

    // build gives the minigame its pieces and fields while nothing of the room is awake yet.
    public MinigameRig(string name, Type controller, Action<MinigameRig> build)
    {
        this.name = name;
        scene = Game.Boot();
        var level = scene.levels[0];
        var task = Rooms.Task(name, ConditionEvent.CompleteMiniGame, name);
        // The task's zoomZone, the opener's zoomZoneId and the zone's id must be the same string.
        task.tasks[0].zoomZone = name + "Zone";
        level.taskCollection = new[] { task };
        condition = task.tasks[0].conditions[0];

        var room = Rooms.New("Room");
        Rooms.Interactable<ZoomZoneClickObject>(room, "Open" + name, new Vector2(8, 4)).zoomZoneId = name + "Zone";
        var zone = SceneBuilder.Obj(name + "Zone", room).AddComponent<ZoomZone>();
        zone.zoomZoneId = name + "Zone";
        // The zone stays inactive until the opener is tapped, so nothing in it wakes during build.
        zone.gameObject.SetActive(false);
        pieces = SceneBuilder.Obj(name, zone.transform).transform;
        minigame = pieces.gameObject.AddComponent<MinigameObject>();
        pieces.GetComponent<Interfaces.Interactable.InteractableCollection>().interactableName = name;
        SceneBuilder.Set(minigame, "mgAchievement", true);
        game = (MiniGameInputController)pieces.gameObject.AddComponent(controller);
        build(this);
        // Registered after build, so the copies made on load include the pieces and fields build
        // set.
        Rooms.Register(level, room);

        achievement = Game.AchievementRow(AchievementsManager.AchievementType.MinigameCompleted);

        // From here pieces, minigame and game are swapped for the copies; references taken inside
        // build point at the originals.
        Rooms.Play(scene);
        // The true argument includes inactive objects; the zone is inactive until Open.
        minigame = UnityEngine.Object.FindObjectsOfType<MinigameObject>(true).First(m => m.name == name);
        pieces = minigame.transform;
        game = (MiniGameInputController)minigame.GetComponent(controller);
        // The log starts after the level loads, so only what the moves print is checked.
        Console.SetOut(log);
    }

    // A piece of the minigame with a collider, at a position in the zone.
    public GameObject Piece(string pieceName, float x, float y, Transform parent = null)
    {
        var go = SceneBuilder.Obj(pieceName, parent ?? pieces);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    // The player opens the zoom zone of the minigame; a tap on empty space (the room's background) is then ignored.
    public void Open()
    {
        Host.Tap("Open" + name);
        Host.Run(0.5f);
        Assert.True(minigame.gameObject.activeInHierarchy);
        // Help section 0 must stay hidden unless the minigame has a keypad hint.
        if (!minigame.keypadHint && !minigame.keypadButtonsHint) Assert.False(GameplayScreen.instance.helpDialog.helpSections[0].activeSelf);
        // Screen point 100, 100 lands on the background; it must change nothing and throw nothing.
        Host.Click(100, 100);
        AssertNoException();
    }

    // Where the room's art is narrower than the screen, CameraMoveController centres the camera on it, and a press beside
    // the art hits no collider.
    public static void ClickBesideTheArt()
    {
        // Art 16 by 10.8 units, so screen x = 10 on the middle row falls beside it.
        UnityEngine.Object.FindObjectOfType<Background>().GetComponent<BoxCollider2D>().size = new Vector2(16f, 10.8f);
        Host.Click(10, 540);
    }

    // After the level loads, the room's objects are the copies made from the registered room.
    public GameObject Find(string pieceName) => pieces.GetComponentsInChildren<Transform>(true).First(t => t.name == pieceName).gameObject;

    public Vector3 Screen(string pieceName) => Host.ScreenPointOf(Find(pieceName));

    // MinigameController's finish: completeMinigame meets the CompleteMiniGame condition, the achievement counts, and the
    // minigame closes (minigame mode ends) after 0.5 s.
    public void AssertWon()
    {
        // Waits up to 5 s for the condition before failing.
        Assert.True(Host.RunUntil(() => condition.completed, 5f), "the minigame was not finished");
        Assert.Equal(1, achievement.CurrentStat);
        Assert.True(minigame.isActive);
        Host.Run(0.6f);
        Assert.False(minigame.isActive);
        // Help section 2 must be hidden once the minigame has closed.
        Assert.False(GameplayScreen.instance.helpDialog.helpSections[2].activeSelf);
        AssertNoException();
    }

    public void AssertNotWon()
    {
        Host.Run(1f);
        Assert.False(condition.completed);
        AssertNoException();
    }

    /// <summary>
    /// The whole log since the rig was built is searched, so an earlier exception also fails later
    /// checks.
    /// </summary>
    public void AssertNoException() => Assert.DoesNotContain("Exception:", log.ToString());
}
