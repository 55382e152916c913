/*
 * MonoBehaviour whose public YesButton method can be wired to a UI button.
 */
using UnityEngine;

public class Rate1Dialog : MonoBehaviour
{
    public void YesButton()
    {
    }


}
