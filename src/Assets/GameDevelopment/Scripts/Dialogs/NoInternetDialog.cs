/*
 * Exposes a ConnectButton handler for this dialog; calling it does nothing.
 */
using UnityEngine;

public class NoInternetDialog : MonoBehaviour
{
    public void ConnectButton()
    {

    }



}
