/*
 * Holds a 2D pivot offset for other components to read.
 */
using UnityEngine;
using Interfaces.Interactable;

public class InteractablePivotOffset : MonoBehaviour 
{
    public Vector2 pivotOffset;
}
