/*
 * Runs a drag-and-drop puzzle where each picture must end up on the spot with the same list index.
 * Pressed finds the hit picture by name and frees its spot, Holding drags it inside a clamped
 * rectangle, and Released snaps it to a nearby free spot or records it as unplaced. Pressed,
 * Holding and Released share selectedElement, selectedIndex and drag_offset, in that order. Each
 * drop is mirrored through BG_Pictures_08_05_va, and WinCheck ends the minigame once every picture
 * sits on its own spot.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Bg_Pictures_08_05 : MiniGameInputController
{
    public static Bg_Pictures_08_05 instance;
    
    /// <summary>
    /// Every input handler checks this flag first; WinCheck clears it when the puzzle is solved.
    /// </summary>
    public bool canPlay;
    public bool CanPlay { get => canPlay; set => canPlay = value; }
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Both structs are value types held in lists, so every change is copied out, modified and
    /// written back, as Pressed and Released do.
    /// </summary>
    [System.Serializable]
    public struct Pictures
    {
        public GameObject picture;
        /// <summary>
        /// -1 means the picture is on no spot; WinCheck treats spot i as the correct place for
        /// picture i.
        /// </summary>
        public int occupiedSpotIndex;
        public bool done;
    }

    [System.Serializable]
    public struct Spots
    {
        public GameObject spot;
        public bool occupied;
    }

    [SerializeField] List<Pictures> pictures;
    
    [Space]
    [SerializeField] List<Spots> spots;
    
    /// <summary>
    /// These four objects bound the drag area: x is clamped between left and right, y between down
    /// and up.
    /// </summary>
    [Header("Limits")]
    public GameObject up;
    public GameObject down;
    public GameObject left;
    public GameObject right;

    [HideInInspector] public GameObject selectedElement;
    [HideInInspector] public bool correctDrop;
    /// <summary>
    /// Set in Pressed and read in Released, so it must be valid while selectedElement is non-null.
    /// </summary>
    int selectedIndex;
    Vector3 drag_offset;

    Camera mainCam;
    private void Start()
    {
        mainCam = Camera.main;
    }

    public BgEventSystem onDrop,onPick,onLetGo;
    public int checkStartHint;
    public int hintCheck;

    /// <summary>
    /// Increases on every pick so the latest picked picture draws above earlier ones: the first
    /// pick gets 5, the third gets 7.
    /// </summary>
    private int orderInLayer = 5;

    public override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(CheckStartHint());
    }

    /// <summary>
    /// One second after enabling, checkStartHint becomes the parity of hintCheck: 3 gives 1, 4
    /// gives 0.
    /// </summary>
    IEnumerator CheckStartHint()
    {
        yield return new WaitForSeconds(1);
        if (hintCheck % 2 == 0)
        {
            checkStartHint = 0;
        }
        else
        {
            checkStartHint = 1;
        }
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!CanPlay)
            return;

        if(!hitObject)
            return;
        
        // The loop does not break, so if several pictures share the hit object's name, the last
        // one becomes selected.
        for (int i = 0; i < pictures.Count; i++)
        {
            if (pictures[i].picture.transform.name == hitObject.transform.name)
            {
                HintHandController.instance.StopHint();
                pictures[i].picture.GetComponent<SpriteRenderer>().sortingOrder = orderInLayer;
                orderInLayer++;
                
                onPick.InvokeEvents();
                // The picture's old spot is freed right away so another picture can take it;
                // occupiedSpotIndex is only rewritten on release.
                if (pictures[i].occupiedSpotIndex != -1)
                {
                    Spots spot = spots[pictures[i].occupiedSpotIndex];
                    spot.occupied = false;
                    spots[pictures[i].occupiedSpotIndex] = spot;
                }

                selectedElement = pictures[i].picture;
                selectedIndex = i;
                // Keeps the grab point under the pointer: a picture at (2,1) grabbed at world
                // (1.5,1) gets offset (0.5,0).
                drag_offset = pictures[i].picture.transform.position - mainCam.ScreenToWorldPoint(position);
            }
        }
    }
    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        
        if (!CanPlay || selectedElement == null)
            return;
        
        selectedElement.transform.position = mainCam.ScreenToWorldPoint(position) + drag_offset;

        // Clamps each axis to the limit objects, e.g. x = 7 with left at -5 and right at 5 becomes
        // 5; z is kept.
        selectedElement.transform.position = new Vector3(Mathf.Clamp(selectedElement.transform.position.x, left.transform.position.x, right.transform.position.x),
            Mathf.Clamp(selectedElement.transform.position.y, down.transform.position.y, up.transform.position.y),
            selectedElement.transform.position.z);
    }
    
    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!CanPlay || selectedElement == null)
            return;
        
        for (int i = 0; i < spots.Count; i++)
        {
            // Snapping needs a distance under 0.3 units. Spots are tried in list order and
            // occupied ones are skipped, so the first free spot in range wins.
            if (Vector3.Distance(selectedElement.transform.position, spots[i].spot.transform.position) < 0.3f)
            {
                if(spots[i].occupied)
                    continue;
                
                Spots spot = spots[i];
                spot.occupied = true;
                spots[i] = spot;
                
                selectedElement.transform.DOMove(spots[i].spot.transform.position,0.3f);
                
                Pictures picture = pictures[selectedIndex];
                picture.occupiedSpotIndex = i;
                pictures[selectedIndex] = picture;
                // Placed pictures drop to order -1 so any picture being dragged draws over them.
                pictures[selectedIndex].picture.GetComponent<SpriteRenderer>().sortingOrder = -1;

                BG_Pictures_08_05_va.instance.SetPictureVa(selectedIndex,i);
                
                onDrop.InvokeEvents();

                // WinCheck runs before selectedElement is cleared, and the loop returns so the
                // fallback below is skipped.
                WinCheck();
                
                selectedElement = null;
                return;
            }
        }

        // No free spot was in range. The mirror goes back to its start position and the picture is
        // marked unplaced, while the dragged object itself stays where it was released.
        onLetGo.InvokeEvents();
        BG_Pictures_08_05_va.instance.SetPictureVa(selectedIndex,-1);
        Pictures letGoPicture = pictures[selectedIndex];
        letGoPicture.occupiedSpotIndex = -1;
        pictures[selectedIndex] = letGoPicture;

        selectedElement = null;
    }

    private void WinCheck()
    {
        // With three pictures, each at its own index (0→0, 1→1, 2→2), correct reaches 3 and the
        // minigame ends.
        int correct = 0;
        for (int i = 0; i < pictures.Count; i++)
        {
            if (pictures[i].occupiedSpotIndex == i)
            {
                correct++;
            }
        }
        
        if (correct == pictures.Count)
        {
            canPlay = false;
            MinigameController.instance.SetEndFinish
                (GetComponent<MinigameObject>());
        }
    }
    
    public void SetHintCheckToZero()
    {
        hintCheck = 0;
    }
    
    /// <summary>
    /// Hints only the first picture not on its own spot, spending one hint and pointing from it to
    /// spots[i]. This needs at least as many spots as pictures.
    /// </summary>
    public void HintPictures()
    {
        for (int i = 0; i < pictures.Count; i++)
        {
            if (pictures[i].occupiedSpotIndex != i)
            {
                HintManager.instance.MgSpendHint();
                HintHandController.instance.ShowDragHint(pictures[i].picture, spots[i].spot);
                break;
            }
        }
    }
}
