/*
 * Moves a horizontal scroll view by a fixed fraction when its arrow buttons are clicked. OnEnable
 * attaches the listeners, which OnDisable removes, reads the scrollbar and content from the
 * ScrollRect, and computes the step 0.05 s later; each click then animates the scrollbar toward a
 * target clamped to 0–1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollControllChooseLevel : MonoBehaviour
{

    public Scrollbar scrollBar;
    public RectTransform contentCoins;

    public GameObject leftArrow;
    public GameObject rightArrow;
    public float step = 0.1f;

    private void OnEnable()
    {
        leftArrow.GetComponent<Button>().onClick.AddListener(Decrement);
        rightArrow.GetComponent<Button>().onClick.AddListener(Increment);

        scrollBar = GetComponent<ScrollRect>().horizontalScrollbar;
        contentCoins = GetComponent<ScrollRect>().content;

        Invoke("CalculateStepForScroll", 0.05f);
    }
    private void OnDisable()
    {
        leftArrow.GetComponent<Button>().onClick.RemoveListener(Decrement);
        rightArrow.GetComponent<Button>().onClick.RemoveListener(Increment);
    }

    private void CalculateStepForScroll()
    {
        float contentCoinsWidth = contentCoins.sizeDelta.x;
        float sizeOfHalfScrollView = 315;

        // The step is a fraction of the scrollbar's 0–1 range: content 1260 wide gives 315 / 1260
        // = 0.25, so each click moves a quarter of the range.
        step = (sizeOfHalfScrollView) / contentCoinsWidth;

    }

    public void Increment()
    {
        float endValue = Mathf.Clamp(scrollBar.value + step, 0, 1);
        StartCoroutine(LerpScroll(endValue, 0.5f));
    }

    public void Decrement()
    {
        float endValue = Mathf.Clamp(scrollBar.value - step, 0, 1);
        StartCoroutine(LerpScroll(endValue, 0.5f));
    }

    IEnumerator LerpScroll(float endValue, float time)
    {
        float elapsedTime = 0.0f;
        while (elapsedTime < time)
        {
            // This lerps from the current value rather than the starting one, so the motion slows
            // as it nears the target.
            scrollBar.value = Mathf.Lerp(scrollBar.value, endValue, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
