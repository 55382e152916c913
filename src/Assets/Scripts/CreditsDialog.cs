/*
 * A MonoBehaviour whose OnEnable hook does nothing when activated.
 */
using UnityEngine;

public class CreditsDialog : MonoBehaviour
{
    private void OnEnable()
    {
    }
}
