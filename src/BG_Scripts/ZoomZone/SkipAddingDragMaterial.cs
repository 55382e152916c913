/*
 * A component with no members, carrying no data or behavior of its own.
 */
using UnityEngine;
using UnityEngine.Events;

public class SkipAddingDragMaterial : MonoBehaviour
{

}
