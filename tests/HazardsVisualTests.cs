/*
 * Checks background and hazard visual components by running them in a headless game host. Time
 * moves forward with Host.Run, or one frame at a time with Host.Frame, and each test then reads
 * transforms, colours, sprites, sounds or reaction hints at set moments. Each test first boots the
 * game with Game.Start or Game.Boot, then builds its own GameObjects. It either calls component
 * methods directly or registers and plays a room so the components start as they would in a level.
 * Reactions are observed by adding listeners to ReactionController.instance.hint. The small
 * helpers build children at local positions, event systems with one reaction, and sprites with
 * names so that sprite swaps can be compared by name.
 */
using UnityEngine;
using Xunit;

public class HazardsVisualTests
{
    [Fact]
    public void SpiderCounter_EachPickFillsTheBarBy005_UpdatesTheCount_AndPopsTheSpiderAway()
    {
        // The game must be started before the component is created, because the counter writes
        // into UiElementsForLvl.instance.
        Game.Start();
        var spiders = new GameObject("Spiders").AddComponent<BG_Spiders>();
        // With scaleTime 1, the spider is expected to have grown to about 1.6–1.7 at half a second
        // and to have shrunk to almost zero by 1.1 s.
        spiders.scaleTime = 1f;
        var spider = new GameObject("Spider");
        // Two picks at 0.05 each give a fill of 2 × 0.05 = 0.1 and a counter text of "2". The
        // animation runs on the spider object between the picks.
        spiders.SpiderPick();
        spiders.SpiderAnim(spider);
        spiders.SpiderPick();
        // Three decimal places of precision allow for float error when 0.05 is added twice.
        Assert.Equal(0.1f, UiElementsForLvl.instance.bar_Room_12_01.fillAmount, 3);
        Assert.Equal("2", UiElementsForLvl.instance.spidersText.text);
        Host.Run(0.5f);
        Assert.InRange(spider.transform.localScale.x, 1.6f, 1.7f);
        Host.Run(0.6f);
        Assert.InRange(spider.transform.localScale.x, 0f, 0.1f);
    }

    [Fact]
    public void Snoring_PlaysThePcSnoreAfter02s()
    {
        Game.Start();
        SoundManager.instance.LoadSoundsForLevel("Room_01_01");
        // Time is advanced before the component is created, so the delay checked below is measured
        // from the PlaySnoring call.
        Host.Run(0.2f);
        var snoring = new GameObject("Pc").AddComponent<Bg_Snoring>();
        snoring.PlaySnoring();
        // At 0.1 s after PlaySnoring the snore is still silent, and at 0.25 s it is playing. This
        // brackets the 0.2 s delay.
        Host.Run(0.1f);
        Assert.False(HazardsTests.Playing(SoundItem.pc_asleep_snoring));
        Host.Run(0.15f);
        Assert.True(HazardsTests.Playing(SoundItem.pc_asleep_snoring));
    }

    /// <summary>
    /// Creates a named child of parent at a local position and returns the component of type T that
    /// it adds.
    /// </summary>
    static T Child<T>(Transform parent, string name, Vector2 position) where T : Component
    {
        var go = new GameObject(name);
        // worldPositionStays is false, so the Vector2 below is read as coordinates local to the
        // parent.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds an event system with a single event whose reaction id list holds only id and whose
    /// UnityEvent has no listeners. Tests notice that it fired when that id reaches
    /// ReactionController.instance.hint.
    /// </summary>
    static BgEventSystem Reaction(string id) => new BgEventSystem { events = new[] { new BgEvent { reactionId = new[] { id }, eventToInvoke = new UnityEngine.Events.UnityEvent() } } };

    [Fact]
    public void IdleMotion_WaverLoopsScaleSwingPositionAlpha_BgTransformRotatesScalesMovesAndDragsOnItsLine()
    {
        var scene = Game.Boot();
        var room = Rooms.New("Room");
        var waver = Child<SpriteRenderer>(room, "Waver", new Vector2(0, 3)).gameObject.AddComponent<BGWaver>();
        // With playOnStart off, the waver's motion starts only at the explicit Play call below.
        // Its onEnable reaction still fires when the room plays, and the test checks for it.
        waver.playOnStart = false;
        waver.useScaleProp = waver.scaleX = waver.scaleY = true;
        // One leg of the swing reaches scale 2 after one second and returns to 1 after the second
        // second, as the checks below expect.
        waver.scale = new Vector2(2, 2);
        waver.rotate = true;
        // The 30 degree offset shows as z = 30 after the first leg and as 330 (that is, −30
        // wrapped into 0–360) after the second.
        waver.angleOffset = 30;
        waver.alpha = true;
        waver.usePosProp = waver.positionX = true;
        // Starting from local x = 0, the offset of 1 gives x = 1 at the end of the first leg.
        // Alpha goes to 0.5 in the same leg and back to 1 in the next.
        waver.positionOffset = new Vector2(1, 0);
        waver.onEnable = Reaction("waverOn");
        // The dial uses a UI Image instead of a SpriteRenderer, so its alpha is read from the
        // Image colour.
        var dial = Child<UnityEngine.UI.Image>(room, "Dial", new Vector2(0, -3)).gameObject.AddComponent<BGWaver>();
        dial.playOnStart = false;
        dial.rotateFullCircle = dial.alpha = true;
        // With rotateFullCircle on, the dial turns by addAngle = 2 degrees per frame; this is
        // checked one frame after Play.
        dial.addAngle = 2;
        dial.usePosProp = dial.positionY = dial.randomPosition = true;
        // Min and max are both 1, so the random Y position has only one possible value.
        dial.minMaxPosY = new Vector2(1, 1);
        var gear = Rooms.Interactable<BgTransform>(room, "Gear", new Vector2(3, 0));
        gear.playOnStart = gear.rotateToDegree = gear.scaleTo = gear.moveFor = true;
        gear.rotateToDegreeDegree = 90;
        // Rotation to 90 degrees, scaling to 2 and moving by (0, 1) each take one second. After
        // Host.Run(1) this gives z = 90, scale 2 and local y = 0 + 1 = 1.
        gear.rotateToDegreeTime = gear.scaleToTime = gear.moveForTime = 1;
        gear.scale = new Vector3(2, 2, 2);
        gear.moveForPosition = new Vector3(0, 1, 0);
        gear.onPlay = Reaction("gearPlay");
        gear.onScaleToFinish = Reaction("gearScaled");
        var lever = Rooms.Interactable<BgTransform>(room, "Lever", new Vector2(-3, 0));
        // Dragging is limited to the line from LeverStart (−3, 0) to LeverEnd (−1, 0). Both points
        // are children of the room.
        lever.playOnStart = lever.dragg = true;
        lever.startPosition = Child<Transform>(room, "LeverStart", new Vector2(-3, 0));
        lever.endPosition = Child<Transform>(room, "LeverEnd", new Vector2(-1, 0));
        var reactions = new System.Collections.Generic.List<string>();
        ReactionController.instance.hint.AddListener((id, type) => reactions.Add(id));
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        // References are looked up again by name after Rooms.Play, so the checks read the objects
        // that are live in the played scene.
        waver = GameObject.Find("Waver").GetComponent<BGWaver>();
        dial = GameObject.Find("Dial").GetComponent<BGWaver>();
        gear = GameObject.Find("Gear").GetComponent<BgTransform>();
        lever = GameObject.Find("Lever").GetComponent<BgTransform>();
        Host.Run(1f);
        foreach (var id in new[] { "waverOn", "gearPlay", "gearScaled" }) Assert.Contains(id, reactions);
        Assert.Equal(90f, gear.transform.localEulerAngles.z, 1);
        Assert.Equal(2f, gear.transform.localScale.x, 2);
        Assert.Equal(1f, gear.transform.localPosition.y, 2);
        // RotateObjectToAngle sets the angle at once; the check comes before any time passes.
        gear.RotateObjectToAngle(45);
        Assert.Equal(45f, gear.transform.localEulerAngles.z, 1);

        waver.Play();
        Host.Run(1f);
        Assert.Equal(2f, waver.transform.localScale.x, 1);
        Assert.Equal(30f, waver.transform.localEulerAngles.z, 0);
        Assert.Equal(1f, waver.transform.localPosition.x, 1);
        Assert.Equal(0.5f, waver.GetComponent<SpriteRenderer>().color.a, 1);
        Host.Run(1f);
        Assert.Equal(1f, waver.transform.localScale.x, 1);
        Assert.Equal(330f, waver.transform.localEulerAngles.z, 0);
        Assert.Equal(1f, waver.GetComponent<SpriteRenderer>().color.a, 1);
        // The pause is set to 0.5 and the waver is reset 0.2 s later. Within the next 0.5 s the
        // rotation is identity and the position is back at the start point (0, 3, 0).
        waver.pause = 0.5f;
        Host.Run(0.2f);
        waver.ResetWaver();
        Host.Run(0.5f);
        Assert.Equal(Quaternion.identity, waver.transform.localRotation);
        Assert.Equal(new Vector3(0, 3, 0), waver.transform.localPosition);
        waver.pause = 0;
        waver.Play();
        // One second after UpdateRotate, z is expected between 320 and 345, which is −40 to −15
        // degrees.
        waver.UpdateRotate(30, 0.5f, 5);
        Host.Run(1f);
        Assert.InRange(waver.transform.localEulerAngles.z, 320f, 345f);

        dial.Play();
        // A second Play call must not add a second spin: one frame later the angle has grown only
        // by addAngle, 2 degrees.
        dial.Play();
        float z = dial.transform.localEulerAngles.z;
        Host.Frame();
        Assert.Equal(z + 2, dial.transform.localEulerAngles.z, 1);
        Host.Run(2.5f);
        // After the reset, rotation, position (0, −3, 0) and Image alpha 1 are all back at their
        // starting values.
        dial.ResetWaver();
        Host.Run(0.5f);
        Assert.Equal(Quaternion.identity, dial.transform.localRotation);
        Assert.Equal(new Vector3(0, -3, 0), dial.transform.localPosition);
        Assert.Equal(1f, dial.GetComponent<UnityEngine.UI.Image>().color.a);
        // RotateOnce(360) is about halfway round (170–190 degrees) after 0.5 s.
        dial.RotateOnce(360);
        Host.Run(0.5f);
        Assert.InRange(dial.transform.localEulerAngles.z, 170f, 190f);
        Host.Run(0.6f);
        dial.SetFullCircleRotation(7.3f);
        Host.Frame();
        // Whatever full-circle speed was set just before, StopFullRotateAt stops the dial exactly
        // at 90 degrees within two seconds.
        dial.StopFullRotateAt(90);
        Host.Run(2f);
        Assert.Equal(90f, dial.transform.localEulerAngles.z, 1);

        var from = Camera.main.WorldToScreenPoint(new Vector3(-3, 0));
        var to = Camera.main.WorldToScreenPoint(new Vector3(4, 2));
        // The drag starts on the lever and ends past and above its end point. The lever stays on
        // its line, so y stays 0 and x stops at the end, −1.
        Host.Drag(from.x, from.y, to.x, to.y);
        Assert.Equal(new Vector3(-1, 0, 0), lever.transform.position);
        gear.rotateFullCircle = gear.rotateFullCircleDontStop = true;
        // With rotateFullCircleDontStop set, one frame after RotateFullCircle the gear still shows
        // the 45 degrees set earlier.
        gear.RotateFullCircle();
        Host.Frame();
        Assert.Equal(45f, gear.transform.localEulerAngles.z, 1);
    }

    [Fact]
    public void Fades_SpritesTextsAndImagesFadeInAndOut()
    {
        Game.Start();
        var root = new GameObject("Fades").transform;
        var fader = Child<SpriteRenderer>(root, "Fader", Vector2.zero).gameObject.AddComponent<BgSpriteFader>();
        var faderChild = Child<SpriteRenderer>(fader.transform, "FaderChild", Vector2.zero);
        fader.fadeInDuration = fader.fadeOutDuration = 1;
        // The fader has one-second fades, and after a fade-out it deactivates its GameObject.
        fader.disableAfterFadeOut = true;
        var sprite = Child<SpriteRenderer>(root, "Sprite", Vector2.zero).gameObject.AddComponent<FadeInOutSprite>();
        // At this fadeSpeed the sprite reaches full alpha within 0.5 s, and, with
        // DisableAfterFadeOut, becomes inactive within 0.5 s of fading out.
        sprite.fadeSpeed = 0.05f;
        sprite.DisableAfterFadeOut = true;
        var text = Child<UnityEngine.UI.Text>(root, "Text", Vector2.zero).gameObject.AddComponent<FadeInOutText>();
        // An Outline is added so the check can show that fading the text also fades the outline's
        // effect colour.
        text.gameObject.AddComponent<UnityEngine.UI.Outline>();
        text.fadeSpeed = 0.05f;
        var imageFade = Child<UnityEngine.UI.Image>(root, "ImageFade", Vector2.zero).gameObject.AddComponent<ImageFade>();
        imageFade.secondsToFade = 1;
        // With secondsToFade 1, alpha is about 0.5 at 0.5 s. A maxAlpha of 255 ends at colour
        // alpha 1, as checked after 1.1 s.
        imageFade.maxAlpha = 255;
        var imagesRoot = Child<Transform>(root, "Images", Vector2.zero);
        // The Image sits two levels below Images (Images/Panel/Image), so FadeInOutImage on the
        // root has to reach a grandchild.
        var image = Child<UnityEngine.UI.Image>(Child<Transform>(imagesRoot, "Panel", Vector2.zero), "Image", Vector2.zero);
        var images = imagesRoot.gameObject.AddComponent<FadeInOutImage>();
        images.fadeSpeed = 0.05f;
        var outline = Child<SpriteRenderer>(root, "Outline", Vector2.zero).gameObject.AddComponent<OutlineController>();
        // One frame passes so the components run their first update before any fade is triggered.
        Host.Frame();

        fader.FadeOut();
        sprite.FadeInSprite();
        text.FadeInText();
        imageFade.FadeIn();
        images.FadeInImage();
        outline.FadeIn();
        Host.Run(0.5f);
        // Halfway through the parent's FadeOut, the child renderer is also at about 0.5, so the
        // fader drives its child sprites.
        Assert.InRange(faderChild.color.a, 0.4f, 0.6f);
        Assert.InRange(imageFade.GetComponent<UnityEngine.UI.Image>().color.a, 0.4f, 0.6f);
        Assert.Equal(1f, outline.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(1f, sprite.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(1f, text.GetComponent<UnityEngine.UI.Outline>().effectColor.a, 3);
        Assert.Equal(1f, image.color.a);
        Host.Run(0.6f);
        Assert.False(fader.gameObject.activeSelf);
        Assert.Equal(1f, imageFade.GetComponent<UnityEngine.UI.Image>().color.a);

        // The fader deactivated itself after its fade-out, so it is activated again before FadeIn.
        fader.gameObject.SetActive(true);
        fader.FadeIn();
        sprite.FadeOutSprite();
        text.FadeOutText();
        imageFade.FadeOut();
        images.FadeOutImage();
        outline.FadeOut();
        Host.Run(0.5f);
        Assert.InRange(fader.GetComponent<SpriteRenderer>().color.a, 0.4f, 0.6f);
        Assert.False(sprite.gameObject.activeSelf);
        // The test checks for ≤ 0 rather than an exact 0, so the text alpha may end below zero.
        Assert.True(text.GetComponent<UnityEngine.UI.Text>().color.a <= 0);
        Assert.Equal(0f, image.color.a);
        Assert.Equal(0f, outline.GetComponent<SpriteRenderer>().color.a);
        Host.Run(0.6f);
        Assert.Equal(0f, imageFade.GetComponent<UnityEngine.UI.Image>().color.a);
        // After the full FadeIn, the child sprite is back at alpha 1.
        Assert.Equal(1f, faderChild.color.a);
    }

    /// <summary>
    /// Creates a 1×1 sprite whose only role is its name, which the button test compares after each
    /// swap.
    /// </summary>
    static Sprite Art(string name)
    {
        var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    [Fact]
    public void SpriteButton_SwapsSpriteAndColourOnHoverAndPress_WithAnAdditiveOverlay()
    {
        Game.Boot();
        var go = new GameObject("Knob");
        // The object stays inactive while the button fields are set. When it is enabled, the
        // button has created its additive overlay as child 0, which is read right after.
        go.SetActive(false);
        go.AddComponent<BoxCollider2D>();
        var renderer = go.AddComponent<SpriteRenderer>();
        var button = go.AddComponent<BgSpriteButton>();
        button.normalSprite = Art("normal");
        button.overSprite = Art("over");
        button.overSpriteColor = Color.yellow;
        button.pressedSprite = Art("pressed");
        button.pressedSpriteColor = Color.gray;
        button.useAdditive = true;
        go.SetActive(true);
        var additive = go.transform.GetChild(0).GetComponent<SpriteRenderer>();
        Assert.Equal("normal", renderer.sprite.name);

        var p = Camera.main.WorldToScreenPoint(Vector3.zero);
        // The pointer is placed over the origin, where the collider is, so the next frame counts
        // as a hover.
        Host.SetMouse(p.x, p.y);
        Host.Frame();
        Assert.Equal("over", renderer.sprite.name);
        Assert.Equal(Color.yellow, renderer.color);
        Assert.True(additive.enabled);
        // A press shows the pressed sprite and hides the additive overlay. The release brings back
        // the hover sprite.
        Host.MouseDown(p.x, p.y);
        Assert.Equal("pressed", renderer.sprite.name);
        Assert.False(additive.enabled);
        Host.MouseUp(p.x, p.y);
        Assert.Equal("over", renderer.sprite.name);
        // Moving the pointer away restores the normal sprite and white colour, and the overlay
        // stays hidden.
        Host.SetMouse(0, 0);
        Host.Frame();
        Assert.Equal("normal", renderer.sprite.name);
        Assert.Equal(Color.white, renderer.color);
        Assert.False(additive.enabled);
    }

    [Fact]
    public void Typewriter_ShowsTheTextLetterByLetter()
    {
        Game.Start();
        var go = new GameObject("Note");
        // The object stays inactive so the private fields can be set through SceneBuilder.Set
        // before showOnEnable fires on activation.
        go.SetActive(false);
        var delayed = go.AddComponent<BgDelayedText>();
        SceneBuilder.Set(delayed, "m_text", "Hello");
        SceneBuilder.Set(delayed, "m_animDuration", 1f);
        SceneBuilder.Set(delayed, "showOnEnable", true);
        var shown = go.AddComponent<TMPro.TextMeshProUGUI>();
        SceneBuilder.Set(delayed, "m_displayText", shown);
        go.SetActive(true);
        Assert.Equal("", shown.text);
        Host.Run(0.5f);
        // Five letters over one second give 2.5 letters at 0.5 s, so 2 or 3 letters are accepted.
        Assert.InRange(shown.text.Length, 2, 3);
        // The expected argument comes first, so this checks that the shown text is a prefix of
        // "Hello".
        Assert.StartsWith(shown.text, "Hello");
        Host.Run(0.6f);
        Assert.Equal("Hello", shown.text);
    }

    [Fact]
    public void SortingSizesAndParticles_SetOnStartOrByTheirEvent()
    {
        Game.Start();
        var go = new GameObject("Helpers", typeof(RectTransform));
        go.SetActive(false);
        // The layer is set to UI only to read its id, then set back to Default, so the later check
        // proves that SetSorting applied the UI layer and order 7.
        go.AddComponent<SpriteRenderer>().sortingLayerName = "UI";
        int ui = go.GetComponent<SpriteRenderer>().sortingLayerID;
        go.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
        var sorting = go.AddComponent<SetSorting>();
        sorting.type = SetSorting.SortingLayerType.Sprite;
        sorting.sorting = new SortingLayerAndOrder { layerID = ui, order = 7 };
        var rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(200, 100);
        // With the pivot at the bottom-left corner, the rectangle 200×100 has its centre at half
        // its size. This gives collider size (200, 100) and offset (100, 50).
        rect.pivot = Vector2.zero;
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<BoxColliderSizeRectangle>();
        var particles = go.AddComponent<ParticleSystem>();
        var change = go.AddComponent<ParticleSpeedChange>();
        // The speed moves from Unity's default of 1 towards 3 over about one second. At 0.5 s that
        // is 1 + (3 − 1) × 0.5 = 2, checked with a margin.
        change.newSpeed = 3;
        go.AddComponent<Bg_ParticleSpeed>().particle = particles;
        go.AddComponent<SpriteMaskController>();
        go.AddComponent<RegisterMaskable>();
        go.SetActive(true);
        Host.Frame();
        Assert.Equal("UI", go.GetComponent<SpriteRenderer>().sortingLayerName);
        Assert.Equal(7, go.GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(new Vector2(200, 100), go.GetComponent<BoxCollider2D>().size);
        Assert.Equal(new Vector2(100, 50), go.GetComponent<BoxCollider2D>().offset);
        change.ChangeSpeed();
        Host.Run(0.5f);
        Assert.InRange(particles.main.simulationSpeed, 1.8f, 2.2f);
        Host.Run(0.6f);
        Assert.Equal(3f, particles.main.simulationSpeed);
        // Bg_ParticleSpeed sets the simulation speed at once, with no time advanced.
        go.GetComponent<Bg_ParticleSpeed>().ChangeParticleSpeed(0.5f);
        Assert.Equal(0.5f, particles.main.simulationSpeed);
    }

    [Fact]
    public void Flipbook_CyclesItsFrames()
    {
        Game.Start();
        var go = new GameObject("Flame");
        go.SetActive(false);
        var flipbook = go.AddComponent<SpriteAnimation>();
        flipbook.spritesArray = new[] { new GameObject("F0"), new GameObject("F1"), new GameObject("F2") };
        flipbook.timeBetweenSprites = 0.2f;
        // Three frames are shown 0.2 s each, in a loop.
        flipbook.playOnAwake = flipbook.loop = true;
        go.SetActive(true);
        Assert.True(flipbook.spritesArray[0].activeSelf && !flipbook.spritesArray[1].activeSelf);
        Host.Run(0.3f);
        Assert.True(flipbook.spritesArray[1].activeSelf && !flipbook.spritesArray[0].activeSelf);
        // At 0.7 s, 0.7 / 0.2 = 3.5 frames have passed, so frame index 3 wraps round to frame 0.
        Host.Run(0.4f);
        Assert.True(flipbook.spritesArray[0].activeSelf && !flipbook.spritesArray[2].activeSelf);
    }

    [Fact]
    public void AnimationEventUtility_SetsAnimatorBoolsAndRunsItsEvents()
    {
        Game.Start();
        var go = new GameObject("Door");
        var animator = go.AddComponent<Animator>();
        var editor = go.AddComponent<BgAnimationEditor>();
        int first = 0, second = 0;
        editor.events.Add(new UnityEngine.Events.UnityEvent());
        editor.events.Add(new UnityEngine.Events.UnityEvent());
        editor.events[0].AddListener(() => first++);
        editor.events[1].AddListener(() => second++);
        editor.eventSystem = Reaction("doorAll");
        // The event system holds two events: index 0 raises "doorAll" and index 1 raises
        // "doorEvent".
        editor.eventSystem.events = new[] { editor.eventSystem.events[0], Reaction("doorEvent").events[0] };
        string reaction = null;
        ReactionController.instance.hint.AddListener((id, type) => reaction = id);
        editor.SetAnimatorBoolTrue("open");
        Assert.True(animator.GetBool("open"));
        editor.SetAnimatorBoolFalse("open");
        Assert.False(animator.GetBool("open"));
        // Index 1 runs only the second UnityEvent and the second reaction, giving counts (0, 1)
        // and "doorEvent".
        editor.InvokeEvent(1);
        Host.Frame();
        Assert.Equal((0, 1), (first, second));
        Assert.Equal("doorEvent", reaction);
        // TriggerAll runs every UnityEvent once, giving (1, 2). The listener keeps only the latest
        // id, and that id is "doorEvent", so doorAll fires before doorEvent.
        editor.TriggerAll();
        Host.Frame();
        Assert.Equal((1, 2), (first, second));
        Assert.Equal("doorEvent", reaction);
    }

    [Fact]
    public void Room12_02Events_BlockInputAndCentreTheCamera_ThenReleaseAndDropMasks()
    {
        var scene = Game.Boot();
        var controller = new GameObject("Room_12_02").AddComponent<Room_12_02_EventController>();
        var sprite = new GameObject("Wall").AddComponent<SpriteRenderer>();
        sprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        // The private arrays are filled through SceneBuilder.Set. The Spine array is empty, so
        // only the sprite's mask interaction is checked.
        SceneBuilder.Set(controller, "maskInteraction", new[] { sprite });
        SceneBuilder.Set(controller, "maskInteractionSpine", new Spine.Unity.SkeletonAnimation[0]);
        // The camera starts offset at (3, 2). Within three seconds of the event starting, it is
        // centred at (0, 0) with its z kept at −10.
        scene.camera.transform.position = new Vector3(3, 2, -10);
        controller.Start_Lvl_12_Event();
        // The UI blocker is active right after the event starts, and Finish_Lvl_12_Event
        // deactivates it.
        Assert.True(InputManager.instance.UI_blocker.activeSelf);
        Host.Run(3f);
        Assert.Equal(new Vector3(0, 0, -10), scene.camera.transform.position);
        controller.Finish_Lvl_12_Event();
        Assert.False(InputManager.instance.UI_blocker.activeSelf);
        controller.DisableMaskInteraction();
        Assert.Equal(SpriteMaskInteraction.None, sprite.maskInteraction);
    }
}
