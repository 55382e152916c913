/*
 * A color-code puzzle. Clicking color buttons combines up to two picks into selectedColor, the sum
 * of their buttonId values. The button with buttonId 1 submits that sum as the guess for the
 * current slot. A correct guess fills the slot's holder and rotates pivotObject one step further;
 * a wrong guess clears all holders and rotates the pivot back to zero. The seventh correct guess
 * finishes the minigame, and releases are ignored while the rotation runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorMiniGameController2_3 : MiniGameInputController
{
    public enum ColorId
    {
        None = 0,
        None2 = 1,
        Red = 2,
        Blue = 3,
        Yellow = 4,
        Purple = 5,
        Orange = 6,
        Green = 7,
    }

    /// <summary>
    /// The value is compared directly with ColorId numbers in solutionColors and shifted down by 2
    /// to index the visual lists.
    /// </summary>
    public int selectedColor = 2; // 2 because colors start with red instead of zero
    public int numberOfSelected = 1;

    public List<ColorId> solutionColors;
    public List<GameObject> currentCombinationColors;

    public List<ColorGameButton2_3> colorButtons;

    private ColorGameButton2_3 currentTempBlock;

    private int currentPosition;

    public List<Transform> colorHolders;

    private bool animationOn = false;
    public Transform pivotObject;

    public override void Released(Vector3 position, bool isClick, RaycastHit2D releasedObject)
    {
        base.Released(position, isClick, releasedObject);

        if (animationOn == true)
        {
            return;
        }
        // Only releases are handled, using the object under the pointer at release.
        ColorGameButton2_3 pressedButton = releasedObject.transform.GetComponent<ColorGameButton2_3>();

        if (isClick == true && pressedButton != null)
        {
            if (pressedButton.buttonId == 1)
            {
                pressedButton.Pressed();
                MoveToNext();
                currentTempBlock = pressedButton;
            }

            else
            {
                if (pressedButton.pressed == false)
                {
                    // A third pick starts a new selection: all color buttons are released and only
                    // the new pick remains. For example, with two picks made, clicking a button
                    // with buttonId 4 sets selectedColor to 4.
                    if (numberOfSelected == 2)
                    {
                        numberOfSelected = 1;
                        selectedColor = pressedButton.buttonId;
                        SetCurrentColor(selectedColor);
                        for (int i = 0; i < colorButtons.Count; i++)
                        {
                            colorButtons[i].Released();
                        }
                    }
                    else
                    {
                        numberOfSelected++;
                        // For example, a selection of 3 plus a button with buttonId 4 gives 7,
                        // which shows currentCombinationColors[5].
                        selectedColor += pressedButton.buttonId;
                        SetCurrentColor(selectedColor);
                    }
                    pressedButton.Pressed();
                }
                else
                {
                    pressedButton.Released();
                    // Deselecting subtracts the id, so picking 3 and then 4 and releasing 3 leaves
                    // 4 with one pick.
                    numberOfSelected--;
                    selectedColor = selectedColor - pressedButton.buttonId;
                    SetCurrentColor(selectedColor);
                }
            }

        }
    }

    void SetCurrentColor(int colorIndex)
    {
        for (int i = 0; i < currentCombinationColors.Count; i++)
        {
            // Entry i stands for value i + 2; a value with no entry hides them all.
            if (i + 2 == colorIndex)
            {
                currentCombinationColors[i].SetActive(true);
            }
            else
            {
                currentCombinationColors[i].SetActive(false);
            }
        }
    }

    void ResetColors()
    {
        currentPosition = 0;
        for (int i = 0; i < colorHolders.Count; i++)
        {
            // No child has index -2, so every child of each holder is hidden.
            SetColor(i, -2); // -2 means that it is uninitialized
        }
    }

    void SetColor(int position, int value)
    {
        for (int i = 0; i < colorHolders[position].childCount; i++)
        {
            if (i == value)
            {
                colorHolders[position].GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                colorHolders[position].GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    void MoveToNext()
    {
        animationOn = true;
        if ((int)solutionColors[currentPosition] == selectedColor)
        {
            Debug.Log("Pogodio poziciju " + currentPosition);
            SetColor(currentPosition, (selectedColor - 2)); // -2 because colors start with red instead of zero
            currentPosition++;
            // For example, reaching position 3 rotates the pivot to about 25.7 degrees.
            StartCoroutine(MovePivotToRotation(currentPosition * 8.571428f)); // 180 deg / 21 colors = 8.571428 deg per color
            if (currentPosition == 7)
            {
                Debug.Log("MINI GAME FINISHED");
                // The rotation started above keeps running and still releases the submit button at
                // its end.
                MinigameController.instance.Finish(GetComponent<MinigameObject>());
            }
        }
        else
        {
            ResetColors();
            StartCoroutine(MovePivotToRotation(0));
        }
    }

    IEnumerator MovePivotToRotation(float rotationValue)
    {
        float currentTime = 0;
        float animTime = 0.3f;
        float startValue = pivotObject.rotation.eulerAngles.z;

        while (currentTime < animTime)
        {
            pivotObject.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(startValue, rotationValue, currentTime / animTime));
            currentTime += Time.deltaTime;
            yield return null;
        }

        pivotObject.rotation = Quaternion.Euler(0, 0, rotationValue);
        animationOn = false;
        // currentTempBlock is set in Released right after MoveToNext returns, and the coroutine
        // has yielded at least once before reaching this line, so the submit button is already
        // stored.
        currentTempBlock.Released();
    }

    public override void MiniGameSkipped(string miniGameId)
    {
        base.MiniGameSkipped(miniGameId);
        MinigameController.instance.Finish(GetComponent<MinigameObject>());
    }
}
