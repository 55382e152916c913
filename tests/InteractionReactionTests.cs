/*
 * Checks behaviour driven by reactions. It covers one reaction id running every matching entry
 * across the level's ReactionObjects, a block-close reaction keeping a zoom zone open, a simulator
 * looping reactions and a Spine event running a reaction. It also covers event systems with
 * delayed events run in parallel or in sequence, collision detection limited to one named
 * collider, and helpers that follow, reparent and relay named events. Most tests record hinted ids
 * through Record, run the host for set times, and assert once before a delay ends and once after.
 */
using System.Collections.Generic;
using Interfaces.Interactable;
using Interfaces.InteractableEvents._Events.ActionsToPerform;
using Interfaces.Tasks;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Type = ReactionObject.ReactionType;

public class InteractionReactionTests
{
    /// <summary>
    /// Shared by every test in the class. Record clears it before subscribing, and each entry joins
    /// the id and the reaction type, for example "blink Simulation".
    /// </summary>
    static readonly List<string> reactions = new List<string>();

    static void Record() { reactions.Clear(); ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id + " " + type)); }

    [Fact]
    public void Reactions_AnIdRunsTheMatchingEntriesOfTheLevelsReactionObjects()
    {
        var dialogs = new List<DialogIDs>();
        DRoom.Play(room =>
        {
            Rooms.Interactable<ClickEventObject>(room, "Switch", new Vector2(-4, 0));
            var bulb = DRoom.Child(room, "Bulb");
            bulb.SetActive(false);
            DRoom.Reaction(bulb, "power", Type.Toggle);
            // The bulb starts inactive and holds two Toggle entries for power, the second with
            // BeforeHint completion; it is expected to be active half a second after the tap.
            DRoom.Reaction(bulb, "power", Type.Toggle).completionType = ReactionObject.CompletionType.BeforeHint;
            var fan = DRoom.Child(room, "Fan");
            fan.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            var spin = DRoom.Reaction(fan, "power", Type.Animation);
            spin.parameterType = AnimationToPerform.AnimParameterType.Bool;
            spin.parameterName = "on";
            var speed = DRoom.Reaction(fan, "power", Type.Animation);
            speed.parameterType = AnimationToPerform.AnimParameterType.Float;
            speed.parameterName = "speed";
            // The float arrives as the text "0.5", is read while the culture below uses a comma,
            // and must still give 0.5.
            speed.parameterValue = "0.5";
            fan.AddComponent<CustomAnimationObject>();
            DRoom.Reaction(fan, "power", Type.CustomAnimation);
            // Delays of 1 s here and on the stop-sound entry put those effects after the check at
            // 0.5 s and before the one at 1.5 s.
            DRoom.Reaction(DRoom.Child(room, "Clock"), "power", Type.Event).delay = 1;
            DRoom.Sound(SoundItem.CollectSound);
            DRoom.Reaction(fan, "power", Type.PlaySound).soundItem = SoundItem.CollectSound;
            // The sound plays at once and its StopSound entry waits 1 s: still playing at 0.5 s,
            // stopped by 1.5 s.
            var stop = DRoom.Reaction(fan, "power", Type.StopSound);
            stop.soundItem = SoundItem.CollectSound;
            stop.delay = 1;
            // BlockClick shows the UI blocker, which is expected on at 0.5 s and off again by 1.5
            // s.
            DRoom.Reaction(fan, "power", Type.BlockClick);
            // The Story entry is expected to show the tutorial dialog.
            DRoom.Reaction(fan, "power", Type.Story);
        }, DRoom.Task("switch", ConditionEvent.Clicked, "power", "Switch"));
        UIManager.instance.showDialog.AddListener(dialogs.Add);
        var clock = GameObject.Find("Clock").GetComponent<ReactionObject>();
        int ticks = 0;
        clock.reactionEvents[0].multiEvent.AddListener(() => ticks++);
        // The current culture is saved here and put back after the run.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");     // a comma decimal separator
        Host.Tap("Switch");
        clock.StopAllCoroutinesFunction();     // the clock's delayed event is called off, the others' delayed reactions still run
        Host.Run(0.5f);
        System.Globalization.CultureInfo.CurrentCulture = culture;
        Assert.True(GameObject.Find("Bulb").activeSelf);
        var fanAnimator = GameObject.Find("Fan").GetComponent<Animator>();
        Assert.True(fanAnimator.GetBool("on"));
        Assert.Equal(0.5f, fanAnimator.GetFloat("speed"));
        // The CustomAnimation entry is expected to leave the animator playing a state named after
        // the reaction id.
        Assert.Equal("power", fanAnimator.playingState);
        Assert.True(DRoom.Playing(SoundItem.CollectSound));
        Assert.True(InputManager.instance.UI_blocker.activeSelf);
        Assert.Contains(DialogIDs.TutorialDialog, dialogs);
        Host.Run(1f);
        Assert.False(DRoom.Playing(SoundItem.CollectSound));
        Assert.False(InputManager.instance.UI_blocker.activeSelf);
        Assert.Equal(0, ticks);
    }

    [Fact]
    public void Reactions_ABlockCloseReactionKeepsTheZoneOpenForItsTime()
    {
        DRoom.Play(room =>
        {
            InteractionZoomZoneTests.Drawer(room);
            // With blockClickFor 1, a close 0.5 s after the tap is refused and one at 1.1 s goes
            // through.
            DRoom.Reaction(room.gameObject, "opened", Type.BlockCloseZoomZone).blockClickFor = 1;
        }, DRoom.Task("look", ConditionEvent.OpenZoomZone, "opened", "DrawerZone"));
        Host.Tap("Drawer");
        Host.Run(0.5f);
        Host.PressUI("closeZoomZone");
        Assert.True(ZoomZoneController.instance.isSomethingOpened());
        Host.Run(0.6f);
        Host.PressUI("closeZoomZone");
        Assert.False(ZoomZoneController.instance.isSomethingOpened());
    }

    [Fact]
    public void Reactions_TheAmbientSimulatorLoopsItsSessionsUntilStopped()
    {
        DRoom.Play(room =>
        {
            var simulator = DRoom.Child(room, "Ambience").AddComponent<ReactionSimulator>();
            // Equal minPause and maxPause fix every pause at 0.3 s, so one second holds hints at
            // 0.3, 0.6 and 0.9 s, three in all.
            simulator.sessions = new List<ReactionSimulator.ReactionSession> { new ReactionSimulator.ReactionSession { reactionId = "blink", minPause = 0.3f, maxPause = 0.3f } };
        });
        Record();
        Host.Run(1f);
        Assert.Equal(3, reactions.Count);
        Assert.Equal("blink Simulation", reactions[0]);
        // After StopAnims, another second adds no hint.
        GameObject.Find("Ambience").GetComponent<ReactionSimulator>().StopAnims();
        Host.Run(1f);
        Assert.Equal(3, reactions.Count);
    }

    [Fact]
    public void Reactions_ASpineEventRunsTheReactionOfItsName()
    {
        DRoom.Play(room =>
        {
            var door = DRoom.Child(room, "Door").AddComponent<SkeletonAnimation>();
            door.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // A creak event half a second into the looping idle animation, so one second of play
            // reaches it at least once.
            door.skeletonDataAsset.events.Add(new SkeletonDataAsset.EventKey { animation = "idle", time = 0.5f, name = "creak" });
            door.loop = true;
            door.AnimationName = "idle";
            // The event's name is expected to be hinted as a reaction id with the Normal type.
            door.gameObject.AddComponent<BgSpineSkeletonEvents>();
        });
        Record();
        Host.Run(1f);
        Assert.Contains("creak Normal", reactions);
    }

    /// <summary>
    /// Builds an event system whose events run side by side or one after another.
    /// </summary>
    static BgEventSystem Events(bool sequence, params BgEvent[] events) => new BgEventSystem { isSequence = sequence, events = events };

    /// <summary>
    /// Builds a delayed event with its input state, the reaction ids it hints and an empty
    /// UnityEvent for listeners.
    /// </summary>
    static BgEvent Event(float delay, BgEvent.InputState input, params string[] reactionIds) =>
        new BgEvent { delayTime = delay, inputState = input, reactionId = reactionIds, eventToInvoke = new UnityEngine.Events.UnityEvent() };

    [Fact]
    public void EventSequences_RunTheirDelayedEventsInParallelOrOneAfterAnother()
    {
        DRoom.Play(room =>
        {
            var bell = Rooms.Interactable<ClickEventObject>(room, "Bell", new Vector2(0, 0)).gameObject.AddComponent<BgSpriteButton>();
            bell.gameObject.AddComponent<SpriteRenderer>();
            // Entering runs both events in parallel: the 0.3 s Inactive event has the blocker on
            // by 0.4 s, and the 0.6 s event hints ding by 0.7 s.
            bell.onMouseEnter = Events(false, Event(0.6f, BgEvent.InputState.Current, "ding"), Event(0.3f, BgEvent.InputState.Inactive));
            // Exiting runs them in sequence: dong comes after 0.3 s with the blocker off, and dang
            // waits 0.3 s more, to 0.6 s, where it also invokes its event.
            bell.onMouseExit = Events(true, Event(0.3f, BgEvent.InputState.Active, "dong"), Event(0.3f, BgEvent.InputState.Current, "dang"));
        });
        Record();
        int rung = 0;
        // Counts invocations of the second exit event, the one that hints dang.
        GameObject.Find("Bell").GetComponent<BgSpriteButton>().onMouseExit.events[1].eventToInvoke.AddListener(() => rung++);
        var bell = DRoom.Screen(0, 0);
        // Moving the pointer onto the bell without pressing it counts as entering.
        Host.SetMouse(bell.x, bell.y);
        Host.Run(0.4f);
        Assert.True(InputManager.instance.UI_blocker.activeSelf);
        Assert.Empty(reactions);
        Host.Run(0.3f);
        Assert.Equal(new[] { "ding Normal" }, reactions);
        // Moving to (100,100), away from the bell, starts the exit sequence.
        Host.SetMouse(100, 100);
        Host.Run(0.4f);
        Assert.False(InputManager.instance.UI_blocker.activeSelf);
        Assert.Equal(0, rung);
        Host.Run(0.3f);
        Assert.Equal(1, rung);
        Assert.Equal(new[] { "ding Normal", "dong Normal", "dang Normal" }, reactions);
    }

    [Fact]
    public void Collisions_OnlyTheNamedColliderRunsTheDelayedEvents()
    {
        DRoom.Play(room =>
        {
            foreach (var (name, y) in new[] { ("Ball", 2), ("Stone", -2) })
                Rooms.Interactable<DraggableObject>(room, name, new Vector2(-4, y)).gameObject.AddComponent<Rigidbody2D>();
            var goal = DRoom.Child(room, "Goal");
            goal.transform.localPosition = new Vector3(2, 0, 0);
            var area = goal.AddComponent<BoxCollider2D>();
            area.size = new Vector2(2, 8);
            area.isTrigger = true;
            var detection = goal.AddComponent<BgCollisionDetection>();
            // Detection is limited to the Ball; the enter event waits 0.3 s, while the stay event
            // has no delay.
            detection.onColideWith = "Ball";
            detection.collisionEnterEvents.Add(new CollisionEvent { specificObjects = new string[0], delayTime = 0.3f, collisionEvent = new UnityEngine.Events.UnityEvent() });
            detection.collisionStayEvents.Add(new CollisionEvent { specificObjects = new string[0], collisionEvent = new UnityEngine.Events.UnityEvent() });
        });
        int hits = 0, stays = 0;
        GameObject.Find("Goal").GetComponent<BgCollisionDetection>().collisionEnterEvents[0].collisionEvent.AddListener(() => hits++);
        GameObject.Find("Goal").GetComponent<BgCollisionDetection>().collisionStayEvents[0].collisionEvent.AddListener(() => stays++);
        // The stone goes into the goal first, and two frames later neither event has run.
        DRoom.Drag(new Vector2(-4, -2), new Vector2(2, -2));
        Host.Frames(2);
        Assert.Equal(0, stays);     // the stone's stay runs nothing either
        DRoom.Drag(new Vector2(-4, 2), new Vector2(2, 2));
        // The ball's enter event waits 0.3 s: none right after the drag, one after half a second,
        // with stays counted by then.
        Assert.Equal(0, hits);
        Host.Run(0.5f);
        Assert.Equal(1, hits);
        Assert.True(stays > 0);
    }

    [Fact]
    public void Helpers_FollowAHolderMoveUnderAHolderAndBackAndRelayNamedEvents()
    {
        var relayed = new List<string>();
        DRoom.Play(room =>
        {
            var cart = Rooms.Interactable<DraggableObject>(room, "Cart", new Vector2(-4, 0));
            // The cart is the holder of the id cart, which the rider follows, and the shelf and
            // the book pair up through parentId shelf.
            cart.gameObject.AddComponent<FollowObjectHolder>().followObjectId = "cart";
            DRoom.Child(room, "Rider").AddComponent<FollowObject>().followObjectId = "cart";
            DRoom.Child(room, "Shelf").AddComponent<ParentHolder>().parentId = "shelf";
            var book = DRoom.Child(room, "Book").AddComponent<ParentChange>();
            book.parentId = "shelf";
            book.localPositionInParent = new Vector3(0, 1, 0);
            Rooms.Interactable<ClickEventObject>(room, "Switch", new Vector2(4, 0));
            DRoom.Reaction(room.gameObject, "relay", Type.Event);
            var relays = DRoom.Child(room, "Relays");
            relays.AddComponent<MultiEventController>();
            relays.AddComponent<AnimationsController>();
            relays.AddComponent<ToogleGameObjectsController>();
        }, DRoom.Task("switch", ConditionEvent.Clicked, "relay", "Switch"));
        // The room is instantiated, so its ReactionObject is read from Room(Clone), and the relay
        // reaction's event is its first entry's multiEvent.
        var relay = GameObject.Find("Room(Clone)").GetComponent<ReactionObject>().reactionEvents[0].multiEvent;
        // Listeners run in the order added, so the relayed names come as door, fan and lamp, and
        // then the book is sent back to its original parent.
        relay.AddListener(() => MultiEventController.instance.InvokeMultiEvent("door"));
        relay.AddListener(() => AnimationsController.instance.InvokeAnimation("fan"));
        relay.AddListener(() => ToogleGameObjectsController.instance.ToggleGameObject("lamp"));
        relay.AddListener(new SendMessageToPerform { objectToSendTo = "Book", messageToSend = "ReturnToOriginalParent" }.PerformSend);
        MultiEventController.instance.multiEvent.AddListener(relayed.Add);
        AnimationsController.instance.animationsEvent.AddListener(relayed.Add);
        ToogleGameObjectsController.instance.toggleEvent.AddListener(relayed.Add);
        var book = GameObject.Find("Book").transform;
        // Once the level plays, the book is already under Shelf at local (0,1).
        Assert.Equal(new Vector3(0, 1, 0), book.localPosition);
        Assert.Equal("Shelf", book.parent.name);

        var a = DRoom.Screen(-4, 0); var b = DRoom.Screen(-2, 1);
        Host.MouseDown(a.x, a.y);
        Host.SetMouse(b.x, b.y);
        Host.Frames(2);
        // The cart moves from (-4,0) to (-2,1), a shift of (2,1), and two frames later the rider
        // is expected at (2,1).
        Assert.True((GameObject.Find("Rider").transform.position - new Vector3(2, 1, 0)).magnitude < 0.01f);
        Host.MouseUp(b.x, b.y);

        Host.Tap("Switch");
        Host.Run(0.5f);
        Assert.Equal(new[] { "door", "fan", "lamp" }, relayed);
        // ReturnToOriginalParent put the book back under the room clone.
        Assert.Equal("Room(Clone)", book.parent.name);

        Host.PressUI("SettingsButton");     // the restarted room's book finds the new shelf, not the destroyed one
        Host.PressUI("RestartButton");
        Host.PressUI("RestartYesButton");
        // Waits up to five seconds for the restarted level to finish loading.
        Host.RunUntil(() => !LoadingPanel.instance.loading, 5f);
        Host.Frames(2);
        Assert.Equal("Shelf", GameObject.Find("Book").transform.parent.name);
    }
}
