/*
 * Each LateUpdate scales and places this layer from the camera's orthographic size and position,
 * relative to the size at Start. Example: a start size of 5, a current size of 10 and sizeParallax
 * 0.2 give scale (2 − 1) × 0.2 + 1 = 1.2; with xParallax 0.2 the layer's x becomes camera x × (1 −
 * 1.2 + 0.24) = 0.04 × camera x.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
    public float xParallax = 0.2f;
    public float yParallax = 0.2f;
    public float sizeParallax = 0.2f;
    private float referenceSize = 6.2f;
    private Camera camera;

    private void Start()
    {
        camera = Camera.main;
        referenceSize = camera.orthographicSize;
    }

    private void LateUpdate()
    {
        float scale = (camera.orthographicSize / referenceSize - 1f) * sizeParallax + 1f;

        transform.localScale = CalculateScale(scale);
        transform.position = CalculatePosition(scale, camera.transform.position);
    }

    public Vector3 CalculateScale(float newSize)
    {
        Vector3 scale = transform.localScale;
        scale.x = newSize;
        scale.y = newSize;
        return scale;
    }

    public Vector3 CalculatePosition(float newSize, Vector3 cameraPosition)
    {
        Vector3 position = transform.position;
        position.x = cameraPosition.x * (1f - newSize + newSize * xParallax);
        position.y = cameraPosition.y * (1f - newSize + newSize * yParallax);
        return position;
    }
}
