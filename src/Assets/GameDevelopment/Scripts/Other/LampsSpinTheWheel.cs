/*
 * Animates the bulbs around a prize wheel by switching which child of each bulb is active. Each of
 * the first 31 children of this transform is a bulb, and each step turns on one of that bulb's
 * children and turns off the rest. Start repeats FlashAnimationStep; PairAnimationStep, DoSpinStep
 * and DoGroupStep build other patterns the same way. FlashAnimationStep, PairAnimationStep and
 * DoSpinStep share currentSpinStep, so mixing them changes each other's sequence.
 */
using UnityEngine;

public class LampsSpinTheWheel : MonoBehaviour
{
    public static LampsSpinTheWheel instance;
    private int currentSpinStep;
    
    void Start()
    {
        // First step after 0.5 seconds, then every 0.7 seconds.
        InvokeRepeating("FlashAnimationStep", 0.5f, 0.7f);
    }
    private void Update()
    {
    }
    private void FlashAnimationStep()
    {
        // Toggles between 0 and 1; starting from 0, the first call gives 1.
        currentSpinStep = (currentSpinStep == 0) ? 1 : 0;

        // At step 0 every bulb shows child 0. At step 1 even-indexed bulbs show child 2 and odd
        // ones child 0, so the whole ring and alternate bulbs flash in turn. A bulb with fewer
        // than three children shows nothing at step 1.
        if (currentSpinStep == 0)
        {
            for (int i = 0; i < numberOfBulbs; i++)
            {
                for (int j = 0; j < transform.GetChild(i).childCount; j++)
                {
                    if (j == 0)
                    {
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                    }
                    else
                    {
                     transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < numberOfBulbs; i++)
            {
                if (i % 2 == 0)
                {
                    for (int j = 0; j < transform.GetChild(i).childCount; j++)
                    {
                        if (j == 2)
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                        }
                        else
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < transform.GetChild(i).childCount; j++)
                    {
                        if (j == 0)
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                        }
                        else
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }


    private void PairAnimationStep()
    {
        currentSpinStep = (currentSpinStep == 0) ? 1 : 0;

        for (int i = 0; i < numberOfBulbs; i++)
        {
            // Adding the step flips which parity is lit: at step 1 odd bulbs show child 2, at step
            // 0 even bulbs do, and the rest show child 0.
            if ((i + currentSpinStep) % 2 == 0)
            {
                for (int j = 0; j < transform.GetChild(i).childCount; j++)
                {
                    if (j == 2)
                    {
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                    }
                    else
                    {
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int j = 0; j < transform.GetChild(i).childCount; j++)
                {
                    if (j == 0)
                    {
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                    }
                    else
                    {
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Bulb count; GetChild fails if this transform has fewer children than this.
    /// </summary>
    int numberOfBulbs = 31;
    int numberOfBulbsInSpin = 8;
    int numberOfGroupSteps = 4;
    /// <summary>
    /// Group size for DoGroupStep: 31 bulbs make groups 0–7, 8–15, 16–23 and 24–30, and the last
    /// group holds seven.
    /// </summary>
    int numberOfBulbsInGroup = 8;

    /// <summary>
    /// Starts at -1 so the first DoGroupStep lights group 0.
    /// </summary>
    int currentGroupStep = -1;
    private void DoSpinStep()
    {
        // Moves the lit window one bulb forward, wrapping from 30 to 0.
        currentSpinStep++;
        if (currentSpinStep >= numberOfBulbs)
        {
            currentSpinStep = 0;
        }
        Debug.Log(currentSpinStep);
        for (int i = 0; i < numberOfBulbs; i++)
        {
            // Lights the current bulb and its two neighbours around the ring; adding numberOfBulbs
            // keeps step − 1 non-negative. At step 0 the lit bulbs are 30, 0 and 1.
            if (i % numberOfBulbs == currentSpinStep ||
                i % numberOfBulbs == ((currentSpinStep + 1) % numberOfBulbs) ||
                i % numberOfBulbs == ((currentSpinStep - 1 + numberOfBulbs) % numberOfBulbs))
                {
                    for (int j = 0; j < transform.GetChild(i).childCount; j++)
                    {
                        // A lit bulb shows child (i % 4) + 1, so the choice cycles with position:
                        // bulb 30 gives 30 % 4 = 2 and shows child 3. A bulb with too few children
                        // shows none.
                        if (j - 1 == (i % 4))
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                        }
                        else
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < transform.GetChild(i).childCount; j++)
                    {                       
                        // Unlit bulbs show only child 0.
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(j == 0);
                        
                    }
                }
        }
    }

    private void DoGroupStep()
    {

        currentGroupStep++;
        // Cycles 0 to 3 over the four groups.
        if(currentGroupStep>=numberOfGroupSteps)
        {
            currentGroupStep = 0;
        }
        for (int i = 0; i < numberOfBulbs; i++)
        {
            // Integer division picks the group: bulb 17 gives 17 / 8 = 2 and is lit on group step
            // 2.
            if (i / numberOfBulbsInGroup == currentGroupStep)
                {
                
                    for (int j = 0; j < transform.GetChild(i).childCount; j++)
                    {
                        // The lit group shows child group + 1, so each group step uses a different
                        // child; other bulbs fall back to child 0.
                        if (j - 1 == currentGroupStep)
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(true);
                        }
                        else
                        {
                            transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < transform.GetChild(i).childCount; j++)
                    {   
                        transform.GetChild(i).GetChild(j).gameObject.SetActive(j == 0);
                        
                    }
                }
        }
    }
}
