/*
 * Checks the start-up and service layer against saved data: inventory and level order persisting
 * across Game.Boot, Game Center sign-in and achievement reports, progress kept by
 * GameServicesController, and the rate button's Android calls. Reports are read from Social's
 * static progress table and from Social.LoadAchievements. Platform calls are checked by capturing
 * the console output of a call with ServicesRooms.Output. Calling Game.Boot again with the same
 * data folder replaces the singletons, so references taken before the boot are fetched again
 * afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServices;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ServicesTests
{
    [Fact]
    public void SavedDataAtStart_LoadsTheInventoryAndReSortsTheLevelOrder()
    {
        string data = Game.NewDataFolder();
        Game.Boot(data);
        Assert.True(PlayerPrefs.HasKey("LocalUserInventory"));
        // Together with the check below, 125 coins means a new inventory starts with 100 and the
        // 25 added here persist.
        Economy.EconomyManager.instance.inventory.AddCoins(25);
        // The stored order puts Room_01_02 first, and the reboot must apply it to defaultLevels.
        PlayerPrefs.SetString("DefaultLevelOrder", "{\"levelNames\":[\"Room_01_02\",\"Room_01_01\",\"Room_01_03\"]}");
        PlayerPrefs.Save();

        Game.Boot(data);
        Assert.Equal(125, Economy.EconomyManager.instance.inventory.coinsBalance);
        Assert.Equal(new[] { "Room_01_02", "Room_01_01", "Room_01_03" }, Enumerable.Range(0, 3).Select(i => LevelOrder.instance.defaultLevels[i].levelName));
    }

    [Fact]
    public void GameServices_SignInReportsAchievementsAndScores_PlatformAchievementsCountAndLast()
    {
        string data = Game.NewDataFolder();
        Game.Boot(data);
        var apple = CustomAppleGameCenterController.instance;
        // A new player, with no achievements on Game Center yet: an unlock from before sign-in is reported once signed in.
        var onGameCenter = (Dictionary<string, double>)typeof(Social).GetField("progress", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Clearing the table models a player with nothing yet reported.
        onGameCenter.Clear();
        // The unlock comes before Initialize, so it can only be reported after sign-in.
        apple.UnlockAch("new_player_unlock");
        apple.Initialize();
        Assert.Equal(100, onGameCenter["new_player_unlock"]);
        Assert.Equal("sss", PlayerPrefs.GetString("SocialLogInCalled"));
        Assert.True(Social.localUser.authenticated);
        apple.UnlockAch("tutorial_completed");
        apple.SetAchievementProgress("use_hint_3_times", 33f);
        var reported = new Dictionary<string, double>();
        // The callback copies each reported id and its percent into one dictionary, which the
        // later launch reuses.
        Social.LoadAchievements(list => { foreach (var a in list) reported[a.id] = a.percentCompleted; });
        Assert.Equal(100, reported["tutorial_completed"]);
        Assert.Equal(33, reported["use_hint_3_times"]);
        Assert.Contains("Social: ReportScore  250", ServicesRooms.Output(() => apple.PublishScoreToLeaderboard(250)));
        Assert.Contains("Social: ShowAchievementsUI", ServicesRooms.Output(apple.ShowAchievements));

        var services = GameServicesController.instance;
        // The local function captures the services variable itself, so after the reassignment
        // below it reads the rebooted controller.
        SingleAchievement Achievement(SingleAchievement.AchievementName name) => services.achievements.Single(a => a.achievementName == name);
        // Two hints give two steps; the third completes the three-hint achievement.
        for (int i = 0; i < 2; i++) services.HintUsed();
        Assert.Equal(2, Achievement(SingleAchievement.AchievementName.USE_HINT_3_TIMES).stepsCompleted);
        services.HintUsed();
        services.TutorialCompleted();
        // Three level completions within this short run finish the ten-minute achievement and
        // count three steps toward ten levels.
        for (int i = 0; i < 3; i++) services.LevelComplete();
        Assert.True(Achievement(SingleAchievement.AchievementName.USE_HINT_3_TIMES).achievementDone);
        Assert.True(Achievement(SingleAchievement.AchievementName.TUTORIAL_COMPLETED).achievementDone);
        Assert.True(Achievement(SingleAchievement.AchievementName.FINISH_3_LEVELS_IN_10_MINUTES).achievementDone);
        Assert.Equal(3, Achievement(SingleAchievement.AchievementName.COMPLETE_10_LEVELS).stepsCompleted);

        // A reboot from the same data folder, to check that the achievement progress was saved.
        Game.Boot(data);
        // A later launch signs in again, and an unlock from before its sign-in is reported once signed in.
        apple = CustomAppleGameCenterController.instance;
        apple.UnlockAch("before_sign_in");
        apple.Initialize();
        Social.LoadAchievements(list => { foreach (var a in list) reported[a.id] = a.percentCompleted; });
        Assert.Equal(100, reported["before_sign_in"]);
        services = GameServicesController.instance;
        Assert.True(Achievement(SingleAchievement.AchievementName.USE_HINT_3_TIMES).achievementDone);
        Assert.Equal(3, Achievement(SingleAchievement.AchievementName.COMPLETE_10_LEVELS).stepsCompleted);
        // Three completed levels do not complete all levels.
        Assert.False(Achievement(SingleAchievement.AchievementName.COMPLETE_ALL_LEVELS).achievementDone);
    }

    [Fact]
    public void RateTheApp_OpensThePlayStorePageThroughAnAndroidIntent()
    {
        Game.Boot();
        Host.PressUI("ExtrasButton");
        var output = ServicesRooms.Output(() => Host.PressUI("RateButton"));
        // The store page address is built from Application.identifier, and the intent is sent to
        // the Play Store package.
        Assert.Contains("android.net.Uri.parse(https://play.google.com/store/apps/details?id=" + Application.identifier + ")", output);
        Assert.Contains("android.content.Intent.setPackage(com.android.vending)", output);
        Assert.Contains("currentActivity.startActivity(android.content.Intent)", output);
        Assert.DoesNotContain("EXCEPTION IN RATE", output);
    }
}
