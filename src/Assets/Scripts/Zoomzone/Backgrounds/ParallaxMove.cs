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
        Vector3 temp = transform.position;
        Vector3 addedMove = (lastPosition - cameraTransform.position) * speedCoefficient;

        temp.x -= addedMove.x;
        transform.position = temp;

        lastPosition = cameraTransform.position;
    }
}
