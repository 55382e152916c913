/*
 * Lets a mouse drag pan a camera sideways, moving it opposite to the pointer so the view follows
 * the drag, with x held between limitLeft and limitRight.
 */
using UnityEngine;
using Interfaces.Interactable;

public class ParallaxCameraObject : InteractableObject
{
    public Transform cameraTransform;

    public float limitLeft;
    public float limitRight;

    private Vector3 mouseStartPosition;
    private Vector3 objectStartPosition;
    public override void MouseDown(Vector3 mousePosition)
    {
        mouseStartPosition = InteractionController.instance.staticCamera.ScreenToWorldPoint(mousePosition);
        objectStartPosition = cameraTransform.position;
    }
    
    public override void MouseDrag(Vector3 mousePosition)
    {
        base.MouseDrag(mousePosition);

        Vector3 mouseTempPosition = InteractionController.instance.staticCamera.ScreenToWorldPoint(mousePosition);

        // Subtracting the pointer's world offset moves the camera against the drag: dragging 2
        // units right puts the camera 2 units left of its start.
        Vector3 newCameraPos = objectStartPosition - (mouseTempPosition - mouseStartPosition);
        newCameraPos.x = Mathf.Clamp(newCameraPos.x, limitLeft, limitRight);

        // Only x changes; y and z stay at their drag-start values.
        cameraTransform.position = new Vector3(newCameraPos.x, objectStartPosition.y, objectStartPosition.z);
    }
}
