/*
 * Keeps the open zoom zones as a stack. FindZoomZoneAndOpen pushes a zone and CloseLastZoomZone
 * pops one, while CloseAllZoomZones empties it. The first zone to open locks camera zoom and
 * movement and darkens the asset bar through SetRoomState, and the last one to close releases
 * them. Each zone stores its running open or close coroutine in currentAnimation, so a new
 * animation stops the old one. For hints, GoToZoomZone stores a target id, and
 * CheckCurrentZoomZone, run again after each open animation, points to the next zone on the
 * target's path or to the close button until the target is on top. Setup resets all of this for a
 * newly loaded level.
 */
using System.Collections;
using System.Collections.Generic;
using Interfaces;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;

// Opens and closes the level's zoom zones; zoomZones is the stack of open ones, the top one last.
public class ZoomZoneController : MonoBehaviour
{
    public static ZoomZoneController instance;

    public List<ZoomZone> zoomZones = new List<ZoomZone>();
    public UnityEvent zoomZoneAnimationFinished = new UnityEvent();
    public Material defaultMaterial;
    public float animationTime = 0.25f;
    /// <summary>
    /// Each zone already open puts the next one this much nearer along z. Example: with two open,
    /// the third sits 1.0 below the camera position's z.
    /// </summary>
    public float zoomZoneDepthStep = 0.5f;

    /// <summary>
    /// Checked only by CloseLastZoomZone; CloseAllZoomZones closes regardless.
    /// </summary>
    private bool canCloseZoomZone = true;
    private string hintZoomZoneId;

    private void Awake()
    {
        instance = this;
    }

    public void Setup()
    {
        // Stops the animations and the pending re-enable left over from the previous level.
        StopAllCoroutines();
        CancelInvoke("EnableCloseZoomZone");
        canCloseZoomZone = true;
        hintZoomZoneId = null;

        if (isSomethingOpened())
        {
            // The stack is emptied without closing its zones, which the loop below hides.
            zoomZones.Clear();
            SetRoomState(false);
        }

        // The true argument includes inactive zones, so every zone of the scene starts hidden.
        ZoomZone[] levelZoomZones = FindObjectsOfType<ZoomZone>(true);
        for (int i = 0; i < levelZoomZones.Length; i++)
        {
            levelZoomZones[i].gameObject.SetActive(false);
        }
    }

    public bool isSomethingOpened()
    {
        return zoomZones.Count > 0;
    }

    public string GetOpenedZoomZoneId()
    {
        if (!isSomethingOpened())
        {
            // Used when nothing is open; the hint code relies on this id not being on any path.
            return "default";
        }

        return zoomZones[zoomZones.Count - 1].zoomZoneId;
    }

    public ZoomZone GetZoomZone(string zoomZoneId)
    {
        // Searches the scene on every call, inactive zones included, and returns the first zone
        // with a matching id.
        ZoomZone[] levelZoomZones = FindObjectsOfType<ZoomZone>(true);
        for (int i = 0; i < levelZoomZones.Length; i++)
        {
            if (levelZoomZones[i].zoomZoneId == zoomZoneId)
            {
                return levelZoomZones[i];
            }
        }

        return null;
    }

    public bool CheckIfCraftingAsset(string interactableName)
    {
        ZoomZone zoomZone = GetZoomZone(interactableName);
        return zoomZone != null && zoomZone.craftingObject;
    }

    #region Open and close

    public void FindZoomZoneAndOpen(string zoomZoneId, Vector3 from, bool fromInventory)
    {
        ZoomZone zoomZone = GetZoomZone(zoomZoneId);
        if (zoomZone == null)
        {
            Debug.LogError("Zoom zone " + zoomZoneId + " not found");
            return;
        }

        // A zone already in the stack is not opened again, even when it is not on top.
        if (zoomZones.Contains(zoomZone))
        {
            return;
        }

        Debug.Log("Open zoom zone: " + zoomZoneId);

        // the asset bar is not in the room, so a zone opened from it grows in place instead of flying from the item
        Vector3 targetPosition = CameraMoveController.instance.GetMainCamPos();
        targetPosition.z -= zoomZones.Count * zoomZoneDepthStep;
        // From the asset bar the flight starts at the target itself; from the room it starts at
        // the item, with the target's depth.
        zoomZone.openedFrom = fromInventory ? targetPosition : new Vector3(from.x, from.y, targetPosition.z);

        // Only the first zone changes the room state; nested zones leave it as it is.
        if (!isSomethingOpened())
        {
            SetRoomState(true);
        }

        // Pushed before the animation, so the stack is already up to date while the zone flies in.
        zoomZones.Add(zoomZone);
        zoomZone.gameObject.SetActive(true);
        zoomZone.Opened(defaultMaterial);
        StartZoomZoneAnimation(zoomZone, OpenAnimation(zoomZone, targetPosition));

        SingleLevelController.instance.CheckAndExecuteCondition(ConditionEvent.OpenZoomZone, zoomZoneId);
        SingleLevelController.instance.RefreshTaskCollection();
    }

    public void CloseLastZoomZone(bool enableZoomZone)
    {
        // A close while closing is disabled is dropped, not queued.
        if (!canCloseZoomZone || !isSomethingOpened())
        {
            return;
        }

        ZoomZone zoomZone = zoomZones[zoomZones.Count - 1];
        // Popped before the animation, so isSomethingOpened already reflects the closure.
        zoomZones.RemoveAt(zoomZones.Count - 1);
        Debug.Log("Close zoom zone: " + zoomZone.zoomZoneId);

        if (!enableZoomZone)
        {
            DisableZoomZone(zoomZone.zoomZoneId);
        }

        zoomZone.Closing();
        StartZoomZoneAnimation(zoomZone, CloseAnimation(zoomZone));

        if (!isSomethingOpened())
        {
            SetRoomState(false);
        }
    }

    public void CloseAllZoomZones(UnityAction onClosed, bool enableZoomZones, bool immediately)
    {
        if (!isSomethingOpened())
        {
            if (onClosed != null)
                onClosed.Invoke();
            return;
        }

        Debug.Log("Close all zoom zones");
        // Goes from the top down, the same order that single closes would take.
        for (int i = zoomZones.Count - 1; i >= 0; i--)
        {
            ZoomZone zoomZone = zoomZones[i];
            if (!enableZoomZones)
            {
                DisableZoomZone(zoomZone.zoomZoneId);
            }

            zoomZone.Closing();
            if (immediately)
            {
                // An immediate close stops any running animation and calls Closed without fading.
                if (zoomZone.currentAnimation != null)
                    StopCoroutine(zoomZone.currentAnimation);
                zoomZone.currentAnimation = null;
                zoomZone.Closed();
            }
            else
            {
                StartZoomZoneAnimation(zoomZone, CloseAnimation(zoomZone));
            }
        }

        zoomZones.Clear();
        SetRoomState(false);

        if (immediately)
        {
            // In the immediate path the finished event fires once for all zones. In the animated
            // path each CloseAnimation fires it on its own.
            zoomZoneAnimationFinished.Invoke();
            if (onClosed != null)
                onClosed.Invoke();
        }
        else if (onClosed != null)
        {
            // Waits animationTime of scaled time, the same length the close animations run.
            StartCoroutine(InvokeAfterAnimation(onClosed));
        }
    }

    public void DisableCloseZoomZoneForDuration(float duration)
    {
        canCloseZoomZone = false;
        CancelInvoke("EnableCloseZoomZone");
        // Each call restarts the timer. For example, calls with 2 and then 1 re-enable closing 1 s
        // after the second call.
        Invoke("EnableCloseZoomZone", duration);
    }

    private void EnableCloseZoomZone()
    {
        canCloseZoomZone = true;
    }

    // a zone closed with enableZoomZone false cannot be opened again from its click objects
    private void DisableZoomZone(string zoomZoneId)
    {
        foreach (ZoomZoneClickObject clickObject in FindObjectsOfType<ZoomZoneClickObject>(true))
        {
            if (clickObject.zoomZoneId == zoomZoneId)
            {
                clickObject.isActive = false;
            }
        }
    }

    private void SetRoomState(bool zoomZoneOpened)
    {
        if (AssetBar.instance != null)
        {
            AssetBar.instance.FadeBlackPanel(zoomZoneOpened);
        }

        if (zoomZoneOpened)
        {
            // Camera zoom and movement are toggled both ways, while ZoomZoneOpened is called only
            // on opening.
            CameraMoveController.instance.ZoomZoneOpened();
        }

        CameraMoveController.instance.SetZoomEnabled(!zoomZoneOpened);
        CameraMoveController.moveEnabled = !zoomZoneOpened;
    }

    private void StartZoomZoneAnimation(ZoomZone zoomZone, IEnumerator animation)
    {
        if (zoomZone.currentAnimation != null)
        {
            StopCoroutine(zoomZone.currentAnimation);
        }

        // Stored so that a later animation on the same zone, such as a close during the opening,
        // stops this one.
        zoomZone.currentAnimation = StartCoroutine(animation);
    }

    IEnumerator OpenAnimation(ZoomZone zoomZone, Vector3 targetPosition)
    {
        // The scale follows the current camera zoom. Example: orthographic size 5 against a start
        // size of 10, with defaultScale 1, gives 0.5.
        Vector3 targetScale = zoomZone.defaultScale * (CameraMoveController.instance.mainCam.orthographicSize / CameraMoveController.instance.GetStartOrtographicSize());
        // the zone takes its scale at once, so that what its children's Start sets in world space keeps its place in the zone
        zoomZone.transform.localScale = targetScale;
        float lerpValue = 0;
        while (lerpValue < animationTime)
        {
            float t = EasingFunction.EaseOutCubic(0, 1, lerpValue / animationTime);
            zoomZone.transform.position = Vector3.Lerp(zoomZone.openedFrom, targetPosition, t);
            zoomZone.SetAlpha(t);
            lerpValue += Time.deltaTime;
            yield return null;
        }

        // The loop ends before t reaches 1, so the final position and alpha are set here.
        zoomZone.transform.position = targetPosition;
        zoomZone.SetAlpha(1);
        zoomZone.currentAnimation = null;
        zoomZoneAnimationFinished.Invoke();
        // a hint on its way through nested zones shows its next step
        CheckCurrentZoomZone();
    }

    IEnumerator CloseAnimation(ZoomZone zoomZone)
    {
        // Starts from wherever the zone is, so a close during the opening shrinks from the middle
        // of its flight.
        Vector3 startPosition = zoomZone.transform.position;
        Vector3 startScale = zoomZone.transform.localScale;
        float lerpValue = 0;
        while (lerpValue < animationTime)
        {
            float t = EasingFunction.EaseOutCubic(0, 1, lerpValue / animationTime);
            zoomZone.transform.position = Vector3.Lerp(startPosition, zoomZone.openedFrom, t);
            zoomZone.transform.localScale = Vector3.Lerp(startScale, Vector3.zero, t);
            zoomZone.SetAlpha(1 - t);
            lerpValue += Time.deltaTime;
            yield return null;
        }

        zoomZone.SetAlpha(0);
        zoomZone.currentAnimation = null;
        zoomZone.Closed();
        zoomZoneAnimationFinished.Invoke();
    }

    IEnumerator InvokeAfterAnimation(UnityAction action)
    {
        yield return new WaitForSeconds(animationTime);
        action.Invoke();
    }

    #endregion

    #region Hints

    public void GoToZoomZone(string zoomZoneId)
    {
        hintZoomZoneId = zoomZoneId;
        CheckCurrentZoomZone();
    }

    // shows the next step towards the zone the hint asked for: the zone to open next, or the close button
    public void CheckCurrentZoomZone()
    {
        if (hintZoomZoneId == null)
        {
            return;
        }

        // Target reached: the hint is cleared and HintManager shows its hint again.
        if (GetOpenedZoomZoneId() == hintZoomZoneId)
        {
            hintZoomZoneId = null;
            HintManager.instance.RepeatHint();
            return;
        }

        List<string> path = GetZoomZonePath(hintZoomZoneId);
        // An empty path means the zone was not found. With a zone open, the code still goes on to
        // the close-button branch below.
        if (path.Count == 0 && !isSomethingOpened())
        {
            Debug.LogError("Zoom zone " + hintZoomZoneId + " not found");
            hintZoomZoneId = null;
            return;
        }

        // With nothing open the id is "default", which gives -1 here, but the next branch handles
        // that case first.
        int openedIndex = path.IndexOf(GetOpenedZoomZoneId());
        if (!isSomethingOpened())
        {
            HintHandController.instance.ShowHint(ConditionEvent.OpenZoomZone, new List<string> { path[0] });
        }
        else if (openedIndex >= 0)
        {
            // The last entry of the path is the target itself, and that case returned above, so
            // openedIndex + 1 is always in range.
            HintHandController.instance.ShowHint(ConditionEvent.OpenZoomZone, new List<string> { path[openedIndex + 1] });
        }
        else
        {
            // The open zone is not on the target's path, so it must be closed first.
            HintHandController.instance.ShowPointerClickOnPosition(AssetBar.instance.closeZoomZone, false, true);
        }
    }

    // the name of the object in the room to go to for this zone: the click object that opens it,
    // or, when that one is inside another zone, the one that opens that zone
    public string GetParentName(string zoomZoneId)
    {
        ZoomZoneClickObject clickObject = GetClickObject(zoomZoneId);
        if (clickObject == null)
        {
            // No click object opens this zone, so its own id stands for it.
            return zoomZoneId;
        }

        ZoomZone parentZoomZone = clickObject.GetComponentInParent<ZoomZone>(true);
        if (parentZoomZone != null)
        {
            return GetParentName(parentZoomZone.zoomZoneId);
        }

        return clickObject.GetInteractableName();
    }

    // the ids of the zones to open one after another to reach this zone, the outermost first
    private List<string> GetZoomZonePath(string zoomZoneId)
    {
        List<string> path = new List<string>();
        ZoomZone zoomZone = GetZoomZone(zoomZoneId);
        while (zoomZone != null)
        {
            // Each step goes one zone outward through the zone that holds the click object.
            // Example: B opened from inside A gives [A, B].
            path.Insert(0, zoomZone.zoomZoneId);
            ZoomZoneClickObject clickObject = GetClickObject(zoomZone.zoomZoneId);
            zoomZone = clickObject != null ? clickObject.GetComponentInParent<ZoomZone>(true) : null;
        }

        return path;
    }

    private ZoomZoneClickObject GetClickObject(string zoomZoneId)
    {
        foreach (ZoomZoneClickObject clickObject in FindObjectsOfType<ZoomZoneClickObject>(true))
        {
            if (clickObject.zoomZoneId == zoomZoneId)
            {
                return clickObject;
            }
        }

        return null;
    }

    #endregion
}
