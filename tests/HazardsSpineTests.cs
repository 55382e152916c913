/*
 * Checks the Spine helper components against a SkeletonDataAsset built in memory. Skeleton returns
 * an inactive object, so each test can add and set up its components before activation runs their
 * startup code. Tests then step time with Host and read the track-0 animation through Current.
 * They cover the skull's animation chain, BG_SpineController playback, queuing, flip, skin and
 * colour, and the list, alpha and slot helpers. They also cover the percent and last-frame helpers
 * on SkeletonGraphic, and event-driven audio and reactions.
 */
using System.Linq;
using SELDELOR.Utils;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class HazardsSpineTests
{
    // A Spine object whose skeleton lists these animations (name, seconds) and a "hat" slot; red is a skin.
    public static SkeletonAnimation Skeleton(string name, params (string name, float duration)[] animations)
    {
        // The asset is built in code, so its animations, slot, attachment and skin exist only as
        // listed here.
        var data = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        data.animations = animations.Select(a => new SkeletonDataAsset.AnimationInfo { name = a.name, duration = a.duration }).ToList();
        data.slots.Add(new SkeletonDataAsset.SlotInfo { name = "hat", attachment = "hat" });
        data.attachments.Add(new SkeletonDataAsset.SkinAttachment { slot = "hat", attachment = "hat" });
        data.skins.Add("red");
        var go = new GameObject(name);
        // Unity does not run Awake or OnEnable on components of an inactive object. The
        // SkeletonAnimation therefore starts only once the caller sets the object active.
        go.SetActive(false);
        go.AddComponent<MeshRenderer>();
        var skeleton = go.AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = data;
        return skeleton;
    }

    /// <summary>
    /// Returns null when track 0 is empty, thanks to the ?. operator.
    /// </summary>
    static string Current(SkeletonAnimation s) => s.AnimationState.GetCurrent(0)?.Animation.Name;

    [Fact]
    public void BurningSkull_LoopsItsProtectedIdle_ThenBubbleVanishIdleAndFlameOut()
    {
        Game.Start();
        var skull = Skeleton("Skull", ("skull_idle_protected", 1f), ("skull_laugh_protected", 1.2f), ("skull_bubble_vanish", 1f), ("skull_idle", 1f), ("skull_flames_out", 1f));
        var burning = skull.gameObject.AddComponent<BG_BurningSkullAnimations>();
        burning.skull = skull;
        skull.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal("skull_idle_protected", Current(skull));
        Assert.True(skull.AnimationState.GetCurrent(0).Loop);
        // The protected idle loops at first. After 5.2 s the laugh is expected to be playing.
        Host.Run(5.2f);
        Assert.Equal("skull_laugh_protected", Current(skull));

        burning.RemoveBubble();
        Assert.Equal("skull_bubble_vanish", Current(skull));
        // The vanish clip lasts 1 s. By 2.8 s after RemoveBubble the plain idle is current.
        Host.Run(2.8f);
        Assert.Equal("skull_idle", Current(skull));
        burning.FlameOut();
        // The flame-out is the last step. It must still be current after 6 s and must not loop.
        Host.Run(6f);
        Assert.Equal("skull_flames_out", Current(skull));
        Assert.False(skull.AnimationState.GetCurrent(0).Loop);
    }

    [Fact]
    public void SpineController_PlaysLoopsQueuesAndFlipsAndSetsAlphaSkinAndColour()
    {
        Game.Start();
        var cat = Skeleton("Cat", ("Idle", 1f), ("walk", 1f), ("jump", 0.5f));
        var controller = cat.gameObject.AddComponent<BG_SpineController>();
        controller.animationLoops.Add(new BG_SpineController.AnimationLoop());
        // Loop 0 is walk (1 s, looping) followed by jump (0.5 s).
        controller.animationLoops[0].animations.Add(new BG_SpineController.AnimationLoop.AnimationData { animationName = "walk", animationDuration = 1f, loop = true });
        controller.animationLoops[0].animations.Add(new BG_SpineController.AnimationLoop.AnimationData { animationName = "jump", animationDuration = 0.5f });
        cat.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal("Idle", Current(cat));

        controller.PlayAnimation("jump");
        // Queues walk behind the 0.5 s jump, so at 0.6 s walk has taken over.
        controller.AddNextAnimationLoop("walk");
        Assert.Equal("jump", Current(cat));
        Host.Run(0.6f);
        Assert.Equal("walk", Current(cat));
        controller.PlayAnimation("jump");
        // PlayPrevious is expected to restore walk, the animation playing before the second jump.
        controller.PlayPrevious();
        Assert.Equal("walk", Current(cat));

        controller.StartAnimationLoop(0);
        Assert.Equal("walk", Current(cat));
        // The loop runs walk for 1 s, then jump for 0.5 s. At 1.1 s jump is current. At 1.6 s the
        // loop has passed 1.5 s and is back on walk.
        Host.Run(1.1f);
        Assert.Equal("jump", Current(cat));
        Host.Run(0.5f);
        Assert.Equal("walk", Current(cat));

        controller.SetFlip(true);
        Assert.True(cat.transform.localScale.x < 0);
        controller.SetAlpha(0.4f);
        controller.SetSkin("red");
        // After SetColor the colour must be pure red with full alpha, despite the earlier
        // SetAlpha(0.4f).
        controller.SetColor("#FF0000");
        Host.Frame();
        Assert.Equal("red", cat.Skeleton.Skin.Name);
        Assert.Equal(new Color(1, 0, 0, 1), controller.skeletonColor);
    }

    [Fact]
    public void SpineInspectorHelpers_AnimationListRepeats_AlphaFades_SlotsToggle()
    {
        Game.Start();
        var parrot = Skeleton("Parrot", ("fly", 0.5f), ("land", 0.5f), ("peck", 0.5f));
        var list = parrot.gameObject.AddComponent<BgSpineAnimationList>();
        list.spineSkeleton = parrot;
        list.animationName = new[] { "fly", "land", "peck" }.Select(a => new BgSpineHelper.SpineAnimation { animation = a }).ToArray();
        var alpha = parrot.gameObject.AddComponent<BgSpineAlphaControl>();
        // Both setting fields take effect on activation, which is why they are set while the
        // object is still inactive.
        alpha.startInvisible = true;
        var actions = parrot.gameObject.AddComponent<CustomSpineActions>();
        actions.editParts.Add("hat");
        actions.disableOnStartParts.Add("hat");
        parrot.gameObject.SetActive(true);
        Host.Frame();
        var hat = parrot.skeleton.FindSlot("hat");
        Assert.Equal(0f, parrot.skeleton.A);
        Assert.Null(hat.Attachment);

        // Each clip lasts 0.5 s. At 0.6 s land is playing. At 1.6 s, past fly, land and peck, the
        // list has wrapped back to fly.
        list.SetAnimations();
        Host.Run(0.6f);
        Assert.Equal("land", Current(parrot));
        Host.Run(1f);
        Assert.Equal("fly", Current(parrot));

        // A 1 s fade checked at 0.5 s should sit near half alpha. By 1.1 s it must be fully
        // opaque.
        alpha.FadeIn(1f);
        Host.Run(0.5f);
        Assert.InRange(parrot.skeleton.A, 0.4f, 0.6f);
        Host.Run(0.6f);
        Assert.Equal(1f, parrot.skeleton.A);

        actions.EnableSlot("hat");
        Assert.Equal("hat", hat.Attachment.Name);
        // A permanent disable must win over a later EnableSlot. It is lifted only by
        // EnableSlotThatWasPermanentlyDisabled.
        actions.DisablePermanently("hat");
        Host.Frame();
        actions.EnableSlot("hat");
        Host.Frame();
        Assert.Null(hat.Attachment);
        actions.EnableSlotThatWasPermanentlyDisabled("hat");
        actions.EnableAll();
        Assert.Equal("hat", hat.Attachment.Name);
        // EnableAll is expected to restore the hat slot's alpha to 1 as well as its attachment.
        Assert.Equal(1f, hat.A);

        var ui = new GameObject("ParrotUI");
        // The object is inactive again while SkeletonGraphic gets its data asset, so its setup
        // sees that asset on activation.
        ui.SetActive(false);
        var graphic = ui.AddComponent<SkeletonGraphic>();
        graphic.skeletonDataAsset = parrot.skeletonDataAsset;
        ui.SetActive(true);
        // 50 percent of fly's 0.5 s gives a track time of 0.25. The Bg variant on land must give
        // the same.
        EP.Utils.SpineHelper.EP_SetAnimationAtPercent(graphic, new EP.Utils.SpineHelper.SpineAnimation { animation = "fly" }, 0.5f);
        Assert.Equal(0.25f, graphic.AnimationState.GetCurrent(0).TrackTime);
        BgSpineHelper.BG_SetAnimationAtPercent(graphic, new BgSpineHelper.SpineAnimation { animation = "land" }, 0.5f);
        Assert.Equal(0.25f, graphic.AnimationState.GetCurrent(0).TrackTime);
        EP.Utils.SpineHelper.EP_SkipToLastFrameSpine(graphic);
        // Skipping to the last frame of the current land clip should land just short of its 0.5 s
        // end, at 0.495 to three decimals. Both helper families are expected to agree.
        Assert.Equal(0.495f, graphic.AnimationState.GetCurrent(0).TrackTime, 3);
        BgSpineHelper.BG_SkipToLastFrameSpine(graphic);
        Assert.Equal(0.495f, graphic.AnimationState.GetCurrent(0).TrackTime, 3);
    }

    [Fact]
    public void SpineEvents_PlayTheirClipAndFireTheirReaction()
    {
        Game.Start();
        var bird = Skeleton("Bird", ("sing", 1f), ("sleep", 1f));
        // Both animations carry a chirp event at 0.5 s, but a sound is bound only to sing.
        bird.skeletonDataAsset.events.Add(new SkeletonDataAsset.EventKey { animation = "sing", time = 0.5f, name = "chirp" });
        bird.skeletonDataAsset.events.Add(new SkeletonDataAsset.EventKey { animation = "sleep", time = 0.5f, name = "chirp" });
        var audio = bird.gameObject.AddComponent<Bg_SpineEventAudio>();
        // 2000 samples at 1000 Hz make a 2 s clip, so it is still playing when checked 0.1 s after
        // the event fires.
        var chirp = new Bg_SpineEventAudio.EventSounds { eventName = "chirp", eventAudio = AudioClip.Create("chirp", 2000, 1, 1000, false) };
        audio.startAnimationSound = new[] { new Bg_SpineEventAudio.StartAnimationSound { animationName = "sing", eventSounds = new[] { chirp } } };
        var events = bird.gameObject.AddComponent<BgSpineSkeletonEvents>();
        string reaction = null;
        ReactionController.instance.hint.AddListener((id, type) => reaction = id);
        bird.gameObject.SetActive(true);
        Host.Frame();
        // The test adds no AudioSource itself. It expects one on the bird after the first frame.
        var source = bird.GetComponent<AudioSource>();

        bird.AnimationState.SetAnimation(0, "sleep", false);
        Host.Run(0.6f);
        Assert.False(source.isPlaying);
        // During sleep the chirp event still raises its reaction, though no sound plays.
        Assert.Equal("chirp", reaction);
        reaction = null;
        bird.AnimationState.SetAnimation(0, "sing", false);
        Host.Run(0.6f);
        Assert.True(source.isPlaying);
        Assert.Equal("chirp", reaction);
        Assert.Equal(new[] { "chirp" }, events.reactionId);
    }
}
