/*
 * Drives the download dialog. On enable it shows the first panel and asks the controller for a
 * size estimate. The button starts a download of the next numberOfLevelsToDownload levels and
 * switches to the progress panel. The controller calls SetProgress after each level, then
 * DownloadFailed or DownloadComplete. Between calls, Update animates an estimated progress bar.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DownloadDialog : MonoBehaviour
{
    /// <summary>
    /// Sent as the level count to the controller and used as the denominator of the progress
    /// target.
    /// </summary>
    private int numberOfLevelsToDownload = 8;
    private int numberOfCompleted;

    public List<GameObject> parts;
    public Image progressBar;

    public TextMeshProUGUI percentProgressText;

    public Animator screenAnim;

    public DialogIDs myId;

    private float fakeSpeed = 0.2f;

    public void DownloadComplete()
    {
        UIManager.instance.closeDialog.Invoke(myId);

        UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);
    }

    private bool downloadInProgress = false;

    /// <summary>
    /// Only the final level stops the animation and fills the bar. Earlier calls raise
    /// numberOfCompleted, which moves the target that Update animates toward.
    /// </summary>
    public void SetProgress(int progress)
    {
        Debug.Log("DownloadDialog SetProgress " + progress.ToString());

        if (progress == numberOfLevelsToDownload)
        {
            downloadInProgress = false;
            progressBar.fillAmount = 1;   
        }

        numberOfCompleted = progress;
    }

    public void DownloadFailed()
    {
        Debug.Log("DownloadDialog DownloadFailed ");
        EnablePart(2);
        downloadInProgress = false;
    }

    public void SetSizeOfDownload(float size)
    {
        Debug.Log("SetSizeOfDownload: " + size.ToString());
    }

    public void DownloadButtonClicked()
    {

        AssetManagementController.instance.DownloadNextLevelsFromDialog(numberOfLevelsToDownload, this);
        EnablePart(1);
        downloadInProgress = true;
    }

    float fakePercentage =0;
    int fakePercentageInt = 0;

    private void OnEnable()
    {
        numberOfCompleted = 0;
        fakePercentage = 0;
        fakePercentageInt = 0;

        EnablePart(0);

        AssetManagementController.instance.GetDownloadSizeFromDialog(numberOfLevelsToDownload, this);
    }

    /// <summary>
    /// Shows only the parts entry whose index equals part and hides the rest. Index 1 also sets the
    /// animator's isDownloading flag; every other index clears it.
    /// </summary>
    private void EnablePart(int part)
    {

        if (part == 1)
        {
            screenAnim.SetBool("isDownloading", true);
        }
        else
        {
            screenAnim.SetBool("isDownloading", false);
        }

        for(int i = 0; i < parts.Count; i++)
        {
            parts[i].SetActive(i == part);
        }
    }

    private void Update()
    {
        if (downloadInProgress)
        {

            // The target is the end of the level in progress: with 3 of 8 done, (3+1)/8 = 0.5. At
            // 0.2 per second, one level's 0.125 takes 0.625 s, then the bar waits.
            float targetFillAmount = (float)(numberOfCompleted + 1) / (float)numberOfLevelsToDownload;

            if (fakePercentage < targetFillAmount)
            {
                fakePercentage += Time.deltaTime * fakeSpeed;

                progressBar.fillAmount = fakePercentage;

                int oldFakePercentageInt = fakePercentageInt;
                // The text is rewritten only when the whole percentage changes, and it is clamped
                // at 100.
                fakePercentageInt = (int)(fakePercentage * 100f);
                if(fakePercentageInt > 100)
                {
                    fakePercentageInt = 100;
                }

                if (fakePercentageInt != oldFakePercentageInt)
                {
                    percentProgressText.text = fakePercentageInt.ToString()+"%";
                }
            }
        }
    }
}
