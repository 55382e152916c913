/*
 * Localized asset event that, after the base class handles the asset, sets the localized Material
 * as the font material of the TextMeshProUGUI on the same GameObject. A null asset leaves the
 * current material in place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

namespace SELDELOR.Localization
{
    [System.Serializable]
    class UnityEventMaterial : UnityEngine.Events.UnityEvent<UnityEngine.Material>
    {
    }

    [AddComponentMenu("Localization/Asset/Localize TMPro Font Material Event")]
    class LocalizeFontMaterialEvent : LocalizedAssetEvent<Material, LocalizedMaterial, UnityEventMaterial>
    {
        protected override void UpdateAsset(Material localizedAsset)
        {
            base.UpdateAsset(localizedAsset);
            if (localizedAsset != null)
            {
                GetComponent<TextMeshProUGUI>().fontMaterial= localizedAsset;
            }
        }
    }
}
