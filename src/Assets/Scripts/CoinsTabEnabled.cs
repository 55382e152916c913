/*
 * Each time the object is enabled, sets its Animator's "Enabled" flag to whether myIndex equals
 * the shop dialog's active tab.
 */
using UnityEngine;

public class CoinsTabEnabled : MonoBehaviour
{
    public ShopDialogMain shopDialogMain;
    public int myIndex;

    private void OnEnable()
    {
        if(myIndex == shopDialogMain.GetActiveTab())
        {
            GetComponent<Animator>().SetBool("Enabled", true);
        }
        else
        {
            GetComponent<Animator>().SetBool("Enabled", false);
        }
    }
}
