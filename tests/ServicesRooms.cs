// Helpers for the services tests: the player character and the bed cover as a room holds them, level sounds, the printed output of a call.
using System;
using System.IO;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class ServicesRooms
{
    // The room's player character: the wardrobe's skeleton, a place to walk to, and the bed cover beside it.
    public static BG_PC_Helper Character(Transform room, Vector2 position)
    {
        var go = new GameObject("PlayerCharacter");
        go.transform.SetParent(room, false);
        go.transform.localPosition = position;
        go.AddComponent<SkeletonAnimation>().skeletonDataAsset = SkinMnager.Instance.uiCharacter.skeletonDataAsset;
        var pc = go.AddComponent<BG_PC_Helper>();
        var end = new GameObject("EndMove").transform;
        end.SetParent(room, false);
        // The walk target is 3 units to the right of the character.
        end.localPosition = position + new Vector2(3, 0);
        SceneBuilder.Set(pc, "endMove", end);
        var cover = new GameObject("BedCover");
        cover.transform.SetParent(room, false);
        var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        // The cover's skeleton data carries the skin names the scene builder knows.
        data.skins.AddRange(SceneBuilder.SkinNames);
        cover.AddComponent<SkeletonAnimation>().skeletonDataAsset = data;
        cover.AddComponent<BG_PC_CharacterCover>();
        pc.characterCover = cover.GetComponent<SkeletonAnimation>();
        return pc;
    }

    // Sound clips loaded with the level's sounds.
    public static void Sounds(SingleLevel level, params SoundItem[] items)
    {
        foreach (var item in items)
        {
            // 44100 samples at 44100 Hz, mono: a one-second clip named after the sound item.
            var clip = AudioClip.Create(item.ToString(), 44100, 1, 44100, false);
            // Filed under the FXSounds label and the level name, beside the level's other sounds.
            Addressables.Register(item.ToString(), clip, "FXSounds", level.levelName);
        }
    }

    public static bool Playing(SoundItem item) => SoundManager.instance.mySoundPool[item].AudioSource.isPlaying;

    // What a call prints (the stand-ins print what the platform was asked to do).
    public static string Output(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        // Console.Out is put back even when the call throws, so later output is not captured.
        try { action(); }
        finally { Console.SetOut(old); }
        return writer.ToString();
    }
}
