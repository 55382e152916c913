/*
 * Closes the shop through UIManager when the system back button is pressed or CloseShop is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopDialog : MonoBehaviour
{
    public Text nekiText;

    void Start()
    {
        InputManager.instance.systemBackButton.AddListener(CloseShop);
    }
    public void CloseShop()
    {
        UIManager.instance.CloseShop();
    }
}
