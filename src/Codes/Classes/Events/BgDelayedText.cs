/*
 * Types a TextMeshPro label out one character at a time, spreading m_text evenly over
 * m_animDuration seconds, and starts on enable when showOnEnable is set.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
public class BgDelayedText : MonoBehaviour
{
    [Header("Text Animation Setup")]
    [SerializeField] private bool showOnEnable;
    [SerializeField] private float startDelay;
    [Space]
    [SerializeField] private string m_text;
    [SerializeField] private float m_animDuration;

    [Header("Display Text")]
    [SerializeField] private TextMeshProUGUI m_displayText;

    private void OnEnable()
    {
        m_displayText.text = "";
        if (showOnEnable)
        {
            ShowText();
        }
    }

   public void ShowText()
    {
        StartCoroutine(ShowTextCo());
    }

    private IEnumerator ShowTextCo()
    {
        // Example: "Hi" over 1 s gives 0.5 s per step; i runs from 0 to Length, showing "", "H",
        // "Hi", so the full text appears at 1 s and a last 0.5 s wait follows.
        float nextCharDelay = m_animDuration / m_text.Length;
        for (int i = 0; i <= m_text.Length; i++)
        {
            Debug.Log(m_text.Substring(0, i));
            m_displayText.text = m_text.Substring(0, i);
            yield return new WaitForSeconds(nextCharDelay);
        }
    }
}
