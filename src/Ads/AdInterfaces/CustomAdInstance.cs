using UnityEngine;

namespace Ads.AdInterfaces
{
    // Base of the per-network ad components that AdUnitId adds to its ad instance object.
    public abstract class CustomAdInstance : MonoBehaviour
    {
    }
}
