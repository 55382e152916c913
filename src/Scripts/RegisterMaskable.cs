/*
 * On Start, hands this object's transform to SpriteMaskController, if one exists.
 */
using UnityEngine;
using ToJ;
public class RegisterMaskable : MonoBehaviour
{
    void Start()
    {
        if (SpriteMaskController.instance != null)
        {
            SpriteMaskController.instance.RegisterMaskableObject(transform);
        }
    }
}
