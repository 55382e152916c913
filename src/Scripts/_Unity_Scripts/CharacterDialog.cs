/*
 * Holds a character's expression and dialog text, plus animation objects that are shown one at a
 * time.
 */
using UnityEngine;
using TMPro;

public class CharacterDialog : MonoBehaviour
{
    public Expressions characterExpression;
    public DialogText dialogText;
    public GameObject[] spineAnims;


    /// <summary>
    /// Any index outside the array hides every object.
    /// </summary>
    public void ActivateSpineWithIndex(int index)
    {
        for (int i = 0; i < spineAnims.Length; i++)
        {
            spineAnims[i].SetActive(i == index);
        }
    }
}
