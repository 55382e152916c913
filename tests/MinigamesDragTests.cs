// Minigames played by dragging and holding: each built from the game's classes, opened, played through the
// host API and won.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static LevelMinigame;

public class MinigamesDragTests
{
    /// <summary>
    /// Four pieces without colliders at (0,4), (0,-4), (-8,0) and (8,0) of the root. They are
    /// handed to a minigame as its up, down, left and right limits.
    /// </summary>
    static (GameObject, GameObject, GameObject, GameObject) Limits(Transform root)
        => (Piece(root, "Up", 0, 4, 0), Piece(root, "Down", 0, -4, 0), Piece(root, "Left", -8, 0, 0), Piece(root, "Right", 8, 0, 0));

    /// <summary>
    /// Gives a piece a trigger box of the given size plus a Rigidbody2D, so Unity's 2D physics
    /// reports overlaps with a dragged piece to the added component T.
    /// </summary>
    static GameObject Trigger<T>(Transform root, string name, float x, float y, float size) where T : Component
    {
        var go = Piece(root, name, x, y, size);
        go.GetComponent<Collider2D>().isTrigger = true;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<T>();
        return go;
    }

    [Fact]
    public void FliesToTheSpider_AFlyDroppedOnTheSpiderIsEatenAMissFliesBackAllEatenWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_Flies_Room_13_03>();
        mg.canPlay = true;
        // The spider itself has no collider; drops are tested against the 2-unit trigger spot at
        // the same place, world (4,0).
        mg.spider = Piece(root, "Spider", 4, 0, 0).AddComponent<SkeletonAnimation>();
        mg.spiderSpot = Trigger<Bg_SpiderCollider>(root, "SpiderSpot", 4, 0, 2).GetComponent<Collider2D>();
        (mg.up, mg.down, mg.left, mg.right) = Limits(root);
        var swarm = Piece(root, "Swarm", -1, 0, 0).transform;
        // The swarm sits at x -1 of the root, and the two flies sit at (-3,-1) and (-3,1) in the
        // swarm's space.
        for (int i = 0; i < 2; i++)
        {
            var fly = Piece(swarm, "Fly" + i, -3, 2 * i - 1, 0.8f);
            fly.AddComponent<Animator>();
            mg.flies.Add(new Bg_Flies_Room_13_03.Fly { fly = fly });
        }
        Open(root);

        // A fly dropped on the spider's spot is hidden at once.
        Drag(mg.flies[0].fly, new Vector3(4, 0));
        Assert.False(mg.flies[0].fly.activeSelf);
        // A drop at (0,3) misses the spot, and after 2.5 s the fly is shown again at its starting
        // local position.
        Drag(mg.flies[1].fly, new Vector3(0, 3));
        Host.Run(2.5f);
        Assert.True(mg.flies[1].fly.activeSelf);
        Assert.Equal(new Vector3(-3, 1), mg.flies[1].fly.transform.localPosition);
        Drag(mg.flies[1].fly, new Vector3(4, 0));
        Won();
    }

    [Fact]
    public void FliesToColouredSpots_AFlyOnAnotherColourFliesBackFourOnTheirOwnWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_Flies_mg>();
        mg.canPlay = true;
        (mg.up, mg.down, mg.left, mg.right) = Limits(root);
        var spots = new List<Bg_Flies_mg.DropSpots>();
        for (int i = 0; i < 4; i++)
        {
            // Spot i and fly i share colour index i. The spots are in a row at y 3 and the flies
            // at y -3, with x going -3, -1, 1, 3.
            var spot = Trigger<Bg_Flies_spot>(root, "Spot" + i, 2 * i - 3, 3, 1.5f);
            spot.GetComponent<Bg_Flies_spot>().spot = (Bg_Flies_spot.Spot)i;
            spots.Add(new Bg_Flies_mg.DropSpots { spot = spot, bloobType = (Bg_Flies_mg.Spot)i });
            var fly = Piece(root, "Fly" + i, 2 * i - 3, -3, 0.8f);
            fly.AddComponent<Animator>();
            fly.AddComponent<SkeletonAnimation>();
            mg.flies.Add(new Bg_Flies_mg.Fly { fly = fly, spotType = (Bg_Flies_mg.Spot)i });
        }
        SceneBuilder.Set(mg, "spots", spots);
        // The root is moved one unit right, so every drag aims at a spot's world position rather
        // than at local numbers.
        root.position = new Vector3(1, 0);
        Open(root);

        // Fly 0 dropped on spot 1 is back at its start (-3,-3) within 1.2 s.
        Drag(mg.flies[0].fly, spots[1].spot.transform.position);
        Host.Run(1.2f);
        Assert.Equal(new Vector3(-3, -3), mg.flies[0].fly.transform.localPosition);
        for (int i = 0; i < 4; i++) Drag(mg.flies[i].fly, spots[i].spot.transform.position);
        Won();
    }

    [Fact]
    public void MoveBoxes_MovingABoxThatMayStayIsNotEnoughMovingEveryBoxThatMustMoveWins()
    {
        // Built through MinigameRig, so the minigame lies in a zoom zone opened from the room
        // rather than being opened directly.
        var rig = new MinigameRig("Boxes", typeof(BG_Boxes_Move), r =>
        {
            var mg = (BG_Boxes_Move)r.game;
            mg.canPlay = true;
            (mg.up, mg.down, mg.left, mg.right) = Limits(r.pieces);
            // The boxes are at x -3, 0 and 3; Box0 has mustMove false, and Box1 and Box2 have
            // true.
            SceneBuilder.Set(mg, "boxes", Enumerable.Range(0, 3).Select(i => new BG_Boxes_Move.Box { box = r.Piece("Box" + i, 3 * i - 3, 0), mustMove = i > 0 }).ToList());
        });
        bool finished = false;
        ((BG_Boxes_Move)rig.game).finish.eventToInvoke.AddListener(() => finished = true);
        rig.Open();
        // After the level loads, Find reaches the copies, which keep the positions build gave.
        Assert.Equal(3f, rig.Find("Box2").transform.localPosition.x);
        // Turns a local x at height 3 of the minigame into the world point Drag needs.
        Vector3 To(float x) => rig.pieces.TransformPoint(new Vector3(x, 3));

        Drag(rig.Find("Box0"), To(-3));
        Drag(rig.Find("Box1"), To(0));
        // With Box2 still in place, neither the level condition nor finish has fired.
        rig.AssertNotWon();
        Assert.False(finished);
        Drag(rig.Find("Box2"), To(3));
        Assert.True(finished);
        rig.AssertWon();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SlideTokens_ATokenCarriesItsDependentAllAtTheirXWinOrSkipPutsThemThere(bool skip)
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<BG_Slide_X>();
        mg.canPlay = true;
        mg.allowedDiff = 0.2f;
        (mg.leftLimit, mg.rightLimit) = (Piece(root, "Left", -6, 0, 0), Piece(root, "Right", 6, 0, 0));
        var a = Piece(root, "TokenA", 0, 1);
        var b = Piece(root, "TokenB", 0, -1);
        // Token A starts at (0,1) and carries B at speed 1; A's first target x is 2 and B's is 1.
        // The second targets, 9, lie beyond the right limit at 6.
        mg.elements = new[]
        {
            new BG_Slide_X.DragElements { token = a, correctXPosition1 = 2, correctXPosition2 = 9, dependentTokens = new[] { new BG_Slide_X.Dependents { dependetnToken = b, speed = 1 } } },
            new BG_Slide_X.DragElements { token = b, correctXPosition1 = 1, correctXPosition2 = 9, dependentTokens = new BG_Slide_X.Dependents[0] },
        };
        Open(root);

        // Dragging A two units right moves B by the same two units to x 2, off its own target of
        // 1, so nothing is finished.
        Drag(a, new Vector3(2, 1));
        Assert.Equal(2f, b.transform.position.x, 2);
        Assert.False(Finished);
        // When skipping, the skip puts B at its target local x 1 and the case ends there;
        // otherwise B is dragged from 2 to 1 by hand.
        if (skip) { Skip(); Assert.Equal(1f, b.transform.localPosition.x, 2); return; }
        Drag(b, new Vector3(1, -1));
        Won();
    }

    [Fact]
    public void BloobPins_APinOnTheWrongBloobGoesBackEachOnItsBloobPokesItAllDeadWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<BG_Bloob_mg>();
        // The BG_Bloob_VA piece keeps its own pin and eye objects, one each per bloob, and the
        // test reads their state.
        var va = Piece(root, "VA", 0, 0, 0).AddComponent<BG_Bloob_VA>();
        mg.canPlay = true;
        (mg.up, mg.down, mg.left, mg.right) = Limits(root);
        var bloobs = new List<BG_Bloob_mg.Bloobs>();
        var pins = new List<BG_Bloob_mg.Pin>();
        va.bloobs = new BG_Bloob_VA.Bloobs[2];
        for (int i = 0; i < 2; i++)
        {
            // Bloobs are 2-unit triggers at (-2,2) and (2,2), with pins under them at y -3; type
            // index i pairs pin i with bloob i.
            var bloob = Trigger<BG_Bloob>(root, "Bloob" + i, 4 * i - 2, 2, 2);
            bloob.GetComponent<BG_Bloob>().bloob = (BG_Bloob.Bloob)i;
            bloobs.Add(new BG_Bloob_mg.Bloobs { bloob = bloob.AddComponent<SkeletonAnimation>(), bloobType = (BG_Bloob_mg.Bloob)i,
                eyes = new[] { Piece(bloob.transform, "Eye", 0, 0, 0).AddComponent<SkeletonAnimation>() } });
            pins.Add(new BG_Bloob_mg.Pin { pin = Piece(root, "Pin" + i, 4 * i - 2, -3, 0.5f), bloobType = (BG_Bloob_mg.Bloob)i });
            va.pinsVa.Add(Piece(root, "PinVa" + i, 0, 0, 0));
            va.bloobs[i].eyes = new[] { Piece(root, "EyeVa" + i, 0, 0, 0) };
        }
        SceneBuilder.Set(mg, "bloobs", bloobs);
        SceneBuilder.Set(mg, "pins", pins);
        Open(root);

        // Pin 1 dropped on bloob 0 goes back to (2,-3).
        Drag(pins[1].pin, new Vector3(-2, 2));
        Assert.Equal(new Vector3(2, -3), pins[1].pin.transform.localPosition);
        // Pin 0 on bloob 0 is used up, and the eye of bloob 0 on the VA piece is shown.
        Drag(pins[0].pin, new Vector3(-2, 2));
        Assert.False(pins[0].pin.activeSelf);
        Assert.True(va.bloobs[0].eyes[0].activeSelf);
        Drag(pins[1].pin, new Vector3(2, 2));
        Won();
    }

    [Fact]
    public void Jigsaw_APieceSnapsOnlyTurnedRightATapTurnsItAllSnappedWin()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_Puzzle_mg>();
        mg.canPlay = true;
        (mg.up, mg.down, mg.left, mg.right) = Limits(root);
        var elements = new List<Bg_Puzzle_mg.Elements>();
        for (int i = 0; i < 2; i++)
        {
            // The pieces are at (-2,-2) and (2,-2), with their spots straight above at y 2. Piece
            // i is right only at rotation id i: the test expects piece 0 to snap as it starts, but
            // piece 1 not to.
            var piece = Piece(root, "Piece" + i, 4 * i - 2, -2, 1.5f);
            piece.AddComponent<SpriteRenderer>();
            Piece(piece.transform, "Shadow", 0, 0, 0).AddComponent<SpriteRenderer>();
            elements.Add(new Bg_Puzzle_mg.Elements { element = piece, spot = Piece(root, "Spot" + i, 4 * i - 2, 2, 0), correctRotationId = i });
        }
        SceneBuilder.Set(mg, "elements", elements);
        Open(root);

        Drag(elements[1].element, new Vector3(2, 2));
        Assert.False(elements[1].Done);
        // After one tap turns it, piece 1, already lying on its spot, counts as done within a
        // second without another drag.
        Tap(elements[1].element);
        Drag(elements[0].element, new Vector3(-2, 2));
        Assert.True(elements[0].Done);
        Host.RunUntil(() => Finished, 1f);
        Assert.True(elements[1].Done);
        Won();
    }

    [Fact]
    public void MusicBoxCrank_LettingGoDrainsTheBarHoldingUntilItIsFullWins()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<Bg_MusicBox>();
        mg.box = Piece(root, "Box", 0, 0, 2).transform;
        mg.lever = Piece(root, "Lever", 1, 0, 0).transform;
        mg.musicBox = Piece(root, "MusicBox", 0, 0, 0).AddComponent<SkeletonAnimation>();
        // The crank fills the level UI's bar_Room_06_04.
        var bar = UiElementsForLvl.instance.bar_Room_06_04;
        Open(root);
        var p = Host.ScreenPointOf(mg.box.gameObject);

        // Holding the box for a second fills more than a tenth of the bar, and letting go drains
        // it to empty within a second.
        Host.MouseDown(p.x, p.y);
        Host.Run(1f);
        Assert.True(bar.fillAmount > 0.1f);
        Host.MouseUp(p.x, p.y);
        Host.Run(1f);
        Assert.Equal(0f, bar.fillAmount, 2);
        // A steady hold fills the bar and finishes within 8 s, and the bar stays full after the
        // release.
        Host.MouseDown(p.x, p.y);
        Host.RunUntil(() => Finished, 8f);
        Host.MouseUp(p.x, p.y);
        Assert.Equal(1f, bar.fillAmount);
        Won();
    }

    [Fact]
    public void SwitchPlaces_ADropAwayGoesBackTwoTappedPartsSwapAllInPlaceWins()
    {
        var root = Root();
        var mg = root.gameObject.AddComponent<PuzzleSwitchPlacesController>();
        mg.switchPlacesOnClick = mg.switchPlacesOnDrag = true;
        mg.distanceFromOtherPosition = 1f;
        // The four parts sit at x -3, -1, 1 and 3.
        for (int i = 0; i < 4; i++) mg.allParts.Add(Piece(root, "Part" + i, 2 * i - 3, 0, 1.5f).transform);
        Open(root);
        var parts = mg.allParts;
        var start = parts[0].localPosition;

        // A drop at (0,4), away from every part, returns part 0 to its start within 1.5 s.
        Drag(parts[0].gameObject, new Vector3(0, 4));
        Host.Run(1.5f);
        Assert.Equal(start, parts[0].localPosition);
        // For each index whose part is not at its final position, the loop taps that part and then
        // the part sitting on that final position, swapping the two. Index i is settled before the
        // loop moves on, and parts already in place are skipped.
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i].localPosition == mg.finalLocalPositions[i]) continue;
            Tap(parts[i].gameObject);
            Tap(parts.First(p => p.localPosition == mg.finalLocalPositions[i]).gameObject);
            Host.Run(1f);
        }
        Host.RunUntil(() => Finished, 1.5f);
        Won();
    }
}
