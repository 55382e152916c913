/*
 * Switches a skin dialog between three tabs: Start hooks each tab button to a handler, and each
 * handler shows its own selection panel, hides the other two, and turns on the first child of its
 * button while turning off the first child of the other two.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseSkinDialog : MonoBehaviour
{
    public Button clothesButton, hairButton, slippersButton;

    [Header("Clothes")]
    public GameObject clothesSelection;
    [Header("Hair")]
    public GameObject hairSelection;
    [Header("Slippers")]
    public GameObject slippersSelection;

    /// <summary>
    /// Listeners are added once, here, and are never removed.
    /// </summary>
    void Start()
    {
        clothesButton.onClick.AddListener(ClothesSelect);
        hairButton.onClick.AddListener(HairSelect);
        slippersButton.onClick.AddListener(SlippersSelect);
    }


    private void ClothesSelect()
    {
        clothesSelection.SetActive(true);
        hairSelection.SetActive(false);
        slippersSelection.SetActive(false);

        // Each button needs at least one child transform, since GetChild(0) throws otherwise;
        // before any click, the panel and marker states are whatever the scene sets.
        clothesButton.transform.GetChild(0).gameObject.SetActive(true);
        hairButton.transform.GetChild(0).gameObject.SetActive(false);
        slippersButton.transform.GetChild(0).gameObject.SetActive(false);
    }

    private void HairSelect()
    {
        clothesSelection.SetActive(false);
        hairSelection.SetActive(true);
        slippersSelection.SetActive(false);

        hairButton.transform.GetChild(0).gameObject.SetActive(true);
        clothesButton.transform.GetChild(0).gameObject.SetActive(false);
        slippersButton.transform.GetChild(0).gameObject.SetActive(false);
    }

    private void SlippersSelect()
    {
        clothesSelection.SetActive(false);
        hairSelection.SetActive(false);
        slippersSelection.SetActive(true);

        slippersButton.transform.GetChild(0).gameObject.SetActive(true);
        clothesButton.transform.GetChild(0).gameObject.SetActive(false);
        hairButton.transform.GetChild(0).gameObject.SetActive(false);
    }
}
