/*
 * An empty ScriptableObject asset type that can be created from the editor's Create menu.
 */
using UnityEngine;

namespace Firebase
{
    [CreateAssetMenu(fileName = "RemoteConfigData", menuName = "RemoteConfigData", order = 1)]
    public class RemoteConfigData : ScriptableObject
    {
    }
}
