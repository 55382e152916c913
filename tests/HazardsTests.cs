/*
 * Runs integration tests for the bat, ghost and tentacle hazards. Level boots a scene or reuses a
 * given one. It sets the first level's timer and hazard flags, registers an optional room, plays
 * the scene and fires the level load as the start button would. Each test then steps time or
 * presses UI with Host. It reads the outcome from the timer, the hazard objects, task state, the
 * sound pool through Playing, and the "monsters" achievement stat through Monsters.
 */
using System.Collections.Generic;
using Bezier.BezierAnimation;
using Interfaces.Interactable;
using Interfaces.Inventory;
using Interfaces.Tasks;
using SELDELOR.Achievements;
using UnityEngine;
using Xunit;

public class HazardsTests
{
    // The first level with a 120 s timer and the given hazards, started as the level's start button does
    // (Bg_EventButtonListener → LevelManager.LevelLoadEvents).
    public static GameScene Level(bool bat = false, bool ghost = false, Transform room = null, GameScene scene = null, float seconds = 120)
    {
        // A passed-in scene is reused, so tasks set on it before this call are kept.
        scene ??= Game.Boot();
        var timer = Bg_GameplayTimer.instance;
        timer.timerLvls[0] = new Bg_GameplayTimer.TimeLvl { timer = true, timerStartingValues = seconds };
        // The 10 here matches the 10 to 15 s loss expected when the bat escapes.
        timer.timeReduceAmmount = 10;
        // Sets the trouble list by field name, with one entry that applies to the first level.
        SceneBuilder.Set(Bg_Troubles.instance, "levelsTroubles", new List<Bg_Troubles.LevelTrouble> { new Bg_Troubles.LevelTrouble { batTrouble = bat, ghostTrouble = ghost } });
        // The room must be registered before Play to be part of the level.
        if (room != null) Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);
        LevelManager.instance.LevelLoadEvents(1, true, false, false, false);
        return scene;
    }

    public static bool Playing(SoundItem sound) => SoundManager.instance.mySoundPool[sound].AudioSource.isPlaying;

    public static int Monsters => AchievementsManager.Instance.achievementSaveData.achiData.Find(a => a.id == "monsters").currentStat;

    [Fact]
    public void Bat_FliesABezierPathAndPoofsTimeAwayUnlessClicked_PausingWithTheTimer()
    {
        Level(bat: true);
        var troubles = Bg_Troubles.instance;
        var timer = Bg_GameplayTimer.instance;
        // Waits up to 9 s for the bat to become clickable, at which point its bezier path must be
        // playing.
        Assert.True(Host.RunUntil(() => troubles.batButton.interactable, 9f));
        var path = troubles.bezierPath[troubles.randomPath];
        Assert.Equal(Status.Playing, path.status);
        Assert.True(troubles.bat.transform.GetChild(0).gameObject.activeSelf);
        Host.Run(1f);
        Assert.NotEqual(path.transform.GetChild(0).position, troubles.bat.transform.position);

        // Opening settings must pause the path and freeze the bat. Closing it must resume the path
        // at once.
        Host.PressUI("SettingsButton");
        Host.Run(0.5f);
        var pausedAt = troubles.bat.transform.position;
        Assert.Equal(Status.Paused, path.status);
        Host.Run(1f);
        Assert.Equal(pausedAt, troubles.bat.transform.position);
        Host.PressUI("CloseButton");
        Assert.Equal(Status.Playing, path.status);

        float before = timer.currentTime;
        // Left alone, the bat leaves. The timer must drop by the 10 s penalty plus the seconds
        // that elapsed, between 10 and 15 s in total.
        Assert.True(Host.RunUntil(() => !troubles.batButton.interactable, 5f));
        Host.Frame();
        Assert.InRange(before - timer.currentTime, 10f, 15f);
        Assert.True(troubles.batStelaTimeParticle.isPlaying);

        Assert.True(Host.RunUntil(() => troubles.batButton.interactable, 9f));
        path = troubles.bezierPath[troubles.randomPath];
        before = timer.currentTime;
        // Clicking stops the path and hides the bat. Over the next 2 s the timer loses only normal
        // time, 1.5 to 2.5 s.
        Host.PressUI("Bat");
        Assert.Equal(Status.Stopped, path.status);
        Assert.False(troubles.bat.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(1, Monsters);
        Host.Run(2f);
        Assert.InRange(before - timer.currentTime, 1.5f, 2.5f);
    }

    [Fact]
    public void Bat_StaysAwayWhenTheTimerIsAt20sOrLess()
    {
        // A 21 s timer is at 20 s or below almost at once, so the bat must not appear within 12 s.
        // The timer then shows 10 to 12 s, with no 10 s penalty.
        Level(bat: true, seconds: 21);
        Assert.False(Host.RunUntil(() => Bg_Troubles.instance.batButton.interactable, 12f));
        Assert.InRange(Bg_GameplayTimer.instance.currentTime, 10f, 12f);
    }

    [Fact]
    public void Ghosts_AClickSpawnsOneMoreDriftingGhostUpToTheMax_RemovedOnFinishAndRestart()
    {
        Level(ghost: true);
        var troubles = Bg_Troubles.instance;
        var ghost = troubles.ghost.GetComponent<BgGhostTrouble>();
        var start = ghost.transform.position;
        Host.Run(0.5f);
        Assert.NotEqual(start, ghost.transform.position);

        // The first click spawns one clone under ghostsParent, plays the spook sound and sets
        // ghostNum to 1.
        Host.PressUI("Ghost");
        Assert.Equal(1, troubles.ghostNum);
        Assert.True(Playing(SoundItem.ghost_spook));
        var clone = troubles.ghostsParent.transform.GetChild(0);
        start = clone.position;
        Host.Run(0.5f);
        Assert.NotEqual(start, clone.position);
        // Five clicks in all leave four clones and a monsters stat of 4, so four is the expected
        // cap.
        for (int i = 0; i < 4; i++) Host.PressUI("Ghost(Clone)");
        Assert.Equal(4, troubles.ghostsParent.transform.childCount);
        Assert.Equal(4, Monsters);

        // Finishing hides the original ghost and every clone, and plays each clone's particle.
        Bg_FinishLevelEvents.instance.StopTimerAndTroubles();
        Assert.False(ghost.ghost.gameObject.activeSelf);
        Assert.False(clone.GetComponent<BgGhostTrouble>().ghost.gameObject.activeSelf);
        Assert.True(clone.GetComponent<BgGhostTrouble>().ghostParticle.isPlaying);

        // Called again with different flags. Every clone and ghostNum must be cleared, and the
        // original ghost shown again.
        LevelManager.instance.LevelLoadEvents(1, false, true, false, false);
        Host.Frame();
        Assert.Equal(0, troubles.ghostsParent.transform.childCount);
        Assert.Equal(0, troubles.ghostNum);
        Assert.True(ghost.ghost.gameObject.activeInHierarchy);
    }

    // A collectable of the room (child 0 its graphics, child 1 its asset bar sprite) with its item of the level's asset bar.
    static CollectableObject Collectable(SingleLevel level, Transform room, string name, Vector2 position)
    {
        var item = Rooms.Interactable<CollectableObject>(room, name, position);
        // Added first, so Graphics is child 0 and ToAssetbar is child 1.
        new GameObject("Graphics").AddComponent<SpriteRenderer>().transform.SetParent(item.transform, false);
        new GameObject("ToAssetbar").transform.SetParent(item.transform, false);
        DRoom.Item(level, name);
        return item;
    }

    [Fact]
    public void Tentacle_Every10sPullsACollectedUnusedItemBackAndReopensItsTask_AClickStopsIt()
    {
        var scene = Game.Boot();
        var collect = Rooms.Task("collectKey", ConditionEvent.Collected, "Key");
        var use = Rooms.Task("useKey", ConditionEvent.DroppedOn, "Key");
        // The coin task comes first, and only the key is handed to the tentacle. The coin is never
        // pulled back.
        scene.levels[0].taskCollection = new[] { Rooms.Task("collectCoin", ConditionEvent.Collected, "Coin"), collect, use };
        var room = Rooms.New("Room");
        var tentacle = room.gameObject.AddComponent<Bg_Level_Tentacle>();
        Collectable(scene.levels[0], room, "Coin", new Vector2(-2, 1));
        var key = Collectable(scene.levels[0], room, "Key", new Vector2(2, 1));
        var particle = new GameObject("KeyParticle").AddComponent<ParticleSystem>();
        particle.transform.SetParent(room, false);
        tentacle.items = new[] { new Bg_Level_Tentacle.Item { item = key.gameObject, collectTaskCollection = collect, useTaskCollection = use, itemParticle = particle } };
        Level(room: room, scene: scene);
        // Fetches the key again through the tentacle's live list, so the asserts check the object
        // the tentacle acts on.
        key = Bg_Level_Tentacle.instance.items[0].item.GetComponent<CollectableObject>();
        Host.Tap("Coin");
        Host.Tap("Key");
        Host.Run(3f);
        Assert.True(collect.isFinished);

        // Within 12 s the tentacle strikes, and within 2 more seconds the collect task is
        // reopened.
        Assert.True(Host.RunUntil(() => Playing(SoundItem.tentacle_click), 12f));
        Assert.True(Host.RunUntil(() => !collect.isFinished, 2f));
        Assert.True(key.gameObject.activeSelf && key.isActive);
        // The key must return to its start point, (2, 1) as placed earlier, now as a child of the
        // tentacle, with its collect condition cleared.
        Assert.Equal(new Vector3(2, 1, 0), key.transform.position);
        Assert.Same(Bg_Level_Tentacle.instance.transform, key.transform.parent);
        Assert.True(collect.isActive);
        Assert.False(collect.tasks[0].conditions[0].completed);

        Host.Tap("Key");
        Host.Run(3f);
        var arm = (RectTransform)Bg_Troubles.instance.tentacle.transform;
        // After the second pickup, the arm must rise above y = -300 within 12 s. Clicking it then
        // must drop it below -900 and leave the key active in the asset bar.
        Assert.True(Host.RunUntil(() => arm.anchoredPosition.y > -300, 12f));
        Host.PressUI("Tentacle");
        Host.Run(2f);
        Assert.True(collect.isFinished);
        Assert.True(AssetBar.instance.GetAssetInAssetbar("Key").GetComponent<DraggableInventoryObject>().isAcitve);
        Assert.Equal(1, Monsters);
        Assert.True(arm.anchoredPosition.y < -900);
    }
}
