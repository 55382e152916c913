/*
 * Trigger on one blob that sets BG_Bloob_mg.instance.correctDrop true when the dragged pin's
 * collider enters and false when it leaves, only if the pin's type matches this blob. Pins are
 * recognised by transform name, and types are compared by name because this Bloob enum and the
 * minigame's Bloob enum are separate types.
 */
using UnityEngine;

public class BG_Bloob : MonoBehaviour
{
    public enum Bloob
    {
        slime, green, blue
    }
    public Bloob bloob;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (BG_Bloob_mg.instance.selectedPin != null && 
            collision.transform.name == BG_Bloob_mg.instance.selectedPin.transform.name &&
            bloob.ToString() == BG_Bloob_mg.instance.selectedBloobType.ToString())
        {
            Debug.Log("<color=cyan> Pin ide na bloba </color>");
            BG_Bloob_mg.instance.correctDrop = true;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (BG_Bloob_mg.instance.selectedPin != null &&
            collision.transform.name == BG_Bloob_mg.instance.selectedPin.transform.name &&
            bloob.ToString() == BG_Bloob_mg.instance.selectedBloobType.ToString())
        {
            Debug.Log("<color=cyan> Pin ide na bloba </color>");
            BG_Bloob_mg.instance.correctDrop = false;
        }
    }
}
