/*
 * Shifts the object one unit down from a stored local position, or snaps it back there.
 */
using UnityEngine;

public class AquariumSpineAnim : MonoBehaviour
{
    public Vector3 initialPosition;

    public void MoveDown()
    {
        transform.localPosition = initialPosition + new Vector3(0,-1,0);
    }
    
    public void ReturnToInitialPosition()
    {
        transform.localPosition = initialPosition;
    }
}
