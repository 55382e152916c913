/*
 * Swap puzzle. At Start each part's local position is saved as its solved position, and the
 * positions are shuffled among the parts. Parts then trade places either by clicking two in turn
 * or by dragging one onto another. Both paths animate through GoToLocalPosition, which keeps input
 * blocked while moving and schedules CheckFinish one second after it ends. The puzzle finishes
 * when every part is back at the position saved for its index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleSwitchPlacesController : MiniGameInputController
{
    public List<Transform> allParts;
    public bool enableInteraction = false;

    [Header("Controls settings")]
    public bool switchPlacesOnClick;
    public bool switchPlacesOnDrag;

    /// <summary>
    /// Indexed like allParts: CheckFinish compares entry i with part i.
    /// </summary>
    public List<Vector3> finalLocalPositions;

    Transform pressed;
    Camera mainCam;


    Vector3 pressedLocalPosition;
    Transform selected;

    public float distanceFromOtherPosition;

    private Vector3 inputPressedPosition;
    private float deltaTime;
    private float deltaPosition = 5;

    void Start()
    {
        mainCam = Camera.main;

        finalLocalPositions = new List<Vector3>();

        foreach (var item in allParts)
        {
            finalLocalPositions.Add(item.localPosition);
        }
        List<Vector3> allShuffledPositions = ShufflePositions();
        for (int i = 0; i < allParts.Count; i++)
        {
            allParts[i].localPosition = allShuffledPositions[i];
        }
        enableInteraction = true;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        // The press records the part, its starting local position and the pointer position.
        // Release uses them to return or swap the part, and IsDragging uses them to measure time
        // and distance.
        if (enableInteraction && allParts.Contains(hitObject.transform) == true)
        {
            pressed = hitObject.transform;
            pressedLocalPosition = hitObject.transform.localPosition;
            deltaTime = 0;
            inputPressedPosition = position;
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        deltaTime += Time.deltaTime;
        if (enableInteraction && pressed != null && IsDragging(position) && switchPlacesOnDrag == true)
        {
            // Dragging cancels any click selection, shrinking the selected part back by the 0.2 it
            // gained.
            if (selected != null)
            {
                selected.transform.localScale -= new Vector3(0.2f, 0.2f, 0);
                selected = null;
            }

            // Input positions are in screen space. The part keeps its own z, so the conversion
            // does not change its depth.
            position = mainCam.ScreenToWorldPoint(position);
            position.z = pressed.position.z;
            pressed.position = position;
        }
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (enableInteraction && pressed != null)
        {
            // A click swaps only in click mode. Otherwise release goes to the drop check whenever
            // drag mode is on, including a click with switchPlacesOnClick off.
            if (isClick == true && switchPlacesOnClick == true)
            {
                PartClicked();
            }
            else if (switchPlacesOnDrag == true)
            {
                CheckClosestPosition();
            }
            pressed = null;
        }

    }
    public void PartClicked()
    {
        // The first click marks a part by enlarging it. The second click enlarges the other part,
        // swaps the two and clears the selection.
        if (selected == null)
        {
            selected = pressed;
            selected.transform.localScale += new Vector3(0.2f, 0.2f, 0);
        }
        else
        {
            enableInteraction = false;

            var newSelected = pressed;
            pressed = null;
            newSelected.transform.localScale += new Vector3(0.2f, 0.2f, 0);


            // Both target positions are Vector3 values read now, before either coroutine moves
            // anything, so each part heads to the other's original spot.
            StartCoroutine(GoToLocalPosition(selected, newSelected.localPosition));
            StartCoroutine(GoToLocalPosition(newSelected, selected.localPosition));
            selected = null;
        }




    }

    IEnumerator GoToLocalPosition(Transform part, Vector3 localPosition)
    {
        // After a 0.1 s pause the part moves 0.15 local units per frame. A part enlarged by 0.2
        // then needs two frames of scaling to return to 1. MoveTowards lands exactly on its
        // target, so both loops end.
        yield return new WaitForSeconds(0.1f);
        while (part.localPosition != localPosition)
        {
            part.localPosition = Vector3.MoveTowards(part.localPosition, localPosition, 0.15f);
            yield return null;
        }

        while (part.localScale != Vector3.one)
        {
            part.localScale = Vector3.MoveTowards(part.localScale, Vector3.one, 0.15f);
            yield return null;
        }

        // Each moving part runs its own coroutine, and CancelInvoke drops any pending check. A
        // swap of two parts therefore leads to one CheckFinish, one second after the later part
        // arrives.
        enableInteraction = true;
        CancelInvoke();
        Invoke("CheckFinish", 1f);
        yield return null;
    }

    void CheckFinish()
    {
        for (int i = 0; i < allParts.Count; i++)
        {
            // Unity's Vector3 inequality tolerates tiny differences, so positions reached by
            // MoveTowards compare as equal to the saved ones.
            if (finalLocalPositions[i] != allParts[i].localPosition)
            {
                Debug.Log("NOT FINISHED");
                return;
            }
        }
        Debug.Log("FINISHED");
        MinigameController.instance.Finish();
    }

    void CheckClosestPosition()
    {
        // The very large start value lets any part within distanceFromOtherPosition win. Example:
        // with a limit of 1, parts at world distances 0.7 and 0.4 make the 0.4 part the target,
        // and a part at 1.2 is ignored.
        float closest = 100000000000000;
        Transform closestPart = null;
        for (int i = 0; i < allParts.Count; i++)
        {
            float currDistance = Vector3.Distance(pressed.position, allParts[i].position);
            if (currDistance < distanceFromOtherPosition && closest > currDistance && allParts[i] != pressed)
            {
                closest = currDistance;
                closestPart = allParts[i];
            }
        }

        // A swap sends the dragged part to the target's local position and the target to where the
        // drag started. With no part in range, the dragged part returns home.
        if (closestPart != null)
        {
            enableInteraction = false;

            StartCoroutine(GoToLocalPosition(pressed, closestPart.localPosition));
            StartCoroutine(GoToLocalPosition(closestPart, pressedLocalPosition));

        }
        else
        {
            enableInteraction = false;

            StartCoroutine(GoToLocalPosition(pressed, pressedLocalPosition));

        }

    }

    private bool IsDragging(Vector3 position)
    {
        // Dragging starts after holding for more than 0.15 s or moving more than deltaPosition (5)
        // screen units from the press point.
        return (deltaTime > 0.15f || Vector3.Distance(position, inputPressedPosition) > deltaPosition);
    }


    private List<Vector3> ShufflePositions()
    {
        // Fisher–Yates shuffle on a copy, so finalLocalPositions keeps the solved order.
        System.Random r = new System.Random();
        int n = finalLocalPositions.Count;
        Vector3[] values = finalLocalPositions.ToArray();
        while (n > 1)
        {
            n--;
            int k = r.Next(n + 1);
            Vector3 value = values[k];
            values[k] = values[n];
            values[n] = value;
        }

        return new List<Vector3>(values);
    }
}
