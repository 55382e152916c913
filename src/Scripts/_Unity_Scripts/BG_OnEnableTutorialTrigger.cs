/*
 * OnEnable has an empty body, so enabling this runs no code.
 */
using UnityEngine;

public class BG_OnEnableTutorialTrigger : MonoBehaviour
{
    void OnEnable()
    {
    }
}
