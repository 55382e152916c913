/*
 * Counts picked spiders and animates a spider's scale. Each pick raises a UI fill bar and updates
 * the count text through the UiElementsForLvl singleton. SpiderAnim runs a coroutine that spends
 * half of scaleTime growing the spider to 1.7 and the other half shrinking it to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BG_Spiders : MonoBehaviour
{
    public float scaleTime;

    private int spidersPicked = 0;

    private float barFill = 0;
    
    public void SpiderPick() {
        spidersPicked += 1;
        // Each pick adds 0.05, so twenty picks bring the bar to about 1.
        barFill += 0.05f;
        UiElementsForLvl.instance.bar_Room_12_01.fillAmount = barFill;
        UiElementsForLvl.instance.spidersText.text = spidersPicked.ToString();
    }

    public void SpiderAnim(GameObject spider) {
        StartCoroutine(AnimatingSpider(spider));

    }

    IEnumerator AnimatingSpider(GameObject spider) {
        Vector3 spiderStartScale = spider.transform.localScale;

        float time = 0f;
        while (time < scaleTime / 2f)
        {
            // The lerp fraction is time / (scaleTime / 2). With scaleTime 1, after 0.25 s the
            // scale is halfway from its start size to 1.7.
            spider.transform.localScale = Vector3.Lerp(spiderStartScale, new Vector3(1.7f, 1.7f, 1.7f), time / (scaleTime / 2f));
            time += Time.deltaTime;

            yield return null;
        }

        float time1 = 0f;
        while (time1 < scaleTime / 2f)
        {
            // The shrink phase starts from the fixed 1.7, not from the last scale set above.
            spider.transform.localScale = Vector3.Lerp(new Vector3(1.7f, 1.7f, 1.7f), Vector3.zero, time1 / (scaleTime / 2f));
            time1 += Time.deltaTime;

            yield return null;
        }
    }
   
}
