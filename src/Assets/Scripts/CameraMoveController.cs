/*
 * Pans and zooms an orthographic camera over a background collider and keeps its centre inside
 * that collider's scaled bounds. Drag input comes through MoveBy, which records the last three
 * camera offsets; StopMove sums them into a fling that the Scrolling coroutine eases out. A pinch
 * runs SetZoomDirection, then ChangeOrtographicSizeBy each frame, then StopZoom, which turns the
 * last three size changes into a decaying ZoomVelocity coroutine. MoveCameraToPosition runs a
 * scripted move that first returns to the start size and can then zoom into a point.
 * SetupCameraForBackground must run before any clamp, because every clamp reads the stored
 * collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Interfaces.Inventory;

[ExecuteInEditMode]
public class CameraMoveController : MonoBehaviour
{

    /// <summary>
    /// Assigned in the constructor, so it refers to whichever instance was constructed most
    /// recently.
    /// </summary>
    public static CameraMoveController instance;

    public CameraMoveController()
    {
        instance = this;
    }

    public Camera mainCam;
    private Transform mainCamTransform;

    /// <summary>
    /// maxX and maxY are the farthest the camera centre may sit from the world origin on each axis.
    /// They are recomputed on every clamp.
    /// </summary>
    private float maxX, maxY, backgroundZ;

    private Vector3 tempVector;


    /// <summary>
    /// Multiplies the summed recent drag offsets to get the fling distance when a drag ends. A
    /// value of zero or less turns the fling off.
    /// </summary>
    private float velocityScrolling = 1.8f;
    /// <summary>
    /// True while a drag is running. It also makes ChangeOrtographicSizeBy do nothing, so pan and
    /// zoom never apply in the same gesture.
    /// </summary>
    private bool startMove;
    /// <summary>
    /// Sliding window of the last three per-call camera offsets. Each enqueue is paired with a
    /// dequeue, so the count stays at three.
    /// </summary>
    private Queue<Vector3> deltaCamPosition = new Queue<Vector3>();


    public static bool zoomEnabled = true;
    private Vector3 zoomInPosition;
    /// <summary>
    /// Smallest allowed size, which is the most zoomed-in view. The largest allowed size is
    /// startOrtographicSize.
    /// </summary>
    public float minOrtographicSize = 3.9f;
    private float zoomSpeed = 0.05f;
    /// <summary>
    /// Per-frame decay of the zoom momentum. Starting from 1.0 the momentum goes 0.93, 0.865 and so
    /// on, and it falls under the 0.1 cutoff after about 32 frames.
    /// </summary>
    private float zoomPen = 0.93f;
    private float velocityZoom = 8.18f;
    /// <summary>
    /// Captured in Start from the camera's initial size. It is the zoom-out limit and the reference
    /// that MoveBy scales drags against.
    /// </summary>
    private float startOrtographicSize;
    private Queue<float> deltaZoom = new Queue<float>();

    private Vector3 myMousePos;


    /// <summary>
    /// Seconds the pointer has stayed in the screen-edge band during an asset drag. It drives the
    /// edge-scroll speed and stops growing once it reaches 3.
    /// </summary>
    private float timeHoldingInDragZone = 0.0f;


    /// <summary>
    /// Assigned by SetupCameraForBackground. Every clamp reads its scaled size.
    /// </summary>
    private BoxCollider2D backgroundCollider;

    private void Start()
    {
        mainCamTransform = mainCam.transform;
        // Uses the camera's size at Start as the zoom-out limit, so any later size change does not
        // move that limit.
        SetupForZoom();
    }
    public void Setup()
    {
        moveEnabled = true;
        zoomEnabled = true;
    }

    public Vector3 GetMainCamPos()
    {
        tempVector = mainCam.transform.localPosition;
        // The returned copy always has z set to -5, whatever the camera's own depth.
        tempVector.z = -5f;
        return tempVector;
    }
    #region Brze shake functions
    public void ResetCameraPositionAndZoomToMiddle()
    {
        // Targets the origin with zoomIn false, so only the return-to-start-size phase runs.
        MoveCameraToPosition(new Vector3(0, 0, -10.0f), false);
    }

    public void ResetCameraPostionAndZoomWithEvent()
    {
        ZoomOutLearp();
    }
    #endregion



    public static bool zoomOutLearping = false;


    #region Camera Clamp

    public void SetCameraPosition(Vector3 position)//If position is outside the top and left/right of the image then it moves it to inside of the image
    {
        mainCamTransform.position = ClampBaseOnViewport(position);
    }

    public void SetCameraOrtographicSize(float size)
    {
        // A larger size shrinks the allowed pan range, so the current position is clamped again.
        // Without that step a zoom-out could leave the view past the background edge.
        mainCam.orthographicSize = Mathf.Clamp(size, minOrtographicSize, startOrtographicSize);
        SetCameraPosition(mainCamTransform.position);
    }
    #endregion 




    #region Zoom update
    public Vector3 GetCenterOfTheScreenWorldPoint()
    {
        // The depth passed is the distance from the camera to backgroundZ. With an orthographic
        // camera it only sets the z of the returned point.
        return mainCam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (backgroundZ - mainCamTransform.position.z)));
    }

    public void ZoomOutLearp()
    {
        zoomOutLearping = true;
        // Keeps the current x, resets y to 0 and restores the start size without the zoom-in
        // phase.
        MoveCameraToPosition(new Vector3(mainCam.transform.position.x, 0.0f, -10.0f), false);
    }
    #endregion 


    #region Scrolling
    private void StartMove()
    {
        // Stops any running fling or zoom momentum so it cannot fight the new drag.
        StopCoroutine("Scrolling");
        StopCoroutine("ZoomVelocity");

        // Reseeds the window with three zero offsets so the new drag does not inherit offsets from
        // an earlier one.
        deltaCamPosition = new Queue<Vector3>();
        deltaCamPosition.Enqueue(Vector3.zero);
        deltaCamPosition.Enqueue(Vector3.zero);
        deltaCamPosition.Enqueue(Vector3.zero);
        startMove = true;
    }

    public void MoveBy(Vector3 movement)
    {
        if (!moveEnabled)
        {
            return;
        }

        if (!startMove)
        {
            StartMove();
        }

        // Scales the drag by current size over start size. Example: at size 3.9 with a start size
        // of 7.8, a 1-unit drag moves the camera 0.5.
        movement.y /= (startOrtographicSize / mainCam.orthographicSize);
        movement.x /= (startOrtographicSize / mainCam.orthographicSize);

        movement.z = 0;


        // The movement is subtracted, so the camera goes opposite to the drag and the scene
        // appears to follow the pointer.
        Vector3 newPosition = mainCamTransform.position - movement;
        // The offset is recorded before clamping, so the fling uses the intended motion even when
        // an edge held the camera still.
        deltaCamPosition.Enqueue(newPosition - mainCamTransform.position);

        deltaCamPosition.Dequeue();

        SetCameraPosition(newPosition);
    }

    public void StopMove()
    {
        startMove = false;
        VelocityRelease();
    }

    private void VelocityRelease()
    {
        if (velocityScrolling > 0 && moveEnabled)// aktivacija velocityCrolling-a i aktivacija k
        {
            // Example: three offsets of (0.2, 0, 0) sum to 0.6, and times 1.8 that places the
            // fling target 1.08 units further along x.
            Vector3 deltaPosToAdd = Vector3.zero;
            foreach (Vector3 singleDeltaPosition in deltaCamPosition)
            {
                deltaPosToAdd += singleDeltaPosition;
            }

            Vector3 finalPosition = mainCamTransform.position + deltaPosToAdd * velocityScrolling;

            // Started by string name so that StopCoroutine("Scrolling") elsewhere can cancel it.
            StartCoroutine("Scrolling", finalPosition);
        }
    }



    public void ZoomZoneOpened()
    {
        StopCoroutine("Scrolling");
        // Clears the offset window. A StopMove after this computes a fling target equal to the
        // current position, so the camera barely moves.
        deltaCamPosition = new Queue<Vector3>();
        deltaCamPosition.Enqueue(Vector3.zero);
        deltaCamPosition.Enqueue(Vector3.zero);
        deltaCamPosition.Enqueue(Vector3.zero);
    }

    IEnumerator Scrolling(Vector3 finalPosition)
    {
        // The clamped point is used only for the stop test. The lerp aims at the unclamped target,
        // and each step is clamped, so the camera slides into the edge and stops within 0.05 of
        // the clamped point.
        Vector3 endPosition = ClampBaseOnViewport(finalPosition);
        while (Vector3.Distance(mainCamTransform.position, endPosition) > 0.05f)
        {
            // Each frame covers 10% of the remaining distance, which gives an ease-out.
            Vector3 nextPos = Vector3.Lerp(mainCamTransform.position, finalPosition, 0.1f);
            SetCameraPosition(nextPos);
            yield return null;
        }

        yield return null;
    }

    public void SetScrollVelocity(float v)
    {
        velocityScrolling = v;
    }


    public float GetScrollVelocity()
    {
        return velocityScrolling;
    }
    #endregion

    #region Zooming
    private void SetupForZoom()
    {
        // The three zero entries make StopZoom always sum exactly the three most recent changes.
        startOrtographicSize = mainCam.orthographicSize;
        zoomEnabled = true;
        deltaZoom.Enqueue(0);
        deltaZoom.Enqueue(0);
        deltaZoom.Enqueue(0);
    }

    public float GetStartOrtographicSize()
    {
        return startOrtographicSize;
    }
    public void SetZoomEnabled(bool enabled)
    {
        // While a minigame is current the flag cannot be changed either way.
        if (MinigameController.instance.currentMinigame != null)
        {
            return;
        }
        zoomEnabled = enabled;
    }

    public bool IsZoomEnabled()
    {
        return zoomEnabled;
    }

    public void SetZoomDirection(Vector3 zoomDirection)
    {
        // Begins a pinch: ends any drag, remembers the focal point and stops any fling or
        // momentum.
        startMove = false;
        zoomInPosition = zoomDirection;
        StopCoroutine("Scrolling");
        StopCoroutine("ZoomVelocity");
    }

    public void ChangeOrtographicSizeBy(float ortographicChange)
    {
        if (zoomEnabled && !startMove)
        {
            ortographicChange *= zoomSpeed;

            // The relative change is taken from the size before the change. Example: at size 6 an
            // input of 2 scales to 0.1, giving a relative change of about 0.0167. The size becomes
            // 5.9 and the camera moves about 1.67% of the way toward the focal point.
            float relativeChange = (1 / mainCam.orthographicSize) * ortographicChange;


            // A positive input shrinks the size, which zooms in. A negative input grows it.
            float change = mainCam.orthographicSize - ortographicChange;
            SetCameraOrtographicSize(change);

            // The camera shifts toward the focal point only while the size is strictly between the
            // limits, so pinching against a limit does not make it drift.
            if (mainCam.orthographicSize > minOrtographicSize && mainCam.orthographicSize < startOrtographicSize)
            {
                Vector3 position = mainCamTransform.position;
                position = position + (zoomInPosition - mainCamTransform.position) * relativeChange;
                SetCameraPosition(position);
            }
            deltaZoom.Enqueue(ortographicChange);
            deltaZoom.Dequeue();
        }
    }

    public void StopZoom()
    {
        // Example: three recorded changes of 0.1 sum to 0.3, and times 8.18 give 2.454.
        // ZoomVelocity then scales that by zoomSpeed again, so the first momentum step is about
        // 0.123.
        float velocity = 0;
        foreach (float deltaZ in deltaZoom)
        {
            velocity += deltaZ;
        }
        velocity *= velocityZoom;

        StartCoroutine("ZoomVelocity", velocity);
    }

    IEnumerator ZoomOut(float stepByFrame)
    {
        yield return null;
        while (mainCam.orthographicSize < startOrtographicSize)
        {
            ChangeOrtographicSizeBy(stepByFrame);
            yield return null;
        }

        mainCam.orthographicSize = startOrtographicSize;
    }

    IEnumerator ZoomVelocity(float zoomToSize)
    {
        // Waits one frame before applying momentum.
        yield return null;

        // Stops when the momentum magnitude falls to 0.1 or below, or when the size reaches either
        // limit.
        while (Mathf.Abs(zoomToSize) > 0.1f && (mainCam.orthographicSize > minOrtographicSize && mainCam.orthographicSize < startOrtographicSize))
        {
            ChangeOrtographicSizeBy(zoomToSize);
            yield return null;
            zoomToSize *= zoomPen;
        }
    }
    #endregion


    /// <summary>
    /// Pomeranje kamere kad neko dragByAnimation cita i prevede asset do ivice ekranta
    /// </summary>
    public void CheckCameraMoveWithAssetDrag()
    {
        // Nothing happens when there is no zoom zone controller or when a zoom zone is open.
        if (!ZoomZoneController.instance || ZoomZoneController.instance.isSomethingOpened())
        {
            return;
        }
        Vector3 screenPoint = mainCam.ScreenToViewportPoint(Input.mousePosition);
        // The edge band is the outer 10% of the viewport on each side.
        if (screenPoint.x > 0.9f || screenPoint.x < 0.1f || screenPoint.y > 0.9f || screenPoint.y < 0.1f)
        {
            // Time builds up while the pointer stays in the band, so edge scrolling speeds up over
            // roughly three seconds.
            timeHoldingInDragZone += timeHoldingInDragZone < 3f ? Time.deltaTime : 0.0f;
            Vector3 holdingAtEdge = new Vector3(screenPoint.x - 0.5f, screenPoint.y - 0.5f, screenPoint.z);

            // The offset from the screen centre is scaled by the negative time factor and then
            // subtracted, so the camera moves toward the edge the pointer is on. Example: at x
            // 0.95 after 2 s, the camera moves right by 0.09 per frame.
            holdingAtEdge *= timeHoldingInDragZone * (-0.1f);
            SetCameraPosition(mainCamTransform.position - holdingAtEdge);
        }
        else
        {
            // Leaving the band resets the speed build-up.
            timeHoldingInDragZone = 0.0f;
        }
    }

    public Vector3 ClampBaseOnViewport(Vector3 position)//If position is outside the top and left/right of the image then it moves it to inside of the image
    {

        // The view's half-height is the orthographic size and its half-width is that size times
        // the aspect ratio. Example: a background 20 units wide at size 5 on 16:9 gives a
        // half-width of 8.89, so maxX is 10 - 8.89 = 1.11.
        float y = mainCam.orthographicSize;
        float x = y * Screen.width / Screen.height;


        maxX = backgroundCollider.transform.lossyScale.x * backgroundCollider.size.x / 2 - x;
        maxY = backgroundCollider.transform.lossyScale.y * backgroundCollider.size.y / 2 - y;

        // When the view is wider than the background, x is pinned to 0, which centres it.
        if (maxX < 0)
            maxX = 0;

        // The limits are symmetric about the world origin and ignore where the collider itself
        // sits.
        position.x = Mathf.Clamp(position.x, -maxX, maxX);
        position.y = Mathf.Clamp(position.y, -maxY, maxY);

        return position;
    }

    public void SetupCameraForBackground(BoxCollider2D background)
    {
        // Has to run before any pan, zoom or scripted move, because clamping reads this collider.
        backgroundCollider = background;
        SetClampBaseOnBackground();
    }

    private void SetClampBaseOnBackground()
    {
        float y = mainCam.orthographicSize;
        float x = y * Screen.width / Screen.height;

        maxX = backgroundCollider.transform.lossyScale.x * backgroundCollider.size.x / 2 - x;
        maxY = backgroundCollider.transform.lossyScale.y * backgroundCollider.size.y / 2 - y;
    }


    /// <summary>
    /// Returns the x limit for a given size rather than the current one. The scripted move uses it
    /// to clamp targets for the size it will end at.
    /// </summary>
    public float getMaxXAtZero(float ortographicSize)
    {
        float y = ortographicSize;
        float x = y * Screen.width / Screen.height;

        return backgroundCollider.transform.lossyScale.x * backgroundCollider.size.x / 2 - x;
    }
    float getMaxYAtZero(float ortographicSize)
    {
        float y = ortographicSize;
        float x = y * Screen.width / Screen.height;

        return backgroundCollider.transform.lossyScale.y * backgroundCollider.size.y / 2 - y;
    }


    #region Move to position


    public void MoveCameraToPosition(Vector3 pos, bool zoomIn = true)
    {
        // Stops the previous scripted move so only one coroutine drives the camera at a time.
        if (moveCameraCoroutine != null)
        {
            StopCoroutine(moveCameraCoroutine);
        }
        moveCameraCoroutine = StartCoroutine(MoveCameraToPosCor(pos, zoomIn));
    }
    public bool isCameraMoving()
    {
        return movingCamera;
    }
    Coroutine moveCameraCoroutine;

    /// <summary>
    /// lerpValue is the seconds elapsed in the current phase.
    /// </summary>
    float lerpValue = 0, easingValue, lerpStartSize;
    float distance;

    Vector3 currentVector, newVector, zoomOutPosition;
    bool movingCamera;

    IEnumerator MoveCameraToPosCor(Vector3 pos, bool zoomIn)
    {
        movingCamera = true;
        lerpValue = 0;
        currentVector = mainCam.transform.position;
        // The phase-one target keeps the clamped x, sets y to 0 and uses z of -10.
        newVector = new Vector3(Mathf.Clamp(pos.x, -getMaxXAtZero(startOrtographicSize), getMaxXAtZero(startOrtographicSize)), 0, -10);
        lerpStartSize = mainCam.orthographicSize;
        // The phase-two target is clamped for the minimum size, because that is the size the
        // camera will have when it arrives.
        zoomOutPosition = new Vector3(Mathf.Clamp(pos.x, -getMaxXAtZero(minOrtographicSize), getMaxXAtZero(minOrtographicSize)), Mathf.Clamp(pos.y, -getMaxYAtZero(minOrtographicSize), getMaxYAtZero(minOrtographicSize)), -10);
        distance = Vector3.Distance(currentVector, zoomOutPosition);

        // When zoomIn is true and the target is within 8.5 units, phase one is skipped. The camera
        // then zooms in straight from its current size and position.
        while ((distance > 8.5f || !zoomIn) && lerpValue <= cameraToHintPointSpeed)
        {
            easingValue = EasingFunction.EaseOutCubic(0, 1, lerpValue / cameraToHintPointSpeed);

            mainCam.orthographicSize = Mathf.Lerp(lerpStartSize, startOrtographicSize, easingValue);
            mainCam.transform.position = Vector3.Lerp(currentVector, newVector, easingValue);
            lerpValue += Time.deltaTime;
            yield return null;
        }

        // Phase one is the whole move when zoomIn is false or when a zoom zone opened during it.
        if (ZoomZoneController.instance.isSomethingOpened() || !zoomIn)
        {
            movingCamera = false;
            yield break;
        }

        lerpValue = 0;

        // Phase two starts from wherever phase one left the camera, not from the original
        // position.
        lerpStartSize = mainCam.orthographicSize;
        currentVector = mainCam.transform.position;

        while (lerpValue <= cameraToHintPointSpeed)
        {

            easingValue = EasingFunction.EaseOutCubic(0, 1, lerpValue / cameraToHintPointSpeed);
            mainCam.orthographicSize = Mathf.Lerp(lerpStartSize, minOrtographicSize, easingValue);
            mainCam.transform.position = Vector3.Lerp(currentVector, zoomOutPosition, easingValue);
            lerpValue += Time.deltaTime;
            yield return null;
        }
        movingCamera = false;
    }
    /// <summary>
    /// Duration in seconds of each phase of the scripted move.
    /// </summary>
    private float cameraToHintPointSpeed = 0.75f;
    #endregion


    public void ReturnToDefault()
    {
        mainCam.transform.localPosition = new Vector3(0, 0, -10);
        // startOrtographicSize is still 0 before Start runs. The check keeps the camera from being
        // set to size 0 then.
        if (startOrtographicSize != 0)
        {
            mainCam.orthographicSize = startOrtographicSize;
        }
    }

    /// <summary>
    /// Gates MoveBy and the fling on release. It is static, so every instance shares it.
    /// </summary>
    public static bool moveEnabled = true;
}
