/*
 * Re-checks skin unlocks through SkinMnager whenever the dialog is enabled.
 */
using UnityEngine;

public class SkinsDialog : MonoBehaviour
{
    private void OnEnable()
    {
        SkinMnager.Instance.UnlockSkins();
    }
}
