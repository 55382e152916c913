// The level hazards on the gameplay canvas, as the scene held them for Bg_Troubles: the bat with its Button and
// its Bezier flight paths, the first ghost (the one clones are made from) and the parent of the clones, and the tentacle.
using Bezier.BezierAnimation;
using Spine.Unity;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    // Each flight path: start, then per segment control point 1, control point 2 and end (canvas pixels).
    static readonly Vector2[][] BatPaths =
    {
        new[] { new Vector2(-1100, 300), new Vector2(-700, 500), new Vector2(-300, 0), new Vector2(0, 200), new Vector2(300, 400), new Vector2(700, -100), new Vector2(1100, 250) },
        new[] { new Vector2(1100, -200), new Vector2(700, 100), new Vector2(300, -400), new Vector2(0, -100), new Vector2(-300, 200), new Vector2(-700, 300), new Vector2(-1100, 0) },
        new[] { new Vector2(-1100, -300), new Vector2(-600, 0), new Vector2(-200, 500), new Vector2(200, 350), new Vector2(500, 200), new Vector2(800, 500), new Vector2(1100, 400) },
    };

    static partial void BuildHazards(GameScene scene)
    {
        var troubles = Object.FindObjectOfType<Bg_Troubles>(true);
        // Destroyed at once rather than at the end of the frame, so the old objects are gone
        // before their replacements are built.
        foreach (var placeholder in new[] { troubles.bat, troubles.batButton.gameObject, troubles.ghost, troubles.ghostsParent, troubles.tentacle, troubles.tentacleParent.gameObject })
            Object.DestroyImmediate(placeholder);
        var panel = Ui("Troubles", scene.canvas);

        // The bat: its Button (off until it flies) calls BatClick; child 0 is the bat's graphic.
        troubles.bat = Ui("Bat", panel).gameObject;
        // Created first so it stays child 0 of the bat.
        Ui("BatGraphic", troubles.bat.transform, false).gameObject.AddComponent<SkeletonGraphic>();
        troubles.bat.AddComponent<Image>();
        troubles.batButton = troubles.bat.AddComponent<Button>();
        troubles.batButton.interactable = false;
        troubles.batButton.onClick.AddListener(troubles.BatClick);
        foreach (var points in BatPaths)
        {
            var path = Ui("BatPath", panel).gameObject.AddComponent<BezierCurveTransformAnimation>();
            path.segmentDuration = 2f;
            // Seven points each: a start and two segments of three (1 + 2 × 3).
            foreach (var p in points) Ui("Point", path.transform).anchoredPosition = p;
            troubles.bezierPath.Add(path);
        }

        // The ghost: clicked, it spawns a drifting clone of itself under the ghosts parent (the clone's Button calls its own GhostClick).
        troubles.ghostsParent = Ui("Ghosts", panel).gameObject;
        // The template ghost starts inactive.
        var ghost = Ui("Ghost", panel, false).gameObject.AddComponent<BgGhostTrouble>();
        ghost.ghost = Ui("GhostGraphic", ghost.transform).gameObject.AddComponent<SkeletonGraphic>();
        ghost.ghostParticle = Ui("GhostParticle", ghost.transform).gameObject.AddComponent<ParticleSystem>();
        ghost.gameObject.AddComponent<Image>();
        // A persistent listener is serialized, so Instantiate carries it to each clone, aimed at
        // the clone's own GhostClick; AddListener would not be copied.
        UnityEventTools.AddPersistentListener(ghost.gameObject.AddComponent<Button>().onClick, ghost.GhostClick);
        troubles.ghost = ghost.gameObject;
        // The ghosts' box is 1720 by 800 canvas units around the centre.
        troubles.leftLimit = -860; troubles.rightLimit = 860;
        troubles.bottomLimit = -400; troubles.topLimit = 400;
        troubles.ghostSpeed = 200;
        troubles.maxGhostNum = 4;

        // The tentacle waits below the screen; a click sends it back down.
        troubles.tentacleParent = Ui("TentacleParent", panel);
        // Placed 914 units below its parent's centre right after creation.
        troubles.tentacle = Ui("Tentacle", troubles.tentacleParent).gameObject;
        ((RectTransform)troubles.tentacle.transform).anchoredPosition = new Vector2(0, -914);
        troubles.tentacle.AddComponent<Image>();
        troubles.tentacle.AddComponent<Button>().onClick.AddListener(troubles.TentacleClick);
    }
}
