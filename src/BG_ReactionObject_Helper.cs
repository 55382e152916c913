/*
 * Declares an empty component that adds no data or behaviour.
 */
using UnityEngine;

public class BG_ReactionObject_Helper : MonoBehaviour
{
}
