/*
 * Calls SetActive(false) on its own object whenever this component is disabled.
 */
using UnityEngine;

public class DisableOnDisable : MonoBehaviour
{
    private void OnDisable()
    {
        gameObject.SetActive(false);
    }
}
