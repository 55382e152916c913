/*
 * Shows the wallpaper at ChooseWallpaper's shared index and can save that wallpaper's sprite as a
 * JPG.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SingleWallpaper : MonoBehaviour
{
    public List<GameObject> wallpapers;
    public Sprite[] wallPapersToDownload;

    private void OnEnable()
    {
        for (int i = 0; i < wallpapers.Count; i++)
        {
            wallpapers[i].SetActive(false);
        }

        // An index outside the list throws here.
        wallpapers[ChooseWallpaper.instance.activeIndex].SetActive(true);
    }

    public void SaveToDisk()
    {
        Sprite spriteToDownload = null;
        string downloadsDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace(@"\", "/");

        spriteToDownload = wallPapersToDownload[ChooseWallpaper.instance.activeIndex];

        // The file name is one-based: index 2 saves Wallpaper_3.jpg in the Documents folder and
        // overwrites any file with that name.
        string path = System.IO.Path.Combine(downloadsDir, "Wallpaper_" + (ChooseWallpaper.instance.activeIndex + 1).ToString() + ".jpg");

        var bytes = spriteToDownload.texture.EncodeToJPG();
        System.IO.File.WriteAllBytes(path, bytes);
    }
}
