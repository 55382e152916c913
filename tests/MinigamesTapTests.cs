// Minigames played by tapping: each built from the game's classes, opened, played through the host API and won.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Interfaces.Tasks;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static LevelMinigame;

public class MinigamesTapTests
{
    static void TapEach(float pause, params GameObject[] pieces)
    {
        // Each tap is followed by the given pause, so callers can wait as long as each reaction
        // needs.
        foreach (var p in pieces) { Tap(p); Host.Run(pause); }
    }

    // A part with its selection mark (child 0, hidden) whose tap hands the part to select.
    static GameObject Part(Transform root, string name, float x, float y, Action<GameObject> select = null)
    {
        // go is declared before it is assigned so the lambda can capture it. The lambda runs on a
        // tap, after Button has returned and go holds the created object.
        GameObject go = null;
        go = select == null ? Piece(root, name, x, y) : Button(root, name, x, y, () => select(go));
        // Tests read the mark through GetChild(0), so it must be the first child created under the
        // part.
        Piece(go.transform, "Mark", 0, 0, 0).SetActive(false);
        return go;
    }

    [Fact]
    public void TvChannels_AKnobTurnsTheChannelTheOtherSharpensTheHintSkipsFollowTheLampFinishes()
    {
        // Five tasks named after the tv's task fields are handed to Root. The test later checks
        // skipHint and sets isFinished on these instances.
        var tasks = new[] { "collectKnob", "dropKnob", "collectLamp", "dropLamp", "clickLamp" }.Select(n => Rooms.Task(n, ConditionEvent.Clicked, n)).ToArray();
        var root = Root(tasks);
        var tv = root.gameObject.AddComponent<Bg_TvChanels_12_04>();
        // Each tv field receives a separate Task with the same name, not the instance from the
        // tasks array.
        foreach (var t in tasks) typeof(Bg_TvChanels_12_04).GetField(t.name).SetValue(tv, Rooms.Task(t.name, ConditionEvent.Clicked, t.name));
        tv.blackScreen = Piece(root, "Black", 0, 0, 0);
        GameObject k0 = null, k1 = null;
        // k0 and k1 are declared first so each lambda can refer to its own knob. Both knobs
        // rotate, k0 then changes channel and k1 sharpens.
        k0 = Button(root, "Knob0", -2, -3, () => { tv.RotateCircle(k0.transform); tv.ChangeChannel(); });
        k1 = Button(root, "Knob1", 2, -3, () => { tv.RotateCircle(k1.transform); tv.Sharp(); });
        tv.circle = new[] { k0, k1 }.Select(k => New<Bg_TvChanels_12_04.CircleAngle>("circle", k, "tapRotation", 90f, "degreePerSec", 300f)).ToArray();
        // All four channels and sharps share one spot. Only index 0 is marked active and left
        // visible, so activeSelf shows which one the knobs have reached.
        tv.channels = Enumerable.Range(0, 4).Select(i => new Bg_TvChanels_12_04.Channels { channel = Piece(root, "Channel" + i, 0, 2, 0), active = i == 0 }).ToArray();
        tv.sharps = Enumerable.Range(0, 4).Select(i => new Bg_TvChanels_12_04.Sharps { sharp = Piece(root, "Sharp" + i, 0, 2, 0), active = i == 0 }).ToArray();
        for (int i = 1; i < 4; i++) { tv.channels[i].channel.SetActive(false); tv.sharps[i].sharp.SetActive(false); }
        var lamp = Button(root, "Lamp", 0, 0, tv.FinishTvMg);
        Open(root);

        // One k1 tap shows Sharp1. Three k0 taps then show Channel3.
        TapEach(0.4f, k1);
        Assert.True(tv.sharps[1].sharp.activeSelf);
        NoErrors();
        TapEach(0.4f, k0, k0, k0);
        Assert.True(tv.channels[3].channel.activeSelf);
        Assert.False(tasks[0].skipHint);
        // Once dropKnob is finished, one more k0 tap turns on collectKnob's skipHint and disables
        // k1's collider.
        tasks[1].isFinished = true;
        TapEach(0.4f, k0);
        Assert.True(tasks[0].skipHint);
        Assert.False(k1.GetComponent<Collider2D>().enabled);
        // After two more k0 taps and one k1 tap, collectLamp's skipHint is on. Another k1 tap
        // reaches Sharp3 and turns that skipHint off again.
        TapEach(0.4f, k0, k0, k1);
        Assert.True(tasks[2].skipHint);
        TapEach(0.4f, k1);
        Assert.True(tv.sharps[3].sharp.activeSelf);
        Assert.False(tasks[2].skipHint);
        // Tapping the lamp calls FinishTvMg, which disables the knobs and wins.
        Tap(lamp);
        Assert.False(k0.GetComponent<Collider2D>().enabled);
        Won();
    }

    [Theory]
    [InlineData(typeof(BgMinigamePairs), false)]
    [InlineData(typeof(BgMinigamePairs), true)]
    [InlineData(typeof(MG_pairs), false)]
    [InlineData(typeof(MG_pairs), true)]
    public void MatchPairs_AWrongPairIsLetGoMatchedPairsGoAllGoneWinsOrTheSkipFinishes(Type type, bool skip)
    {
        var root = Root();
        // dynamic lets one body drive both component types through members that share names.
        dynamic mg = root.gameObject.AddComponent(type);
        // A single onClick event with a 0.2 s delay and the Active input state replaces whatever
        // events the component had.
        mg.onClick.events = new[] { New<BgEvent>("delayTime", 0.2f, "inputState", BgEvent.InputState.Active) };
        var first = new List<GameObject>();
        var second = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            // A0 and A1 sit at y = 2 and B0 and B1 at y = -2, with x = -3 and 0. Ai matches Bi.
            // Each tap hands the part to SelectPart.
            first.Add(Part(root, "A" + i, 3 * i - 3, 2, p => mg.SelectPart(p)));
            second.Add(Part(root, "B" + i, 3 * i - 3, -2, p => mg.SelectPart(p)));
        }
        mg.firstPairs.AddRange(first);
        mg.secondPairs.AddRange(second);
        Open(root);

        // A0 with B1 is a wrong pair. A0's mark is cleared and firstPairs keeps both entries.
        TapEach(0.3f, first[0], second[1]);
        Host.Run(0.5f);
        Assert.False(first[0].transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(2, mg.firstPairs.Count);
        // A0 with B0 matches, and A0 shrinks to a scale of Vector3.forward, which is (0, 0, 1).
        TapEach(0.3f, first[0], second[0]);
        Host.Run(0.5f);
        Assert.Equal(Vector3.forward, first[0].transform.localScale);
        Assert.False(Finished);
        // With skip, the remaining pair B1 shrinks the same way. Otherwise B1 then A1 matches in
        // reverse order and finishes the game.
        if (skip) { Skip(); Assert.Equal(Vector3.forward, second[1].transform.localScale); return; }
        TapEach(0.3f, second[1], first[1]);
        Host.RunUntil(() => Finished, 1f);
        Won();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TapSequence_AWrongOrderStartsOverTheRightOrderWinsOrTheSkipFinishes(bool skip)
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<BgSequence>();
        var tiles = Enumerable.Range(0, 3).Select(i => Part(root, "Tile" + i, 3 * i - 3, 0)).ToArray();
        // Every tile's press object is its hidden Mark child, and the correct order is tile 0, 1,
        // 2.
        mg.sequence = tiles.Select(t => New<BgSequence.Sequence>("sequenceObj", t, "sequencePress", t.transform.GetChild(0).gameObject)).ToArray();
        mg.correctSequence = tiles.Select(t => new BgSequence.CorrectCombination { obj = t }).ToArray();
        Open(root);

        // Order 1, 0, 2 is wrong. The click count is back at 0 and tile 0's press mark is hidden.
        TapEach(0.5f, tiles[1], tiles[0], tiles[2]);
        Assert.Equal(0, mg.clicked);
        Assert.False(tiles[0].transform.GetChild(0).gameObject.activeSelf);
        if (skip) { Skip(); return; }
        // After 0, 1, 2 and an extra tap on 2, clicked is 0 again once 0.4 s have passed. The
        // following single pass over the tiles is the one expected to finish.
        TapEach(0.1f, tiles[0], tiles[1], tiles[2], tiles[2]);
        Host.Run(0.4f);
        Assert.Equal(0, mg.clicked);
        TapEach(0.1f, tiles);
        Host.RunUntil(() => Finished, 1f);
        Won();
    }

    [Fact]
    public void SimonLamps_AWrongLampRestartsTheRightOrderWins()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<BgLampSequence>();
        mg.canPlay = true;
        mg.animSequence = Piece(root, "Lamps", 0, 0, 0);
        mg.animSequence.AddComponent<Animator>();
        var lamps = Enumerable.Range(0, 4).Select(i => Part(root, "Lamp" + i, 3 * i - 4.5f, 0)).ToArray();
        mg.sequence = lamps.Select(l => new BgLampSequence.Sequence { sequenceObj = l, sequencePress = l.transform.GetChild(0).gameObject }).ToArray();
        // Only the first three of the four lamps make up the correct order. Lamp3 is a distractor.
        mg.correctSequence = lamps.Take(3).Select(l => new BgLampSequence.CorrectCombination { obj = l }).ToArray();
        Open(root);

        // A wrong first lamp leaves the click count at 0, but its press mark stays shown.
        TapEach(0.5f, lamps[1]);
        Assert.Equal(0, mg.clicked);
        Assert.True(lamps[1].transform.GetChild(0).gameObject.activeSelf);
        // Tapping lamps 0, 1, 2 in order, then lamp 3, wins, and the sequence animation object is
        // hidden.
        TapEach(0.1f, lamps);
        Assert.False(mg.animSequence.activeSelf);
        Won();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LetterLamps_EachRoundWantsItsLampsLitTheLastRoundWinsOrTheSkipFinishes(bool skip)
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<BgLampLetterSequence>();
        mg.canPlay = true;
        // ToggleLamp is passed as the select action, so each tap hands the lamp object to it.
        var lamps = Enumerable.Range(0, 3).Select(i => Part(root, "Lamp" + i, 3 * i - 3, 0, mg.ToggleLamp)).ToArray();
        mg.lamp = lamps.Select(l => New<BgLampLetterSequence.Lamp>("lamp", l)).ToArray();
        // Round one wants lamps 0 and 1 lit, and round two wants lamp 2.
        mg.sequence = new[] { New<BgLampLetterSequence.LampSequence>("correctLampId", new[] { 0, 1 }), New<BgLampLetterSequence.LampSequence>("correctLampId", new[] { 2 }) };
        Open(root);

        // Lamps 2 and 0 are toggled on. Lamp 2 is then toggled off and lamp 1 on, which leaves
        // exactly 0 and 1 lit.
        TapEach(0.1f, lamps[2], lamps[0]);
        Assert.True(mg.lamp[2].active && mg.lamp[0].active);
        TapEach(0.1f, lamps[2], lamps[1]);
        // 0.8 s later round one is done. Lamps 0 and 1 are off and the game is not finished,
        // because round two is still open.
        Host.Run(0.8f);
        Assert.False(mg.lamp[0].active || mg.lamp[1].active || Finished);
        if (skip) { Skip(); return; }
        Tap(lamps[2]);
        Won();
    }

    [Fact]
    public void FlappyGhost_HittingASpikeStopsTheRunFifteenSpikesJumpedWin()
    {
        var root = Root();
        // The limit is created with no parent, at x = -1.5. It is a 1 by 10 trigger with a
        // Rigidbody2D so the ghost and the spikes can raise trigger events against it. Its 16
        // Score children are passed to Bg_Ghost_Limit as "scores".
        var limit = Piece(null, "GhostLimit", -1.5f, 0);
        limit.GetComponent<BoxCollider2D>().size = new Vector2(1, 10);
        limit.GetComponent<Collider2D>().isTrigger = true;
        limit.AddComponent<Rigidbody2D>();
        var scores = Enumerable.Range(0, 16).Select(i => Piece(limit.transform, "Score" + i, 0, 0, 0)).ToList();
        SceneBuilder.Set(limit.AddComponent<Bg_Ghost_Limit>(), "scores", scores);
        var mg = root.gameObject.AddComponent<BG_Tap_And_Jump>();
        // The ghost rests at y = 0.555, the same height as the Down limit and as every spike.
        var ghost = Piece(root, "Ghost", 0, 0.555f, 0.5f);
        ghost.GetComponent<Collider2D>().isTrigger = true;
        ghost.AddComponent<Rigidbody2D>();
        ghost.AddComponent<Bg_Ghost>();
        var jump = Piece(root, "JumpButton", -3, -3);
        var restart = Piece(root, "RestartButton", 3, -3);
        foreach (var (field, value) in new (string, object)[] { ("ghost", ghost), ("jumpButton", jump), ("press", Piece(jump.transform, "Press", 0, 0, 0)), ("pressed", Piece(jump.transform, "Pressed", 0, 0, 0)) })
            SceneBuilder.Set(mg, field, value);
        var spikes = Piece(root, "Spikes", 0, 0, 0).transform;
        // All 15 spikes start at x = 3.75 under one parent, and endSpikes is at x = -4.
        mg.spikes = Enumerable.Range(0, 15).Select(i => Piece(spikes, "Spike" + i, 3.75f, 0.555f, 0.5f)).ToList();
        (mg.endSpikes, mg.ghostUpLimit, mg.ghostDownLimit) = (Piece(root, "End", -4, 0, 0).transform, Piece(root, "Up", 0, 2.5f, 0).transform, Piece(root, "Down", 0, 0.555f, 0).transform);
        (mg.restartButton, mg.animStart, mg.hintObj) = (restart, Piece(root, "AnimStart", 0, 0, 0), Piece(root, "Hint", 0, 0, 0));
        mg.skyAnim = Piece(root, "Sky", 0, 0, 0).AddComponent<Animator>();
        Open(root);

        // The first run has no jumps. Within 3 s the ghost is dead, the restart button's collider
        // is back on and the score is 0.
        Tap(restart);
        Host.RunUntil(() => !Bg_Ghost.instance.alive, 3f);
        Assert.True(restart.GetComponent<Collider2D>().enabled);
        Assert.Equal(0, Bg_Ghost_Limit.instance.score);
        Host.Run(1.2f);
        Tap(restart);
        for (int i = 0; i < 15; i++)
        {
            // RunUntil's result is asserted, so a spike that never reaches x < 1.2 fails at its
            // own index. The lambda captures the loop variable i, which is safe because RunUntil
            // finishes before i changes.
            Assert.True(Host.RunUntil(() => mg.spikes[i].transform.position.x < 1.2f, 3f));
            Tap(jump);
        }
        Assert.True(Host.RunUntil(() => Finished, 2f));
        // One jump per spike gives a score of 15, and the game finishes.
        Assert.Equal(15, Bg_Ghost_Limit.instance.score);
        Won();
    }

    [Fact]
    public void Bones_ATappedBoneFliesToItsSlotOnceAllPlacedWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Mg_Bones>();
        for (int i = 0; i < 2; i++)
        {
            var bone = Piece(root, "Bone" + i, 4 * i - 2, -2);
            bone.AddComponent<SpriteRenderer>();
            // Bones start at x = -2 and 2 with y = -2, and each flies to a slot and a hidden
            // placed copy at y = 2.
            mg.bones.Add(new Mg_Bones.Bones { boneStart = bone, boneEnd = Piece(root, "Slot" + i, 4 * i - 2, 2, 0), bonePlaced = Piece(root, "Placed" + i, 4 * i - 2, 2, 0) });
            mg.bones[i].bonePlaced.SetActive(false);
        }
        Open(root);

        // A click beside the art must not raise errors.
        MinigameRig.ClickBesideTheArt();
        NoErrors();
        // A double tap on bone 0 places it only once. After 1.5 s the placed copy shows, the start
        // bone is hidden and the game is not finished, since bone 1 remains.
        TapEach(0.1f, mg.bones[0].boneStart, mg.bones[0].boneStart);
        Host.Run(1.5f);
        Assert.True(mg.bones[0].bonePlaced.activeSelf);
        Assert.False(mg.bones[0].boneStart.activeSelf || Finished);
        TapEach(1.6f, mg.bones[1].boneStart);
        Won();
    }

    [Fact]
    public void HanoiRings_ARingGoesToAnyTowerNotFullAllTowersOfOneKindWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_Room_11_03_Minigame>();
        Type towerType = typeof(Bg_Room_11_03_Minigame).GetNestedType("HanoiTower", BindingFlags.NonPublic), ringType = typeof(Bg_Room_11_03_Minigame).GetNestedType("HanoiRing", BindingFlags.NonPublic);
        // Tower 0 holds A, A, B from the bottom, tower 1 holds B, B, A and tower 2 is empty. rings
        // gets indexes 0 to 2 for tower 0 and 3 to 5 for tower 1, so rings[5] is tower 1's top A.
        var layout = new[] { new[] { "A", "A", "B" }, new[] { "B", "B", "A" }, new string[0] };
        var towers = new List<object>();
        var rings = new List<Transform>();
        for (int t = 0; t < 3; t++)
        {
            var tower = Piece(root, "Tower" + t, 3 * t - 3, 0, 2);
            var slots = Enumerable.Range(0, 3).Select(s => Piece(tower.transform, "Slot" + s, 0, 0.5f * s - 0.5f, 0).transform).ToArray();
            // The ring list is built as List<HanoiRing> through reflection, because the nested
            // type is private and the field would not accept a List<object>.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ringType));
            for (int s = 0; s < layout[t].Length; s++)
            {
                var ring = Piece(slots[s], "Ring", 0, 0, 0);
                ring.AddComponent<SpriteRenderer>();
                rings.Add(ring.transform);
                list.Add(New(ringType, "ring", ring.transform, "type", layout[t][s]));
            }
            towers.Add(New(towerType, "tower", tower.transform, "slot", slots, "ring", list));
        }
        foreach (var (field, value) in new (string, object)[] { ("tower", LevelMinigame.Array(towerType, towers.ToArray())), ("m_maxRings", 3), ("m_sameRings", 3), ("m_ringMovementSpeed", 5f),
                     ("m_ringSelectedScale", new Vector3(1.2f, 1.2f, 1)), ("m_gameplayObjects", Piece(root, "Gameplay", 0, 0, 0)), ("m_hintObjects", Piece(root, "HintObjects", 0, 0, 0)) })
            SceneBuilder.Set(mg, field, value);
        Open(root);

        // Tapping Tower1 selects its top ring, which grows to m_ringSelectedScale. Tower0 already
        // holds m_maxRings, 3, so sending the ring there only deselects it.
        Tap(GameObject.Find("Tower1"));
        Assert.Equal(new Vector3(1.2f, 1.2f, 1), rings[5].localScale);
        Tap(GameObject.Find("Tower0"));
        Assert.Equal(Vector3.one, rings[5].localScale);
        // A goes from tower 1 to tower 2, then B goes from tower 0 to tower 1, making tower 1 B,
        // B, B. Tower 0 holds A, A and tower 2 holds A, so the game is not finished.
        TapEach(1f, GameObject.Find("Tower1"), GameObject.Find("Tower2"), GameObject.Find("Tower0"), GameObject.Find("Tower1"));
        Assert.False(Finished);
        // A goes from tower 2 to tower 0, making A, A, A, and every tower now holds m_sameRings of
        // one kind. The moved B (rings[2]) ended in Tower1's top slot, Slot2.
        TapEach(0.1f, GameObject.Find("Tower2"), GameObject.Find("Tower0"));
        Host.RunUntil(() => Finished, 2f);
        Assert.Equal("Slot2", rings[2].parent.name);
        Assert.Equal("Tower1", rings[2].parent.parent.name);
        Won();
    }

    [Fact]
    public void GhostShooter_AShotBesideTheGhostMissesStepTheLinesOntoEachGhostAndShootAllToWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_ShootGhosts>();
        mg.scope = Piece(root, "Scope", 0, 0, 0).transform;
        var shoot = (mg.shootButton = Piece(root, "Shoot", 0, -4).transform).gameObject;
        mg.horizontalButton = Button(root, "Horizontal", -3, -4, mg.MoveHorizontal);
        mg.verticalButton = Button(root, "Vertical", 3, -4, mg.MoveVertical);
        mg.horizontalMoveSpeed = mg.verticalMoveSpeed = 0.2f;
        // The vertical line starts at x = -3 and the horizontal line at y = -1.5. These are the
        // first entries of xPositions (-3 to 4) and yPositions (-1.5 to 1.5).
        mg.lines = new[] { new Bg_ShootGhosts.Lines { line = Piece(root, "VerticalLine", -3, 0, 0).transform }, new Bg_ShootGhosts.Lines { line = Piece(root, "HorizontalLine", 0, -1.5f, 0).transform } };
        mg.xPositions = Enumerable.Range(0, 8).Select(i => new Bg_ShootGhosts.Positions { xOry = i - 3 }).ToArray();
        mg.yPositions = Enumerable.Range(0, 4).Select(i => new Bg_ShootGhosts.Positions { xOry = i - 1.5f }).ToArray();
        (mg.up, mg.down, mg.left, mg.right) = (Piece(root, "Up", 0, 3, 0).transform, Piece(root, "Down", 0, -3, 0).transform, Piece(root, "Left", -5, 0, 0).transform, Piece(root, "Right", 5, 0, 0).transform);
        // Ghost 0 sits at x index 1, y index 0. Ghost 1 sits at x index 1, y index 2 and starts
        // hidden.
        mg.ghosts = new[] { (1, 0), (1, 2) }.Select((g, i) => new Bg_ShootGhosts.Ghosts { ghost = Piece(root, "Ghost" + i, 0, 0, 0).AddComponent<SkeletonAnimation>(), xPositionIndex = g.Item1, yPositionIndex = g.Item2, isActive = i == 0 }).ToArray();
        mg.ghosts[1].ghost.gameObject.SetActive(false);
        Open(root);

        // Shooting before moving misses, because the lines meet at index (0, 0), and ghost 0
        // stays.
        TapEach(0.8f, shoot);
        Assert.True(mg.ghosts[0].ghost.gameObject.activeSelf);
        // One MoveVertical step followed by a shot hits ghost 0 and brings out ghost 1. Two
        // MoveHorizontal steps and a shot then hit ghost 1 and win. These counts match one index
        // per step.
        TapEach(0.8f, mg.verticalButton, shoot);
        Assert.False(mg.ghosts[0].ghost.gameObject.activeSelf);
        Assert.True(mg.ghosts[1].ghost.gameObject.activeSelf);
        TapEach(0.3f, mg.horizontalButton, mg.horizontalButton, shoot);
        Host.RunUntil(() => Finished, 1f);
        Won();
    }

    [Theory]
    [InlineData(typeof(BG_Tap_Rotate), false)]
    [InlineData(typeof(BG_Tap_Rotate), true)]
    [InlineData(typeof(BG_Tap_Pipes), false)]
    [InlineData(typeof(BG_Tap_Pipes), true)]
    [InlineData(typeof(BG_Tap_Rotate_Room_04_03), false)]
    [InlineData(typeof(BG_Tap_Rotate_Room_04_03), true)]
    public void TapRotate_ACircleTurnsWithItsNeighbourAllAtTheirAngleWinOrTheSkipTurnsThemThere(Type type, bool skip)
    {
        var root = Root();
        var mg = root.gameObject.AddComponent(type);
        // isUsingSelfController is set on each of the three types before Open.
        type.GetField("isUsingSelfController").SetValue(mg, true);
        var c = new[] { Piece(root, "Circle0", -2, 0, 1.5f), Piece(root, "Circle1", 2, 0, 1.5f) };
        Type ct = type.GetNestedType("CircleAngle"), nt = type.GetNestedType("Neighbour");
        int c1Correct = 0;
        var onC1Correct = new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = new UnityEvent() } } };
        onC1Correct.events[0].eventToInvoke.AddListener(() => c1Correct++);
        // Circle 0 starts at 90 degrees and wants 180, and turning it also turns circle 1 by 90.
        // Circle 1 starts at 90, wants 270, and counts its onCorrect event in c1Correct.
        type.GetField("circle").SetValue(mg, LevelMinigame.Array(ct,
            New(ct, "circle", c[0], "tapRotation", 90f, "currentAngle", 90f, "correctAngle", 180f, "degreePerSec", 360f, "neighbour", LevelMinigame.Array(nt, New(nt, "neighbour", c[1].transform, "neighbourRotation", 90f))),
            New(ct, "circle", c[1], "tapRotation", 90f, "currentAngle", 90f, "correctAngle", 270f, "degreePerSec", 360f, "onCorrect", onC1Correct)));
        Open(root);

        // One tap on circle 1 takes it from 90 to 180 degrees, not yet 270. With skip, Skip(2)
        // must bring it to 270.
        TapEach(0.5f, c[1]);
        Assert.Equal(180f, c[1].transform.localEulerAngles.z, 1);
        Assert.False(Finished);
        if (skip) { Skip(2f); Assert.Equal(270f, c[1].transform.localEulerAngles.z, 1); return; }
        // Tapping circle 0 turns it to 180 and pushes circle 1 from 180 to 270, so both are right.
        // onCorrect fires once and the game finishes.
        Tap(c[0]);
        Host.RunUntil(() => Finished, 1f);
        Assert.Equal(270f, c[1].transform.localEulerAngles.z, 1);
        Assert.Equal(1, c1Correct);
        Won();
    }

    [Fact]
    public void VinylOrder_AVinylOutOfOrderRestartsThreeInTheRightOrderWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_Vinyls_Sequence>();
        var gramophone = Piece(root, "Gramophone", 0, 0, 2).AddComponent<Bg_Vinyls_Collider>();
        gramophone.vinyl = Piece(root, "Vinyl", 0, 0, 0).AddComponent<SkeletonAnimation>();
        gramophone.vinyl.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        gramophone.vinyl.skeletonDataAsset.skins.AddRange(new[] { "purple", "orange", "blue" });
        // Record i expects combination number i + 1.
        mg.sequence = Enumerable.Range(0, 3).Select(i => new Bg_Vinyls_Sequence.Sequence { sequenceObj = Piece(root, "Record" + i, 0, 0, 0), correctCombNum = i + 1 }).ToArray();
        mg.dropHint = Piece(root, "DropHint", 0, 1, 0);
        bool restarted = false;
        // restarted becomes true once the hint with id "restartMg_07_01" is raised, and stays true
        // after that.
        ReactionController.instance.hint.AddListener((id, type) => restarted |= id == "restartMg_07_01");
        Open(root);
        // A vinyl dropped on the gramophone: the room's drop event calls these two.
        void Drop(int i, string skin) { gramophone.SetCombNum(i); gramophone.SetSkinAndPlay(skin); Host.Run(3.6f); }

        // Dropping the second record first raises the restart hint and leaves the dropped count at
        // 0.
        Drop(1, "orange");
        Assert.True(restarted);
        Assert.Equal(0, gramophone.dropped);
        // A hint (its two calls) after a vinyl dropped out of order, before its check: the order starts over, the hint shows.
        gramophone.SetCombNum(2);
        mg.CheckHint();
        mg.CheckHint();
        Assert.Equal(0, gramophone.dropped);
        Assert.NotNull(HintHandController.instance.dragingObjectsHandCoroutine);
        // Records 0, 1 and 2 dropped in order with their skins win.
        Drop(0, "purple");
        Drop(1, "orange");
        Drop(2, "blue");
        Won();
    }

    [Fact]
    public void ChatReplies_AWrongReplyWorsensHerMoodRightRepliesToTheEndWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Mg_Chat>();
        var canvas = SceneBuilder.Ui("ChatCanvas", root);
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.AddComponent<Room_07_04_Canvas>();
        mg.content = SceneBuilder.Ui("Content", canvas, false).gameObject;
        mg.hide = SceneBuilder.Ui("Hide", canvas, false).gameObject;
        // Her builds one message of hers: a Typing child, a Text child and three faces under
        // Mg_Chat_Faces, with only face 0 shown.
        GameObject Her()
        {
            var m = SceneBuilder.Ui("HerMessage", null, false);
            SceneBuilder.Ui("Typing", m);
            SceneBuilder.Ui("Text", m, false);
            var faces = m.gameObject.AddComponent<Mg_Chat_Faces>();
            for (int f = 0; f < 3; f++) faces.faces.Add(SceneBuilder.Ui("Face" + f, m, f == 0).gameObject);
            return m.gameObject;
        }
        // One message of hers is already under content at the start. The other two built here only
        // serve as prefabs.
        var first = Her();
        first.transform.SetParent(mg.content.transform, false);
        first.SetActive(true);
        GameObject hers = Host.MakePrefab(Her()), mine = Host.MakePrefab(SceneBuilder.Ui("MyMessage", null, false).gameObject);
        var mood = Piece(root, "Mood", 0, 3, 0);
        for (int f = 0; f < 3; f++) Piece(mood.transform, "Mood" + f, 0, 0, 0).SetActive(f == 0);
        // Each answer has a Right piece at x = 2 and a Wrong piece at x = -2. Answer 1 stays
        // hidden until answer 0 has been replied to correctly.
        var messages = Enumerable.Range(0, 2).Select(i => Piece(root, "Answer" + i, 0, -3, 0)).Select((a, i) => new Mg_Chat.Messages
        {
            answer = a, correctMessageClick = Piece(a.transform, "Right" + i, 2, 0, 1.5f), incorrectMessageClick = Piece(a.transform, "Wrong" + i, -2, 0, 1.5f),
            correctMessage = mine, incorrectMessage = mine, herCorrectMessage = hers, herIncorrectMessage = hers, herFaces = mood,
        }).ToList();
        messages[1].answer.SetActive(false);
        SceneBuilder.Set(mg, "messages", messages);
        (mg.leftClick, mg.rightClick) = (messages[0].incorrectMessageClick.GetComponent<Collider2D>(), messages[0].correctMessageClick.GetComponent<Collider2D>());
        Open(root);
        // Opening the minigame gives the canvas the main camera as its world camera.
        Assert.Same(Camera.main, canvas.GetComponent<Canvas>().worldCamera);

        // A wrong reply switches the mood to child 1 and the first message to face 1. Content then
        // holds three messages: the first, the reply and her answer.
        TapEach(2.2f, messages[0].incorrectMessageClick);
        Assert.True(mood.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(first.GetComponent<Mg_Chat_Faces>().faces[1].activeSelf);
        Assert.Equal(3, mg.content.transform.childCount);
        // A correct reply shows answer 1, and its correct reply wins.
        TapEach(2.2f, messages[0].correctMessageClick);
        Assert.True(messages[1].answer.activeSelf);
        Tap(messages[1].correctMessageClick);
        Won();
    }

    [Fact]
    public void InspectorCounter_PlusStopsAtTheStartValueMinusDownToZeroCompletesTheMinigame()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<BgCounter>();
        int atOne = 0;
        bool complete = false;
        // Event wraps an action in an EventToInvoke, so it can be added to the counter's trigger
        // lists.
        EventToInvoke Event(UnityAction action) { var e = New<EventToInvoke>(); e.eventToTrigger.AddListener(action); return e; }
        mg.counter.startingCounterValue = 2;
        mg.counter.OnSpecificValue.Add(New<CounterValueTrigger>("value", 1, "eventToInvoke", new List<EventToInvoke> { Event(() => atOne++) }));
        mg.counter.OnCounterComplete.Add(Event(() => complete = true));
        var plus = Button(root, "Plus", -2, -3, mg.IncreseCounter);
        var minus = Button(root, "Minus", 2, -3, mg.DecreseCounter);
        Open(root);

        // The counter starts at 2, and plus at that value leaves it at 2.
        TapEach(0.1f, plus);
        Assert.Equal(2, mg.counter.currentCounterValue);
        // One minus reaches 1 and fires the value-1 trigger once. A second minus fires
        // OnCounterComplete.
        TapEach(0.1f, minus);
        Assert.Equal(1, atOne);
        Tap(minus);
        Assert.True(complete);
        Won();
    }

    [Fact]
    public void TapCount_ATargetOutOfOrderResetsTheCountTheStepsInOrderFinish()
    {
        var root = Root();
        var mg = Piece(root, "Counter", 0, 0, 0).AddComponent<CounterController>();
        mg.enableInteraction = mg.followOrder = mg.resetCounterOnMistake = true;
        var a = Piece(root, "A", -2, 0).AddComponent<TapCounterObject>();
        var b = Piece(root, "B", 2, 0).AddComponent<TapCounterObject>();
        // Step A has to be tapped twice before step B, and B keeps the default repeat.
        mg.allSteps = new List<CounterController.SingleStep> { new CounterController.SingleStep { target = a.transform, repeat = 2 }, new CounterController.SingleStep { target = b.transform } };
        Open(root);

        // Tapping B after a single A breaks the order. With resetCounterOnMistake on, finalObjects
        // holds three entries afterwards.
        TapEach(0.1f, a.gameObject, b.gameObject);
        Assert.Equal(3, mg.finalObjects.Count);
        // A, A, B in order marks both targets finished and wins.
        TapEach(0.1f, a.gameObject, a.gameObject, b.gameObject);
        Assert.True(a.finished && b.finished);
        Won();
    }

    [Fact]
    public void TapToInvokeAndNumberDisplay_ATapOnTheColliderShowsTheNextNumberATapBesideDoesNot()
    {
        var root = Root();
        var count = root.gameObject.AddComponent<MgCount>();
        count.numbers = Enumerable.Range(0, 3).Select(i => Piece(root, "Number" + i, 0, 2, 0)).ToArray();
        var button = Button(root, "Button", 0, -2, count.SetNumber);
        Open(root);

        // The first tap on the button shows only Number1. The click at screen point (100, 100)
        // does not hit the button, so it changes nothing, and the next tap shows Number2.
        Tap(button);
        Host.Click(100, 100);
        Assert.Equal(new[] { false, true, false }, count.numbers.Select(n => n.activeSelf));
        Tap(button);
        Assert.True(count.numbers[2].activeSelf);
        NoErrors();
    }
}
