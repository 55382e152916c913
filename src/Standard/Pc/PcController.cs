/*
 * Maps mouse input onto the same InputManager calls used for touch: the left button gives Pressed,
 * Holding and Relesed, the scroll wheel drives zoom, and Escape triggers the system back action.
 * Update runs each frame, and the PanMove override shares oldMousePosition with it as the previous
 * world point of a drag. A zoom starts with TakeZoomDirection at the cursor when
 * InputManager.isZooming is false, and ZoomEnded is called on the first frame with no scroll.
 * OnDisable, OnApplicationPause and ForceRelease release a button that is still held.
 */
#region

using UnityEngine;

#endregion

public class PcController : Controller {
    private Camera mainCamera;
    private bool mousePressed;
    /// <summary>
    /// Previous world point of a pan, with Vector3.zero meaning none, so the next PanMove only
    /// records the cursor position.
    /// </summary>
    private Vector3 oldMousePosition;

    // Use this for initialization
    void Start() {
        mainCamera = Camera.main;
        SetupForCameraMove();
    }

    private void OnDisable() {
        if (mousePressed) {
            mousePressed = false;
            oldMousePosition = Vector3.zero;
            InputManager.instance.Relesed(Input.mousePosition);
        }
    }

    private void OnApplicationPause(bool pauseStatus) {
        Debug.Log("pc OnApplicationPause");
        if (mousePressed) {
            mousePressed = false;
            oldMousePosition = Vector3.zero;
            InputManager.instance.Relesed(Input.mousePosition);
        }
    }
    // Update is called once per frame
    void Update() {
        var scroll = Input.mouseScrollDelta.y;
        if (scroll != 0 && InputManager.instance.IsZoomEnabled()) {
            // The zoom centre is taken only when InputManager does not already report zooming, so
            // continuous scrolling keeps the first centre.
            if (!InputManager.isZooming)
                TakeZoomDirection();
            Zoom();
        }
        else if (scroll == 0 && InputManager.isZooming) {
            InputManager.instance.ZoomEnded();
        }

        if (Input.GetMouseButtonDown(0)) {
            mousePressed = true;
            oldMousePosition = Vector3.zero;
            var worldPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            // Setting z to 0 places the click particle on the z = 0 plane instead of at the camera
            // depth.
            worldPos.z = 0;
            InputManager.instance.clickParticle.transform.position = worldPos;
            InputManager.instance.clickParticle.Play();
            SoundManager.instance.FadeInSound(SoundItem.pc_left_click, 0, 1.2f);
            InputManager.instance.Pressed(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0)) {
            mousePressed = false;
            oldMousePosition = Vector3.zero;
            InputManager.instance.Relesed(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0)) {
            InputManager.instance.Holding(Input.mousePosition);
        }

        // Releasing the right button clears the pan reference, which is the only right-button
        // handling in this class.
        if (Input.GetMouseButtonUp(1)) {
            oldMousePosition = Vector3.zero;
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Debug.Log("Test Escape pressed");
            InputManager.instance.SystemBackButton();
        }
    }

    private void SetupForCameraMove() {
        oldMousePosition = Vector3.zero;
    }

    public override void ForceRelease() {
        if (mousePressed) {
            mousePressed = false;
            oldMousePosition = Vector3.zero;
            InputManager.instance.Relesed(Input.mousePosition);
        }
    }

    public override void PanMove() {
        // A stored reference makes the camera move by the world delta since the last call.
        // Otherwise a new reference is stored while the left button or a single touch is down.
        if (oldMousePosition.x != 0 || oldMousePosition.y != 0) {
            // The depth levelZ minus the camera z projects the cursor onto the level plane before
            // the delta is taken.
            var worldPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y,
                InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);

            var touchOnWorld = InputManager.instance.staticCamera.ScreenToWorldPoint(worldPos);

            var diff = touchOnWorld - oldMousePosition;
            InputManager.instance.MoveCameraBy(diff);
            oldMousePosition = touchOnWorld;
        }
        else if (Input.touchCount == 1 || Input.GetMouseButton(0)) {
            var worldPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y,
                InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);
            oldMousePosition = InputManager.instance.staticCamera.ScreenToWorldPoint(worldPos);
        }
    }

    private void TakeZoomDirection() {
        // The zoom centre is the cursor's world position.
        var pos = InputManager.mainCam.ScreenToWorldPoint(Input.mousePosition);

        InputManager.instance.StartZooming(pos);
    }

    private void Zoom() {
        // The scroll axis is scaled by 20, so an axis reading of 0.1 calls ZoomBy(2).
        InputManager.instance.ZoomBy(Input.GetAxis("Mouse ScrollWheel") * 20);
    }
}
