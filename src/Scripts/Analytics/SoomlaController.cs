/*
 * Component whose Awake hook has an empty body, adding no behaviour.
 */
using UnityEngine;

public class SoomlaController : MonoBehaviour
{
    void Awake()
    {
    }
}
