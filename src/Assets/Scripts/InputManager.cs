/*
 * Receives pointer input from a PcController child and fans it out. Pressed finds the 2D collider
 * under the pointer, notifies each registered minigame controller and sends MouseDown to the
 * active interactables of the InteractableCollection it hit. Holding and Relesed keep using that
 * same collection for MouseDrag and MouseUp, and it is cleared on release. Relesed decides whether
 * the gesture was a click from its duration, travel and hit state. Zoom and pan calls are
 * forwarded to CameraMoveController. Quick horizontal reversals while holding are counted as
 * shakes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Interfaces.Interactable;
using Interfaces.Inventory;
using UnityEngine.EventSystems;
using Coffee.UIExtensions;

public class InputManager : MonoBehaviour
{
    public static InputManager instance;
    [SerializeField] private Texture2D cursorOnClick;
    [SerializeField] private Texture2D cursorDefault;

    public Camera staticCamera;


    public GameObject UI_blocker;

    public float levelZ;
    public bool shake = false;
    /// <summary>
    /// Mouse axis from the previous Holding call, compared with the current one to detect
    /// reversals.
    /// </summary>
    Vector2 oldMouseAxis;
    /// <summary>
    /// Timestamps of recent reversals. OneShake keeps at most five after each check.
    /// </summary>
    List<float> shakeTimes;
    public static Camera mainCam;
    public static Transform mainCamTransform;

    Controller controller;



    public UnityEvent systemBackButton;
    /// <summary>
    /// Created in Awake. MiniGameInputController adds itself in OnEnable and removes itself in
    /// OnDisable.
    /// </summary>
    public List<MiniGameInputController> miniGameInputControllers;
    public float clickAllowedTime = 0.25f;
    /// <summary>
    /// Compared against a squared distance, so a click can travel at most about 0.45 world units.
    /// </summary>
    public float clickDelta = 0.2f;

    private float pressedTime;
    public Vector3 pressedPosition;
    private RaycastHit2D pressedObject;
    public Vector3 pressedPositionUnity;

    public bool isPressed;
    public UIParticle clickParticle;



    private void Awake()
    {
        instance = this;
        miniGameInputControllers = new List<MiniGameInputController>();
    }

    void Start()
    {
        SetCursor(cursorDefault);
        mainCam = Camera.main;
        mainCamTransform = mainCam.transform;
        SetControllerForPlatform();
        shakeTimes = new List<float>();
    }

    void SetCursor(Texture2D cursorTexture)
    {
        Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.ForceSoftware);
    }


    private void SetControllerForPlatform()
    {
        // The controller lives on its own child object, so EnableInputs and DisableInputs toggle
        // input by activating or deactivating that object.
        GameObject go = Instantiate(new GameObject(), transform);
        controller = go.AddComponent<PcController>();
        go.name = "PcController";
    }

    public void EnableInputs()
    {
        controller.gameObject.SetActive(true);
        if (UI_blocker != null)
        {
            UI_blocker.SetActive(false);
        }
    }

    public void DisableInputs()
    {
        controller.gameObject.SetActive(false);
        if (UI_blocker != null)
        {
            UI_blocker.SetActive(true);
        }
    }

    public bool isBlockerActive()
    {
        return controller.gameObject.activeSelf;
    }

    public void DisableInputsForAnimationTime(AnimationClip animationClip)
    {
        var waitTime = animationClip.length;
        DisableInputsForDuration(waitTime);
    }

    public void DisableInputsForAnimationTime(AnimationClip animationClip, float speed)
    {
        // Dividing by speed matches an animation played faster. Example: a 2 s clip at speed 2
        // blocks input for 1 s.
        var waitTime = animationClip.length / speed;
        DisableInputsForDuration(waitTime);
    }

    public void DisableInputsForDuration(float seconds)
    {
        DisableInputs();
        // CancelInvoke drops any pending re-enable, so the newest duration decides when input
        // returns.
        CancelInvoke();
        Invoke("EnableInputs", seconds);
    }


    public void SystemBackButton()
    {
        Debug.Log($"Test SystemBackButton is pressed {isPressed}");
        // A back press is ignored while a gameplay press is held.
        if (isPressed)
            return;
        if (systemBackButton == null)
        {
            systemBackButton = new UnityEvent();
        }

        // With a zoom zone open and only gameplay UI active, back closes the last zoom zone, and
        // only if input is enabled. Otherwise the registered listeners run.
        if (ZoomZoneController.instance.isSomethingOpened() && UIManager.instance.IsGameplayOnlyActive())
        {
            if (controller.gameObject.activeSelf)
            {
                ZoomZoneController.instance.CloseLastZoomZone(true);
            }
        }
        else
        {
            systemBackButton.Invoke();
        }
    }

    public void Pressed(Vector3 position)
    {
        SetCursor(cursorOnClick);
        if (EventSystem.current.IsPointerOverGameObject())
        {
            // A press over UI stores an empty hit and leaves isPressed false, so no minigame or
            // interactable gets MouseDown. The empty hit still feeds the click test on release.
            pressedObject = new RaycastHit2D();
            pressedPosition = position;
            pressedPositionUnity = mainCam.ScreenToWorldPoint(pressedPosition);
            return;
        }


        isPressed = true;
        HintManager.instance.StopAndHoldHint(HintManager.HintBlockReason.MouseDown);
        pressedPosition = position;
        pressedPositionUnity = mainCam.ScreenToWorldPoint(pressedPosition);
        pressedTime = Time.realtimeSinceStartup;
        // A raycast with a zero direction is a point query for the collider under the pointer.
        pressedObject = RaycastCollider2d(position);
        for (int i = 0; i < miniGameInputControllers.Count; i++)
        {
            miniGameInputControllers[i].Pressed(position, pressedObject);
        }
        // The collection is kept until release so that Holding and Relesed reach the same objects.
        activeInteractableCollection = RaycastInteractable(position);

        if (activeInteractableCollection == null) return;

        foreach (InteractableObject it in activeInteractableCollection.interactables)
        {
            if (it.isActive)
                it.MouseDown(position);
        }
    }

    public void MiniGameSkipped(string miniGameId)
    {

        for (int i = 0; i < miniGameInputControllers.Count; i++)
        {
            miniGameInputControllers[i].MiniGameSkipped(miniGameId);
        }
    }

    public void Relesed(Vector3 position)
    {
        SetCursor(cursorDefault);
        isPressed = false;
        HintManager.instance.RemoveBlockReason(HintManager.HintBlockReason.MouseDown);
        Vector3 releasedPos = mainCam.ScreenToWorldPoint(position);
        RaycastHit2D releasedObject = RaycastCollider2d(position);

        // Example of a click: press and release both over some collider, or both over none, within
        // 0.25 s and less than about 0.45 units apart. Only whether a collider was hit is
        // compared, not which one.
        bool isClick = (releasedObject.collider != null) == (pressedObject.collider != null) && Time.realtimeSinceStartup - pressedTime < clickAllowedTime && (pressedPositionUnity - releasedPos).sqrMagnitude < clickDelta;
        for (int i = 0; i < miniGameInputControllers.Count; i++)
        {
            miniGameInputControllers[i].Released(position, isClick, releasedObject);
        }

        if (activeInteractableCollection == null) return;

        foreach (InteractableObject it in activeInteractableCollection.interactables)
        {
            if (it.isActive)
                it.MouseUp(position, isClick);

        }

        activeInteractableCollection = null;
    }

    private RaycastHit2D RaycastCollider2d(Vector3 pos)
    {
        Vector2 rayPos = mainCam.ScreenToWorldPoint(pos);
        RaycastHit2D hit = Physics2D.Raycast(rayPos, Vector2.zero);

        return hit;
    }

    public RaycastHit2D RaycastCollider2dHolding(Vector3 pos)
    {
        Vector2 rayPos = mainCam.ScreenToWorldPoint(pos);
        RaycastHit2D hit = Physics2D.Raycast(rayPos, Vector2.zero);

        return hit;
    }

    public void Holding(Vector3 position)
    {
        for (int i = 0; i < miniGameInputControllers.Count; i++)
        {
            miniGameInputControllers[i].Holding(position);
        }

        if (activeInteractableCollection == null) return;

        foreach (InteractableObject it in activeInteractableCollection.interactables)
        {
            if (it.isActive)
                it.MouseDrag(position);
        }

        // Holding returns early when no collection is active, so shakes are detected only while
        // holding an interactable.
        Vector2 mouseAxis = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        // Both axis values must be nonzero because Mathf.Sign(0) returns 1, which would otherwise
        // count a stop as a reversal.
        shake = Mathf.Sign(mouseAxis.x) != Mathf.Sign(oldMouseAxis.x) && oldMouseAxis.x != 0 && mouseAxis.x != 0;
        oldMouseAxis = mouseAxis;

        if (shake)
        {
            OneShake();
        }
    }

    public bool isHoldingSomething()
    {
        if (activeInteractableCollection == null) return false;

        foreach (InteractableObject it in activeInteractableCollection.interactables)
        {
            // This is an exact type match, so subclasses of DraggableObject are not counted.
            if (it.isActive && it.GetType() == typeof(DraggableObject))
                return true;
        }

        return false;
    }

    public static bool isZooming;

    public void StartZooming(Vector3 direction)
    {
        isZooming = true;
        CameraMoveController.instance.SetZoomDirection(direction);
    }

    public void ZoomBy(float value)
    {
        CameraMoveController.instance.ChangeOrtographicSizeBy(value);
    }

    public void ZoomEnded()
    {
        isZooming = false;
        CameraMoveController.instance.StopZoom();
    }

    public bool IsZoomEnabled()
    {
        return CameraMoveController.instance.IsZoomEnabled();
    }

    public void MoveCameraBy(Vector3 value)
    {
        CameraMoveController.instance.MoveBy(value);
    }


    private void OneShake()
    {
        shakeTimes.Add(Time.realtimeSinceStartup);

        // On the sixth timestamp the oldest is dropped. If the remaining five span less than 0.7
        // s, a shake is reported, and that repeats on each later quick reversal.
        if (shakeTimes.Count > 5)
        {
            shakeTimes.RemoveAt(0);
            if (shakeTimes[shakeTimes.Count - 1] - shakeTimes[0] < 0.7f)
            {
                InteractionController.instance.CameraShaked();
            }
        }
    }

    public void MoveWithInput()
    {
        controller.PanMove();
    }

    InteractableCollection activeInteractableCollection;

    public void SetActiveInteractableCollection(InteractableCollection interactableCollection)
    {
        activeInteractableCollection = interactableCollection;
    }

    InteractableCollection RaycastInteractable(Vector3 pos)
    {
        Vector2 rayPos = mainCam.ScreenToWorldPoint(pos);
        RaycastHit2D hit = Physics2D.Raycast(rayPos, Vector2.zero);

        // Only an InteractableCollection on the hit collider's own object counts; parents and
        // children are not searched.
        if (hit.collider != null && hit.transform.GetComponent<InteractableCollection>() != null)
        {
            return hit.transform.GetComponent<InteractableCollection>();
        }
        return null;
    }

    public void ForceRelease()
    {
        controller.ForceRelease();
    }
}
