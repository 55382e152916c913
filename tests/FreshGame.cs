// Game.Start / Game.Boot as they are meant to work. On .NET, TypeInitializer.Invoke does nothing for a type that is
// already initialised, so Game.Start leaves static fields that have initialisers null (UserEarningsController's price
// table) and keeps static readonly events with the listeners of earlier tests' objects. Here each class constructor
// really runs again, through a dynamic method that calls it.
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization.Settings;

public static class FreshGame
{
    public static GameScene Start(string dataFolder = null)
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA_PATH", dataFolder ?? Game.NewDataFolder());
        Host.Reset();
        PlayerPrefs.Reload();
        Addressables.Clear();
        LocalizationSettings.Clear();
        Application.quitRequested = false;
        foreach (var type in typeof(LevelOrder).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (type.TypeInitializer == null) continue;
            var rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)rerun.CreateDelegate(typeof(Action)))();
        }
        var scene = SceneBuilder.Build();
        Host.Run(0.5f);
        return scene;
    }

    public static GameScene Boot(string dataFolder = null)
    {
        var scene = Start(dataFolder);
        Host.RunUntil(() => scene.IsOpen(DialogIDs.MainMenu) && !LoadingPanel.instance.isFirstLoading, 10f);
        return scene;
    }
}
