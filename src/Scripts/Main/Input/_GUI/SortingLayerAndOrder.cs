using System;

// Sorting layer id and order in layer that SetSorting applies to a renderer.
[Serializable]
public struct SortingLayerAndOrder
{
    public int layerID;
    public int order;
}
