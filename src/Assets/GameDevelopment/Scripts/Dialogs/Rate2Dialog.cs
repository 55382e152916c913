/*
 * MonoBehaviour whose public RateButton method can be wired to a UI button.
 */
using UnityEngine;

public class Rate2Dialog : MonoBehaviour
{
    public void RateButton()
    {
    }


}
