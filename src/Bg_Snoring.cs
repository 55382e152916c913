/*
 * PlaySnoring starts a coroutine that plays the snoring sound once, after waiting 0.2 seconds.
 */
using System.Collections;
using UnityEngine;

public class Bg_Snoring : MonoBehaviour
{
    public void PlaySnoring()
    {
        StartCoroutine(Snoring());
    }

    IEnumerator Snoring()
    {
        yield return new WaitForSeconds(0.2f);
        SoundManager.instance.PlaySound(SoundItem.pc_asleep_snoring, false, 1f);
    }

}
