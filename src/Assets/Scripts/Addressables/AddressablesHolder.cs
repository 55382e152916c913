/*
 * A component that only stores one category, picked in the inspector from a fixed set of seven
 * asset groups.
 */
using System;
using UnityEngine;

public class AddressablesHolder : MonoBehaviour
{
    public AddressableType type;

    public enum AddressableType
    {
        InteractableAssets = 0,
        ZoomZoneAssets = 1,
        AssetBarAssets = 2,
        ActionListeners = 3,
        CraftingAssets = 4,
        Environment = 5,
        LevelUniqueEnvironment = 6,
    }
}
