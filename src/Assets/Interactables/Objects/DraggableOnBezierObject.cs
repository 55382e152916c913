/*
 * Constrains a dragged object to a cubic Bezier curve. GenerateLine samples the curve into
 * precision + 1 points, offset from a helper object left at the object's first position. It can
 * draw them with a LineRenderer and snaps the object to the first point. While a drag is active,
 * Update moves the object each frame to the sample nearest the mouse, by full 2D distance or by x
 * or y alone. Objects in a zoom zone skip Start and build their curve after the zoom animation
 * ends or on RefreshBezier.
 */
using System.Collections.Generic;
using UnityEngine;

using Interfaces.Interactable;
using UnityEngine.UI;

public class DraggableOnBezierObject : InteractableObject
{
    /// <summary>
    /// The four control points are offsets added to the helper object's world position, not
    /// absolute positions.
    /// </summary>
    [HideInInspector]
    public Vector3 startPoint = new Vector3(-0f, 0f, 0f);
    [HideInInspector]
    public Vector3 endPoint = new Vector3(-2f, 2f, 0f);
    [HideInInspector]
    public Vector3 startTangent = Vector3.zero;
    [HideInInspector]
    public Vector3 endTangent = Vector3.zero;

    /// <summary>
    /// Number of curve segments; 100 gives 101 sample points at t = 0, 0.01, …, 1.
    /// </summary>
    public int precision = 100;
    Vector3 mouseStartPosition;
    Vector3 objectStartPosition;

    List<Vector3> linePoints;

    LineRenderer _lr;

    public bool drawLine;

    private Vector3 startPosition;

    /// <summary>
    /// Created once with the same parent and position as the object, and reused afterwards, so
    /// regenerated curves stay anchored where the first one was built even after the object has
    /// moved.
    /// </summary>
    private GameObject startingPointObject;

    public BezierFollowType bezierFollowType;

    /// <summary>
    /// When set, the object keeps its position instead of snapping to the curve's start.
    /// </summary>
    public bool dontMoveOnStart;

    public enum BezierFollowType
    {
        Unrestricted,
        PinToX,
        PinToY
    }

    /// <summary>
    /// Editor defaults: a curve one unit long in +x, with tangents at the quarter and three-quarter
    /// marks.
    /// </summary>
    void Reset()
    {
        startPoint = this.transform.position;
        endPoint = startPoint + new Vector3(1f, 0f, 0f);
        startTangent = startPoint + new Vector3(0.25f, 0f, 0f);
        endTangent = startPoint + new Vector3(0.75f, 0f, 0f);
    }

    public bool isInZoomZone = false;
    /// <summary>
    /// ZoomZoneController.instance must already exist when this object is enabled.
    /// </summary>
    void OnEnable()
    {
        ZoomZoneController.instance.zoomZoneAnimationFinished.AddListener(ZoomZoneAnimationFinished);
    }
    void OnDisable()
    {
        ZoomZoneController.instance.zoomZoneAnimationFinished.RemoveListener(ZoomZoneAnimationFinished);
    }

    void ZoomZoneAnimationFinished()
    {
        if (!isInZoomZone)
        {
            return;
        }

        GenerateLine();
    }
    public void RefreshBezier()
    {
        if (!isInZoomZone)
        {
            return;
        }

        GenerateLine();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (isInZoomZone)
        {
            return;
        }

        GenerateLine();
    }

    void GenerateLine()
    {
        if (drawLine)
        {
            // The LineRenderer is added only once; later calls reuse it and resize it to the new
            // point count.
            if (_lr == null)
            {
                _lr = this.gameObject.AddComponent<LineRenderer>();
            }
            _lr.startWidth = 0.1f;
            _lr.endWidth = 0.1f;

            _lr.positionCount = precision + 1;
        }
        
        startPosition = this.transform.localPosition;
        if (startingPointObject == null)
        {
            startingPointObject = new GameObject();
            startingPointObject.transform.parent = this.transform.parent;
            startingPointObject.transform.position = this.transform.position;
        }


        linePoints = new List<Vector3>();
        for (int i = 0; i <= precision; i++)
        {
            // With precision 4, i = 1 gives t = 0.25.
            var t = (float)i / (float)precision;
            var pos = CalculatePosition(t, startingPointObject.transform.position + startPoint, startingPointObject.transform.position + startTangent, startingPointObject.transform.position + endTangent, startingPointObject.transform.position + endPoint);

            linePoints.Add(pos);

            if (drawLine)
            {
                _lr.SetPosition(i, pos);
            }
        }

        if (!dontMoveOnStart)
        {
            this.transform.position = new Vector3(linePoints[0].x, linePoints[0].y, this.transform.position.z);
        }
        

    }

    /// <summary>
    /// Records where the drag began so ReturnToStartPosition can undo it, then lets Update start
    /// following the mouse.
    /// </summary>
    public override void MouseDown(Vector3 mousePosition)
    {
        objectStartPosition = this.transform.position;
        dragStarted = true;
    }

    bool dragStarted;

    public override void MouseUp(Vector3 mousePosition, bool isClick)
    {
        base.MouseUp(mousePosition,isClick);
        dragStarted = false;
    }


    private void Update()
    {
        if (dragStarted)
        {
            switch (bezierFollowType)
            {
                case BezierFollowType.Unrestricted:
                    Unrestricted();
                    break;
                case BezierFollowType.PinToX:
                    PinToX();
                    break;
                case BezierFollowType.PinToY:
                    PinToY();
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// Projects the mouse onto each segment between neighbouring samples and keeps the nearest
    /// projection, so the object slides smoothly between samples.
    /// </summary>
    void Unrestricted()
    {
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 closestPoint = Vector2.zero;
        float nearest = float.MaxValue;
        for (int i = 0; i < linePoints.Count - 1; i++)
        {
            Vector2 a = linePoints[i];
            Vector2 b = linePoints[i + 1];
            Vector2 tgtPoint = GetClosestPoint(a, b, point);
            float dist = Vector2.Distance(tgtPoint, point);
            if (dist < nearest)
            {
                nearest = dist;
                closestPoint = tgtPoint;

            }
        }

        this.transform.position = new Vector3(closestPoint.x, closestPoint.y, this.transform.position.z);
    }

    /// <summary>
    /// Compares only the x distance to each sample, without projecting, so the object jumps from
    /// sample to sample. The loop bound leaves out the last sample.
    /// </summary>
    void PinToX()
    {
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 closestPoint = Vector2.zero;
        float nearest = float.MaxValue;
        for (int i = 0; i < linePoints.Count - 1; i++)
        {
            float d = Mathf.Abs(point.x - linePoints[i].x);
            if (d < nearest)
            {
                nearest = d;
                closestPoint = linePoints[i];
            }
        }

        this.transform.position = new Vector3(closestPoint.x, closestPoint.y, this.transform.position.z);
    }

    /// <summary>
    /// Same as PinToX but matches on y.
    /// </summary>
    void PinToY()
    {
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 closestPoint = Vector2.zero;
        float nearest = float.MaxValue;
        for (int i = 0; i < linePoints.Count - 1; i++)
        {
            float d = Mathf.Abs(point.y - linePoints[i].y);

            if (d < nearest)
            {
                nearest = d;
                closestPoint = linePoints[i];
            }
        }

        this.transform.position = new Vector3(closestPoint.x, closestPoint.y, this.transform.position.z);
    }

    /// <summary>
    /// Projects p3 onto segment p1–p2, clamped to its ends. Example: p1 (0,0), p2 (2,0), p3 (3,1)
    /// gives dot 3, fraction 3/2 = 1.5, clamped to 1, so the result is (2,0).
    /// </summary>
    Vector2 GetClosestPoint(Vector2 p1, Vector2 p2, Vector2 p3)
    {
        Vector2 v1 = p3 - p1;
        Vector2 v2 = p2 - p1;
        float fraction = Mathf.Clamp01(Vector2.Dot(v1, v2.normalized) / v2.magnitude);

        return p1 + (v2 * fraction);
    }

    public override void MouseDrag(Vector3 mousePosition)
    {
        base.MouseDrag(mousePosition);
    }

    /// <summary>
    /// Cubic Bernstein form. At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125, which sum to
    /// 1.
    /// </summary>
    Vector3 CalculatePosition(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        var u = 1.0f - t;
        var tt = t * t;
        var uu = u * u;
        var uuu = uu * u;
        var ttt = tt * t;

        return uuu * p0 + (3f * uu * t * p1) + (3f * u * tt * p2) + ttt * p3;
    }

    /// <summary>
    /// Restores the position recorded by the most recent MouseDown.
    /// </summary>
    public void ReturnToStartPosition()
    {
        this.transform.position = objectStartPosition;
    }
}
