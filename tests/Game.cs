// Starts the game as a fresh process would: its own data folder, static fields back to their initial values, the main scene built.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    // The game's static fields as a new process has them, taken when the test assembly loads, before any test runs.
    static readonly (FieldInfo, object)[] initialStatics = typeof(LevelOrder).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); })
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToArray();

    [ModuleInitializer]
    internal static void TakeInitialStatics() => _ = initialStatics.Length;

    public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    public static GameScene Start(string dataFolder = null, bool seenIntro = false)
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA_PATH", dataFolder ?? NewDataFolder());
        Host.Reset();
        PlayerPrefs.Reload();
        if (seenIntro) PlayerPrefs.SetString("introShown", "introShown");
        Addressables.Clear();
        LocalizationSettings.Clear();
        Application.quitRequested = false;
        foreach (var (field, value) in initialStatics)
            field.SetValue(null, value == null || value is string || field.FieldType.IsValueType || value.GetType().GetConstructor(Type.EmptyTypes) == null
                ? value : Activator.CreateInstance(value.GetType()));
        var scene = SceneBuilder.Build();
        Host.Run(0.5f);
        return scene;
    }

    // The start up to the main menu, once the first loading splash is gone, for a player who has seen the intro.
    public static GameScene Boot(string dataFolder = null)
    {
        var scene = Start(dataFolder, seenIntro: true);
        Host.RunUntil(() => scene.IsOpen(DialogIDs.MainMenu) && !LoadingPanel.instance.isFirstLoading, 10f);
        return scene;
    }
}
