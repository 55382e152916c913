/*
 * Calling ShowHint moves the camera to this object and shows a pointer clicking it, but only until
 * this object is pressed once.
 */
using UnityEngine;

public class BG_ShowHint : MiniGameInputController
{
    bool clicked = true;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        // Only a press that hits this object clears the flag, so presses elsewhere keep hints
        // active.
        if(gameObject == hitObject.transform.gameObject)
        {
            clicked = false;
        }
    }

    public void ShowHint()
    {
        if(clicked == true)
        {
            CameraMoveController.instance.MoveCameraToPosition(gameObject.transform.position, true);
            HintHandController.instance.ShowPointerClickOnPosition(gameObject, true, false);
        }
    }
}
