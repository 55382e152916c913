/*
 * Points this object's Canvas at the main camera once, on Start.
 */
using UnityEngine;

public class Room_07_04_Canvas : MonoBehaviour
{
    Camera camera;

    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    private void OnEnable()
    {
    }
}
