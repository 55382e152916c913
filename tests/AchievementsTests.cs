/*
 * Two xUnit tests drive a booted game only through Host input and timed frame runs, then read the
 * achievement rows, the save data and the coin balance. Each test keeps its data folder and boots
 * again on it, so the assertions after the second Game.Boot check what was written to disk rather
 * than what is still in memory.
 */
using System.Linq;
using SELDELOR.Achievements;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementsTests
{
    /// <summary>
    /// Passes true so inactive rows are found as well; First throws if no row is named Achievement_
    /// plus the id, which fails the test.
    /// </summary>
    static Transform Row(string id) => Object.FindObjectsOfType<AchievementController>(true).First(r => r.name == "Achievement_" + id).transform;
    static string Progress(string id) => Row(id).Find("ProgressText").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void Achievements_ActionsAdvanceRows_CompletionShowsToastAndIndicators_CollectGrantsCoinsAndLasts()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        var room = Rooms.New("Room");
        ServicesRooms.Character(room, new Vector2(-4, -2));
        Rooms.Register(scene.levels[0], room);
        Rooms.Play(scene);

        // Each Tap is a pressed frame and a released frame, and the one-second run between taps
        // gives the click time to go back to idle, as CharacterTests checks. Two taps of five give
        // 2/5 and a bar fill of 2 / 5 = 0.4, compared to three decimals.
        for (int i = 0; i < 2; i++) { Host.Tap("PlayerCharacter"); Host.Run(1f); }
        Assert.Equal("2/5", Progress("say_hello"));
        Assert.Equal(0.4f, Row("say_hello").Find("ProgressBar").GetComponent<Image>().fillAmount, 3);
        var toast = AchievementsGameplay.instance.achievementGameplay;
        Assert.False(toast.activeSelf);

        // Taps three to five complete say_hello: the toast shows, its animator flag is set and the
        // manager's gameplay flag and icon indicator are on, and the flag is expected off again
        // about four seconds later.
        for (int i = 0; i < 3; i++) { Host.Tap("PlayerCharacter"); Host.Run(1f); }
        Assert.True(toast.activeSelf);
        Assert.True(toast.GetComponent<Animator>().GetBool("complete_achievement"));
        Assert.True(AchievementsManager.Instance.gamePlayAchievement);
        Assert.True(AchievementsManager.Instance.achievementIconIndicator.activeSelf);
        Host.Run(4f);
        Assert.False(AchievementsManager.Instance.gamePlayAchievement);

        // Home in the main menu: opening the list hides the indicators; collect pays once and lasts to the next run.
        ServicesRooms.Sounds(scene.levels[0], SoundItem.achievement_collect);
        // Reloads the level's sounds after the collect sound was added to it, so that sound is in
        // the pool when Collect is pressed.
        SoundManager.instance.LoadSoundsForLevel(scene.levels[0].levelName);
        Host.PressUI("SettingsButton");
        Host.PressUI("HomeButton");
        // Waits up to ten seconds for the main menu with loading done; the result is not asserted,
        // so later assertions fail instead if it never comes.
        Host.RunUntil(() => scene.IsOpen(DialogIDs.MainMenu) && !LoadingPanel.instance.loading, 10f);
        int coins = Economy.EconomyManager.instance.inventory.coinsBalance;
        Host.PressUI("ExtrasButton");
        // activeInHierarchy here but activeSelf after opening the list: the indicator is expected
        // visible inside the Extras panel, then switched off itself.
        Assert.True(AchievementsManager.Instance.achievementIconIndicatorExtras.activeInHierarchy);
        Host.PressUI("AchievementsButton");
        Assert.False(AchievementsManager.Instance.achievementIconIndicatorExtras.activeSelf);
        Assert.Equal(0, Row("say_hello").GetSiblingIndex());
        // PressUI returns false when no active object has that name, so this assertion also proves
        // the collect button is shown.
        Assert.True(Host.PressUI("Collect_say_hello"));
        // The reward is 20 coins over the balance read at the menu.
        Assert.Equal(coins + 20, Economy.EconomyManager.instance.inventory.coinsBalance);
        Assert.True(ServicesRooms.Playing(SoundItem.achievement_collect));
        Assert.False(Row("say_hello").Find("Collect_say_hello").gameObject.activeSelf);

        // Booting again on the same folder reads the collected flag and the balance back from
        // disk; the balance staying at coins + 20 shows the reward was not paid a second time.
        Game.Boot(data);
        Assert.True(AchievementsManager.Instance.achievementSaveData.achiData.Single(a => a.id == "say_hello").rewardCollected);
        Assert.Equal(coins + 20, Economy.EconomyManager.instance.inventory.coinsBalance);
    }
}

public class LevelCompletedTests
{
    [Fact]
    public void LevelCompleted_RecordsLevelData_AdvancesLevelRows_AndUnlocksSkins()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        Rooms.Play(scene);
        // Fires the finish reaction directly with the normal completion type; one second of frames
        // lets the completion handling run.
        ReactionController.instance.InvokeReaction("Finish level", ReactionObject.CompletionType.Normal);
        Host.Run(1f);

        var levels = AchievementsManager.Instance.achievementSaveData.levelData;
        Assert.Equal(1, levels.Single(l => l.id == "Room_01_01").count);
        // Keys each row by its name after the 12-character Achievement_ prefix, so
        // Achievement_rooms becomes rooms; ToDictionary throws if two rows share a name.
        var rows = Object.FindObjectsOfType<AchievementController>(true).ToDictionary(r => r.name.Substring(12), r => r.CurrentStat);
        Assert.Equal(1, rows["rooms"]);
        Assert.Equal(1, rows["no_missclick"]);
        Assert.Equal(0, rows["time_to_spare"]);
        Assert.Equal(0, rows["again"]);
        Assert.True(AchievementsGameplay.instance.achievementGameplay.activeSelf);
        Assert.True(SkinMnager.Instance.newSkinUnlocked.activeSelf);

        // The next run: the wardrobe unlocks the skins of one completed level; a locked one shows its tooltip.
        Game.Boot(data);
        // The wardrobe is reached through Extras on the fresh boot's main menu; each PressUI also
        // runs one frame.
        Host.PressUI("ExtrasButton");
        Host.PressUI("WardrobeButton");
        var teen = GameObject.Find("Clothes_teen").transform;
        var clown = GameObject.Find("Clothes_clown").transform;
        // After one completed level, teen is expected unlocked (interactable, locker hidden) and
        // clown locked.
        Assert.True(teen.GetComponent<Toggle>().interactable);
        Assert.False(teen.Find("Locker").gameObject.activeSelf);
        Assert.False(clown.GetComponent<Toggle>().interactable);
        // HoverUI sends PointerEnter to the nearest handler up from Clothes_clown; moving to
        // Clothes_teen sends PointerExit to the clown first, which is expected to hide its tooltip
        // without showing one for the unlocked teen.
        Host.HoverUI("Clothes_clown");
        Assert.True(clown.Find("LockedTooltip").gameObject.activeSelf);
        Host.HoverUI("Clothes_teen");
        Assert.False(clown.Find("LockedTooltip").gameObject.activeSelf);
        Assert.False(teen.Find("LockedTooltip").gameObject.activeSelf);
        // Pressing a locked toggle goes through the same pointer handlers but is expected to leave
        // it off.
        Host.PressUI("Clothes_clown");
        Assert.False(clown.GetComponent<Toggle>().isOn);
    }
}
