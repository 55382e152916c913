/*
 * Arrow buttons for a horizontal shop ScrollRect: each click eases the scrollbar by step toward
 * one end over half a second. With fewer than 6 content children the arrows are hidden. Otherwise
 * step is recomputed from the content width 0.05 s after enabling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollControllShop : MonoBehaviour
{
	public Scrollbar scrollBar;
	public RectTransform contentCoins;
	public GameObject leftArrow;
	public GameObject rightArrow;

	public float step = 0.1f;
	private void OnEnable()
	{
		// Listeners are added before the child-count check, and OnDisable removes them, so each
		// enable and disable cycle adds and removes one of each.
		leftArrow.GetComponent<Button>().onClick.AddListener(Decrement);
		rightArrow.GetComponent<Button>().onClick.AddListener(Increment);

		scrollBar = GetComponent<ScrollRect>().horizontalScrollbar;
		contentCoins = GetComponent<ScrollRect>().content;

		if (contentCoins.childCount < 6)
		{
			leftArrow.SetActive(false);
			rightArrow.SetActive(false);
			return;
		}
		Invoke("CalculateStepForScroll", 0.05f);

		leftArrow.SetActive(true);
		rightArrow.SetActive(true);
	}

	private void OnDisable()
	{
		leftArrow.GetComponent<Button>().onClick.RemoveListener(Decrement);
		rightArrow.GetComponent<Button>().onClick.RemoveListener(Increment);
	}
	void CalculateStepForScroll()
	{
		// 420 e sirinata od scroll view area-a
		float sizeContent = contentCoins.sizeDelta.x;
		float scrollSize = 420f;

		// Example: content 2100 wide gives a step of 0.2, or five clicks across the full range.
		// Until this runs, step keeps its earlier value, 0.1 by default.
		step = scrollSize / sizeContent;
	}
	public void Increment()
	{
		float newValue = Mathf.Clamp(scrollBar.value + step, 0.0f, 1f);
		StartCoroutine(LerpScroll(newValue, 0.5f));
	}
	public void Decrement()
	{
		float newValue = Mathf.Clamp(scrollBar.value - step, 0.0f, 1f);
		StartCoroutine(LerpScroll(newValue, 0.5f));
	}
	IEnumerator LerpScroll(float endValue, float time)
	{
		float elapsedTime = 0;

		while (elapsedTime < time)
		{
			// Each frame lerps from the current value with t = elapsed / time, so movement is
			// fastest at first and slows near endValue.
			scrollBar.value = Mathf.Lerp(scrollBar.value, endValue, (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}
}
