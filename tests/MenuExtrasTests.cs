/*
 * Two menu tests played through the host API. The first follows the cat's animator index through
 * idle, sleep, waking, its reaction to its own click, and a catch. The second chooses the second
 * wallpaper, then saves it with HOME pointed at a new data folder and looks for the image file
 * there.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuExtrasTests
{
    [Fact]
    public void MainMenuCat_SleepsAfter20Seconds_WakesOnAClick_ReactsToItsOwnClick()
    {
        var scene = Game.Boot();
        var cat = CatController.instance;
        var animator = cat.catAnimator;
        // Right after boot the cat is in one of the idle indices 11, 0 or 1; the same set marks
        // each return to idle below.
        Assert.Contains(animator.GetInteger("AnimationIndex"), new[] { 11, 0, 1 });
        // A click restarts the 20 s; the sleep is skipped if an idle variation is just starting then, until the next quiet 20 s.
        bool slept = false;
        for (int i = 0; i < 6 && !slept; i++)
        {
            Host.Click(100, 100);
            // At 19.5 s after the click the cat must still be awake, and one more second carries
            // past the 20 s mark; six tries bound how often a skipped sleep may repeat.
            Host.Run(19.5f);
            Assert.False(cat.isSleeping);
            Host.Run(1f);
            slept = cat.isSleeping;
        }
        Assert.True(slept);
        // Falling asleep shows index 4, which has become 2 within 2.5 s.
        Assert.Equal(4, animator.GetInteger("AnimationIndex"));
        Host.Run(2.5f);
        Assert.Equal(2, animator.GetInteger("AnimationIndex"));

        // A click anywhere wakes it at once with index 3, and it is idle again within 3 s.
        Host.Click(100, 100);
        Assert.False(cat.isSleeping);
        Assert.Equal(3, animator.GetInteger("AnimationIndex"));
        Host.Run(3f);
        Assert.Contains(animator.GetInteger("AnimationIndex"), new[] { 11, 0, 1 });

        // A press on the cat itself shows 12 and returns to idle within 5 s.
        Host.PressUI("Cat");
        Assert.Equal(12, animator.GetInteger("AnimationIndex"));
        Host.Run(5f);
        Assert.Contains(animator.GetInteger("AnimationIndex"), new[] { 11, 0, 1 });

        // A catch during the click's 15 s cuts it short, and the cat takes clicks again once the catch is over.
        cat.MouseCatch();
        Assert.Equal(9, animator.GetInteger("AnimationIndex"));
        Host.Run(4f);
        Host.PressUI("Cat");
        Assert.Equal(12, animator.GetInteger("AnimationIndex"));
    }

    [Fact]
    public void Wallpapers_ChosenOneShows_SaveWritesItsImage()
    {
        // HOME is kept for the finally below, and the data folder gets the Documents folder where
        // the saved file is looked for.
        string home = Environment.GetEnvironmentVariable("HOME"), folder = Game.NewDataFolder();
        Directory.CreateDirectory(Path.Combine(folder, "Documents"));
        Game.Boot();
        Host.PressUI("ExtrasButton");
        Host.PressUI("WallpapersButton");
        Host.PressUI("Wallpaper2");
        // Wallpaper2 gives activeIndex 1, so the index counts from zero while the object names
        // count from one.
        Assert.Equal(1, ChooseWallpaper.instance.activeIndex);
        Assert.Null(GameObject.Find("WallpaperImage1"));
        Assert.NotNull(GameObject.Find("WallpaperImage2"));
        try
        {
            // HOME points at the data folder only around the save press, so the image should land
            // in its Documents folder as Wallpaper_2.jpg.
            Environment.SetEnvironmentVariable("HOME", folder);
            Host.PressUI("SaveWallpaperButton");
        }
        finally { Environment.SetEnvironmentVariable("HOME", home); }
        var file = Path.Combine(folder, "Documents", "Wallpaper_2.jpg");
        Assert.True(File.Exists(file) && new FileInfo(file).Length > 0);
    }
}
