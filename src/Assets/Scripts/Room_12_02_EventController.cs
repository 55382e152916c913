/*
 * Hooks for the level 12 event. Starting disables input and moves the camera to the origin at z
 * -10. Finishing re-enables input, so the two calls must be paired or input stays off.
 */
using UnityEngine;

public class Room_12_02_EventController : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer[] maskInteraction;
    [SerializeField]
    Spine.Unity.SkeletonAnimation[] maskInteractionSpine;

    public void Start_Lvl_12_Event()
    {
        InputManager.instance.DisableInputs();
        CameraMoveController.instance.MoveCameraToPosition(new Vector3(0, 0, -10));
    }

    public void Finish_Lvl_12_Event()
    {
        InputManager.instance.EnableInputs();
    }

    public void DisableMaskInteraction()
    {
        // Setting None makes these sprite and Spine renderers ignore sprite masks and draw as if
        // unmasked.
        for (int i = 0; i < maskInteraction.Length; i++)
        {
            maskInteraction[i].maskInteraction = SpriteMaskInteraction.None;
        }

        for (int i = 0; i < maskInteractionSpine.Length; i++)
        {
            maskInteractionSpine[i].maskInteraction = SpriteMaskInteraction.None;
        }
    }
}
