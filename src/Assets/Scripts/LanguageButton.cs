/*
 * One choice in a language list. ChooseLanguageDialog configures it through SetLangButton, then a
 * click passes the stored language ID back to that dialog's SwitchLanguage. Native names flagged
 * as Arabic are passed through ArabicFixer before display, and SetUpState shows either the active
 * or the inactive visual.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;

public class LanguageButton : MonoBehaviour
{
    public GameObject activeState;
    public GameObject inactiveState;
    public TextMeshProUGUI langNameTxt;
    public TextMeshProUGUI langName2Txt;

    public string laguageIndex = "English";
    public string currentLanguageId = "English";

    private ChooseLanguageDialog chooseLanguageDialog;
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(ButtonClicked);
    }
    private void ButtonClicked()
    {
        // Depends on SetLangButton having run first, since that is the only place
        // chooseLanguageDialog is assigned.
        chooseLanguageDialog.SwitchLanguage(currentLanguageId);
    }
    public void SetLangButton(LanguagesSO language, ChooseLanguageDialog languageDialog, bool isActive)
    {
        chooseLanguageDialog = languageDialog;

        if (language.isArab)
        {
            langNameTxt.text = ArabicFixer.Fix(language.nativeName);
            langName2Txt.text = ArabicFixer.Fix(language.nativeName);
        }
        else
        {
            langNameTxt.text = language.nativeName;
            langName2Txt.text = language.nativeName;
        }

        SetUpState(isActive);
        // This ID, not the displayed name, is what a click reports to the dialog.
        currentLanguageId = language.languageID;
    }

    public void SetUpState(bool state)
    {
        Debug.Log("<color=cyan>SetUpState</color>");
        activeState.SetActive(state);
        inactiveState.SetActive(!state);
    }
}
