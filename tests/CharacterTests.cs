/*
 * Two test classes build characters, either through the room helpers or by hand from skeleton data
 * made in code, then advance time with Host frames and check animation names, sounds, positions
 * and timer values. Objects built by hand stay inactive until their fields are set, so their
 * components start with the test's values.
 */
using Spine.Unity;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

public class CharacterTests
{
    [Fact]
    public void GameplayCharacter_TapPlaysClickAndCounts_WalkHasFootsteps_BedClosesTheMenuAndStopsTheTimer()
    {
        var scene = Game.Boot();
        var level = scene.levels[0];
        ServicesRooms.Sounds(level, SoundItem.pc_click, SoundItem.pc_footstep_1, SoundItem.pc_footstep_2, SoundItem.pc_bed);
        // Level 0 gets a running timer starting at 100 so the bed step can show the timer
        // stopping.
        Bg_GameplayTimer.instance.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = 100 };
        var room = Rooms.New("Room");
        ServicesRooms.Character(room, new Vector2(-4, -2));
        Rooms.Register(level, room);
        Rooms.Play(scene);
        var pc = GameObject.Find("PlayerCharacter").GetComponent<BG_PC_Helper>();
        var state = pc.GetComponent<SkeletonAnimation>().AnimationState;

        // Tap takes two frames; the click animation is expected on track 0 right after, and one
        // second later the idle one, with say_hello counted once.
        Host.Tap("PlayerCharacter");
        Assert.Equal("pc_click", state.GetCurrent(0).Animation.Name);
        Assert.True(ServicesRooms.Playing(SoundItem.pc_click));
        Host.Run(1f);
        Assert.Equal("pc_idle", state.GetCurrent(0).Animation.Name);
        Assert.Equal(1, SELDELOR.Achievements.AchievementsManager.Instance.achievementSaveData.achiData.Find(a => a.id == "say_hello").currentStat);

        // The character was placed at x = -4; it is expected to be walking with both footstep
        // sounds after one second, and at x = -1 (two decimals) 2.2 seconds after PcWalk.
        pc.PcWalk(2f);
        Host.Run(1f);
        Assert.Equal("pc_walk", state.GetCurrent(0).Animation.Name);
        Assert.True(ServicesRooms.Playing(SoundItem.pc_footstep_1) && ServicesRooms.Playing(SoundItem.pc_footstep_2));
        Host.Run(1.2f);
        Assert.Equal(-1f, pc.transform.position.x, 2);

        // Three more seconds run the timer down; the time read here must still equal the timer's
        // value one second after PcInBed, within one decimal, which shows the bed stops the timer.
        Host.Run(3f);
        float time = Bg_GameplayTimer.instance.currentTime;
        Assert.True(time < 100);
        pc.PcInBed();
        Host.Run(1f);
        Assert.Equal("pc_get_in_bed", state.GetCurrent(0).Animation.Name);
        Assert.False(scene.IsOpen(DialogIDs.GamePlayMenu));
        Assert.Equal(time, Bg_GameplayTimer.instance.currentTime, 1);
    }
}

public class CharacterExtrasTests
{
    [Fact]
    public void BackgroundCharacter_IdlesThenPlaysRandomAnimations_TakesASkinAndInvokesItsReaction()
    {
        Game.Boot();
        // Skeleton data made in code: four one-second animations and a winter skin, enough for the
        // helper's idle and random choices.
        var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        foreach (var name in new[] { "1. Idle", "2. Idle short", "3. Wave", "4. Stretch" }) data.animations.Add(new SkeletonDataAsset.AnimationInfo { name = name, duration = 1f });
        data.skins.Add("winter");
        var go = new GameObject("BgCharacter");
        // Kept inactive until the skeleton data and helper fields are set, so the components start
        // with them.
        go.SetActive(false);
        var spine = go.AddComponent<SkeletonAnimation>();
        spine.skeletonDataAsset = data;
        var helper = go.AddComponent<BG_CharacterHelper>();
        helper.BG_Character_SkeletAnimation = spine;
        helper.mainIdleDuration = 3f;
        go.SetActive(true);
        var played = new System.Collections.Generic.List<string>();
        // Records every animation start, since the current name alone would miss a short random
        // animation already over.
        spine.AnimationState.Start += entry => played.Add(entry.Animation.Name);
        // With mainIdleDuration 3 the main idle is expected at two seconds; by five seconds a wave
        // or stretch must have started at least once.
        Host.Run(2f);
        Assert.Equal("1. Idle", spine.AnimationName);
        Host.Run(3f);
        Assert.Contains(played, name => name == "3. Wave" || name == "4. Stretch");

        helper.SetSkin("winter");
        Assert.Equal("winter", spine.Skeleton.Skin.Name);
        string reaction = null;
        // The hint event hands over the reaction id; two frames after the sound event its name is
        // expected to arrive as that id.
        ReactionController.instance.hint.AddListener((id, type) => reaction = id);
        helper.InvokeSoundEvent("cat_meow");
        Host.Frames(2);
        Assert.Equal("cat_meow", reaction);
    }

    [Fact]
    public void CharacterSpeech_TypesLetterByLetter_ExpressionsFade_OneSpineCharacterShows()
    {
        Game.Boot();
        // Opens the tutorial dialog through the UI manager's event so a CharacterDialog exists to
        // find.
        UIManager.instance.showDialog.Invoke(DialogIDs.TutorialDialog);
        var character = Object.FindObjectOfType<CharacterDialog>();
        // With true the text types one letter per frame: M at once, Me after a frame, and all five
        // letters of Meow! by the third further frame, the fourth being margin.
        character.dialogText.Say("Meow!", true);
        Assert.True(character.dialogText.gameObject.activeSelf);
        Assert.Equal("M", character.dialogText.dialogText.text);
        Host.Frame();
        Assert.Equal("Me", character.dialogText.dialogText.text);
        Host.Frames(4);
        Assert.Equal("Meow!", character.dialogText.dialogText.text);
        // An empty line hides the text object.
        character.dialogText.Say("");
        Assert.False(character.dialogText.gameObject.activeSelf);

        var faces = character.characterExpression.content.transform;
        // Only smile is listed: after 0.3 s its image is expected fully opaque white and sad fully
        // transparent.
        character.characterExpression.SetSpritesFromStringList(new System.Collections.Generic.List<string> { "smile" });
        Host.Run(0.3f);
        Assert.Equal(Color.white, faces.Find("smile").GetComponent<Image>().color);
        Assert.Equal(0f, faces.Find("sad").GetComponent<Image>().color.a);

        // Index 1 shows only the second animation object.
        character.ActivateSpineWithIndex(1);
        Assert.False(character.spineAnims[0].activeSelf);
        Assert.True(character.spineAnims[1].activeSelf);
    }

    [Fact]
    public void AquariumFish_MovesToTheCatAndShrinks()
    {
        Game.Boot();
        var start = new GameObject("Aquarium").transform;
        // Start at (-5, 2, 0) and target at (3, -1, 0); the fish stays inactive until both are set
        // and is expected at the start as soon as it is enabled.
        start.position = new Vector3(-5, 2, 0);
        var target = new GameObject("CatMouth").transform;
        target.position = new Vector3(3, -1, 0);
        var go = new GameObject("Fish");
        go.SetActive(false);
        var fish = go.AddComponent<FishFromAquariumToCat>();
        fish.initialPosition = start;
        fish.targetTransform = target;
        go.SetActive(true);
        Assert.Equal(start.position, go.transform.position);
        Host.Run(0.3f);
        // After 0.3 s it has moved right from -5 and shrunk below scale 1; it must then turn
        // itself off within 3 s, ending at scale 0.4 (two decimals) within 0.05 of the target.
        Assert.True(go.transform.localScale.x < 1f && go.transform.position.x > -5f);
        Assert.True(Host.RunUntil(() => !go.activeSelf, 3f));
        Assert.Equal(0.4f, go.transform.localScale.x, 2);
        Assert.True(Vector3.Distance(go.transform.position, target.position) < 0.05f);

        var spine = new GameObject("AquariumSpine").AddComponent<AquariumSpineAnim>();
        spine.initialPosition = new Vector3(1, 1, 0);
        // From initial (1, 1, 0), MoveDown is expected to give local (1, 0, 0) at once, one unit
        // down, and ReturnToInitialPosition to restore it.
        spine.MoveDown();
        Assert.Equal(new Vector3(1, 0, 0), spine.transform.localPosition);
        spine.ReturnToInitialPosition();
        Assert.Equal(new Vector3(1, 1, 0), spine.transform.localPosition);
    }
}
