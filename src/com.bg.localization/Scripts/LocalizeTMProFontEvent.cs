/*
 * Defines a localized reference to a TMP font asset and an event component for it. When the
 * locale's font arrives, the base class handles it first, then the component assigns it to the
 * TextMeshProUGUI on the same GameObject; a null asset leaves the current font unchanged.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

namespace SELDELOR.Localization
{
    [Serializable]
    public class LocalizedTMProFont : LocalizedAsset<TMP_FontAsset> {}

    [Serializable]
    public class UnityEventFont : UnityEngine.Events.UnityEvent<TMP_FontAsset>
    {
    }

    [AddComponentMenu("Localization/Asset/Localize TMPro Font Event")]
    public class LocalizeTMProFontEvent : LocalizedAssetEvent<TMP_FontAsset, LocalizedTMProFont, UnityEventFont>
    {
        protected override void UpdateAsset(TMP_FontAsset localizedAsset)
        {
            base.UpdateAsset(localizedAsset);
            if (localizedAsset != null)
            {
                GetComponent<TextMeshProUGUI>().font = localizedAsset;
            }
        }
    }
}
