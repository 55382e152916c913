using UnityEngine;

// One language of the language dialog.
[CreateAssetMenu(fileName = "Language", menuName = "Localization/Language")]
public class LanguagesSO : ScriptableObject
{
    public bool isArab;
    public string nativeName;
    public string languageID;
}
