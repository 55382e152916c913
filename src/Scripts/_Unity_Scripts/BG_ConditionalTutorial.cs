/*
 * Exposes two public boolean flags, doStarTutorial and doUpgradeTutorial, on a component.
 */
using UnityEngine;

public class BG_ConditionalTutorial : MonoBehaviour
{
    public bool doStarTutorial;
    public bool doUpgradeTutorial;
    void OnEnable()
    {
    }

    void OnDisable()
    {
        
    }
}
