/*
 * Reveals the intro's skip button only after a level load has both started and then finished,
 * tracked by polling LevelManager's loading flag each frame. Once that has happened, a click on
 * the intro video shows the button, and skipping asks UIManager to close the intro.
 */
using UnityEngine;

public class IntroCanvas : MonoBehaviour
{
    public GameObject skipBtn;

    bool didActuallyStartLoading;
    bool canShowSkipButton;
    public void SkipIntro()
    {
            if (UIManager.instance != null)
                UIManager.instance.CloseIntro();
    }

    private void Update()
    {
        if(!didActuallyStartLoading && LevelManager.isCurrentlyLoadingLevel)
        {
            didActuallyStartLoading = true;
            Debug.Log("IntroCanvas: didActuallyStartLoading");
            return;
        }


        if (!canShowSkipButton && didActuallyStartLoading
            && !LevelManager.isCurrentlyLoadingLevel)
        {
            canShowSkipButton = true;
            Debug.Log("IntroCanvas: canShowSkipButton");
        }
    }

    public void IntroVideoClicked()
    {
        if (canShowSkipButton)
        {
            skipBtn.SetActive(true);
            
        }
    }

}
