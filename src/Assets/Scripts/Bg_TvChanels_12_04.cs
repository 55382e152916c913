/*
 * Runs a TV puzzle in which tapping a knob (an entry of circle) turns it by tapRotation, and the
 * resulting angle fires that knob's onCorrect or onWrong events. RotateCircle finds the tapped
 * knob and starts CircleRotationCo, which animates the turn, wraps currentAngle into 0 to 360,
 * fires the events, and then recomputes task hint flags through SetActiveChannel and
 * Knob_02_Active. ChangeChannel and Sharp each move a single active flag one step forward through
 * their arrays, wrapping at the end. Start swaps the inspector TaskCollection references for the
 * level's own task objects with the same names, so the isFinished and skipHint values read and
 * written here are the level's.
 */
using DG.Tweening;
using Interfaces.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bg_TvChanels_12_04 : MonoBehaviour
{
    [System.Serializable]
    public struct Channels {
        public GameObject channel;
        public bool active;
    }
    [System.Serializable]
    public struct CircleAngle
    {
        public GameObject circle;
        [Space]
        public float tapRotation;
        [Range(0, 360)]
        public float correctAngle;
        [Range(0, 360)]
        public float correctAngleSecond;
        [Range(0, 360)]
        public float currentAngle;
        [Range(0, 360)]
        public float degreePerSec;
        public BgEventSystem onCorrect;
        public BgEventSystem onWrong;
        [HideInInspector]
        public float originalAngle;
    }
    [System.Serializable]
    public struct Sharps {
        public GameObject sharp;
        public bool active;
    }

    [Header("Tasks")]
    public TaskCollection collectKnob;
    public TaskCollection dropKnob;
    public TaskCollection collectLamp;
    public TaskCollection dropLamp;
    public TaskCollection clickLamp;
    [Space(5f)]
    public GameObject blackScreen;
    public CircleAngle[] circle;
    public Channels[] channels;
    public Sharps[] sharps;
  
    List<bool> rotationCheck;
    int parentCircleId;
    bool canRotate = true;

    int activeChanelIndex = -1;

    public BgEventSystem onClick;
    public BgEventSystem onStaticaPlay;
    public BgEventSystem onStaticaStop;
    public bool firstHint;

    public void Start()
    {
        // Array.Find returns null when no level task has the matching name, leaving the field
        // null.
        collectKnob = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(collectKnob.name));
        dropKnob = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(dropKnob.name));
        collectLamp = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(collectLamp.name));
        dropLamp = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(dropLamp.name));
        clickLamp = System.Array.Find(LevelManager.instance.singleLevel.taskCollection, x => x.name.Equals(clickLamp.name));
        // FindIndex gives -1 if no channel is flagged active in the inspector.
        activeChanelIndex = System.Array.FindIndex(channels, x => x.active);

    }

    public void Knob_02_Active()
    {
        // After the knob is dropped, the second knob can be tapped only while channel 2 is the
        // active channel.
        if (dropKnob.isFinished)
        {
             if (channels[2].active)
             {
                circle[1].circle.transform.GetComponent<Collider2D>().enabled = true;
             }
             else
             {
                circle[1].circle.transform.GetComponent<Collider2D>().enabled = false;
             }
        }
    }

    public void Sharp()
    {
        // Only the first active sharp is moved; the break keeps the freshly activated next entry
        // from being advanced again in the same loop. The last entry wraps to index 0.
        for (int i = 0; i < sharps.Length; i++)
        {
            if (sharps[i].active)
            {
                sharps[i].sharp.SetActive(false);
                sharps[i].active = false;

                if (i == sharps.Length - 1)
                {
                    sharps[0].sharp.SetActive(true);
                    sharps[0].active = true;
                }
                else
                {
                    sharps[i + 1].sharp.SetActive(true);
                    sharps[i + 1].active = true;
                }
                break;
            }
        }
    }

    public void ChangeChannel()
    {
        // The black screen shows for 0.2 s to cover the switch.
        blackScreen.SetActive(true);
        StartCoroutine(ChangeChannelCorutine());
    }

    IEnumerator ChangeChannelCorutine() {
        yield return new WaitForSeconds(0.2f);
        blackScreen.SetActive(false);
        // Clears the old channel's flag and records the new index, but in this class the new
        // channel's active flag is set only in SetActiveChannel, which runs when a knob rotation
        // ends.
        for (int i = 0; i < channels.Length; i++)
        {
            if (channels[i].active)
            {
                channels[i].channel.SetActive(false);
                channels[i].active = false;

                if (i == channels.Length - 1)
                {
                    channels[0].channel.SetActive(true);
                    activeChanelIndex = 0;
                }
                else
                {
                    channels[i + 1].channel.SetActive(true);
                    activeChanelIndex = i + 1;
                }

                // Channels 1 and 3 play the static sound event; every other channel stops it.
                if (activeChanelIndex == 1 || activeChanelIndex == 3) {
                    onStaticaPlay.InvokeEvents();
                }
                else {
                    onStaticaStop.InvokeEvents();
                }
                break;
            }
        }
    }

    void SetActiveChannel(int index) {
        channels[index].active = true;
        // The knob-collect hint is offered only on the last channel.
        if (index == channels.Length - 1)
        {
            collectKnob.skipHint = false;
        }
        else {
            collectKnob.skipHint = true;
        }
        // Once the knob is dropped, the lamp-collect hint is offered only on channel 2 with
        // sharps[3] active; the drop-lamp and click-lamp hints, once their previous task is
        // finished, are offered only on channel 0.
        if (dropKnob.isFinished)
        {
            if (index == 2)
            {
                if (sharps[3].active)
                {
                    collectLamp.skipHint = false;
                }
                else {
                    collectLamp.skipHint = true;
                }
            }
            else
            {
                collectLamp.skipHint = true;
            }
        }
        if (collectLamp.isFinished) {
            if (index == 0)
            {
                dropLamp.skipHint = false;
            }
            else
            {
                dropLamp.skipHint = true;
            }
        }
        if (dropLamp.isFinished)
        {
            if (index == 0)
            {
                clickLamp.skipHint = false;
            }
            else
            {
                clickLamp.skipHint = true;
            }
        }
    }

    public void RotateCircle(Transform circleToRotate)
    {
        if (!canRotate) {
            InputManager.instance.EnableInputs();
            return;
        }

        // A fresh list per tap; each rotation coroutine appends a false slot and sets it true when
        // it ends.
        rotationCheck = new List<bool>();

        for (int i = 0; i < circle.Length; i++)
        {
            if (circleToRotate.gameObject == circle[i].circle)
            {
                parentCircleId = i;
                onClick.InvokeEvents();
                StartCoroutine(CircleRotationCo(i, rotNeighbour: true));
                return;
            }
        }
        // A transform that matches no knob just re-enables input.
        InputManager.instance.EnableInputs();
        canRotate = true;
    }

    IEnumerator CircleRotationCo(int index, bool isNeighbour = false, bool rotNeighbour = false)
    {
        rotationCheck.Add(false);
        int rotId = rotationCheck.Count - 1;

        int childId = 0;

        float elapsed = 0;
        // Duration is the turn size over the speed, e.g. 90 degrees at 180 per second takes 0.5 s;
        // Abs keeps negative turns positive.
        float rotTime = Mathf.Abs(circle[index].tapRotation / circle[index].degreePerSec);
        Quaternion start = circle[index].circle.transform.localRotation;
        // The end rotation is the start rotation turned by tapRotation about Z, so turns add up
        // from the current pose.
        Quaternion end = start * Quaternion.Euler(0, 0, circle[index].tapRotation);
        
        // Input stays disabled until the rotation finishes.
        InputManager.instance.DisableInputs();

        // Quaternion.Lerp clamps its factor to 1, so the last frame lands exactly on the end
        // rotation even if elapsed overshoots.
        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;

            if (isNeighbour)
            {
                circle[childId].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            else
            {
                circle[index].circle.transform.localRotation = Quaternion.Lerp(start, end, elapsed / rotTime);
            }
            yield return new WaitForEndOfFrame();
        }

        // Wraps the tracked angle: 300 + 90 gives 390 % 360 = 30, and 30 - 90 gives -60, which
        // becomes 300.
        circle[index].currentAngle = (circle[index].currentAngle + circle[index].tapRotation) % 360f;
        if (circle[index].currentAngle < 0)
        {
            circle[index].currentAngle = 360f + circle[index].currentAngle;
        }
        
        // Exact float equality, so correctAngle and correctAngleSecond only match values reachable
        // by repeated taps from the starting angle.
        if (circle[index].currentAngle == circle[index].correctAngle || circle[index].currentAngle == circle[index].correctAngleSecond) {
            circle[index].onCorrect.InvokeEvents();
        }
        else
        {
            circle[index].onWrong.InvokeEvents();
        }



        InputManager.instance.EnableInputs();

        rotationCheck[rotId] = true;
        // Hint flags are recomputed after every turn using the channel recorded by the last
        // channel change.
        SetActiveChannel(activeChanelIndex);
        Knob_02_Active();
    }
   
    public void HintMg() {

        // A hint is spent and the camera moved before any check, so if no branch below applies, no
        // pointer is shown.
        HintManager.instance.MgSpendHint();
        CameraMoveController.instance.MoveCameraToPosition(new Vector3(3, 0, -10));

        // Tasks are checked in order: knob not collected points at the first knob; lamp not
        // collected points at the first knob until channel 2, then at the second knob until
        // sharps[3] is active; drop and click lamp point at the first knob until channel 0.
        if (!collectKnob.isFinished)
        {
            HintHandController.instance.ShowPointerClickOnPosition(circle[0].circle);
            return;
        }
        else if (!collectLamp.isFinished)
        {
            if (!channels[2].active)
            {
                HintHandController.instance.ShowPointerClickOnPosition(circle[0].circle);
                return;
            }
            else if (!sharps[3].active)
            {
                HintHandController.instance.ShowPointerClickOnPosition(circle[1].circle);
                return;
            }
        }
        else if (!dropLamp.isFinished) {
            if (!channels[0].active) {
                HintHandController.instance.ShowPointerClickOnPosition(circle[0].circle);
                return;
            }
        }
        else if(!clickLamp.isFinished) {
            if (!channels[0].active)
            {
                HintHandController.instance.ShowPointerClickOnPosition(circle[0].circle);
                return;
            }
        }
    }

    public void SetSkipDropTask() {
        // Re-enables the hint for the knob-drop task.
        dropKnob.skipHint = false;
    }

    public void SetSkipClickLampTask() {
        clickLamp.skipHint = false;
    }
    public void FinishTvMg() {
        // Reports the minigame finished and turns off every knob collider so no further taps
        // register.
        MinigameController.instance.SetEndFinish(GetComponent<MinigameObject>());
        for (int i = 0; i < circle.Length; i++)
        {
            circle[i].circle.GetComponent<Collider2D>().enabled = false;
        }
    }
}
