/*
 * Shifts this object horizontally by speedCoefficient times the camera's movement each frame, so
 * with 0.5 it follows the camera at half its speed. Vertical camera movement is ignored.
 */
using UnityEngine;

public class ParallaxMove : MonoBehaviour
{
    public Transform cameraTransform;
    public float speedCoefficient;

    private Vector3 lastPosition;

    void Start()
    {
        lastPosition = cameraTransform.position;
    }

    void Update()
    {
        Vector3 position = transform.position;
        Vector3 addedMove = (lastPosition - cameraTransform.position) * speedCoefficient;

        position.x -= addedMove.x;
        transform.position = position;

        lastPosition = cameraTransform.position;
    }
}
