/*
 * Holds inspector-assigned events for open, close and alpha change; this class invokes none of
 * them.
 */
using UnityEngine;
using UnityEngine.Events;

public class SkipAddingZoomZoneMaterial : MonoBehaviour
{
    public UnityEvent onOpen;
    public UnityEvent onClose;

    public UnityEvent<float> changeAlpha;
}
