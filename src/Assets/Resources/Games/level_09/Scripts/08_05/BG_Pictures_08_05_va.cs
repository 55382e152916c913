/*
 * Moves mirrored picture objects to match the drag puzzle. SetPictureVa places a picture either on
 * a spot or back at its start position, and the static instance is set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class BG_Pictures_08_05_va : MonoBehaviour
{
    public static BG_Pictures_08_05_va instance;
    private void Awake()
    {
        instance = this;
    }


    public List<GameObject> pictures;
    public List<GameObject> spots;
    public List<GameObject> startPositions;


    public void SetPictureVa(int pictureIndex, int spotIndex)
    {
        // A spot index of -1 means "no spot". Each picture index also indexes startPositions, so
        // the two lists must stay aligned.
        if (spotIndex == -1)
        {
            pictures[pictureIndex].transform.position = startPositions[pictureIndex].transform.position;
        }
        else
        {
            pictures[pictureIndex].transform.position = spots[spotIndex].transform.position;
        }
    }

   
}
