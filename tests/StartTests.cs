/*
 * Checks the first start-up, the Play button, the quit dialog opened by Escape, and the sound
 * settings that have to survive a restart. Each test boots the game and acts through named UI
 * controls or keys.
 */
using Economy;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Boot_LoadsTheActiveLevelAndShowsTheMainMenuWithLevel1()
    {
        // Game.Start runs the whole first launch, which is why it waits four seconds. The main
        // menu opens first and the language chooser opens on top of it.
        var scene = Game.Start();
        Host.Run(4f);
        Assert.False(LoadingPanel.instance.loading);
        Assert.Equal(new[] { DialogIDs.MainMenu, DialogIDs.ChooseLanguageDialog }, UIManager.instance.openedDialogs);
        Assert.Equal("Level 1", MainMenuScreen.instance.selectedLelvel.text);
        Assert.Equal("sss", PlayerPrefs.GetString("SetUpSoundFirstTime"));
    }

    [Fact]
    public void Play_OpensTheGameplayMenuAndLoadsTheActiveLevel()
    {
        var scene = Game.Boot();
        string reaction = null;
        // ??= keeps only the first hint id, which must be the level-loaded reaction.
        ReactionController.instance.hint.AddListener((id, type) => reaction ??= id);
        Host.PressUI("PlayButton");
        Host.Run(3f);
        Assert.True(scene.IsOpen(DialogIDs.GamePlayMenu));
        Assert.False(scene.IsOpen(DialogIDs.MainMenu));
        Assert.Equal(1, PlayerPrefs.GetInt("firstPlay"));
        Assert.False(LevelManager.isCurrentlyLoadingLevel);
        Assert.Equal("Level Loaded", reaction);
    }

    [Fact]
    public void Back_OnTheMainMenuOpensTheQuitDialogWhoseYesQuits()
    {
        var scene = Game.Boot();
        Host.Key(KeyCode.Escape);
        Assert.True(scene.IsOpen(DialogIDs.QuitGameDialog));
        Host.PressUI("NoButton");
        Assert.False(scene.IsOpen(DialogIDs.QuitGameDialog));
        Host.Key(KeyCode.Escape);
        Host.PressUI("YesButton");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SettingsLast_SoundAndMusicMutedInOneRunStayMutedInTheNext()
    {
        string data = Game.NewDataFolder();
        var scene = Game.Boot(data);
        Host.PressUI("PlayButton");
        Host.Run(3f);
        Host.PressUI("SettingsButton");
        // Muting goes through the gameplay settings dialog, so Play comes first.
        Host.PressUI("SoundOnButton");
        Host.PressUI("MusicOnButton");
        Assert.False(SoundManager.soundOn);

        Game.Boot(data);
        Assert.False(SoundManager.soundOn);
        Assert.False(SoundManager.musicOn);
        // The muted state carries over to the next boot even though no "SoundOn" pref is written,
        // so it is stored under some other key.
        Assert.False(PlayerPrefs.HasKey("SoundOn"));
    }
}
