/*
 * Pairs the latest registered Mask with the latest registered maskable transform. Whichever of the
 * two arrives second triggers RegisterMaskable, so either call order works. Awake publishes the
 * instance statically.
 */
using UnityEngine;

using ToJ; //That's a namespace of the Mask Script

public class SpriteMaskController : MonoBehaviour
{
    public static SpriteMaskController instance;
    private Mask currentMask;
    private Transform currentMaskable;
    public void RegisterMask(Mask mask)
    {
        currentMask = mask;
        if (currentMaskable != null)
        {
            currentMask.RegisterMaskable(currentMaskable);
        }

    }

    public void RegisterMaskableObject(Transform trans)
    {
        currentMaskable = trans;
        if (currentMask != null)
        {
            currentMask.RegisterMaskable(currentMaskable);
        }

    }

    private void Awake()
    {
        instance = this;
    }

}
