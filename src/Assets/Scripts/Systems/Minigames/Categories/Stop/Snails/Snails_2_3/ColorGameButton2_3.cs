/*
 * Toggles between the normal and pressed visuals and records the state in pressed; the color
 * controller reads that state to decide between selecting and deselecting.
 */
using UnityEngine;

public class ColorGameButton2_3 : MonoBehaviour
{
    public int buttonId = 0;
    public GameObject normalPart;
    public GameObject pressedPart;

    public bool pressed;

    public void Pressed()
    {
        normalPart.SetActive(false);
        pressedPart.SetActive(true);
        pressed = true;
    }

    public void Released()
    {
        normalPart.SetActive(true);
        pressedPart.SetActive(false);
        pressed = false;
    }
}
