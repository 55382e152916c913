/*
 * Plays rooms whose objects move under a constraint or on their own, and checks the result of
 * simulated pointer input. It covers handles held to a line, a knob on a curve, a lever on an arc,
 * a spinning wheel and a shooter firing a projectile. It also covers objects held inside drop
 * spots for a time and the enter and exit events of a named trigger. Each test builds its objects
 * in the DRoom.Play lambda, drags or taps through Host, and asserts on transforms, completed tasks
 * and counted events.
 */
using Interfaces.Interactable;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class InteractionMotionTests
{
    /// <summary>
    /// Throws a NullReferenceException when no active object has the name, because GameObject.Find
    /// then returns null.
    /// </summary>
    static Transform Find(string name) => GameObject.Find(name).transform;

    [Fact]
    public void ConstrainedDrag_ALineHandleMovesOnItsLineAndLocksWithItsReactionAtTheTriggerPoint()
    {
        string reaction = null;
        DRoom.Play(room =>
        {
            var handle = Rooms.Interactable<DraggableOnLineObject>(room, "Handle", new Vector2(-2, 0));
            handle.startPosition = new Vector3(-2, 0, 0);
            handle.endPosition = new Vector3(2, 2, 0);
            // xIsPreferred is set only on the handle; the slider below keeps its default.
            handle.xIsPreferred = true;
            var slider = Rooms.Interactable<DraggableOnLineObject>(room, "Slider", new Vector2(-2, -3));
            slider.startPosition = new Vector3(-2, -3, 0);     // a level line, with xIsPreferred left off
            slider.endPosition = new Vector3(2, -3, 0);
        });
        // ??= keeps only the first hinted id, so later hints can't overwrite which object locked.
        ReactionController.instance.hint.AddListener((id, type) => reaction ??= id);
        for (int i = 0; i < 2; i++)     // as a clickable object's drag, it pans the camera too until the camera is at its edge
        {
            // The screen point is read again on each pass, because the first drag may have panned
            // the camera and moved the handle on screen.
            var p = Host.ScreenPointOf(GameObject.Find("Handle"));
            Host.Drag(p.x, p.y, p.x + 800, p.y + 100);
        }
        var handle = Find("Handle");
        // Both drags push right and slightly up, past the end of the line, and value must end
        // between 0.75 and 1.
        Assert.InRange(handle.GetComponent<DraggableOnLineObject>().value, 0.75f, 1f);
        // The line from (-2,0) to (2,2) has slope 0.5, so y = x/2 + 1; for example, x 2 gives y 2.
        // The check holds to three decimals.
        Assert.Equal(handle.position.x / 2 + 1, handle.position.y, 3);
        Assert.Equal("Handle", reaction);
        // The handle's collider must be off once it has locked.
        Assert.False(handle.GetComponent<Collider2D>().enabled);

        // Reset so the next check sees the slider's own reaction and not the handle's.
        reaction = null;
        for (int i = 0; i < 2; i++)
        {
            var p = Host.ScreenPointOf(GameObject.Find("Slider"));
            Host.Drag(p.x, p.y, p.x + 800, p.y + 100);
        }
        var slider = Find("Slider");
        Assert.InRange(slider.GetComponent<DraggableOnLineObject>().value, 0.75f, 1f);
        // The upward part of each drag is dropped, because the slider's line is level at y -3.
        Assert.Equal(-3f, slider.position.y);
        Assert.Equal("Slider", reaction);
    }

    [Fact]
    public void ConstrainedDrag_ABezierObjectFollowsItsCurve()
    {
        DRoom.Play(room =>
        {
            var knob = Rooms.Interactable<DraggableOnBezierObject>(room, "Knob", new Vector2(-2, 0));
            knob.startTangent = new Vector3(0, 4, 0);
            knob.endTangent = new Vector3(4, 4, 0);
            knob.endPoint = new Vector3(4, 0, 0);
        });
        // The target (0,5) lies off the curve, and the knob is expected at (0,3), checked to one
        // decimal, instead.
        DRoom.Drag(new Vector2(-2, 0), new Vector2(0, 5));
        var p = Find("Knob").position;
        Assert.Equal(0f, p.x, 1);
        Assert.Equal(3f, p.y, 1);     // the curve's top
    }

    [Fact]
    public void ConstrainedDrag_AnArcObjectCirclesItsPivotAndASimpleRotatableObjectSpins()
    {
        DRoom.Play(room =>
        {
            var lever = Rooms.Interactable<RotatableOnArcObject>(room, "Lever", new Vector2(-4, 0));
            lever.pivotPosition = new Vector3(-6, 0, 0);
            // A 5 by 5 box lets the press at (5,0), two units right of the wheel at (3,0), hit the
            // wheel.
            Rooms.Interactable<SimpleRotatableObject>(room, "Wheel", new Vector2(3, 0)).GetComponent<BoxCollider2D>().size = new Vector2(5, 5);
        });
        DRoom.Drag(new Vector2(-4, 0), new Vector2(-6, 2));
        // The lever starts 2 units from its pivot at (-6,0), and (-6,2) lies on that circle, so
        // the lever is expected right on it.
        Assert.True((Find("Lever").position - new Vector3(-6, 2, 0)).magnitude < 0.01f);
        DRoom.Drag(new Vector2(5, 0), new Vector2(3, 2));
        // Around the wheel at (3,0), the press at (5,0) sits at angle 0 and the release at (3,2)
        // sits at 90 degrees, so the wheel turns by 90.
        Assert.Equal(90f, Find("Wheel").eulerAngles.z, 1);
    }

    [Fact]
    public void Shoot_ReleasingFiresAProjectileThatFliesToTheAnchor()
    {
        int started = 0, fired = 0;
        DRoom.Play(room =>
        {
            var cannon = Rooms.Interactable<TargetShootingObject>(room, "Cannon", new Vector2(-4, 0));
            cannon.objectToShoot = DRoom.Child(cannon, "Ball").transform;
            // The Ball child serves as the shot's template and stays inactive; the fired ball is a
            // copy, found as Ball(Clone).
            cannon.objectToShoot.gameObject.SetActive(false);
            cannon.anchor = DRoom.Child(cannon, "Anchor");
            cannon.anchor.transform.localPosition = new Vector3(6, 0, 0);
            // The anchor sits 6 units right of the cannon, which at speed 10 is about 0.6 s of
            // flight. So after 0.3 s the ball should be past x -2, and by 1.3 s it should be gone,
            // which Unity's bool conversion reports as false.
            cannon.speed = 10;
        });
        var cannonShooter = Find("Cannon").GetComponent<TargetShootingObject>();
        cannonShooter.targetingStarted.AddListener(() => started++);
        cannonShooter.fired.AddListener(() => fired++);
        Host.Tap("Cannon");
        Host.Frames(2);
        var ball = GameObject.Find("Ball(Clone)");
        Assert.True(ball.activeSelf);
        // One tap both starts targeting and fires, once each.
        Assert.Equal((1, 1), (started, fired));
        Host.Run(0.3f);
        Assert.True(ball.transform.position.x > -2f);
        Host.Run(1f);
        Assert.False(ball);
    }

    [Fact]
    public void Stay_HoldingAnObjectInATargetFiresStayInTimeAndStayOnMove()
    {
        var inTime = Rooms.Task("warm", ConditionEvent.StayInTime, "Cup", "Stove");
        var onMove = Rooms.Task("stir", ConditionEvent.StayOnMove, "Spoon", "Pot");
        DRoom.Play(room =>
        {
            var cup = Rooms.Interactable<StayingInTimeObject>(room, "Cup", new Vector2(-4, 2));
            // A 0.5 s repeat means the 0.6 s hold in the stove covers one repeat, and the spoon's
            // 1 s minimum below allows a single stay in its 0.6 s.
            cup.repeatTime = 0.5f;
            cup.gameObject.AddComponent<Rigidbody2D>();
            var spoon = Rooms.Interactable<StayingOnMoveObject>(room, "Spoon", new Vector2(-4, -2));
            spoon.minimumTimeBetweenMoves = 1f;
            spoon.gameObject.AddComponent<Rigidbody2D>();
            Rooms.Interactable<DropSpotObject>(room, "Stove", new Vector2(2, 2));
            Rooms.Interactable<DropSpotObject>(room, "Pot", new Vector2(2, -2));
        }, inTime, onMove);
        int stirs = 0;
        InteractableObjectEvents.instance.interactableStayingOnMove.AddListener((item, spot) => stirs++);
        foreach (var y in new[] { 2, -2 })
        {
            // The cup first and then the spoon: each is pressed, moved onto its spot, held there
            // 0.6 s and released.
            Vector3 a = DRoom.Screen(-4, y), b = DRoom.Screen(2, y);
            Host.MouseDown(a.x, a.y);
            Host.SetMouse(b.x, b.y);
            Host.Run(0.6f);
            Host.MouseUp(b.x, b.y);
        }
        Assert.True(DRoom.Done(inTime));
        Assert.True(DRoom.Done(onMove));
        Assert.Equal(1, stirs);     // once in its 0.6 s in the pot: stays are at least a second apart
    }

    [Fact]
    public void EnterExit_DraggingThroughANamedTriggerFiresItsEvents()
    {
        var events = "";
        DRoom.Play(room =>
        {
            Rooms.Interactable<OnEnterExitInteractable>(room, "Torch", new Vector2(-4, 0)).gameObject.AddComponent<Rigidbody2D>();
            Rooms.Interactable<DropSpotObject>(room, "Candle", new Vector2(0, 0));
        });
        var torch = Find("Torch").GetComponent<OnEnterExitInteractable>();
        // The trigger entry is added on the live torch after Play, with fresh events so listeners
        // can be attached.
        torch.triggerEvents.Add(new TriggerEvent { interactableName = "Candle", onEnterTrigger = new UnityEvent(), onExitTrigger = new UnityEvent() });
        torch.triggerEvents[0].onEnterTrigger.AddListener(() => events += "enter ");
        torch.triggerEvents[0].onExitTrigger.AddListener(() => events += "exit");
        // The drag from (-4,0) to (4,0) runs through the candle at the origin and out again,
        // giving enter and then exit, once each.
        DRoom.Drag(new Vector2(-4, 0), new Vector2(4, 0));
        Assert.Equal("enter exit", events);
    }
}
