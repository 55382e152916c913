/*
 * Draws a line through a list of point transforms and lets the player drag a needle within the
 * left, right, down and up limit transforms. SetUpLine replaces the point array and restarts a
 * coroutine that copies every point's position into the LineRenderer each frame, so moved points
 * carry the line with them. WinCheck finishes the game when every finish dot's currentIndex equals
 * its correctIndex, and restarts it when all dots are fixed but the order is wrong. RestartMg
 * rebuilds the shared list in Lines as firstDot followed by the needle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LineController : MiniGameInputController
{
    public static LineController instance;
    private LineRenderer lr;
    public Transform[] points;
    public DotObject[] pointsForFinish;
    public Transform firstDot;
    public Transform needle;
    public Transform needleCollideObject;
    private Transform selectedItem;
    public int fixedDots;

    [Header("Limits")]
    public Transform left;
    public Transform right,up,down,button;
    public BgEventSystem onDotFix;
    private Camera _camera;
    Coroutine draw;
    Camera MainCamera => _camera ?? (_camera = Camera.main);
    void Awake()
    {
        instance = this;
        lr = GetComponent<LineRenderer>();
    }

    public void SetUpLine(List<Transform> points)
    {
        // positionCount must match the array before DrawLinesCorutine writes positions by index.
        lr.positionCount = points.Count;
        this.points = points.ToArray();
        DrawLines();
    }
    

    void DrawLines()
    {
        // Stopping the previous loop keeps a single coroutine writing into the LineRenderer.
        if (draw != null)
        {
            StopCoroutine(draw);
        }

        draw = null;

        draw = StartCoroutine(DrawLinesCorutine());
    }

    IEnumerator DrawLinesCorutine()
    {
        while (true)
        {
            if (points != null)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    lr.SetPosition(i, points[i].position);
                }
            }

            yield return null;
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (needle.name == hitObject.transform.name)
        {
            selectedItem = needle;
        }

        if (button.name==hitObject.transform.name)
        {
            RestartMg();
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (selectedItem == null)
        {
            return;
        }

        // Pointer positions arrive in screen space. The needle keeps its own z and is clamped to
        // the rectangle given by the limit transforms.
        position = MainCamera.ScreenToWorldPoint(position);
        position.z = selectedItem.position.z;
        selectedItem.position = position;
        selectedItem.position = new Vector3(
            Mathf.Clamp(selectedItem.position.x,left.position.x, right.position.x),
            Mathf.Clamp(selectedItem.position.y,down.position.y, up.position.y),
            selectedItem.position.z);
    }

    public override void Released(Vector3 position, bool isClick,RaycastHit2D releasedObject)
    {
        base.Released(position, isClick,releasedObject);
        if (selectedItem == null)
        {
            return;
        }

        selectedItem = null;
    }

    void RestartMg()
    {
        // Re-enables each current point's collider before the list is replaced.
        for (int i = 0; i < points.Length; i++)
        {
           points[i].GetComponent<Collider2D>().enabled=true;
            
        }
        points = null;
        StopCoroutine(draw);
        // SetUpLine copies from this list, so afterwards the line runs only from firstDot to the
        // needle.
        Lines.instance.points.Clear();
        Lines.instance.points.Add(firstDot);
        Lines.instance.points.Add(needle);
        needle.position = firstDot.position;
        fixedDots = 0;
        selectedItem = null;
        SetUpLine(Lines.instance.points);
    }

    public void WinCheck()
    {
        int rightDots = 0;
        for (int i = 0; i < pointsForFinish.Length; i++)
        {
            if (pointsForFinish[i].currentIndex == pointsForFinish[i].correctIndex)
            {
                rightDots++;
            }
        }
        if (rightDots == pointsForFinish.Length)
        {
            
            GetComponent<LineRenderer>().enabled = false;
            needle.gameObject.SetActive(false);
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
        else
        {
            // Every dot is placed but at least one is out of order: for example, with 4 finish
            // dots, fixedDots at 4 and 3 right, the game restarts.
            if (fixedDots == pointsForFinish.Length)
            {
                RestartMg();
            }
        }
    }

    public void HintMg()
    {
        bool hint = false;
        int index = -1;
        if (points!=null)
        {
            // A length of 2 is the firstDot-and-needle list that RestartMg builds, so the hint
            // targets the first finish dot.
            if (points.Length!=2)
            {
                // Checks the entries between the first point and the last. A wrong entry restarts
                // the game and hints toward the first finish dot; RestartMg swaps in the two-entry
                // list, so the loop ends right after. If all entries are right, index holds the
                // last one checked and the hint targets pointsForFinish at that index.
                for (int i = 1; i < points.Length - 1; i++)
                {
                    if (points[i].GetComponent<DotObject>().currentIndex !=
                        points[i].GetComponent<DotObject>().correctIndex)
                    {
                        RestartMg();
                        HintManager.instance.MgSpendHint();
                        HintHandController.instance.ShowDragHint(needle.gameObject, pointsForFinish[0].gameObject);
                        hint = false;
                    }
                    else
                    {
                        hint = true;
                        index = i;
                    }
                }

                if (hint)
                {
                    
                    HintManager.instance.MgSpendHint();
                    HintHandController.instance.ShowDragHint(needle.gameObject, pointsForFinish[index].gameObject);
                }
                
            }
            else
            {
                HintManager.instance.MgSpendHint();
                HintHandController.instance.ShowDragHint(needle.gameObject, pointsForFinish[0].gameObject );
            }
        }
       
        
    }
}
