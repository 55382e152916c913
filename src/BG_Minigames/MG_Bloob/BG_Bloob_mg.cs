/*
 * Drag-and-drop minigame in which pins go onto blobs of the same type; each correct drop hides the
 * pin and pokes that blob's next eye, and a blob with all eyes poked plays its die animation and
 * counts as done. Pressed selects a pin by name and stores the grab offset, Holding moves it
 * clamped to the four limit objects, and Released either pokes or returns the pin. BG_Bloob
 * triggers write correctDrop while the pin moves. Once every blob is done, dragging stops and
 * completion is reported.
 */
using EP.Utils;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class BG_Bloob_mg : MiniGameInputController
{
    public static BG_Bloob_mg instance;

    public bool canPlay;

    [System.Serializable]
    public struct Bloobs
    {
        public SkeletonAnimation bloob;
        public Collider2D bloobCollider;
        public SkeletonAnimation[] eyes;
        [HideInInspector] public int eyesPoked;
        public Bloob bloobType;
        public bool done;
        public GameObject hintObject;

    }

    public enum Bloob
    {
        slime, green, blue
    }
    [SerializeField] List<Bloobs> bloobs;

    [Space]
    [Header("Limits")]
    public GameObject up;
    public GameObject down;
    public GameObject left;
    public GameObject right;

    [Space]
    [SerializeField] List<Pin> pins;

    [Space]
    public BgEvent finish;

    /// <summary>
    /// Set while dragging and cleared on release; BG_Bloob triggers match colliders against its
    /// name.
    /// </summary>
    [HideInInspector] public GameObject selectedPin;
    [HideInInspector] public Bloob selectedBloobType;

    int selectedIndex;

    Vector3 drag_offset;

    /// <summary>
    /// Written by BG_Bloob triggers during the drag and read on release.
    /// </summary>
    [HideInInspector] public bool correctDrop;

    Camera mainCam;

    public BgEventSystem OnPinStartMove;
    public BgEventSystem dropOnSlime;
    public BgEventSystem dropOnGreen;
    public BgEventSystem dropOnBlue;

    public bool CanPlay
    {
        get { return canPlay; }
        set { canPlay = value; }
    }

    void Start()
    {
        // The List indexer returns a copy of the Pin struct, so each copy is changed and written
        // back.
        for (int i = 0; i < pins.Count; i++)
        {
            Pin pin = pins[i];
            pin.startPosition = pins[i].pin.transform.localPosition;
            pins[i] = pin;
        }

        mainCam = Camera.main;
    }

    void Awake()
    {
        // Set in Awake so BG_Bloob triggers and other scripts can use it from Start on.
        instance = this;
    }

    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!CanPlay || !hitObject)
        {
            return;
        }
        HintHandController.instance.StopHint();
        for (int i = 0; i < pins.Count; i++)
        {
            // No break: if several pins share the hit name, the last one is selected.
            if (pins[i].pin.transform.name == hitObject.transform.name)
            {
                OnPinStartMove.InvokeEvents();
                selectedPin = pins[i].pin;
                selectedIndex = i;
                selectedBloobType = pins[i].bloobType;
                // Offset between pin and pointer in world space, so the pin keeps its grab point
                // instead of snapping its centre to the finger.
                drag_offset = pins[i].pin.transform.position - mainCam.ScreenToWorldPoint(position);
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!canPlay || selectedPin == null)
        {
            return;
        }

        selectedPin.transform.position = mainCam.ScreenToWorldPoint(position) + drag_offset;

        // Keeps the pin inside the rectangle spanned by the x of left/right and the y of down/up.
        selectedPin.transform.position = new Vector3(Mathf.Clamp(selectedPin.transform.position.x, left.transform.position.x, right.transform.position.x),
            Mathf.Clamp(selectedPin.transform.position.y, down.transform.position.y, up.transform.position.y),
            selectedPin.transform.position.z);
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!canPlay || selectedPin == null)
        {
            return;
        }
        // correctDrop reflects the released pin's last trigger enter or exit.
        if (correctDrop)
        {
            PokedEye();
        }
        else
        {
            ReturnOnPosition();
        }
        selectedPin = null;
        WinCheck();

    }

    void PokedEye()
    {
        selectedPin.gameObject.SetActive(false);
        BG_Bloob_VA.instance.PinTurnOffVa(selectedIndex);
        for (int i = 0; i < bloobs.Count; i++)
        {
            // Every blob of the pin's type is poked; eyesPoked is the next eye index for both this
            // blob and the mirror, so a three-eyed blob takes pokes at 0, 1 and 2.
            if (pins[selectedIndex].bloobType.ToString() == bloobs[i].bloobType.ToString())
            {
                if(bloobs[i].bloobType == Bloob.slime)
                {
                    dropOnSlime.InvokeEvents();
                }
                else if(bloobs[i].bloobType == Bloob.green)
                {
                    dropOnGreen.InvokeEvents();

                }
                else if(bloobs[i].bloobType == Bloob.blue)
                {
                    dropOnBlue.InvokeEvents();
                }
                BG_Bloob_VA.instance.PokedEyeVa(i, bloobs[i].eyesPoked);
                bloobs[i].eyes[bloobs[i].eyesPoked].EP_SpineAddAnimation(new SpineHelper.SpineAnimation { animation = "eye_poke", loop =false });
                // List elements are struct copies, so the counter is changed on a copy and written
                // back.
                Bloobs bloob = bloobs[i];
                bloob.eyesPoked++;
                bloobs[i] = bloob;
            }
            // Checked for every blob: after the third poke of a three-eyed blob eyesPoked is 3,
            // die plays once, and done keeps it from repeating.
            if (bloobs[i].eyesPoked == bloobs[i].eyes.Length && !bloobs[i].done)
            {
                bloobs[i].bloob.EP_SpineAddAnimation(new SpineHelper.SpineAnimation { animation = "die", loop = false});
                Bloobs bloob = bloobs[i];
                bloob.done = true;
                bloobs[i] = bloob;
            }
        }
    }

    public void ReturnOnPosition()
    {
        pins[selectedIndex].pin.transform.localPosition = pins[selectedIndex].startPosition;
    }
    
    void WinCheck()
    {
        int doneCount = 0;
        for (int i = 0; i < bloobs.Count; i++)
        {
            if (bloobs[i].done)
            {
                doneCount++;
            }
        }
        // Completion needs every blob done; canPlay false then blocks further drags.
        if (doneCount == bloobs.Count)
        {
            canPlay = false;
            Debug.Log("<color=cyan> GOTOV MG </color>");
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        }
    }

    /// <summary>
    /// Shows a drag from the first active pin to the hintObject of the first blob of its type, and
    /// stops after that first active pin even when no blob matches.
    /// </summary>
    public void HintMgBloobs()
    {
        for (int i = 0; i < pins.Count; i++)
        {
            if (pins[i].pin.activeSelf)
            {
                for (int j = 0; j < bloobs.Count; j++)
                {
                    if (pins[i].bloobType.ToString() == bloobs[j].bloobType.ToString())
                    {
                        HintHandController.instance.ShowDragHint(pins[i].pin, bloobs[j].hintObject);
                        return;
                    }
                }
                return;
            }
        }
    }

    [System.Serializable]
    public struct Pin
    {
        public GameObject pin;
        public Vector3 startPosition;
        public Bloob bloobType;
    }
}
