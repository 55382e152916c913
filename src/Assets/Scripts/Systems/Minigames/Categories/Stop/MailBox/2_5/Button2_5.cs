/*
 * Swaps two child visuals: child 0 shows while up and child 1 while pressed, so both children must
 * exist.
 */
using UnityEngine;

public class Button2_5 : MonoBehaviour
{
    public int index;
    public void MouseDown()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(true);
    }

    public void MouseUp()
    {
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(false);
    }
}
