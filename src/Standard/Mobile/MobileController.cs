/*
 * Turns touch input into calls on InputManager.instance: one finger gives Pressed, Holding and
 * Relesed, and two fingers drive a pinch zoom. Update runs each frame and fills touch_1, touch_2
 * and distance, which PanMove, TakeZoomDirection and Zoom then read. A zoom begins with
 * TakeZoomDirection, which records the start distance and world midpoint, and each later frame
 * Zoom passes on the change in distance. Once a zoom has run, single-finger input is ignored until
 * every finger lifts, and then ZoomEnded is called. OnDisable, OnApplicationPause and ForceRelease
 * each send a release while a finger is still marked as pressed.
 */
#region

using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public class MobileController : Controller {
    /// <summary>
    /// Holds the last read touch even after the finger lifts, so the release helpers can still
    /// report a position.
    /// </summary>
    private Touch touch_1;
    private Touch touch_2;
    private bool isZooming;
    private bool zoomStopped;
    /// <summary>
    /// World point from the previous pan step; Vector3.zero means there is no reference yet, so the
    /// next PanMove only records a point.
    /// </summary>
    private Vector3 oldFingerPosition;
    /// <summary>
    /// Screen-pixel distance between the two fingers in the last zoom frame.
    /// </summary>
    private float distance;
    private bool fingerPressed;
    private bool isOneFingerDown;

    /// <summary>
    /// Position from the most recent Holding frame, used when the finger vanishes without an Ended
    /// phase reaching the single-touch branch.
    /// </summary>
    private Vector3 lastTouchPosition;
    // Use this for initialization
    void Start() {
        SetupForCameraMove();
    }

    private void OnDisable() {
        Debug.Log("mobile OnDisable");
        if (fingerPressed) {
            fingerPressed = false;
            oldFingerPosition = Vector3.zero;
            InputManager.instance.Relesed(touch_1.position);
        }
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) InputManager.instance.SystemBackButton();
        // Covers a press whose Ended phase was never handled, for example when a second finger
        // turned the gesture into a zoom.
        if (Input.touchCount == 0 && fingerPressed) {
            Debug.Log("mobile relesed2");
            fingerPressed = false;
            oldFingerPosition = Vector3.zero;
            InputManager.instance.Relesed(lastTouchPosition);
        }

        if (Input.touchCount == 2 && InputManager.instance.IsZoomEnabled() && !zoomStopped &&
            !InputManager.instance.isHoldingSomething()) {
            touch_1 = Input.GetTouch(0);
            touch_2 = Input.GetTouch(1);
            // If the first finger is over a collider on layer 9, the whole frame is skipped, so
            // neither zoom nor single-touch handling runs.
            if (Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch_1.position), Vector2.zero, Mathf.Infinity,
                    1 << 9).collider != null) return;
            if (!isZooming) {
                isZooming = true;
                TakeZoomDirection();
            }

            Zoom();
            // Lifting either finger stops the zoom, and zoomStopped keeps the two-finger branch
            // closed until all fingers are up.
            if (touch_1.phase == TouchPhase.Ended || touch_2.phase == TouchPhase.Ended) {
                zoomStopped = true;
                oldFingerPosition = Vector3.zero;
                return;
            }
        }
        else {
            if (isZooming) {
                // While any finger remains after a zoom, the frame returns early so a leftover
                // finger never registers as a press.
                if (Input.touchCount != 0) return;
                isZooming = false;
                zoomStopped = false;
                InputManager.instance.ZoomEnded();
            }

            if (Input.touchCount == 1) {
                touch_1 = Input.GetTouch(0);

                if (touch_1.phase == TouchPhase.Began) {
                    fingerPressed = true;
                    Debug.Log("mobile Pressed");
                    oldFingerPosition = Vector3.zero;
                    InputManager.instance.Pressed(touch_1.position);
                    return;
                }

                if (touch_1.phase == TouchPhase.Ended) {
                    Debug.Log("mobile relesed");
                    fingerPressed = false;
                    oldFingerPosition = Vector3.zero;
                    InputManager.instance.Relesed(touch_1.position);
                    return;
                }

                // Any other phase counts as holding, and its position is kept for the fallback
                // release at the top of Update.
                InputManager.instance.Holding(touch_1.position);
                lastTouchPosition = touch_1.position;
            }
        }
    }

    public override void ForceRelease() {
        if (fingerPressed) {
            fingerPressed = false;
            oldFingerPosition = Vector3.zero;
            InputManager.instance.Relesed(touch_1.position);
        }
    }

    private void OnApplicationPause(bool pauseStatus) {
        Debug.Log("mobile OnApplicationPause");
        if (fingerPressed) {
            fingerPressed = false;
            oldFingerPosition = Vector3.zero;
            InputManager.instance.Relesed(touch_1.position);
        }
    }

    private void SetupForCameraMove() {
        oldFingerPosition = Vector3.zero;
    }

    /// <summary>
    /// The first call after a reset only stores the world point under the finger, and later calls
    /// move the camera by the world delta. For example, if the point goes from (2,1) to (3,1),
    /// MoveCameraBy receives (1,0,0).
    /// </summary>
    public override void PanMove() {
        if (oldFingerPosition.x != 0 || oldFingerPosition.y != 0) {
            // The depth levelZ minus the camera z puts the point on the level plane; a camera at z
            // -10 with levelZ 0 gives a depth of 10.
            var worldPos = new Vector3(touch_1.position.x, touch_1.position.y,
                InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);

            var touchOnWorld = InputManager.instance.staticCamera.ScreenToWorldPoint(worldPos);

            var diff = touchOnWorld - oldFingerPosition;
            InputManager.instance.MoveCameraBy(diff);
            oldFingerPosition = touchOnWorld;
        }
        else if (Input.touchCount == 1) {
            var worldPos = new Vector3(touch_1.position.x, touch_1.position.y,
                InputManager.instance.levelZ - InputManager.mainCamTransform.position.z);
            oldFingerPosition = InputManager.instance.staticCamera.ScreenToWorldPoint(worldPos);
        }
    }

    /// <summary>
    /// Zoom centres on the world midpoint between the fingers, but the start distance is measured
    /// between the screen positions.
    /// </summary>
    private void TakeZoomDirection() {
        var touch_1_Position =
            new Vector3(touch_1.position.x, touch_1.position.y, 0f);
        var touch_1_pos = InputManager.mainCam.ScreenToWorldPoint(touch_1_Position);

        var touch_2_Position =
            new Vector3(touch_2.position.x, touch_2.position.y, 0f);
        var touch_2_pos = InputManager.mainCam.ScreenToWorldPoint(touch_2_Position);
        var midPoint = Vector3.Lerp(touch_1_pos, touch_2_pos, 0.5f);

        distance = Vector3.Distance(touch_1_Position, touch_2_Position);

        InputManager.instance.StartZooming(midPoint);
    }

    /// <summary>
    /// The difference is positive when the fingers spread, so going from 200 to 230 pixels calls
    /// ZoomBy(30). Clearing oldFingerPosition makes panning take a fresh reference after the zoom.
    /// </summary>
    private void Zoom() {
        var touch_1_Position = new Vector3(touch_1.position.x, touch_1.position.y, 0f);

        var touch_2_Position = new Vector3(touch_2.position.x, touch_2.position.y, 0f);

        var newDistance = Vector3.Distance(touch_1_Position, touch_2_Position);
        var diff = newDistance - distance;

        InputManager.instance.ZoomBy(diff);
        oldFingerPosition = Vector3.zero;

        distance = newDistance;
    }
}
