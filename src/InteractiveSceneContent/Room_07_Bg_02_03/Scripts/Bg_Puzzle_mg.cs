/*
 * A drag-and-rotate jigsaw. Pressing a piece that isn't placed yet selects it, brings it to the
 * front and stores the grab offset. Holding moves the piece inside the box set by the four limit
 * objects. On release, a short press turns the piece by 90 degrees; a longer drag tests whether
 * the piece can snap to its spot. A piece snaps only when it lies within 0.4 units of its spot and
 * its quarter-turn count matches the expected one. Once every piece is Done, onFinish fires and
 * the minigame is reported finished.
 */
using DG.Tweening;
using EP.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_Puzzle_mg : MiniGameInputController
{
    public static Bg_Puzzle_mg instance;

    /// <summary>
    /// Pressed, Holding and Released all return early while this is false, and it starts false.
    /// </summary>
    public bool canPlay = false;

    public bool CanPlay { get => canPlay; set => canPlay = value; }


    [Serializable]
    public class Elements
    {
        public GameObject element;
        public GameObject spot;

        /// <summary>
        /// Set only when the piece snaps. Done pieces can't be selected again in Pressed, and
        /// WinCheck counts them.
        /// </summary>
        public bool Done { get; set; }

        /// <summary>
        /// Counts quarter-turns modulo 4 and goes up by one per tap. For example, starting at 0,
        /// three taps give 3 and a fourth tap wraps back to 0. A piece snaps only when this equals
        /// correctRotationId.
        /// </summary>
        public int RotationId { get; set; }

        public int correctRotationId;
    }

    [SerializeField] List<Elements> elements;

    [Space]
    [Header("Limits")]
    public GameObject up;
    public GameObject down;
    public GameObject left;
    public GameObject right;

    [HideInInspector] public GameObject selectedElement;

    [HideInInspector] public bool correctDrop;

    int selectedIndex;
    Vector3 drag_offset = Vector3.zero;

    Camera mainCam;


    public BgEventSystem onFinish;
    public BgEventSystem OnElementStartMove;
    public BgEventSystem onElementStopMove;
    public BgEventSystem dropOnCorrectPosition;
    public BgEventSystem onRottate;

    /// <summary>
    /// Sorting counter that starts at 4 and rises on every pick, so the piece picked most recently
    /// draws above the others. Its first child is drawn one order lower.
    /// </summary>
    int orderInLayer = 4;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        mainCam = Camera.main;
    }

    Vector3 pressedPosition;

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);

        if (!CanPlay)
        {
            return;
        }

        if (!hitObject)
        {
            return;
        }

        for (int i = 0; i < elements.Count; i++)
        {
            // Pieces are matched by name, so names must be distinct. The loop doesn't break, so if
            // names repeat, the last match wins.
            if (elements[i].element.transform.name == hitObject.transform.name && elements[i].Done == false)
            {
                Debug.Log("<color=yellow> Vector pressed </color>" + position);

                pressedPosition = position;

                HintHandController.instance.StopHint();


                elements[i].element.GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;

                elements[i].element.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = orderInLayer-1;

                orderInLayer++;

                OnElementStartMove.InvokeEvents();

                selectedElement = elements[i].element;



                selectedIndex = i;

                // The offset keeps the grab point under the pointer, so the piece doesn't jump to
                // centre itself on the pointer.
                drag_offset = elements[i].element.transform.position - mainCam.ScreenToWorldPoint(position);
            }
        }


    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);

        if (!canPlay)
        {
            return;
        }

        if (selectedElement == null)
        {
            return;
        }


        selectedElement.transform.position = mainCam.ScreenToWorldPoint(position) + drag_offset;

        // Clamping runs after every move, so the piece can't leave the limit box even with a fast
        // drag.
        selectedElement.transform.position = new Vector3(Mathf.Clamp(selectedElement.transform.position.x, left.transform.position.x, right.transform.position.x), Mathf.Clamp(selectedElement.transform.position.y, down.transform.position.y, up.transform.position.y), selectedElement.transform.position.z);
    }

    [HideInInspector] public int winCheck;

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (!canPlay)
        {
            return;
        }

        if (selectedElement == null)
        {
            return;
        }

        // Separates a tap from a drag by comparing the raw press and release positions. Movement
        // under 0.5 counts as a tap and starts a rotation.
        if (Vector3.Distance(pressedPosition,position)<.5)
        {
            StartCoroutine(RotatePuzzle(selectedIndex));
        }


        onElementStopMove.InvokeEvents();


        // A drag places the piece only if it ends within 0.4 units of its spot with the right
        // rotation. Otherwise the piece stays where it was dropped.
        if (Vector3.Distance(pressedPosition,position) >= .5 && Vector3.Distance(selectedElement.transform.position, elements[selectedIndex].spot.transform.position) < .4f)
        {
            if (elements[selectedIndex].correctRotationId == elements[selectedIndex].RotationId)
            {
                dropOnCorrectPosition.InvokeEvents();

                selectedElement.transform.DOMove(elements[selectedIndex].spot.transform.position, .3f);

                // Turning off the collider stops the piece from being picked again. Sorting order
                // 0 puts it behind pieces still being moved, and its first child is hidden.
                elements[selectedIndex].element.GetComponent<Collider2D>().enabled = false;

                elements[selectedIndex].element.GetComponent<SpriteRenderer>().sortingOrder = 0;

                elements[selectedIndex].element.transform.GetChild(0).gameObject.SetActive(false);

                elements[selectedIndex].Done = true;
            }
            

        }
        
        // Clearing the selection stops Holding from moving the piece any further.
        selectedElement = null;

        WinCheck();

    }

    /// <summary>
    /// Rotates the piece by 90 degrees over 0.4 s. RotationId is updated before the animation, and
    /// the collider is off while it plays so presses can't catch the piece mid-turn. Afterwards it
    /// runs the same snap test as Released, so a piece already sitting on its spot snaps as soon as
    /// it is turned to the right angle.
    /// </summary>
    IEnumerator RotatePuzzle(int index)
    {

        onRottate.InvokeEvents();

        float duration = .4f; // seconds
        float elapsed = 0;

        Vector3 startEuler = elements[index].element.transform.eulerAngles;
        Vector3 endEuler = new Vector3(startEuler.x, startEuler.y, startEuler.z + 90);

        elements[index].RotationId = (elements[index].RotationId + 1) % 4;

        elements[index].element.GetComponent<Collider2D>().enabled = false;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // On the last frame elapsed/duration can go above 1, but Vector3.Lerp clamps t to the
            // range 0 to 1, so the turn ends exactly at +90.
            elements[index].element.transform.eulerAngles = Vector3.Lerp(startEuler, endEuler, elapsed / duration);

            yield return null;
        }

        if (Vector3.Distance(elements[index].element.transform.position, elements[index].spot.transform.position) < .4f)
        {
            if (elements[index].correctRotationId == elements[index].RotationId)
            {
                dropOnCorrectPosition.InvokeEvents();

                elements[index].element.transform.DOMove(elements[index].spot.transform.position, .3f);

                elements[index].element.GetComponent<Collider2D>().enabled = false;

                elements[index].element.GetComponent<SpriteRenderer>().sortingOrder = 0;

                elements[index].element.transform.GetChild(0).gameObject.SetActive(false);

                elements[index].Done = true;
            }


        }


        // The collider is turned back on here whether or not the piece snapped.
        elements[index].element.GetComponent<Collider2D>().enabled = true;

        WinCheck();
    }

    /// <summary>
    /// Counts Done pieces and finishes when all are placed. It runs after every release and every
    /// rotation. With an empty list the count is 0 == 0, so it finishes at once.
    /// </summary>
    void WinCheck()
    {
        int doneCount = 0;


        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].Done)
            {
                doneCount++;
            }
        }

        if (doneCount==elements.Count)
        {
            onFinish.InvokeEvents();

            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }


    /// <summary>
    /// Spends a hint, then shows a drag hint from the first unplaced piece to its spot. If all
    /// pieces are placed, the hint is still spent but nothing is shown.
    /// </summary>
    public void HintPuzzleMg()
    {
        HintManager.instance.MgSpendHint();
        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].Done==false)
            {
                HintHandController.instance.ShowDragHint(elements[i].element, elements[i].spot);

                return;
            }
        }
    }


}
