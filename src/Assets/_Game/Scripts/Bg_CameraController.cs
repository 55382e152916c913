/*
 * Switches the assigned camera to another URP renderer on request, reached through a static
 * reference that Awake sets.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class Bg_CameraController : MonoBehaviour
{
    public static Bg_CameraController instance;
    [SerializeField]
    private Camera mainCamera;
    private void Awake()
    {
        instance = this;
    }
    public void SetPixeledCamera()
    {
        UniversalAdditionalCameraData camData = mainCamera.transform.GetComponent<UniversalAdditionalCameraData>();
        Debug.Log("Pixeled");
        // Selects the renderer at index 1 in the active URP asset's renderer list.
        camData.SetRenderer(1);
    }
}
