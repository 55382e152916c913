/*
 * Copies the sorting layer and order from the serialized sorting value onto this object's
 * renderer, choosing the renderer component by type. It runs at Start and again from the Inspector
 * context menu through Refresh.
 */
using UnityEngine;

public class SetSorting : MonoBehaviour
{
    public enum SortingLayerType
    {
        Mesh,
        Particle,
        Trail,
        Sprite,
        SkinedMesh,
    }

    public SortingLayerType type;
    public SortingLayerAndOrder sorting;

    void Start()
    {
        Refresh();
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // The component that matches the chosen type must be on this object; otherwise
        // GetComponent returns null and the assignment throws.
        switch(type)
        {
            case SortingLayerType.Mesh:
            {
                GetComponent<Renderer>().sortingLayerID = sorting.layerID;
                GetComponent<Renderer>().sortingOrder = sorting.order;
                break;
            }
            case SortingLayerType.SkinedMesh:
            {
                SkinnedMeshRenderer s = GetComponent<SkinnedMeshRenderer>();
                s.sortingLayerID = sorting.layerID;
                s.sortingOrder = sorting.order;
                break;
            }
            case SortingLayerType.Particle:
            {
                ParticleSystem p = GetComponent<ParticleSystem>();
                // The Renderer taken from the ParticleSystem's own GameObject is the particle
                // system's renderer.
                p.GetComponent<Renderer>().sortingLayerID = sorting.layerID;
                p.GetComponent<Renderer>().sortingOrder = sorting.order;
                break;
            }
            case SortingLayerType.Trail:
            {
                TrailRenderer t = GetComponent<TrailRenderer>();
                t.sortingLayerID = sorting.layerID;
                t.sortingOrder = sorting.order;
                break;
            }
            case SortingLayerType.Sprite:
            {
                SpriteRenderer t = GetComponent<SpriteRenderer>();
                t.sortingLayerID = sorting.layerID;
                t.sortingOrder = sorting.order;
                break;
            }
        }
    }

}
