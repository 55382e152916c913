/*
 * Each time the object is enabled, waits two frames and then sets the vertical scrollbar to 1, its
 * maximum value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRestartDialogue : MonoBehaviour
{

    public ScrollRect scrollRect;

    private void OnEnable()
    {
        StartCoroutine(SetValueScrollBar());
    }

    IEnumerator SetValueScrollBar()
    {
        yield return null;
        yield return null;

        scrollRect.verticalScrollbar.value = 1;
    }
}
