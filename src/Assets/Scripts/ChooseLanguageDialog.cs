/*
 * Builds one LanguageButton per entry of languages on the first enable, keeping the same order,
 * and reuses them on later enables. Each enable marks the language saved under "bg_language",
 * falling back to the first entry. SwitchLanguage hands the pick to LocalizationManager and moves
 * the mark. Both loops pair languageButtons[i] with languages[i], so the list must not change size
 * after the first enable.
 */
using System.Collections.Generic;
using SELDELOR.Localization;
using UnityEngine;

// The language dialog: a LanguageButton for each language, the current one marked; a pick sets the language.
public class ChooseLanguageDialog : MonoBehaviour
{
    public List<LanguagesSO> languages;
    public LanguageButton languageButtonPrefab;
    public Transform languageButtonsParent;

    private List<LanguageButton> languageButtons = new List<LanguageButton>();

    private void OnEnable()
    {
        // Buttons are created only once; later enables only refresh the marks.
        if (languageButtons.Count == 0)
        {
            foreach (var language in languages)
            {
                var button = Instantiate(languageButtonPrefab, languageButtonsParent);
                button.name = languageButtonPrefab.name + "_" + language.languageID;
                button.gameObject.SetActive(true);
                languageButtons.Add(button);
            }
        }
        // With an empty list the fallback is "", and no button gets marked.
        string currentLanguageId = PlayerPrefs.GetString("bg_language", languages.Count > 0 ? languages[0].languageID : "");
        for (int i = 0; i < languages.Count; i++)
        {
            languageButtons[i].SetLangButton(languages[i], this, languages[i].languageID == currentLanguageId);
        }
    }

    public void SwitchLanguage(string languageId)
    {
        Debug.Log("SwitchLanguage: " + languageId);
        LocalizationManager.Instance.SetLanguage(languageId);
        for (int i = 0; i < languages.Count; i++)
        {
            // The mark follows the id passed in here, not the saved preference.
            languageButtons[i].SetUpState(languages[i].languageID == languageId);
        }
    }
}
