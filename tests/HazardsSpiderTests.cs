/*
 * Runs two spider minigames end to end through simulated input. Each test boots a scene and ties a
 * CompleteMiniGame task to a MinigameObject. It then fills the minigame component's fields by
 * hand, registers the room and plays the scene. After that it drags tools or taps objects and
 * checks animator flags, counters and whether the task finished. Part, Tool and Thing build the
 * game objects the components expect. DragWorld turns world coordinates into the screen
 * coordinates that Host.Drag works in.
 */
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using Xunit;

public class HazardsSpiderTests
{
    /// <summary>
    /// Builds a hit target under parent at a local position, with a 0.6 by 0.6 BoxCollider2D and an
    /// Animator, then adds and returns T. The sweep test relies on the dragged tool reaching these
    /// colliders.
    /// </summary>
    static T Part<T>(Transform parent, string name, Vector2 position) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
        go.AddComponent<Animator>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Makes a draggable tool with a trigger collider and a kinematic Rigidbody2D. Unity 2D raises
    /// trigger callbacks only when one of the two colliders has a Rigidbody2D, and kinematic keeps
    /// gravity from moving it.
    /// </summary>
    static DraggableObject Tool(Transform room, string name, Vector2 position)
    {
        var tool = Rooms.Interactable<DraggableObject>(room, name, position);
        tool.GetComponent<BoxCollider2D>().isTrigger = true;
        tool.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        return tool;
    }

    /// <summary>
    /// Needs Camera.main, so it must run after the scene is playing. Otherwise Camera.main is null
    /// and the call throws.
    /// </summary>
    static void DragWorld(Vector2 from, Vector2 to)
    {
        var a = Camera.main.WorldToScreenPoint(from);
        var b = Camera.main.WorldToScreenPoint(to);
        Host.Drag(a.x, a.y, b.x, b.y, 60);
    }

    [Fact]
    public void Spider_CuttingEveryLegAndSprayingEveryEyeMakesItFallAndFinishesTheMinigame()
    {
        var scene = Game.Boot();
        // The task is matched against the interactable named "Spider" created below, so the two
        // names must agree.
        var task = Rooms.Task("spiderDone", ConditionEvent.CompleteMiniGame, "Spider");
        scene.levels[0].taskCollection = new[] { task };
        var room = Rooms.New("Room");
        var spider = Rooms.Interactable<MinigameObject>(room, "Spider", new Vector2(0, -4));
        spider.isInScene = true;
        var game = spider.gameObject.AddComponent<Bg_Spider>();
        game.spider = new GameObject("SpiderBody", typeof(Animator));
        game.spider.transform.SetParent(spider.transform, false);
        game.legs = new GameObject[8];
        // Places the legs at x = -4 to 3 on y = 0. The scissors start at (-6, 0), so one drag to
        // (5, 0) passes over all eight.
        for (int i = 0; i < 8; i++) game.legs[i] = Part<Bg_Spider_Leg>(room, "Leg" + i, new Vector2(-4 + i, 0)).gameObject;
        game.eyes = new GameObject[4];
        // Places the eyes at x = -2 to 1 on y = 2. The spray drag from (-6, 2) to (3, 2) covers
        // all four.
        for (int i = 0; i < 4; i++) game.eyes[i] = Part<Bg_Spider_eye>(room, "Eye" + i, new Vector2(-2 + i, 2)).gameObject;
        game.scissors = Tool(room, "scissors", new Vector2(-6, 0)).gameObject;
        game.spray = Tool(room, "spray", new Vector2(-6, 2)).gameObject;
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        int legsOver = 0;
        // Counts only hints whose id is exactly "leggsCutted", spelled as the game sends it.
        ReactionController.instance.hint.AddListener((id, type) => { if (id == "leggsCutted") legsOver++; });

        DragWorld(new Vector2(-6, 0), new Vector2(5, 0));
        Assert.Equal(8, Bg_Spider.Instance.legsCutted);
        Assert.True(Bg_Spider.Instance.legs[7].GetComponent<Animator>().GetBool("cut"));
        // After the sweep, a cut leg's collider is expected to be off.
        Assert.False(Bg_Spider.Instance.legs[0].GetComponent<Collider2D>().enabled);
        DragWorld(new Vector2(-6, 2), new Vector2(3, 2));
        Assert.Equal(4, Bg_Spider.Instance.eyesClosed);
        Assert.True(Bg_Spider.Instance.eyes[3].GetComponent<Animator>().GetBool("spray"));
        // Eight legs were cut, but the hint must have fired exactly once.
        Assert.Equal(1, legsOver);
        // Finishing is delayed: the task is still open right after the last eye and only completes
        // after the 1.5 s run below.
        Assert.False(task.isFinished);
        Host.Run(1.5f);
        Assert.True(Bg_Spider.Instance.spider.GetComponent<Animator>().GetBool("fallback"));
        Assert.True(task.isFinished);
    }

    static GameObject Thing(Transform parent, string name, Vector2 position, bool collider = false)
    {
        var go = new GameObject(name, typeof(Animator));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        if (collider) go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        return go;
    }

    /// <summary>
    /// Gives a knob an empty but non-null event list, so its correct and wrong callbacks have
    /// nothing to invoke.
    /// </summary>
    static BgEventSystem NoEvents() => new BgEventSystem { events = new BgEvent[0] };

    [Fact]
    public void SpiderTv_ColoursInOrderThenTheKnobsMakeTheSpiderFallAndFinishTheMinigameOnce()
    {
        var scene = Game.Boot();
        var task = Rooms.Task("tvDone", ConditionEvent.CompleteMiniGame, "Tv");
        scene.levels[0].taskCollection = new[] { task };
        var room = Rooms.New("Room");
        var tv = Rooms.Interactable<MinigameObject>(room, "Tv", new Vector2(0, -4));
        tv.isInScene = true;
        var game = tv.gameObject.AddComponent<Bg_TvAndSpider>();
        // The order of this array is the correct colour order. Sequence and correctSequence share
        // the same button at each index.
        string[] colours = { "Red", "Green", "Blue", "Yellow", "Purple" };
        game.sequence = new Bg_TvAndSpider.Sequence[5];
        game.correctSequence = new Bg_TvAndSpider.CorrectCombination[5];
        for (int i = 0; i < 5; i++)
        {
            var button = Thing(room, colours[i], new Vector2(-4 + 2 * i, 3), true);
            // Each button gets an inactive "Light" child.
            Thing(button.transform, "Light", Vector2.zero).SetActive(false);
            game.sequence[i].sequenceObj = game.correctSequence[i].obj = button;
        }
        game.circle = new Bg_TvAndSpider.CircleAngle[2];
        string[] knobs = { "legs_rotation_knob", "eyes_rotation_knob" };
        // Each tap turns a knob by 45 degrees, animated at 180 degrees per second, toward a target
        // of 10 degrees.
        for (int i = 0; i < 2; i++)
            game.circle[i] = new Bg_TvAndSpider.CircleAngle { circle = Thing(room, knobs[i], new Vector2(-2 + 4 * i, 0), true), tapRotation = 45, degreePerSec = 180,
                correctAngle = 10, correctAngleSecond = 10, neighbour = new Bg_TvAndSpider.Neighbour[0], onCorrect = NoEvents(), onWrong = NoEvents() };
        game.lamps = new[] { Thing(room, "Lamp0", Vector2.zero), Thing(room, "Lamp1", Vector2.zero), Thing(room, "Lamp2", Vector2.zero) };
        game.horizontalStatic1 = new[] { Thing(room, "H1a", Vector2.zero), Thing(room, "H1b", Vector2.zero) };
        game.horizontalStatic2 = new[] { Thing(room, "H2a", Vector2.zero), Thing(room, "H2b", Vector2.zero) };
        game.verticalStatic = Thing(room, "Vertical", Vector2.zero);
        game.spider = Thing(room, "TvSpider", Vector2.zero).GetComponent<Animator>();
        game.spiderLegs = new Animator[8];
        for (int i = 0; i < 8; i++) game.spiderLegs[i] = Thing(room, "TvLeg" + i, Vector2.zero).GetComponent<Animator>();
        game.spiderEyes = new Animator[4];
        for (int i = 0; i < 4; i++) game.spiderEyes[i] = Thing(room, "TvEye" + i, Vector2.zero).GetComponent<Animator>();
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        // The component is looked up again after Play, and every later edit goes to the one found.
        game = Object.FindObjectOfType<Bg_TvAndSpider>();
        // Turning the legs knob also turns the eyes knob by 10 degrees.
        game.circle[0].neighbour = new[] { new Bg_TvAndSpider.Neighbour { neighbour = game.circle[1].circle.transform, neighbourRotation = 10 } };
        game.circle[1].correctAngle = 200;
        int eyesKnobCorrect = 0;
        game.circle[1].onCorrect = new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = new UnityEngine.Events.UnityEvent() } } };
        game.circle[1].onCorrect.events[0].eventToInvoke.AddListener(() => eyesKnobCorrect++);
        int finished = 0;
        InteractableObjectEvents.instance.completeMinigame.AddListener(o => finished++);

        // Green is pressed out of order. It must not count as the second step, and a lamp must
        // light.
        Host.Tap("Green");
        Host.Run(0.5f);
        Assert.False(game.correctSequence[1].done);
        Assert.True(game.lamps[0].activeSelf);
        // The full order with 0.2 s gaps completes the sequence, hides the vertical static and
        // turns every lamp off.
        foreach (var colour in colours) { Host.Tap(colour); Host.Run(0.2f); }
        Assert.True(game.correctSequence[4].done);
        Assert.False(game.verticalStatic.activeSelf);
        Assert.False(game.lamps[0].activeSelf || game.lamps[1].activeSelf || game.lamps[2].activeSelf);

        // Eight taps on knob 0 make 8 × 45 = 360 degrees, which is expected to read back as 0.
        // Four taps on knob 1 give only 180 degrees, short of its 200-degree target. The rest must
        // come from knob 0's neighbour turns.
        foreach (var knob in new[] { 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 }) { Host.Tap(knobs[knob]); Host.Run(0.4f); }
        Assert.True(game.spiderEyes[3].GetBool("spray"));
        Assert.True(game.spiderLegs[7].GetBool("cut"));
        Assert.Equal(0f, game.circle[0].currentAngle);
        Assert.Equal(1, eyesKnobCorrect);
        Assert.True(game.spider.GetBool("fallback"));
        Assert.True(task.isFinished);
        // The completeMinigame event must fire exactly once, although both knobs were solved.
        Assert.Equal(1, finished);
    }
}
