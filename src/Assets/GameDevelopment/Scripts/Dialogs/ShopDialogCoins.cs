/*
 * Scroll controls for the coins shop. Arrows appear only when the content has six or more items,
 * and each press moves the scrollbar by a step sized from the content width. The hint and skip
 * buttons swap to their own shop dialogs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopDialogCoins : MonoBehaviour
{
    public GameObject leftArrow;
    public GameObject rightArrow;
    public Scrollbar scrollBar;
    public float step = 0.1f;
    public RectTransform contentCoins;

    void OnEnable()
    {
        if (contentCoins.childCount < 6)
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
        }
        else
        {
            // Delayed 0.1 s so the content width is read after the enabling frame rather than on
            // it.
            Invoke("CalculateStepFroScroll", 0.1f);

            leftArrow.SetActive(true);
            rightArrow.SetActive(true);
        }
    }
    void OnDisable()
    {

    }

    void CalculateStepFroScroll()
    {
        float RelativeScrollSizeV = contentCoins.sizeDelta.x;
        float viewPortValue = 400;
        // The step is the 400-unit view as a fraction of the content width: 2000 wide gives 0.2,
        // so five presses cross the list.
        step = viewPortValue / RelativeScrollSizeV;
    }

    public void Increment()
    {
        // Clamped to the scrollbar's 0–1 range.
        float endValue = Mathf.Clamp(scrollBar.value + step, 0f, 1);
        StartCoroutine(LerpScroll(endValue, 0.5f));
    }
    public void Decrement()
    {
        float endValue = Mathf.Clamp(scrollBar.value - step, 0f, 1);
        StartCoroutine(LerpScroll(endValue, 0.5f));
    }

    IEnumerator LerpScroll(float endValue, float time)
    {
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            // Lerps from the current value each frame, easing toward endValue; t = elapsed / time
            // is still below 1 on the last frame, so the bar ends near endValue but not exactly on
            // it.
            scrollBar.value = Mathf.Lerp(scrollBar.value, endValue, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
    public void CoinsButton()
    {

    }
    public void HintsButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.CoinsShopDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.HintsShopDialog);
    }

    public void SkipsButton()
    {
        UIManager.instance.closeDialog.Invoke(DialogIDs.CoinsShopDialog);
        UIManager.instance.showDialog.Invoke(DialogIDs.SkipsShopDialog);
    }
}
