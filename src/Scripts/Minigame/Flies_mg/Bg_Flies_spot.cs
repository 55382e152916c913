/*
 * Marks a coloured drop spot for the flies minigame. While the selected fly overlaps this trigger
 * and its colour matches the selected spot type, correctDrop is true. It is cleared when that fly
 * leaves.
 */
using UnityEngine;

public class Bg_Flies_spot : MonoBehaviour
{
    public Spot spot;

    public enum Spot
    {
        blue,
        yellow,
        green,
        purple

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {

        if (Bg_Flies_mg.instance.selectedFly != null)
        {
            // The match compares object names and enum names as text, so any collider named like
            // the selected fly counts.
            if (collision.transform.name == Bg_Flies_mg.instance.selectedFly.transform.name && spot.ToString() == Bg_Flies_mg.instance.selectedSpotType.ToString())
            {

                Bg_Flies_mg.instance.correctDrop = true;

            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        

        if (Bg_Flies_mg.instance.selectedFly != null)
        {
            if (collision.transform.name == Bg_Flies_mg.instance.selectedFly.transform.name && spot.ToString() == Bg_Flies_mg.instance.selectedSpotType.ToString())
            {

                Bg_Flies_mg.instance.correctDrop = false;

            }
        }
    }
}
