/*
 * After the base alpha update, tints this sprite white at that alpha.
 */
using UnityEngine;

public class OutlineController : CustomZoomZoneFade
{
    public override void SetAlpha()
    {
        base.SetAlpha();
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, alpha);
    }
}
