/*
 * Lets the player drag a set of boxes around inside a rectangle bounded by four marker objects,
 * and tracks which boxes still have to be moved. Pressed picks the box that was hit by name and
 * clears its mustMove flag. Holding makes that box follow the pointer, clamped to the rectangle.
 * Released moves the box to the front of the list, rewrites depth and sorting order from list
 * position, slides it down to the lower limit and checks for a win. Once no box has mustMove set,
 * the finish event fires and the minigame controller is told.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BG_Boxes_Move : MiniGameInputController
{
    public bool CanPlay { get => canPlay; set => canPlay = value; }
    public bool canPlay;
    /// <summary>
    /// mustMove marks a box the player still has to touch; Pressed clears it, and WinCheck only
    /// fires when no box has it set.
    /// </summary>
    [System.Serializable]
    public struct Box
    {
        public GameObject box;
        public bool mustMove;
    }

    [Header("Limits")]
    public GameObject up;
    public GameObject down;
    public GameObject left;
    public GameObject right;
    [Space]
    [SerializeField]
    private List<Box> boxes;

    [Space]
    [Header("Hint End Position")]
    public GameObject hintObject;
    [Space]
    public BgEvent finish;

    /// <summary>
    /// selectedBox is set only between a press on a box and its release; drag_offset keeps the grab
    /// point so the box does not jump to sit under the pointer.
    /// </summary>
    private GameObject selectedBox;
    private int selectedIndex;
    private Vector3 drag_offset;

    private Camera mainCam;
    /// <summary>
    /// Next sorting order for a pressed box; it starts at 16 and rises by one per press, so the box
    /// grabbed most recently draws above the others.
    /// </summary>
    private int orderInLayer;

    void Start()
    {
        for (int i = 0; i < boxes.Count; i++)
        {
            // Puts higher sorting orders nearer the camera: order 5 gives z = -0.5.
            boxes[i].box.transform.position = new Vector3(boxes[i].box.transform.position.x, boxes[i].box.transform.position.y,-boxes[i].box.GetComponent<SpriteRenderer>().sortingOrder*0.1f);     
        }
        mainCam = Camera.main;
        orderInLayer = 16;
    }
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if ((CanPlay == false) || (hitObject == false))
            return;

        for (int i = 0; i < boxes.Count; i++)
        {
            // Matching is by name and the loop does not stop early, so if several boxes share the
            // hit name, the last one is selected.
            if (boxes[i].box.transform.name == hitObject.transform.name)
            {
                HintHandController.instance.StopHint();
                selectedBox = this.boxes[i].box;
                this.selectedIndex = i;
                selectedBox.GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;
                orderInLayer++;
                drag_offset = boxes[i].box.transform.position - mainCam.ScreenToWorldPoint(position);

                // Box is a struct, so the flag is changed on a copy and that copy is written back
                // into the list.
                if (boxes[i].mustMove == true)
                {
                    Box temp = boxes[i];
                    temp.mustMove = false;
                    boxes[i] = temp;
                }
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (canPlay == false)
            return;

        if (selectedBox == null)
            return;

        selectedBox.transform.position = mainCam.ScreenToWorldPoint(position) + drag_offset;
        // Keeps x between the left and right markers and y between the down and up markers; depth
        // stays as it was.
        selectedBox.transform.position = new Vector3(Mathf.Clamp(selectedBox.transform.position.x, left.transform.position.x, right.transform.position.x), Mathf.Clamp(selectedBox.transform.position.y, down.transform.position.y, up.transform.position.y), selectedBox.transform.position.z);
    }
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (canPlay == false)
            return;

        if (selectedBox == null)
            return;

        selectedBox = null;

        SortBoxes();

        WinCheck();

    }

    private void SortBoxes()
    {
        // Moves the released box to index 0. Example: with three boxes and the last one released,
        // it gets z -1.5 and order 15, and the others get z -1.4 and -1.3 with orders 14 and 13.
        Box temp = boxes[selectedIndex];
        boxes.Remove(temp);
        boxes.Insert(0, temp);

        for (int i = 0; i < boxes.Count; i++)
        {
            boxes[i].box.transform.position = new Vector3(boxes[i].box.transform.position.x, boxes[i].box.transform.position.y, -1.5f + i * 0.1f);
            boxes[i].box.GetComponent<SpriteRenderer>().sortingOrder = 16 - (i + 1);
        }

        // The front box, which is the one just released, then slides over one second to the y of
        // the lower limit.
        boxes[0].box.transform.DOMoveY(down.transform.position.y, 1f);
    }
    /// <summary>
    /// Turns off the front box's collider for one second, then turns it back on.
    /// </summary>
    private IEnumerator DisableBoxCollider()
    {
        boxes[0].box.GetComponent<Collider2D>().enabled = false;
        yield return new WaitForSeconds(1f);
        boxes[0].box.GetComponent<Collider2D>().enabled = true;
    }

    private void WinCheck()
    {
        int numberOfMustMoveBoxes = 0;
        for (int i = 0; i < boxes.Count; i++)
        {
            if (boxes[i].mustMove == true)
            {
                numberOfMustMoveBoxes++;
            }
        }

        // Zero means every box has been pressed at least once; where the boxes were dropped is not
        // checked.
        if (numberOfMustMoveBoxes == 0)
        {
            finish.Invoke();

            if (this.GetComponent<MinigameObject>())
            {
                MinigameController.instance.SetEndFinish(this.GetComponent<MinigameObject>());
            }
        }
    }
    public void HintBoxes()
    {
        StartCoroutine(HintCorutine());
    }

    /// <summary>
    /// Spends one hint and shows a drag from the first child of the first box still to be moved
    /// toward hintObject; if every box has been moved, no hint is spent.
    /// </summary>
    private IEnumerator HintCorutine()
    {
        for (int i = 0; i < boxes.Count; i++)
        {
            if (boxes[i].mustMove)
            {
                HintManager.instance.MgSpendHint();
                var childGO = boxes[i].box.transform.GetChild(0).gameObject;
                HintHandController.instance.ShowDragHint(childGO, hintObject);
                break;
            }
        }
        
        yield return new WaitForSeconds(1);
    }
}
