/*
 * At Start, sizes the BoxCollider2D to the RectTransform's rect and offsets it so it stays centred
 * on the rect whatever the pivot.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(RectTransform))]
public class BoxColliderSizeRectangle : MonoBehaviour
{
    void Start()
    {
        var rectangle = GetComponent<RectTransform>();
        var collider = GetComponent<BoxCollider2D>();
        collider.size = rectangle.rect.size;
        
        Debug.Log(rectangle.pivot);
        // With a pivot of 0 and a width of 100, the offset is 50.
        var offsetX = (rectangle.pivot.x - 0.5f) * rectangle.rect.size.x * (-1);
        var offsetY = (rectangle.pivot.y - 0.5f) * rectangle.rect.size.y * (-1);

        collider.offset = new Vector2(offsetX,offsetY);
    }
}
