/*
 * Drives the game's minigame controllers through MinigameRig scenes built from named pieces, using
 * simulated taps, drags and UI presses from Host, then checks the win with the rig's assertions.
 * Keypad and MailBox build reusable rigs: a digit-wheel keypad of three reels, and a mailbox with
 * a Left and a Right button whose ten-press code also feeds the button hint. Every test opens its
 * rig before any input. Host.Run advances time after input so that reel moves, hint moves and
 * dialogs settle before the next check.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MinigamesTests
{
    // A digit-wheel keypad: three reels of ten digits each, with the code 1, 2, 0 (reel i reports as keypad slot i).
    static MinigameRig Keypad(Type keypad, Type number, bool keypadHint = false) => new MinigameRig("Keypad", keypad, rig =>
    {
        rig.minigame.registerOnEnable = true;
        rig.minigame.keypadHint = keypadHint;
        // Array.CreateInstance makes the array with the element type passed in, so each keypad
        // class gets its numbers field as an array of its own reel component type.
        var reels = Array.CreateInstance(number, 3);
        rig.minigame.keypadSlots = new MinigameObject.KeypadSlot[3];
        for (int i = 0; i < 3; i++)
        {
            var reel = rig.Piece("Reel" + i, i * 1.5f - 1.5f, 0);
            var n = reel.AddComponent(number);
            SceneBuilder.Set(n, "ID", i);
            SceneBuilder.Set(n, "finishIndex", new[] { 1, 2, 0 }[i]);
            // Digit objects are created in order, so a digit's index in numbers equals its value.
            SceneBuilder.Set(n, "numbers", Enumerable.Range(0, 10).Select(d => SceneBuilder.Obj("Digit" + d, reel.transform)).ToArray());
            // Three marker transforms are placed at local y 1, 0 and 9, and each is stored in the
            // reel field of the same name.
            foreach (var (pos, y) in new[] { ("startPos", 1f), ("endPos", 0f), ("hidePos", 9f) })
            {
                var t = SceneBuilder.Obj(pos, reel.transform).transform;
                t.localPosition = new Vector3(0, y, 0);
                SceneBuilder.Set(n, pos, t);
            }
            reels.SetValue(n, i);
            rig.minigame.keypadSlots[i] = new MinigameObject.KeypadSlot { position = reel };
        }
        // The reels reach the keypad only through this field, by name, in slot order 0 to 2.
        SceneBuilder.Set(rig.game, "numbers", reels);
    });

    /// <summary>
    /// The wait after each tap lets the reel or dial move finish before the next tap arrives.
    /// </summary>
    static void Taps(string piece, int count, float wait = 0.2f) { for (int i = 0; i < count; i++) { Host.Tap(piece); Host.Run(wait); } }

    [Theory]
    [InlineData(typeof(Room_11_05_Keypad), typeof(Room_11_05_keypadNumbers))]
    [InlineData(typeof(Keypad_Room_05_02), typeof(Keypad_Numbers_Room_05_02))]
    [InlineData(typeof(Keypad_Room_02_01), typeof(KeypadNumbers_Room_02_01))]
    [InlineData(typeof(Keypad_Room_02_02), typeof(KeypadNumbers_Room_02_02))]
    [InlineData(typeof(SnailKeypad_2_1), typeof(SnailKeypadNumber_2_1))]
    public void DigitWheelKeypad_TapsAndADragSetTheCodeAndWin(Type keypad, Type number)
    {
        var rig = Keypad(keypad, number);
        rig.Open();
        // A press that hits no piece must pass without an exception.
        MinigameRig.ClickBesideTheArt();
        rig.AssertNoException();
        // If each reel starts on 0, two taps leave Reel0 on 2 rather than its target 1, so the
        // keypad is not yet won.
        Taps("Reel0", 2);
        rig.AssertNotWon();
        // a drag down by almost two digits settles the reel on the nearest digit
        var reel1 = rig.Screen("Reel1");
        // Reel1's target is 2, and the drag starts at the reel's own screen centre.
        Host.Drag(reel1.x, reel1.y, reel1.x, reel1.y - 235);
        // Nine more taps make eleven on Reel0, which wraps past 9 to land on 1. Reel2 is never
        // touched, so the win also needs its target 0 to hold from the start.
        Taps("Reel0", 9);
        rig.AssertWon();
    }

    // The skip of the help dialog reaches every minigame whose code finishes on MiniGameSkipped.
    [Theory]
    [InlineData(typeof(Room_11_05_Keypad), typeof(Room_11_05_keypadNumbers))]
    [InlineData(typeof(Keypad_Room_05_02), typeof(Keypad_Numbers_Room_05_02))]
    [InlineData(typeof(Keypad_Room_02_01), typeof(KeypadNumbers_Room_02_01))]
    [InlineData(typeof(Keypad_Room_02_02), typeof(KeypadNumbers_Room_02_02))]
    [InlineData(typeof(SnailKeypad_2_1), typeof(SnailKeypadNumber_2_1))]
    [InlineData(typeof(ColorMiniGameController2_3), null)]
    [InlineData(typeof(BoxMiniGameController2_5), null)]
    [InlineData(typeof(MailBox2_5), null)]
    public void Skip_FromTheHelpDialogFinishesTheMinigame(Type controller, Type number)
    {
        // Both branches name the rig "Keypad", so the same name check covers keypads and the other
        // controllers alike.
        var rig = number != null ? Keypad(controller, number) : new MinigameRig("Keypad", controller, r => r.minigame.registerOnEnable = true);
        string skipped = null;
        // The listener records which interactable the skip event names.
        Interfaces.Interactable.InteractableObjectEvents.instance.skipMinigame.AddListener(o => skipped = o.GetInteractableName());
        rig.Open();
        Host.PressUI("HelpButton");
        // The sixth entry of helpButtons is pressed as the skip.
        Host.PressUI(GameplayScreen.instance.helpDialog.helpButtons[5].name);
        Assert.Equal("Keypad", skipped);
        Assert.Equal(0, Economy.EconomyManager.instance.inventory.skipsBalance);
        rig.AssertWon();
        // Only the keypad rigs have reels to check further.
        if (number == null) return;
        Taps("Reel1", 1);
        // After the skip, the test expects a tap to leave Reel1's currentIndex at 0.
        Assert.Equal(0, number.GetField("currentIndex").GetValue(rig.Find("Reel1").GetComponent(number)));
    }

    [Fact]
    public void KeypadHint_TheHandShowsTheFirstUnsolvedReelAndEachNextOneSpendsAHint()
    {
        var rig = Keypad(typeof(Room_11_05_Keypad), typeof(Room_11_05_keypadNumbers), keypadHint: true);
        var inventory = Economy.EconomyManager.instance.inventory;
        // Three hints, so each spend shows as a drop of one.
        inventory.hintsBalance = 3;
        rig.Open();
        Host.PressUI("HelpButton");
        // Opening help shows the first help section.
        Assert.True(GameplayScreen.instance.helpDialog.helpSections[0].activeSelf);
        Host.PressUI("HintButton");
        Host.Run(1f);
        Assert.Equal(rig.Find("Reel0").transform.position, HintHandController.instance.transform.position);
        // The first hand move costs one hint.
        Assert.Equal(2, inventory.hintsBalance);
        // Once Reel0 is solved, the test expects its collider to be off and the hand to move to
        // Reel1, spending a second hint.
        Taps("Reel0", 2);
        Host.Run(1f);
        Assert.Equal(rig.Find("Reel1").transform.position, HintHandController.instance.transform.position);
        Assert.False(rig.Find("Reel0").GetComponent<Collider2D>().enabled);
        Assert.Equal(1, inventory.hintsBalance);
    }

    [Fact]
    public void ButtonSequenceHint_TheHandLeadsThroughTheMailboxCodeToTheWin()
    {
        var rig = MailBox(hint: true);
        rig.Open();
        Host.PressUI("HelpButton");
        Host.PressUI("HintButton");
        for (int i = 0; i < 10; i++)
        {
            Host.Run(1f);
            var hand = HintHandController.instance.transform.position;
            // The hand sits on the button to press next; the test reads that button from the
            // hand's position.
            string next = hand == rig.Find("Left").transform.position ? "Left" : "Right";
            // While the hint leads, the button that is not shown must not take presses.
            Assert.False(rig.Find(next == "Left" ? "Right" : "Left").GetComponent<Collider2D>().enabled);
            Assert.Equal("LLRLRRRLLR"[i], next[0]);
            // Midway through the code, a stray press must neither throw nor move the hint along.
            if (i == 3)
            {
                // a press beside the art shows the same next button again
                MinigameRig.ClickBesideTheArt();
                rig.AssertNoException();
                Host.Run(1f);
                Assert.Equal(rig.Find(next).transform.position, HintHandController.instance.transform.position);
            }
            Host.Tap(next);
        }
        rig.AssertWon();
        // closing the zone leaves no handler of the hint on the press event
        Host.PressUI("ExitZoomZoneButton");
        Host.Run(1f);
        // After the zone closes, the static press event must hold no listeners.
        Assert.Null(MiniGameInputController.pressedEvent);
    }

    static MinigameRig MailBox(bool hint = false) => new MinigameRig("MailBox", typeof(MailBox2_5), rig =>
    {
        rig.minigame.registerOnEnable = true;
        rig.minigame.keypadButtonsHint = hint;
        for (int i = 0; i < 2; i++)
        {
            // Left sits at x -1 with index 0, and Right at x 1 with index 1.
            var button = rig.Piece(i == 0 ? "Left" : "Right", i * 2 - 1, 0);
            button.AddComponent<Button2_5>().index = i;
            rig.Piece("Normal", 0, 0, button.transform);
            // Each button starts showing Normal, with Pressed hidden.
            rig.Piece("Pressed", 0, 0, button.transform).SetActive(false);
        }
        // One hint entry per letter of the code, in order, each pointing at its button.
        foreach (char c in "LLRLRRRLLR")
            rig.minigame.keypadButtons.hintButtons.Add(new HintedButtons { hintButton = rig.pieces.Find(c == 'L' ? "Left" : "Right").gameObject });
    });

    [Fact]
    public void MailBox_TheLeftRightCodeWinsEvenAfterAWrongTap()
    {
        var rig = MailBox();
        rig.Open();
        // A wrong leading R, then the first nine presses of the code LLRLRRRLL.
        foreach (char c in "RLLRLRRRLL") Host.Tap(c == 'L' ? "Left" : "Right");
        rig.AssertNotWon();
        // After the presses, a Normal child is back on show.
        Assert.True(rig.Find("Normal").activeSelf);
        // A press beside the art must not reset the code progress.
        MinigameRig.ClickBesideTheArt();
        rig.AssertNotWon();
        Host.Tap("Right");
        rig.AssertWon();
    }

    [Fact]
    public void ColourMixing_SevenMixesInOrderWin_AndAWrongMixClearsThemAll()
    {
        var rig = new MinigameRig("Colours", typeof(ColorMiniGameController2_3), r =>
        {
            var game = (ColorMiniGameController2_3)r.game;
            // Seven colour ids make up the solution, one per holder.
            game.solutionColors.AddRange(new[] { 2, 3, 4, 5, 6, 7, 2 }.Select(c => (ColorMiniGameController2_3.ColorId)c));
            game.pivotObject = SceneBuilder.Obj("Pivot", r.pieces).transform;
            for (int i = 0; i < 6; i++) game.currentCombinationColors.Add(SceneBuilder.Obj("Mix" + i, r.pieces));
            for (int i = 0; i < 7; i++)
            {
                game.colorHolders.Add(SceneBuilder.Obj("Holder" + i, r.pieces).transform);
                // Each holder gets six hidden colour children, which are lit as mixes match.
                for (int c = 0; c < 6; c++) SceneBuilder.Obj("Colour" + c, game.colorHolders[i]).SetActive(false);
            }
            foreach (var (name, id) in new[] { ("Confirm", 1), ("Red", 2), ("Blue", 3), ("Yellow", 4) })
            {
                // Confirm has id 1, and Red, Blue and Yellow ids 2 to 4, placed at x -2.5, -1, 0.5
                // and 2.
                var button = r.Piece(name, id * 1.5f - 4, -2).AddComponent<ColorGameButton2_3>();
                button.buttonId = id;
                button.normalPart = SceneBuilder.Obj("Normal", button.transform);
                button.pressedPart = SceneBuilder.Obj("Pressed", button.transform);
                // Red starts pressed, so the first confirm, with no taps, already submits a
                // colour.
                button.pressed = id == 2;
                // Only the three colour buttons go into colorButtons; Confirm stays out of it.
                if (id > 1) game.colorButtons.Add(button);
            }
        });
        rig.Open();
        // Each mix is a run of colour taps, then Confirm, then a short wait for the result.
        void Mix(params string[] taps) { foreach (var t in taps) Host.Tap(t); Host.Tap("Confirm"); Host.Run(0.4f); }
        // The test expects this first confirm to match the first solution entry, 2, and light
        // Holder0's first colour.
        Mix();
        Assert.True(rig.Find("Holder0").transform.GetChild(0).gameObject.activeSelf);
        Mix("Red", "Yellow");
        // A wrong second mix puts out the lit colour, so every match so far is cleared.
        Assert.False(rig.Find("Holder0").transform.GetChild(0).gameObject.activeSelf);
        // Seven mixes, one per solution entry; the win is asserted only after the last of them.
        Mix("Yellow", "Red");
        Mix("Red", "Blue");
        Mix("Blue", "Yellow");
        Mix("Yellow", "Red", "Blue");
        Mix("Yellow", "Red");
        Mix("Red", "Blue");
        rig.AssertNotWon();
        Mix("Red");
        rig.AssertWon();
    }

    [Fact]
    public void BoxDials_TapsAndAFingerTurnSetEachDialToItsNumberAndWin()
    {
        var rig = new MinigameRig("Box", typeof(BoxMiniGameController2_5), r =>
        {
            r.minigame.registerOnEnable = true;
            r.minigame.keypadSlots = new MinigameObject.KeypadSlot[2];
            for (int i = 0; i < 2; i++)
            {
                var dial = r.Piece("Dial" + i, i * 3 - 1.5f, 0).AddComponent<RoundButton2_5>();
                dial.ID = i;
                // Dial0's index is 2 and Dial1's is 9, the values each must reach for the win.
                dial.index = i == 0 ? 2 : 9;
                // The pin is the transform the dial turns.
                dial.pinToRotate = SceneBuilder.Obj("Pin", dial.transform).transform;
                SceneBuilder.Obj("Glow", dial.transform);
                ((BoxMiniGameController2_5)r.game).blocks.Add(dial);
                r.minigame.keypadSlots[i] = new MinigameObject.KeypadSlot { position = dial.gameObject };
            }
        });
        rig.Open();
        var c = rig.Screen("Dial0");
        float a = -72.4f * Mathf.Deg2Rad;
        // The finger starts 40 pixels right of the dial centre and sweeps 72.4 degrees round that
        // circle, ending at angle -72.4 degrees.
        Host.Drag(c.x + 40, c.y, c.x + 40 * Mathf.Cos(a), c.y + 40 * Mathf.Sin(a));
        Host.Run(0.5f);
        Assert.Equal(2, rig.Find("Dial0").GetComponent<RoundButton2_5>().currentValue);
        // Eight taps leave Dial1 one short of 9, so the box is not yet won.
        Taps("Dial1", 8, 0.4f);
        rig.AssertNotWon();
        MinigameRig.ClickBesideTheArt();
        rig.AssertNotWon();
        Taps("Dial1", 1, 0.4f);
        rig.AssertWon();
    }
}
