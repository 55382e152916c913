/*
 * Holds a mirror set of pins and per-blob eyes, addressed by the bloob minigame's indices, and
 * hides a pin or shows an eye when the minigame asks.
 */
using System.Collections.Generic;
using UnityEngine;

public class BG_Bloob_VA : MonoBehaviour
{
    public static BG_Bloob_VA instance;
    public List<GameObject> pinsVa;
    [System.Serializable]
    public struct Bloobs
    {
        public GameObject[] eyes;
    }
    public Bloobs[] bloobs;

    private void Awake()
    {
        instance = this;
    }

    public void PinTurnOffVa(int index)
    {
        pinsVa[index].SetActive(false);
    }

    /// <summary>
    /// eyeIndex is the number of eyes poked before this one, so eyes appear in array order.
    /// </summary>
    public void PokedEyeVa(int bloobIndex, int eyeIndex)
    {
        bloobs[bloobIndex].eyes[eyeIndex].SetActive(true);
    }
}
