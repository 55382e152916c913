/*
 * Plays room minigames end to end. Each test builds a scene around one game component inside a
 * MinigameRig setup callback, filling its serialized fields directly, through SceneBuilder.Set or
 * through reflection. It then opens the rig and drives it with taps, drags or mouse paths through
 * Host, calling Host.Run between inputs so reactions and tweens can advance. Nested and ArrayOf
 * build arrays of private nested types the way the inspector would, so fields the tests cannot
 * name can still be filled. Most tests first play a wrong or partial sequence and check that the
 * game is not won and that it reacted, then finish the right sequence and assert the win.
 */
using System;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class MinigamesRoomTests
{
    // An element of a serialized array of a private nested class, as the inspector fills it.
    static object Nested(Type owner, string type, string field, object value)
    {
        // The lookup passes only BindingFlags.NonPublic, so it finds private or internal nested
        // types and not public ones. Passing true to Activator.CreateInstance lets a non-public
        // parameterless constructor be used.
        var t = owner.GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
        var o = Activator.CreateInstance(t, true);
        // GetField(string) with no binding flags only finds public fields, so the named field must
        // be public on the nested type.
        t.GetField(field).SetValue(o, value);
        return o;
    }

    static Array ArrayOf(Type owner, string type, params object[] items)
    {
        // The array's element type is the nested type itself rather than object, because a field
        // declared as that array type would reject an object[]. Array.Copy then needs every item
        // to be an instance of that type.
        var a = Array.CreateInstance(owner.GetNestedType(type, System.Reflection.BindingFlags.NonPublic), items.Length);
        Array.Copy(items, a, items.Length);
        return a;
    }

    /// <summary>
    /// Each tap is followed by 0.1 s of Host.Run, so a tap's reaction can play out before the next
    /// tap arrives.
    /// </summary>
    static void Taps(params string[] pieces) { foreach (var p in pieces) { Host.Tap(p); Host.Run(0.1f); } }

    static void DragTo(GameObject from, GameObject to)
    {
        // Both objects are converted to screen points first, because Host.Drag takes screen
        // coordinates. The 0.4 s run afterwards lets the drop settle before the caller asserts.
        Vector3 a = Host.ScreenPointOf(from), b = Host.ScreenPointOf(to);
        Host.Drag(a.x, a.y, b.x, b.y);
        Host.Run(0.4f);
    }

    [Fact]
    public void Clocks_TappingEachClockToItsCorrectStateWins()
    {
        // Clocks sit at x = -2, 0 and 2 with target states 1, 3 and 0, and each has four State
        // sprites. The taps give Clock0 one tap, Clock1 three and Clock2 four, which lines up with
        // those targets if each tap moves a clock one state on from 0 and state 3 wraps back to 0.
        // After the first round Clock2 has had only one tap, so the game is not won yet.
        var rig = new MinigameRig("Clocks", typeof(Room_11_01_MG), r =>
        {
            SceneBuilder.Set(r.game, "clocks", Enumerable.Range(0, 3).Select(i =>
            {
                var clock = r.Piece("Clock" + i, i * 2 - 2, 0);
                return new Room_11_01_MG.Clocks
                {
                    clickClock = clock.transform,
                    correctState = new[] { 1, 3, 0 }[i],
                    states = Enumerable.Range(0, 4).Select(s => SceneBuilder.Obj("State" + s, clock.transform).AddComponent<SpriteRenderer>().gameObject).ToArray()
                };
            }).ToArray());
            // Passing true to GetComponentsInChildren includes inactive children, so every State
            // sprite gets a BgSpriteFader whether or not it is shown.
            foreach (var state in r.pieces.GetComponentsInChildren<SpriteRenderer>(true).Where(x => x.name.StartsWith("State"))) state.gameObject.AddComponent<BgSpriteFader>();
        });
        // Open is called only after the setup callback has filled every field the component reads.
        rig.Open();
        Taps("Clock2", "Clock0", "Clock1", "Clock1", "Clock1");
        rig.AssertNotWon();
        Taps("Clock2", "Clock2", "Clock2");
        rig.AssertWon();
    }

    [Fact]
    public void LampAndCandles_WithTheLampOnExactlyTheCorrectCandlesLitWin()
    {
        // Candles 0 and 2 are marked correct and Candle1 is not. Every flame starts inactive, so
        // activeSelf shows exactly what the taps changed.
        var rig = new MinigameRig("Candles", typeof(Room_11_02_MG), r =>
        {
            var game = (Room_11_02_MG)r.game;
            game.canPlay = true;
            game.lampClick = r.Piece("Lamp", 4, 2).transform;
            game.curtainCollider = r.Piece("Curtain", -4, 2).GetComponent<BoxCollider2D>();
            game.lampOnMgObj = SceneBuilder.Obj("LampOn", r.pieces);
            game.lampOnStarsObj = SceneBuilder.Obj("Stars", r.pieces);
            game.starsAnimator = game.lampOnStarsObj.AddComponent<Animator>();
            game.candles = Enumerable.Range(0, 3).Select(i => new Room_11_02_MG.Candles
            {
                candle = r.Piece("Candle" + i, i * 2 - 2, -1).transform,
                correct = i != 1,
                flame = SceneBuilder.Obj("Flame" + i, r.pieces)
            }).ToArray();
            foreach (var c in game.candles) c.flame.SetActive(false);
        });
        rig.Open();
        // A candle tapped before the lamp has been used must leave its flame off.
        Taps("Candle0");
        Assert.False(rig.Find("Flame0").activeSelf);
        // Once the lamp has been tapped, the curtain collider is expected to be disabled. All
        // three candles have now been tapped, Candle1 included, so the game is not won.
        Taps("Lamp", "Candle0", "Candle1", "Candle2");
        Assert.False(rig.Find("Curtain").GetComponent<Collider2D>().enabled);
        rig.AssertNotWon();
        // A second tap on Candle1 is what turns the not-won state into a win. That leaves candles
        // 0 and 2 as the set the test expects to win with.
        Taps("Candle1");
        rig.AssertWon();
    }

    [Fact]
    public void ConnectTheDots_TheNeedleThroughTheDotsInOrderWins_AndAWrongPathRestarts()
    {
        // at[0] is where both the first dot and the needle start. at[1] to at[3] place Dot1 to
        // Dot3.
        var at = new[] { new Vector2(-3, -2), new Vector2(-2, 1), new Vector2(1, 2), new Vector2(2, -1) };
        var rig = new MinigameRig("Dots", typeof(LineController), r =>
        {
            var line = (LineController)r.game;
            r.pieces.gameObject.AddComponent<LineRenderer>();
            line.firstDot = r.Piece("FirstDot", at[0].x, at[0].y).transform;
            // The small 0.2 by 0.2 boxes on the first dot and the needle tip only overlap when the
            // tip is nearly on a dot.
            line.firstDot.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            line.needle = r.Piece("Needle", at[0].x, at[0].y).transform;
            var tip = r.Piece("NeedleTip", 0, 0, line.needle);
            // Unity only sends 2D trigger messages when at least one collider in a pair has a
            // Rigidbody2D. The kinematic body on the tip provides that without gravity pulling the
            // tip away.
            tip.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            tip.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            line.needleCollideObject = tip.transform;
            line.pointsForFinish = Enumerable.Range(1, 3).Select(i =>
            {
                var dot = r.Piece("Dot" + i, at[i].x, at[i].y);
                dot.GetComponent<BoxCollider2D>().isTrigger = true;
                var d = dot.AddComponent<DotObject>();
                // Each dot's correctIndex equals its number, so the right order is Dot1, Dot2,
                // Dot3.
                d.correctIndex = i;
                return d;
            }).ToArray();
            // The four bounds are placed at x = ±5 and y = ±4 and stored into public
            // LineController fields of the same names through reflection.
            foreach (var (name, x, y) in new[] { ("left", -5f, 0f), ("right", 5f, 0f), ("up", 0f, 4f), ("down", 0f, -4f) })
            {
                var limit = SceneBuilder.Obj(name, r.pieces).transform;
                limit.localPosition = new Vector3(x, y);
                typeof(LineController).GetField(name).SetValue(line, limit);
            }
            line.button = r.Piece("Restart", 5, -3).transform;
            // A Lines component starts with the first dot and the needle as its points, and its
            // "line" field is set to the controller.
            var lines = SceneBuilder.Obj("Lines", r.pieces).AddComponent<Lines>();
            lines.points.AddRange(new[] { line.firstDot, line.needle });
            SceneBuilder.Set(lines, "line", line);
        });
        rig.Open();
        // Path presses 30 pixels right of the needle. It moves the mouse to each listed dot in ten
        // interpolated steps, one frame per step, so the tip's trigger can fire on the way. It
        // then releases where the mouse stopped and runs 0.2 s.
        void Path(params int[] dots)
        {
            var p = Host.ScreenPointOf(rig.Find("Needle"));
            Host.MouseDown(p.x + 30, p.y);
            foreach (int d in dots)
            {
                // The start point is read from Input.mousePosition, so each leg begins where the
                // previous one ended.
                var from = Input.mousePosition;
                var to = Host.ScreenPointOf(rig.Find("Dot" + d));
                for (int s = 1; s <= 10; s++) { Host.SetMouse(Mathf.Lerp(from.x, to.x, s / 10f), Mathf.Lerp(from.y, to.y, s / 10f)); Host.Frame(); }
            }
            Host.MouseUp(Input.mousePosition.x, Input.mousePosition.y);
            Host.Run(0.2f);
        }
        // Dot2 is visited before Dot1, so the path is out of order. The asserts expect no dots
        // fixed, the needle back on the first dot and Dot2's collider enabled again.
        Path(2, 1, 3);
        Assert.Equal(0, ((LineController)rig.game).fixedDots);
        Assert.Equal(rig.Find("FirstDot").transform.position, rig.Find("Needle").transform.position);
        Assert.True(rig.Find("Dot2").GetComponent<Collider2D>().enabled);
        // The correct order 1, 2, 3 is expected to win and hide the needle.
        Path(1, 2, 3);
        rig.AssertWon();
        Assert.False(rig.Find("Needle").activeSelf);
    }

    [Fact]
    public void FlipObjects_MirroringExactlyTheObjectsThatMustFlipWins()
    {
        var rig = new MinigameRig("Flips", typeof(BgClickFlip), r =>
        {
            // gameRunning is set through SceneBuilder.Set instead of a direct assignment like the
            // flipObjects field below.
            SceneBuilder.Set(r.game, "gameRunning", true);
            ((BgClickFlip)r.game).flipObjects = Enumerable.Range(0, 3).Select(i => new BgClickFlip.ObjectInfo
            {
                clickObject = r.Piece("Flip" + i, i * 2 - 2, 0), flipIsCorrect = i != 1, noFlipIsCorrect = i == 1
            }).ToArray();
        });
        rig.Open();
        // Objects 0 and 2 must flip and object 1 must stay. Tapping all three mirrors Flip1 to a
        // local x scale of -1, so the game is not won until Flip1 is tapped back.
        Taps("Flip0", "Flip1", "Flip2");
        Assert.Equal(-1, rig.Find("Flip1").transform.localScale.x);
        rig.AssertNotWon();
        Taps("Flip1");
        rig.AssertWon();
    }

    [Fact]
    public void PourBottles_PouringInTheBottlesOrderWins_AndAWrongMixEmptiesTheGlass()
    {
        // empty is fully transparent black, so it differs from every mix color.
        Color green = new Color(0, 1, 0), blue = new Color(0, 0, 1), yellow = new Color(1, 1, 0), empty = new Color(0, 0, 0, 0);
        var rig = new MinigameRig("Bottles", typeof(Bg_BottlesMinigame), r =>
        {
            var game = (Bg_BottlesMinigame)r.game;
            SceneBuilder.Fill(game);
            // Each color field gets a distinct value, so comparing liquid.color can tell empty,
            // correct and wrong apart.
            foreach (var (field, c) in new[] { ("green", green), ("blue", blue), ("yellow", yellow), ("greenBlue", new Color(0, 1, 1)),
                         ("greenYellow", new Color(0.5f, 1, 0)), ("blueYellow", new Color(0.5f, 0.5f, 0.5f)), ("correct", Color.white), ("wrong", Color.red), ("empty", empty) })
                SceneBuilder.Set(game, field, c);
            game.bottleObjects = new[] { ("green", green), ("blue", blue), ("yellow", yellow) }.Select((b, i) => new Bg_BottlesMinigame.BottlesInfo
            {
                clickObject = r.Piece("Bottle" + i, i * 2 - 2, 0), colorName = b.Item1, color = b.Item2
            }).ToArray();
        });
        rig.Open();
        var liquid = rig.Find("liquidColor").GetComponent<SpriteRenderer>();
        // Bottles are listed green, blue, yellow. Pouring blue first and then yellow is out of
        // that order, and one second after the yellow tap the glass must be empty.
        Taps("Bottle1");
        Host.Run(2.7f);
        Taps("Bottle2");
        Host.Run(1f);
        Assert.Equal(empty, liquid.color);
        // The extra 1.7 s lets the wrong-mix reaction finish before the correct run starts. The
        // 2.7 s waits after each pour give each pour time to end.
        Host.Run(1.7f);
        foreach (var b in new[] { "Bottle0", "Bottle1" }) { Taps(b); Host.Run(2.7f); }
        // After green, blue and yellow are poured in order, the game is won and the liquid shows
        // the "correct" color, white.
        Taps("Bottle2");
        rig.AssertWon();
        Assert.Equal(Color.white, liquid.color);
    }

    [Theory]
    [InlineData(typeof(Bg_Room_09_05_Minigame))]
    [InlineData(typeof(Bg_Room_09_03_Minigame))]
    public void SwapPictures_TapOneThenAnotherSwapsThem_TheCorrectOrderWins(Type game)
    {
        var rig = new MinigameRig("Pictures", game, r =>
        {
            // Pictures sit at x = -3, -1, 1, 3, and pictures 0 and 1 then trade places. m_pictures
            // lists them in on-screen order 1, 0, 2, 3, while m_picturesCorrectOrder keeps index
            // order 0 to 3.
            var pics = Enumerable.Range(0, 4).Select(i => r.Piece("Picture" + i, i * 2 - 3, 0).transform).ToArray();
            foreach (var p in pics) SceneBuilder.Obj("Art", p).AddComponent<SpriteRenderer>();
            (pics[0].localPosition, pics[1].localPosition) = (pics[1].localPosition, pics[0].localPosition);
            SceneBuilder.Set(r.game, "m_picturesCorrectOrder", pics);
            SceneBuilder.Set(r.game, "m_pictures", ArrayOf(game, "DragPicture", new[] { 1, 0, 2, 3 }.Select(i => Nested(game, "DragPicture", "pic", pics[i])).ToArray()));
            SceneBuilder.Set(r.game, "m_scaleOnSelected", Vector3.one * 1.2f);
            SceneBuilder.Set(r.game, "m_swapDuration", 0.3f);
        });
        rig.Open();
        // A drag is not a selection. Picture3 keeps scale one instead of m_scaleOnSelected, which
        // is 1.2.
        DragTo(rig.Find("Picture2"), rig.Find("Picture3"));
        Assert.Equal(Vector3.one, rig.Find("Picture3").transform.localScale);
        // Tapping one picture and then another swaps them. After the 0.3 s swap, Picture3 stands
        // at Picture2's old x of 1.
        Taps("Picture2", "Picture3");
        Host.Run(0.5f);
        Assert.Equal(1f, rig.Find("Picture3").transform.localPosition.x);
        // Swapping them back restores the layout, which is still wrong because pictures 0 and 1
        // are exchanged.
        Taps("Picture3", "Picture2");
        Host.Run(0.5f);
        rig.AssertNotWon();
        // Swapping pictures 1 and 0 gives the correct order, with Picture0 at x = -3.
        Taps("Picture1", "Picture0");
        rig.AssertWon();
        Assert.Equal(-3f, rig.Find("Picture0").transform.localPosition.x, 3);
    }

    [Fact]
    public void PairSlots_DraggingSameNamedItemsIntoEachLeftRightPairWins()
    {
        var rig = new MinigameRig("Pairs", typeof(Bg_Room_10_01_Minigame), r =>
        {
            var game = (Bg_Room_10_01_Minigame)r.game;
            game.canPlay = true;
            var items = SceneBuilder.Obj("Items", r.pieces).transform;
            // The items are Cup, Cup, Fork, Fork at x = -2, -0.5, 1 and 2.5, and y = -3, all under
            // Items. Their order as children fixes the indexes Item(i) uses.
            foreach (var (name, i) in new[] { "Cup", "Cup", "Fork", "Fork" }.Select((n, i) => (n, i))) r.Piece(name, i * 1.5f - 2, -3, items);
            SceneBuilder.Set(game, "m_items", ArrayOf(typeof(Bg_Room_10_01_Minigame), "Item",
                Enumerable.Range(0, 4).Select(i => Nested(typeof(Bg_Room_10_01_Minigame), "Item", "item", items.GetChild(i))).ToArray()));
            foreach (var side in new[] { "Left", "Right" })
                SceneBuilder.Set(game, "m_slot" + side, ArrayOf(typeof(Bg_Room_10_01_Minigame), "ItemSlot",
                    Enumerable.Range(0, 2).Select(i => Nested(typeof(Bg_Room_10_01_Minigame), "ItemSlot", "slot", r.Piece(side + i, side == "Left" ? -2 : 2, i * 2).transform)).ToArray()));
        });
        rig.Open();
        GameObject Item(int i) => rig.Find("Items").transform.GetChild(i).gameObject;
        // Pair 0 gets Cup and Fork, which do not match, so the game is not won.
        DragTo(Item(0), rig.Find("Left0"));
        DragTo(Item(2), rig.Find("Right0"));
        rig.AssertNotWon();
        // The Fork is moved from Right0 to Left1, freeing Right0 for the second Cup. The pairs
        // become Cup/Cup and Fork/Fork, which wins, and the last Fork snaps onto Right1's
        // position.
        DragTo(Item(2), rig.Find("Left1"));
        DragTo(Item(1), rig.Find("Right0"));
        DragTo(Item(3), rig.Find("Right1"));
        rig.AssertWon();
        Assert.Equal(rig.Find("Right1").transform.position, Item(3).transform.position);
    }

    [Fact]
    public void PicturesIntoFrames_EachPictureDraggedIntoItsFrameWins_AndTheMirrorCopyFollows()
    {
        var rig = new MinigameRig("Frames", typeof(Bg_Pictures_08_05), r =>
        {
            var game = (Bg_Pictures_08_05)r.game;
            game.canPlay = true;
            var va = SceneBuilder.Obj("Mirror", r.pieces).AddComponent<BG_Pictures_08_05_va>();
            var pictures = new System.Collections.Generic.List<Bg_Pictures_08_05.Pictures>();
            var spots = new System.Collections.Generic.List<Bg_Pictures_08_05.Spots>();
            for (int i = 0; i < 3; i++)
            {
                // occupiedSpotIndex -1 marks a picture that is not in any frame. Pictures start at
                // y = -3 and frames stand at y = 2 with the same x.
                pictures.Add(new Bg_Pictures_08_05.Pictures { picture = r.Piece("Picture" + i, i * 2 - 2, -3), occupiedSpotIndex = -1 });
                spots.Add(new Bg_Pictures_08_05.Spots { spot = SceneBuilder.Obj("Frame" + i, r.pieces) });
                spots[i].spot.transform.localPosition = new Vector3(i * 2 - 2, 2);
                // The tuple pairs each mirror list with a name prefix, so index i of pictures,
                // spots and startPositions belong to the same picture. Mirror frames sit at (i,
                // 1).
                foreach (var (list, name) in new[] { (va.pictures, "MirrorPicture"), (va.spots, "MirrorFrame"), (va.startPositions, "MirrorStart") })
                    list.Add(SceneBuilder.Obj(name + i, va.transform));
                va.spots[i].transform.localPosition = new Vector3(i, 1);
            }
            SceneBuilder.Set(game, "pictures", pictures);
            SceneBuilder.Set(game, "spots", spots);
            foreach (var (name, x, y) in new[] { ("left", -5f, 0f), ("right", 5f, 0f), ("up", 0f, 4f), ("down", 0f, -4f) })
            {
                var limit = SceneBuilder.Obj(name, r.pieces);
                limit.transform.localPosition = new Vector3(x, y);
                typeof(Bg_Pictures_08_05).GetField(name).SetValue(game, limit);
            }
        });
        int letGo = 0;
        // onLetGo is replaced after setup and before Open, with one event whose listener counts
        // calls in letGo.
        var onLetGo = ((Bg_Pictures_08_05)rig.game).onLetGo = new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = new UnityEngine.Events.UnityEvent() } } };
        onLetGo.events[0].eventToInvoke.AddListener(() => letGo++);
        rig.Open();
        // A picture dropped into the wrong frame still moves its mirror copy onto that mirror
        // frame. It does not fire onLetGo, and it does not win.
        DragTo(rig.Find("Picture0"), rig.Find("Frame1"));
        Assert.Equal(rig.Find("MirrorFrame1").transform.position, rig.Find("MirrorPicture0").transform.position);
        Assert.Equal(0, letGo);
        rig.AssertNotWon();
        // Picture0 is moved on to Frame0 first, so Frame1 is free for Picture1.
        DragTo(rig.Find("Picture0"), rig.Find("Frame0"));
        DragTo(rig.Find("Picture1"), rig.Find("Frame1"));
        Assert.Equal(rig.Find("MirrorFrame1").transform.position, rig.Find("MirrorPicture1").transform.position);
        DragTo(rig.Find("Picture2"), rig.Find("Frame2"));
        rig.AssertWon();
    }

    [Fact]
    public void Gramophone_BlueVinylPinAtSixDegreesAndPowerOnWin()
    {
        var rig = new MinigameRig("Gramophone", typeof(Room_09_04_MG), r =>
        {
            var game = (Room_09_04_MG)r.game;
            game.canPlay = true;
            game.leftButton = r.Piece("LeftButton", -3, -2);
            game.rightButton = r.Piece("RightButton", -1, -2);
            game.powerButton = r.Piece("PowerButton", 1, -2);
            game.pin = SceneBuilder.Obj("Pin", r.pieces).transform;
            var vinyls = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            // Both vinyl SkeletonAnimations share one data asset whose skins are "red" and "blue",
            // the names DropVinyl receives.
            vinyls.skins.AddRange(new[] { "red", "blue" });
            game.vinyl = SceneBuilder.Obj("Vinyl", r.pieces).AddComponent<SkeletonAnimation>();
            game.vinyl.skeletonDataAsset = vinyls;
            // The vinyl starts inactive, so the buttons are first pressed with no record on the
            // gramophone.
            game.vinyl.gameObject.SetActive(false);
            foreach (var glow in new[] { "leftButtonGlow", "rightButtonGlow", "powerButtonGlow" })
                typeof(Room_09_04_MG).GetField(glow).SetValue(game, SceneBuilder.Obj(glow, r.pieces));
            var mirror = SceneBuilder.Obj("GramophoneMirror", r.pieces).AddComponent<Room_09_04_va>();
            mirror.vinyl = SceneBuilder.Obj("MirrorVinyl", r.pieces).AddComponent<SkeletonAnimation>();
            mirror.vinyl.skeletonDataAsset = vinyls;
            r.Piece("BlueVinyl", -2, 2).AddComponent<BG_OnClickAction>();
            r.Piece("RedVinyl", 2, 2).AddComponent<BG_OnClickAction>();
        });
        var gramophone = (Room_09_04_MG)rig.game;
        // The click actions are wired after setup, once rig.game exists, so that tapping a record
        // calls DropVinyl with its color.
        rig.Find("BlueVinyl").GetComponent<BG_OnClickAction>().eventToInvoke.AddListener(() => gramophone.DropVinyl("blue"));
        rig.Find("RedVinyl").GetComponent<BG_OnClickAction>().eventToInvoke.AddListener(() => gramophone.DropVinyl("red"));
        rig.Open();
        // With no vinyl dropped, power and the left button must leave the pin at 0 degrees.
        Taps("PowerButton", "LeftButton");
        Assert.Equal(0f, gramophone.pin.eulerAngles.z);
        Taps("RedVinyl");
        Host.Run(1f);
        Taps("RightButton");
        Host.Run(1.2f);
        // With the red vinyl on, power lights its glow but does not win.
        Taps("PowerButton");
        Assert.True(rig.Find("powerButtonGlow").activeSelf);
        rig.AssertNotWon();
        // The first tap here is the second press of power in a row. After the blue vinyl is
        // dropped, one more power press wins. Between the two runs the pin was turned once with
        // the right button.
        Taps("PowerButton", "BlueVinyl");
        Host.Run(1f);
        Taps("PowerButton");
        rig.AssertWon();
    }

    [Fact]
    public void VoodooDoll_TheNeedleTakenWhileTheHandHoldsItUpWins()
    {
        var rig = new MinigameRig("Voodoo", typeof(Bg_VoodooDoll), r =>
        {
            var doll = r.Piece("Doll", -2, 0);
            var needle = r.Piece("Needle", 2, 0);
            needle.AddComponent<BG_OnClickAction>();
            SceneBuilder.Set(r.game, "clickDoll", doll);
            SceneBuilder.Set(r.game, "clickDollCollider", doll.GetComponent<Collider2D>());
            SceneBuilder.Set(r.game, "needleCollider", needle.GetComponent<BoxCollider2D>());
            SceneBuilder.Set(r.game, "movingHand", SceneBuilder.Obj("Hand", r.pieces).transform);
            SceneBuilder.Set(r.game, "moveDuration", 1f);
        });
        // NeedlePicked is added as the needle's click listener after setup, because the component
        // instance only exists then.
        rig.Find("Needle").GetComponent<BG_OnClickAction>().eventToInvoke.AddListener(((Bg_VoodooDoll)rig.game).NeedlePicked);
        rig.Open();
        // A click beside the art must not throw.
        MinigameRig.ClickBesideTheArt();
        rig.AssertNoException();
        // Needle then Doll starts a move. After 3 s, well past moveDuration of 1 s, the needle's
        // collider is off and tapping the needle does not win.
        Taps("Needle", "Doll");
        Host.Run(3f);
        Assert.False(rig.Find("Needle").GetComponent<Collider2D>().enabled);
        Taps("Needle");
        rig.AssertNotWon();
        Taps("Doll");
        // 0.6 s after the doll is tapped again is inside the 1 s move. At that point the needle's
        // collider is enabled and taking the needle wins.
        Host.Run(0.6f);
        Assert.True(rig.Find("Needle").GetComponent<Collider2D>().enabled);
        Taps("Needle");
        rig.AssertWon();
    }
}
