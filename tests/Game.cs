// Starts the game as a fresh process would: its own data folder, static fields back to their initial values, the main scene built.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    /// <summary>
    /// A new folder for every call: the GUID in "N" form is 32 hex digits without hyphens.
    /// </summary>
    public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    public static GameScene Start(string dataFolder = null, bool seenIntro = false, bool languageChosen = false)
    {
        Host.Reset();
        // The data path is set before PlayerPrefs.Reload, so prefs are read from the new folder.
        Environment.SetEnvironmentVariable("PROGRAM_DATA_PATH", dataFolder ?? NewDataFolder());
        PlayerPrefs.Reload();
        if (seenIntro) PlayerPrefs.SetString("introShown", "introShown");
        if (languageChosen) PlayerPrefs.SetInt("Language", 1);
        Addressables.Clear();
        LocalizationSettings.Clear();
        Application.quitRequested = false;
        // Generic type definitions are skipped, since their static fields cannot be set nor their
        // initializers called without type arguments.
        foreach (var type in typeof(LevelOrder).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            // Static fields as a new process has them: cleared, then the class constructor run again.
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (type.TypeInitializer == null) continue;
            // The dynamic method skips visibility checks, so it can call the static constructor
            // even though that constructor is private.
            var rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)rerun.CreateDelegate(typeof(Action)))();
        }
        var scene = SceneBuilder.Build();
        // Half a second of run time before returning.
        Host.Run(0.5f);
        return scene;
    }

    // The scene's achievement row that counts that action.
    public static SELDELOR.Achievements.AchievementController AchievementRow(SELDELOR.Achievements.AchievementsManager.AchievementType type)
        => UnityEngine.Object.FindObjectsOfType<SELDELOR.Achievements.AchievementController>(true)
            .First(a => a.AchiType == type && a.ConditionType == SELDELOR.Achievements.AchievementsManager.AchievementCondition.None);

    // The start up to the main menu, once the first loading splash is gone, for a player who has seen the intro and
    // (unless told otherwise) chosen a language.
    public static GameScene Boot(string dataFolder = null, bool languageChosen = true)
    {
        var scene = Start(dataFolder, seenIntro: true, languageChosen: languageChosen);
        // Waits up to 10 s for the main menu with the first loading splash finished.
        Host.RunUntil(() => scene.IsOpen(DialogIDs.MainMenu) && !LoadingPanel.instance.isFirstLoading, 10f);
        return scene;
    }
}
