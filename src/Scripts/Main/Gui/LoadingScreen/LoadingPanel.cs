/*
 * Shows and hides the loading screen and, once loading ends, chooses which dialog opens next. It
 * works from isFirstLoading, which is cleared after the first hide, and from LevelOrder's
 * loadFromScene, backToLevelSelect and allLevelsDone flags. ShowLoading keeps the screen awake and
 * shows the first-time or the regular loading object. HideLoading restores the sleep setting,
 * hides those objects and opens the main menu or the gameplay menu. When loadFromScene is set,
 * ShowLoading does nothing but HideLoading still runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    public static LoadingPanel instance;

    public bool isFirstLoading = true;

    public GameObject bg;
    
    /// <summary>
    /// Static, so it reflects the last ShowLoading or HideLoading call made on any instance.
    /// </summary>
    public static bool loadingShown;
    [HideInInspector]
    public bool loading = true;

    public GameObject loadingObj;
    public GameObject torbeNex;

    public Image whiteBG;
    public Image bgLogo;

    public Image blackImage;
    public GameObject loadingFirstTimeObj;


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Reset here whatever the Inspector value, so on a normal start torbeNex is shown and
        // SoundManager's static musicOn and soundOn values are applied.
        isFirstLoading = true;
        if (!LevelOrder.instance.loadFromScene)
        {

            if (isFirstLoading)
            {
                torbeNex.SetActive(true);
                SoundManager.instance.SetMusic(SoundManager.musicOn);
                SoundManager.instance.SetSound(SoundManager.soundOn);
            }
            else
            {
                blackImage.gameObject.SetActive(false);
                bg.SetActive(true);
            }
        }
        
    }
    
    public void ShowLoading()
    {
        if (!LevelOrder.instance.loadFromScene)
        {
            // Keeps the device awake during the load; HideLoading restores the system setting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            loadingShown = true;
            loading = true;
            Debug.Log("ShowLoading");

            if (isFirstLoading)
            {
                bg.SetActive(true);
                loadingFirstTimeObj.gameObject.SetActive(true);
            }
            else
            {
                bg.SetActive(true);
                Debug.Log("<color=cyan> Ucitava loadingobj </color>");
                loadingObj.gameObject.SetActive(true);
            }
        }
    }
    
    public void HideLoading()
    {
        Debug.Log("HideLoading");
        loadingShown = false;
        loading = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (isFirstLoading)
        {
            if (!LevelOrder.instance.loadFromScene)
            {
                // On the first normal start, the panel stays up three more seconds in
                // FirstTimeLoadingCorutien, which then opens the main menu; the return skips the
                // branches below.
                StartCoroutine(FirstTimeLoadingCorutien());
                return;
            }
            else
            {
                bg.SetActive(false);
                loadingFirstTimeObj.gameObject.SetActive(false);
                loadingObj.gameObject.SetActive(false);
                isFirstLoading = false;
                UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
                UIManager.instance.UnblockGameplay();
            }
        }
        else
        {
            bg.SetActive(false);
            loadingObj.gameObject.SetActive(false);


            // This is checked before loadFromScene, so a return to level select in scene mode
            // opens the main menu and then the gameplay menu as well.
            if (LevelOrder.instance.backToLevelSelect)
            {
                Debug.Log("<color=cyan> Prvi deo Loading Levela </color>");
                UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);
                LevelOrder.instance.backToLevelSelect = false;
            }
            if (!LevelOrder.instance.loadFromScene)
            {
                Debug.Log("<color=cyan> Loading loadFromScene </color>");
                // After all levels are done, the gameplay menu is closed and both completion flags
                // are cleared so the next load does not repeat this.
                if (LevelOrder.instance.allLevelsDone)
                {
                    UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
                    LevelOrder.instance.allLevelsDone = false;
                    LevelOrder.instance.isFinalLevel = false;
                }
            }
            else
            {
                Debug.Log("<color=cyan> HideLoading Loading Levela </color>");
                isFirstLoading = false;
                UIManager.instance.showDialog.Invoke(DialogIDs.GamePlayMenu);
                UIManager.instance.UnblockGameplay();
            }
        }
    }

    IEnumerator LoadingBool()
    {
        yield return new WaitForSeconds(0.5f);
        loading = true;
    }

    IEnumerator TorbeNexCorutine()
    {
        torbeNex.SetActive(true);
        blackImage.gameObject.SetActive(false);
        
        float targetAlpha = 0;
        Color curColor = bgLogo.color;
        // Each frame the logo alpha moves 2*deltaTime of the way toward 0. At 60 fps that is 1/30
        // per frame, so an alpha of 1 falls to about 0.36 after 30 frames. The loop ends only when
        // the alpha is exactly 0.
        while (Mathf.Abs(curColor.a - targetAlpha) != 0)
        {
            curColor.a = Mathf.Lerp(curColor.a, targetAlpha, 2f * Time.deltaTime);
            bgLogo.color = curColor;
            yield return null;
        }
        Debug.Log("<color=cyan> Dragan Dosao da ugasi </color>");

        torbeNex.SetActive(false);
        bg.SetActive(true);
        loadingObj.gameObject.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        loadingObj.gameObject.SetActive(true);
    }

    IEnumerator FirstTimeLoadingCorutien()
    {
        yield return new WaitForSeconds(3);
        bg.SetActive(false);
        loadingFirstTimeObj.gameObject.SetActive(false);
        loadingObj.gameObject.SetActive(false);
        isFirstLoading = false;
        UIManager.instance.showDialog.Invoke(DialogIDs.MainMenu);

    }
}
