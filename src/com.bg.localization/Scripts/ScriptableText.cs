using SELDELOR.Localization;
using UnityEngine;

// A text asset whose text is the current locale's value of its key.
[CreateAssetMenu(fileName = "ScriptableText", menuName = "Localization/ScriptableText")]
public class ScriptableText : ScriptableObject
{
    public string key;

    /// <summary>
    /// Not cached: every read asks LocalizationManager again.
    /// </summary>
    public string textData => LocalizationManager.Instance.GetLocalizedValue(key);
}
