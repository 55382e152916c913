/*
 * Holds references to UI elements grouped by room and exposes them through a static instance
 * assigned in Awake. SetLvlUI and minigames such as Bg_MusicBox read and write these fields
 * directly. The Set methods only activate each room's root object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiElementsForLvl : MonoBehaviour
{
    public static UiElementsForLvl instance;

    [Header("Room_03_01")]
    public GameObject uiElement_Room_03_01;
    /// <summary>
    /// Paired by index with heatsParticle in SetLvlUI.Heat_Room_03_01.
    /// </summary>
    public GameObject[] heats;

    public ParticleSystem[] heatsParticle;
    public ParticleSystem finishParticle;

    [Space]
    [Header("Room_06_04")]
    public GameObject uiElement_Room_06_04;
    public Image bar_Room_06_04;

    [Space]
    [Header("Room_12_01")]
    public GameObject uiElement_Room_12_01;
    public Image bar_Room_12_01;
    public TextMeshProUGUI spidersText;

    public GameObject timer;
    private void Awake()
    {
        instance = this;
    }

    public void SetUIRoom_06_04()
    {
        uiElement_Room_06_04.SetActive(true);
    }

    public void SetUIRoom_03_01()
    {
        uiElement_Room_03_01.SetActive(true);
    }

    public void SetUIRoom_12_01()
    {
        uiElement_Room_12_01.SetActive(true);
    }
}
