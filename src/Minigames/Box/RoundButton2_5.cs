/*
 * Turns a dial pin to one of ten fixed angles. A click steps it one notch, and a drag makes it
 * follow the pointer and then snap to the nearest notch on release. Input arrives in the order
 * MouseDown, Holding, MouseUp. Each finished animation stores the notch in currentValue, reports
 * whether it equals index as a minigame step, and asks the box controller to check for completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoundButton2_5 : MonoBehaviour 
{
 	public int ID; // ID in the instructions
	public int index;  // number of button, index in the list of buttons in boxGameController
	public int currentValue;  // currentCorrectValue of button (0-9)
	public Transform pinToRotate;
    /// <summary>
    /// These are the target z angles for each currentValue from 0 to 9. The values fall steadily,
    /// so every click turns the pin the same way, and index 9 sits nearest -360, the far side of 0.
    /// </summary>
    private static List<float> rotations = new List<float>() { 0f, -32.5f, -72.4f, -111.26f, -146.93f, -182.37f, -216.39f, -252.79f, -290.77f, -327.20f };  // combination from 1-9 and 0 - rotations in degrees

	
    public bool enableFingerRotation = true;    
    private float moveTime = 0.3f;    // time between rotations in animations

    private Camera myCam;    
    private Vector3 screenPos;
    private float angleOffset;
    private bool startedRotating;
    private Vector3 startMousePosition;
    private float startPinRotation;
    private bool returnToClosest;
    private int closestIndex;
    private float currentAnimTime;
    private bool miniCircle;

    void Start () 
	{
        // Reports the starting value, so the step state is correct before any input.
        CheckHint();     
        myCam = Camera.main;
	}

    public void MouseDown(Vector3 position)
    {
        transform.GetChild(1).gameObject.SetActive(false);
        startMousePosition = position;
        startPinRotation = pinToRotate.localEulerAngles.z;
        startedRotating = true;

        screenPos = myCam.WorldToScreenPoint(pinToRotate.position);

        Vector3 diff = position - screenPos;

        // This is the gap between the pin's facing angle and the pointer's angle around the pin's
        // screen position. Holding adds it back, so the pin keeps its grip point instead of
        // jumping to face the pointer.
        angleOffset = Mathf.Atan2(pinToRotate.right.y, pinToRotate.right.x) * Mathf.Rad2Deg - Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
    }

    public void Holding(Vector3 position)
    {
        if (startedRotating)
        {
            if (enableFingerRotation)
            {
                Vector3 diff = position - screenPos;
                float ang = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                pinToRotate.eulerAngles = new Vector3(0, 0, ang + angleOffset);
            }
        }
    }

    public void MouseUp(bool isClick)
	{
        transform.GetChild(1).gameObject.SetActive(true);

        if (isClick) // if it was click(not rotation) - rotate to next button from the list
        {
            StartCoroutine("Rotate");
            // The hint name is built from ID plus one, so ID 2 gives Click_03.
            ReactionController.instance.hint.Invoke("Click_0" + (ID + 1).ToString(), ReactionObject.CompletionType.Simulation);
        }
        else if (enableFingerRotation)
        {
            closestIndex = 0;
            miniCircle = false;

            // eulerAngles.z lies in [0, 360), so curAngle lies in [-360, 0), the same range as the
            // rotations list.
            float curAngle = pinToRotate.eulerAngles.z - 360; // rotation of the button from 0 to 360
            Debug.Log("current angle: " + curAngle.ToString());

            // The search starts from the distance to rotations[0], which is 0, so the loop begins
            // at 1.
            float delta = Mathf.Abs(curAngle);

            // if the button has been turned not enough - find the clothes button and play the animation
            for (int i = 1; i < rotations.Count; i++)
            {
                float newDelta = Mathf.Abs(curAngle - rotations[i]);

                if (newDelta < delta)
                {
                    closestIndex = i;
                    delta = newDelta;
                }
            }

            // This also measures the distance to 0 approached from -360. For example, z = 10 gives
            // curAngle -350; index 9 is 22.8 away, but this distance is 10, so the pin snaps to 0
            // without turning all the way back.
            if (Mathf.Abs(curAngle + 360) < delta)
            {
                closestIndex = 0;
                miniCircle = true;
            }

            Debug.Log("closestIndex: " + closestIndex.ToString());
            StartCoroutine("RotateToClosest");
        }
    }

    public void Clicked()
    {
    }

    private IEnumerator RotateToClosest()  // animate rotation to closest button
    {
        // The collider stays off while animating, which blocks new input until the final snap.
        GetComponent<Collider2D>().enabled = false;

        float timeOfAnim = 0.3f;
        float currentTime = 0;

        float startRotation = pinToRotate.localRotation.eulerAngles.z;

        // Outside the miniCircle case, the start is moved into the list's negative range so Lerp
        // runs the short way; with miniCircle, a start such as 10 lerps straight down to 0.
        if (!miniCircle)
        {
            startRotation -= 360f;
        }

        while (currentTime < timeOfAnim)
        {
            pinToRotate.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(startRotation, rotations[closestIndex], currentTime/ timeOfAnim));

            currentTime += Time.deltaTime;
            yield return null;
        }

        currentValue = closestIndex;
        pinToRotate.localRotation = Quaternion.Euler(0, 0, rotations[currentValue]);
        GetComponent<Collider2D>().enabled = true;

        CheckHint();
        BoxMiniGameController2_5.instance.CheckGameFinished();
    }

    private IEnumerator Rotate()
    {
        GetComponent<Collider2D>().enabled = false;

        float timeOfAnim = 0.3f;
        float currentTime = 0;

        int previous = currentValue;

        currentValue++;  // turn to next button

        bool switched = false;

        if (currentValue == 10)
        {
            currentValue = 0;
            switched = true;
        }

        while (currentTime < timeOfAnim)   // animate rotation
        {
            if (switched)
            {
                // Going from 9 to 0 targets -360 instead of 0, so the pin keeps turning the same
                // way from -327.2 rather than spinning back almost a full turn.
                pinToRotate.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(rotations[previous], rotations[currentValue] - 360, currentTime / timeOfAnim));
            }
            else
            {
                pinToRotate.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(rotations[previous], rotations[currentValue], currentTime / timeOfAnim));
            }

            currentTime += Time.deltaTime;
            yield return null;
        }

        // The loop ends before t reaches 1, so the exact angle is set here.
        pinToRotate.localRotation = Quaternion.Euler(0, 0, rotations[currentValue]);
        GetComponent<Collider2D>().enabled = true;

        CheckHint();
        BoxMiniGameController2_5.instance.CheckGameFinished();
	}

	private void CheckHint()  // if the number of this button matches, send the hint
	{
		// The step for ID counts as done only while the dial shows its own index.
		if (index == currentValue)
		{
			MinigameController.instance.currentMinigame.SetStepDone(ID, true);
		}
		else
		{
            MinigameController.instance.currentMinigame.SetStepDone(ID, false);
        }
	}
}
