/*
 * Drag-and-drop feeding game: the player presses a fly, drags it inside a box set by four marker
 * objects, and releases it; if correctDrop is true at release the fly is hidden and the spider
 * plays a numbered eat animation, otherwise the fly tweens back to where it started. Pressed,
 * Holding and Released share selectedFly, selectedIndex and drag_offset, so a press on a fly must
 * come first for a drag or drop to do anything. This class only reads correctDrop and never sets
 * it. Once the number of fed flies equals the list size, play stops and the minigame is reported
 * finished.
 */
using DG.Tweening;
using EP.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class Bg_Flies_Room_13_03 : MiniGameInputController
{
    public static Bg_Flies_Room_13_03 instance;
    public bool canPlay;
    public bool CanPlay { get { return canPlay; } set { canPlay = value; } }
    
    [System.Serializable]
    public class Fly
    {
        public GameObject fly;
        public Vector3 startPosition;
        public bool done;
    }
    [Space]
    public SkeletonAnimation spider;
    public Collider2D spiderSpot;
    [Space]
    public List<Fly> flies = new List<Fly>();
  
    [Header("Limits")]
    [Space]
    public GameObject up;
    public GameObject down, left, right;

    [HideInInspector]
	public GameObject selectedFly;
    [HideInInspector]
    public bool correctDrop;

    int correct;

    int selectedIndex;
    Vector3 drag_offset;
    Camera mainCam;

    bool clickedFly;

    Coroutine hint;

    public BgEventSystem onStart;
    public BgEventSystem onDrop;

    private void Start()
    {
        // Records each fly's local position so ReturnToPosition can tween it back to exactly where
        // it began.
        for (int i = 0; i < flies.Count; i++)
        {
            Fly fly = flies[i];
            fly.startPosition = flies[i].fly.transform.localPosition;
            flies[i] = fly;
        }

         mainCam = Camera.main;
    }

    void Awake()
    {
        instance = this;
    }

    //PC part
    public override void Pressed(Vector3 position, RaycastHit2D hitObject)
    {
        base.Pressed(position, hitObject);
        if (!CanPlay || !hitObject)
            return;

        for (int i = 0; i < flies.Count; i++)
        {
            // Flies are matched by transform name, so names must be unique; the loop does not stop
            // on a match, so with duplicate names the last one wins.
            if (flies[i].fly.transform.name == hitObject.transform.name)
            {
                flies[i].fly.GetComponent<Animator>().enabled = false;
                onStart.InvokeEvents();


                selectedFly = flies[i].fly;
                selectedIndex = i;
                // Keeps the grab point under the pointer: a fly at world x 2 pressed at x 1.5
                // stores an offset of 0.5, and Holding adds it back.
                drag_offset = flies[i].fly.transform.position - mainCam.ScreenToWorldPoint(position);
                clickedFly = true;
            }
        }
    }

    public override void Holding(Vector3 position)
    {
        base.Holding(position);
        if (!canPlay || selectedFly == null)
            return;

        selectedFly.transform.position = mainCam.ScreenToWorldPoint(position) + drag_offset;

        // Clamps x between the left and right markers and y between the down and up markers; z is
        // kept unchanged.
        selectedFly.transform.position = new Vector3(Mathf.Clamp(selectedFly.transform.position.x, left.transform.position.x, right.transform.position.x)
                                                , Mathf.Clamp(selectedFly.transform.position.y, down.transform.position.y, up.transform.position.y)
                                                , selectedFly.transform.position.z);
    }

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);
        if (!canPlay || selectedFly == null)
            return;

        // correctDrop takes precedence, so a valid drop never also triggers the return tween.
        if (correctDrop)
        {
            DropFly(selectedIndex);
        }
        else if (clickedFly)
        {
            StartCoroutine(ReturnToPosition(selectedIndex));
        }

        // Clearing the selection makes further Holding and Released calls do nothing until the
        // next press hits a fly.
        selectedFly = null;
    }

    void DropFly(int index) {
        onDrop.InvokeEvents();

        flies[index].done = true;
        flies[index].fly.SetActive(false);
        correct += 1;

		// The animation name follows the running count, so feeding the third fly plays
		// "spider-eat-3"; the spider spot is off until AfterFeedSpider turns it back on.
		SpineHelper.EP_SpineAddAnimation(spider, new SpineHelper.SpineAnimation { animation = "spider-eat-" + correct.ToString(), loop = false }, true, 0f);
        spiderSpot.enabled = false;
		StartCoroutine(AfterFeedSpider(correct));
        WinCheck(correct);
    }

    IEnumerator AfterFeedSpider(int id) {

        // After the eat animation time, switches to the matching looped idle, e.g.
        // "spider-idle-3".
        yield return new WaitForSeconds(2.333f);

        SpineHelper.EP_SpineAddAnimation(spider, new SpineHelper.SpineAnimation { animation = "spider-idle-" + id.ToString(), loop = true }, true, 0f);
        spiderSpot.enabled = true;
	}

    IEnumerator ReturnToPosition(int selectedIndex)
    {
        Debug.Log("<color=cyan> Return </color>");
        clickedFly = false;
        // The collider stays off for 1.1 s, just longer than the 1 s tween, so the fly can't be
        // grabbed mid-flight; the animator is then restarted on "fly_0" plus index + 1, e.g.
        // "fly_01" for index 0.
        flies[selectedIndex].fly.GetComponent<Collider2D>().enabled = false;
        flies[selectedIndex].fly.transform.DOLocalMove(flies[selectedIndex].startPosition, 1f).SetEase(Ease.Linear);
        InputManager.instance.EnableInputs();
        yield return new WaitForSeconds(1.1f);
        flies[selectedIndex].fly.GetComponent<Collider2D>().enabled = true;
        flies[selectedIndex].fly.GetComponent<Animator>().enabled = true;
        flies[selectedIndex].fly.GetComponent<Animator>().Play("fly_0" + (selectedIndex + 1).ToString(), -1, 0);
    }

    void WinCheck(int correct) {
        
        if (correct == flies.Count) {

            canPlay = false;
            MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
	    }
    }

    public void HintMg()
	{
        // Inputs stay disabled through the hint; ReturnToPosition re-enables them when it starts.
        // A repeated hint stops the earlier coroutine first.
        InputManager.instance.DisableInputs();

        if (hint != null)
        {
            StopCoroutine(hint);
        }
		hint = StartCoroutine(HintMgCorutine());
	}

    IEnumerator HintMgCorutine() {

        // Picks the first fly not yet fed, shows a drag hint from it to the spider spot, and after
        // 4 s sends it back to its start.
        int flyIndex = -1;

        for (int i = 0; i < flies.Count; i++) {
            if (!flies[i].done)
            {
                flyIndex = i;
                CameraMoveController.instance.MoveCameraToPosition(Vector3.zero);
                flies[i].fly.GetComponent<Animator>().enabled = false;
                HintHandController.instance.ShowDragHint(flies[i].fly, spiderSpot.gameObject);
                break;
            }
        }
        yield return new WaitForSeconds(4);
        StartCoroutine(ReturnToPosition(flyIndex));
    }

    public void SetSpineOrderLayer(SkeletonAnimation fly) {
        // Gives the given Spine renderer sorting order 2.
        fly.GetComponent<MeshRenderer>().sortingOrder = 2;
    }
}
