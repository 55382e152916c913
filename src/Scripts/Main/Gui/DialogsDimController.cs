/*
 * Fires the ShowDim and HideDim triggers on this object's Animator; Awake publishes the latest
 * instance statically.
 */
using UnityEngine;


public class DialogsDimController : MonoBehaviour
{
    public static DialogsDimController instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowDim()
    {        
        this.GetComponent<Animator>().SetTrigger("ShowDim");
    }

    public void HideDim()
    {
        this.GetComponent<Animator>().SetTrigger("HideDim");
    }
}
