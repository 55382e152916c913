/*
 * Raises the attached Image's alpha by one in a single call, not gradually over time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInImage : MonoBehaviour
{
    public void FadeIn()
    {
        Debug.Log("<color=red> Siguran fade in </color>");
        var temp = GetComponent<Image>().color;
        temp.a = temp.a + 1;
        GetComponent<Image>().color = temp;
    }
}
