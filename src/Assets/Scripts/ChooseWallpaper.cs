/*
 * Holds the chosen wallpaper index in a static instance that SingleWallpaper reads.
 */
using UnityEngine;

public class ChooseWallpaper : MonoBehaviour
{
    public static ChooseWallpaper instance;
    public int activeIndex;

    private void Awake()
    {
        instance = this;    
    }

    public void ActivateWallpaper(int index)
    {
        activeIndex = index;
    }
}
