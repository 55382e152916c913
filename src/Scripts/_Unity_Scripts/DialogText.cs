/*
 * Shows a line of dialog in a TextMeshPro label, either all at once or one character per frame
 * through a coroutine run on UIManager. An empty string hides the object instead. Each animated
 * call stops the previous typing, so two texts never interleave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DialogText : MonoBehaviour
{
    public TextMeshProUGUI dialogText;
    Coroutine typingCoroutine;

    

        public void Say(string textToSpeak, bool animated = false)
    {
        if (textToSpeak.Equals(""))
        {
            gameObject.SetActive(false);
            return;
        }

        if (animated)
        {
            if(typingCoroutine!=null) UIManager.instance.StopCoroutine(typingCoroutine);
            dialogText.text = "";
            typingCoroutine = UIManager.instance.StartCoroutine(TypeText(textToSpeak));
        }
        else
        {
            dialogText.text = textToSpeak;
        }
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Appends one character per frame, so a 30-character line takes 30 frames to finish.
    /// </summary>
    IEnumerator TypeText(string textToType)
    {
        foreach (char letter in textToType.ToCharArray())
        {
            dialogText.text += letter;
            yield return null;
        }
    }
}
