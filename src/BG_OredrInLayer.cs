/*
 * Sets the sorting order of each child SpriteRenderer whenever a field changes in the Inspector.
 * Orders step one per child away from layerOrder, counting from the first child or the last, and
 * rising when increment is set or falling when it isn't.
 */
using UnityEngine;

public class BG_OredrInLayer : MonoBehaviour
{
    public bool setOrder;

    [Space(10)]
    public int layerOrder;
    public bool increment;
    public bool fromFirstEl;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnValidate()
    {
       SetSortingOrder();
    }


    void SetSortingOrder()
    {
        if(fromFirstEl)
        {
            for(int i = 0; i < transform.childCount; i++)
            {
                if(transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
                {
                    if (increment)
                    {
                        // The step is the child index, so children without a SpriteRenderer still
                        // use up a step. With layerOrder 5, child 0 gets 5 and child 2 gets 7.
                        transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = layerOrder + i;
                    }
                    if (!increment)
                    {
                        transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = layerOrder - i;
                    }
                }
            }
        }

        if (!fromFirstEl)
        {
            int j = 0;
            for (int i = transform.childCount -1; i >=0; i--)
            {
                if (transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
                {
                    if (increment)
                    {
                        transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = layerOrder + j;
                    }
                    if (!increment)
                    {
                        transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = layerOrder - j;
                    }
                }
                // This counter also advances for skipped children. With layerOrder 10, three
                // children and increment off, the last child gets 10 and the first gets 8.
                j++;
            }
        }

    }
}
