/*
 * Empty component for the pause dialog; it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseDialog : MonoBehaviour
{

}
