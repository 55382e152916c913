/*
 * Sets correctDrop on the Bg_Flies_Room_13_03 singleton while the selected fly overlaps this
 * trigger. The match is by transform name, so any collider with that name counts.
 */
using UnityEngine;

public class Bg_SpiderCollider : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The selectedFly check comes first, so its name is read only when a fly is selected.
        if (Bg_Flies_Room_13_03.instance.selectedFly && collision.transform.name == Bg_Flies_Room_13_03.instance.selectedFly.transform.name) {
            Bg_Flies_Room_13_03.instance.correctDrop = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (Bg_Flies_Room_13_03.instance.selectedFly && collision.transform.name == Bg_Flies_Room_13_03.instance.selectedFly.transform.name)
        {
            Bg_Flies_Room_13_03.instance.correctDrop = false;
        }
    }
}
