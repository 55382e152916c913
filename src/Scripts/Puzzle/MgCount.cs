/*
 * Steps a counter and shows only the matching number object. The first call shows numbers[1],
 * because the increment comes first.
 */
using UnityEngine;

public class MgCount : MonoBehaviour
{
    public GameObject[] numbers;

    int countNum;

    public void SetNumber()
    {
        countNum++;

        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].SetActive(false);
        }

        numbers[countNum].SetActive(true);

    }


}
