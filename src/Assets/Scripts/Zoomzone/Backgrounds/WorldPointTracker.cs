/*
 * Keeps this object on one corner of a SpriteRenderer: the sprite's position offset by half its
 * size times its lossy scale, in the corner's directions. For example, size 4×2 at scale 1 placed
 * at the origin puts top_left at (−2, 1). Start records the first corner position. Each Update
 * moves the object to the current corner and widens maxMovement and minMovement to the largest and
 * smallest per-axis displacement from that start seen so far.
 */
using UnityEngine;

public class WorldPointTracker : MonoBehaviour
{
    public enum Corner
    {
        top_right,
        top_left,
        bot_right,
        bot_left
    }
    public SpriteRenderer sprite;
    public Corner corner;

    public Vector3 startPosition;
    public Vector3 worldPosition;

    public Vector3 maxMovement;
    public Vector3 minMovement;

    void Start()
    {
        Vector3 cornerPosition = sprite.transform.position;

        if (corner == Corner.top_right || corner == Corner.bot_right)
            cornerPosition.x += sprite.transform.lossyScale.x * sprite.size.x / 2;
        else
            cornerPosition.x -= sprite.transform.lossyScale.x * sprite.size.x / 2;
        if (corner == Corner.top_right || corner == Corner.top_left)
            cornerPosition.y += sprite.transform.lossyScale.y * sprite.size.y / 2;
        else
            cornerPosition.y -= sprite.transform.lossyScale.y * sprite.size.y / 2;

        transform.position = cornerPosition;
        startPosition = transform.position;
    }

    void Update()
    {
        Vector3 cornerPosition = sprite.transform.position;

        if (corner == Corner.top_right || corner == Corner.bot_right)
            cornerPosition.x += sprite.transform.lossyScale.x * sprite.size.x / 2;
        else
            cornerPosition.x -= sprite.transform.lossyScale.x * sprite.size.x / 2;
        if (corner == Corner.top_right || corner == Corner.top_left)
            cornerPosition.y += sprite.transform.lossyScale.y * sprite.size.y / 2;
        else
            cornerPosition.y -= sprite.transform.lossyScale.y * sprite.size.y / 2;

        transform.position = cornerPosition;
        worldPosition = cornerPosition;

        Vector3 difference = worldPosition - startPosition;

        // The extremes start from the inspector values, so with zeros maxMovement stays at or
        // above 0 and minMovement at or below 0.
        if (difference.x > maxMovement.x)
            maxMovement.x = difference.x;
        if (difference.y > maxMovement.y)
            maxMovement.y = difference.y;

        if (difference.x < minMovement.x)
            minMovement.x = difference.x;
        if (difference.y < minMovement.y)
            minMovement.y = difference.y;
    }
}
