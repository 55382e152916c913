/*
 * Exposes a ConnectButton handler for this dialog; its body is empty.
 */
using UnityEngine;

public class PurchaseFailedDialog : MonoBehaviour
{
    public void ConnectButton()
    {

    }
}
