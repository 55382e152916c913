/*
 * Sets this object's SpriteRenderer sortingOrder to the given value.
 */
using UnityEngine;

public class SetOrderLayer : MonoBehaviour
{
    public void SetOrderinLayer(int order)
    {
        GetComponent<SpriteRenderer>().sortingOrder = order;
    }

}
