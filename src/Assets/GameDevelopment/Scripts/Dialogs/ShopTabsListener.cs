/*
 * Maps every showDialog call for a shop dialog to tab 0, 1 or 2 on ShopDialogMain and ignores all
 * other dialog IDs.
 */
using UnityEngine;

public class ShopTabsListener : MonoBehaviour
{

    public ShopDialogMain shopDialogMain;



    void Start()
    {
        UIManager.instance.showDialog.AddListener(ShowDialogCalled);
    }

    void ShowDialogCalled(DialogIDs id)
    {

        switch (id)
        {

            case DialogIDs.CoinsShopDialog:
                shopDialogMain.ShowTab(0);

                break;
            case DialogIDs.HintsShopDialog:
                shopDialogMain.ShowTab(1);

                break;
            case DialogIDs.SkipsShopDialog:
                shopDialogMain.ShowTab(2);

                break;

            default: break;

        }

    }

}
