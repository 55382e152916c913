/*
 * Toggle that sets the language to localeName through LocalizationManager.Instance each time its
 * value changes, whether on or off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELDELOR.Localization
{
    [RequireComponent(typeof(Toggle))]
    public class LocalizationButton : MonoBehaviour
    {
        [SerializeField] public string localeName;

        private void Start()
        {
            GetComponent<Toggle>().onValueChanged.AddListener((a) =>
            {
                LocalizationManager.Instance.SetLanguage(localeName);
            });
        }
    }
}
