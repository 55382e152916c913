/*
 * Keeps one persistent controller that finds levels whose Addressables content is not yet cached
 * and downloads that content. CheckLevelDownloadState asks Addressables how much of each level is
 * still to download and queues unfinished levels in onlineLevels. LevelsLoaded then tests
 * connectivity and goes one of two ways. When the level order reports the wall, it shows a
 * storage, connection or download-offer dialog. Otherwise it downloads in the background: every
 * queued level on Wi-Fi or wired, only the first on cellular. A DownloadDialog can also ask for a
 * size estimate and start an explicit download of the next few levels, with progress reported back
 * to it.
 */
using BG;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

public class AssetManagementController : MonoBehaviour
{
    /// <summary>
    /// Levels that still need content. CheckLevelDownloadState adds to it without duplicates, and
    /// RefreshLevelsList removes levels once they are Downloaded. Its count drives DidHitTheWall
    /// and the early return in LevelsLoaded.
    /// </summary>
    public List<SingleLevel> onlineLevels = new List<SingleLevel>();

    /// <summary>
    /// Set by the first Awake. Later copies destroy themselves, so other scripts reach the
    /// controller through this field.
    /// </summary>
    public static AssetManagementController instance;

    string testAddress = "http://google.com";

    AsyncOperationHandle preloadOp;

    public int numberOfDownloadedLockedLevels;

    /// <summary>
    /// Caching.ClearCache returns false when cached bundles are in use, and nothing is cleared in
    /// that case. The method is also available from the inspector context menu.
    /// </summary>
    [ContextMenu("Clear Cache")]
    public void CleanCache()
    {
        // Clear all cached AssetBundles
        if (Caching.ClearCache())
        {
            Debug.Log("AssetManagement Successfully cleaned the cache.");
        }
        else
        {
            Debug.Log("AssetManagement Cache is being used.");
        }
    }

    /// <summary>
    /// The first instance survives scene loads and starts Addressables initialization. Any later
    /// instance is destroyed at once, so only one controller runs downloads.
    /// </summary>
    public void Awake()
    {
        if (AssetManagementController.instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            AssetManagementController.instance = this;
            Addressables.InitializeAsync();
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    /// <summary>
    /// Callers compare this value with 40 and 5, in whatever units CheckAvailableSpace returns.
    /// </summary>
    private int GetAvailableSpace()
    {
        return SimpleDiskUtils.DiskUtils.CheckAvailableSpace("C:/");
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Requests testAddress and passes true to the callback when the request finished without an
    /// error string. The callback runs only after the request completes, so callers must put their
    /// follow-up logic inside it.
    /// </summary>
    IEnumerator checkInternetConnection(System.Action<bool> action)
    {
        WWW www = new WWW(testAddress);
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    /// <summary>
    /// Inspector overrides that simulate the wall, no connection, low storage or cellular data in
    /// LevelsLoaded and DidHitTheWall.
    /// </summary>
    [Header("Testing")]
    public bool forceWall = false;
    public bool forceOffline = false;
    public bool forceLowStorage = false;
    public bool forceMobileData = false;

    /// <summary>
    /// A level needs downloading when its label locations fail to load, when the size query fails,
    /// or when the remaining download size is above zero bytes. Such levels get the NotDownloaded
    /// state and are appended to onlineLevels. Fully cached levels are left unchanged.
    /// </summary>
    public IEnumerator CheckLevelDownloadState(SingleLevel level, Addressables.MergeMode mergeMode)
    {
        Debug.Log("Loading.. checking level " + level.levelName);
        bool levelIsReady = true;

        List<string> labels = level.GetLabelsForDownload();

        var handle = Addressables.LoadResourceLocationsAsync(labels, mergeMode);
        yield return handle;
        if (handle.Status != AsyncOperationStatus.Succeeded)
        {
            levelIsReady = false;;
        }

        // This still runs when the location lookup failed; levelIsReady is already false then, so
        // the level is queued whatever the size result is.
        var getDownloadSize = Addressables.GetDownloadSizeAsync(handle.Result);
        yield return getDownloadSize;

        if (getDownloadSize.Status != AsyncOperationStatus.Succeeded)
        {
            //Problem
            levelIsReady = false;
        }
        else
        {
            if (getDownloadSize.Result > 0)
            {
                //Needs to download more
                levelIsReady = false;
            }
        }


        if (!levelIsReady)
        {
            level.SetDownloadState(SingleLevel.DownloadState.NotDownloaded);

            // The Contains check keeps repeated checks of the same level from queuing it twice.
            if (!onlineLevels.Contains(level))
            {
                onlineLevels.Add(level);
            }

            Debug.Log("Loading.. checking level failed " + level.levelName);
        }
        else
        {
            Debug.Log("Loading.. checking level ready " + level.levelName);
        }
    }

    /// <summary>
    /// Writes the remaining download size in bytes for the labels into lastSize, or -1 if the size
    /// query fails, then releases both handles. GetSizeNextXLevels reads lastSize after yielding on
    /// this coroutine.
    /// </summary>
    public IEnumerator GetDownloadSizeCoroutine(List<string> labels, Addressables.MergeMode mergeMode, bool saveResult = false)
    {
        Debug.Log("AssetManagement GetDownloadSizeCoroutine: 1");


        var handle = Addressables.LoadResourceLocationsAsync(labels, mergeMode);

        yield return handle;

        var getDownloadSize = Addressables.GetDownloadSizeAsync(handle.Result);
        yield return getDownloadSize;

        Debug.Log(getDownloadSize.Status);

        if (getDownloadSize.Status == AsyncOperationStatus.Succeeded)
        {
            lastSize = getDownloadSize.Result;
        }
        else
        {
            lastSize = -1;
        }

        Debug.Log("AssetManagement GetDownloadSizeCoroutine: 3");


        Addressables.Release(handle);
        Addressables.Release(getDownloadSize);

    }

    private float currentPercentageDone;

    /// <summary>
    /// Downloads every bundle the labels depend on. Auto-release is off, so both handles are
    /// released by hand on each branch. Success marks the level Downloaded, which lets
    /// RefreshLevelsList drop it. Failure sets downloadFailed, which DownloadNextXLevels checks
    /// after each level.
    /// </summary>
    public IEnumerator PreloadAssetsCoroutine(List<string> labels, Addressables.MergeMode mergeMode, SingleLevel level)
    {
        Debug.Log("AssetManagement PreloadAssetsCoroutine: 1");

        currentPercentageDone = 0f;

        var handle = Addressables.LoadResourceLocationsAsync(labels, mergeMode);
        yield return handle;

        Debug.Log("AssetManagement PreloadAssetsCoroutine: " + handle.Result.ToString());

        var downloadDependencies= Addressables.DownloadDependenciesAsync(handle.Result, false);

        yield return downloadDependencies;

        Debug.Log("AssetManagement downloadDependencies " + downloadDependencies.Status.ToString());

        if (downloadDependencies.Status == AsyncOperationStatus.Succeeded)
        {
            level.SetDownloadState(SingleLevel.DownloadState.Downloaded);
            Debug.Log("downloadSuccess");
            Addressables.Release(handle);
            Addressables.Release(downloadDependencies);
        }
        else
        {
            Debug.Log("downloadFailed");
            downloadFailed = true;
            Addressables.Release(handle);
            Addressables.Release(downloadDependencies);
            yield break;
        }
    }

    /// <summary>
    /// Starts the loop by name so StopCheckingOnRepeat can stop it with the same string. Unity's
    /// string form of StopCoroutine only stops coroutines that were started by string.
    /// </summary>
    public void NoInternetOnLevelLoadShown()
    {
        StartCoroutine("CheckInternetOnRepeat");
    }

    public void StopCheckingOnRepeat()
    {
        StopCoroutine("CheckInternetOnRepeat");
    }

    /// <summary>
    /// Waits one second, checks the connection, then either closes the no-internet dialog or starts
    /// another round. It therefore polls about once per second until connected or stopped.
    /// </summary>
    IEnumerator CheckInternetOnRepeat()
    {
        yield return new WaitForSeconds(1);

        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            if (isConnected)
            {
                UIManager.instance.closeDialog.Invoke(DialogIDs.NoInternetLevelDialog);
            }
            else
            {
                NoInternetOnLevelLoadShown();
            }
        }));
    }

    /// <summary>
    /// Returns at once when no level is queued. Otherwise the decision runs inside the connectivity
    /// callback. If the wall is hit and the call is not from game start, the menus are closed and
    /// one dialog is shown. If not, a background download starts unless one is already running.
    /// </summary>
    public void LevelsLoaded(bool onGameStarted = false)
    {
        if (onlineLevels.Count == 0)
        {
            Debug.Log("AssetManagement Nema nivoa za skidanje");
            return;
        }

        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            if (DidHitTheWall() && !onGameStarted)
            {
                Debug.Log("AssetManagement: DidHitTheWall");

                // Storage is checked before connectivity, so the clear-space dialog is shown even
                // when offline.
                if (GetAvailableSpace() < 40 || forceLowStorage)
                {
                    Debug.Log("AssetManagement No room for additional content");
                    // No room for additioanl content
                    UIManager.instance.closeDialog.Invoke(DialogIDs.ChooseLevel);
                    UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
                    UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
                    UIManager.instance.showDialog.Invoke(DialogIDs.AdditionalContentClearSpaceDialog);

                    return;
                }

                if (isConnected && !forceOffline)
                {
                    Debug.Log("AssetManagement Has internet");

                    // ReachableViaLocalAreaNetwork covers Wi-Fi and wired connections; every other
                    // reachability value takes the cellular branch, because the test request has
                    // already succeeded.
                    if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && !forceMobileData)
                    {
                        Debug.Log("AssetManagement Connected via WiFi/Wired");
                        // Wifi/Wired
                        UIManager.instance.closeDialog.Invoke(DialogIDs.ChooseLevel);
                        UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
                        UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
                        UIManager.instance.showDialog.Invoke(DialogIDs.AdditionalContentWifiDialog);
                    }
                    else
                    {
                        Debug.Log("AssetManagement Connected via Cellular");
                        // Cellular
                        UIManager.instance.closeDialog.Invoke(DialogIDs.ChooseLevel);
                        UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
                        UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
                        UIManager.instance.showDialog.Invoke(DialogIDs.AdditionalContentMobileDataDialog);
                    }
                }
                else
                {
                    Debug.Log("Doesn't have internet");
                    // No internet conexion

                    UIManager.instance.closeDialog.Invoke(DialogIDs.ChooseLevel);
                    UIManager.instance.closeDialog.Invoke(DialogIDs.MainMenu);
                    UIManager.instance.closeDialog.Invoke(DialogIDs.GamePlayMenu);
                    UIManager.instance.showDialog.Invoke(DialogIDs.AdditionalContentConnectToInternetDialog);
                }
            }
            else
            {
                Debug.Log("AssetManagement: has available levels");
                if (isConnected && !forceOffline)
                {
                    Debug.Log("AssetManagement Has internet");

                    if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && !forceMobileData)
                    {
                        Debug.Log("AssetManagement Connected via WiFi/Wired");

                        // isCurrentlyDownloading stops a second background run from starting while
                        // one is in progress. The dialog path does not check this flag.
                        if (!isCurrentlyDownloading)
                        {
                            StartCoroutine(DownloadAllLevels());
                        }
                    }
                    else
                    {
                        Debug.Log("AssetManagement Connected via Cellular");
                        // Cellular
                        if (!isCurrentlyDownloading)
                        {
                            // On cellular only the first queued level is fetched, and only when
                            // free space is above 5.
                            if(GetAvailableSpace() > 5 && !forceLowStorage)
                                StartCoroutine(DownloadSingleLevel(onlineLevels[0]));
                        }
                    }
                }
                else
                {
                    Debug.Log("Doesn't have internet");
                    // No internet conexion
                }
            }            
        }));

    }

    private bool isCurrentlyDownloading = false;

    /// <summary>
    /// forceWall overrides everything. With an empty queue there is nothing to wall off, so the
    /// result is false; otherwise LevelOrder decides.
    /// </summary>
    public bool DidHitTheWall()
    {
        if (forceWall)
            return true;

        if (onlineLevels.Count == 0)
        {
            return false;
        }
        else
        {
            return LevelOrder.instance.IsWallHit();
        }
    }

    /// <summary>
    /// Runs the same check as after loading but never with the game-start exemption, so finishing a
    /// level can bring up the wall dialogs.
    /// </summary>
    public void LevelFinishedReaction()
    {
        LevelsLoaded(false);
    }

    /// <summary>
    /// Downloads queued levels one after another, waiting for each PreloadAssetsCoroutine to
    /// finish; a failed level does not stop the loop. The list is not pruned inside the loop, so
    /// indices stay stable. It is pruned once at the end, also after an early stop for low space.
    /// </summary>
    IEnumerator DownloadAllLevels()
    {
        isCurrentlyDownloading = true;

        Debug.Log("--------------------------------------------------");

        for (int i = 0; i < onlineLevels.Count; i++)
        {
            Debug.Log("AssetManagement Downloading online level: " + onlineLevels[i].levelName);

            if(GetAvailableSpace() < 5)
            {
                isCurrentlyDownloading = false;
                Debug.Log("AssetManagement no more space");
                //no more space
                break;
            }

            List<string> labels = onlineLevels[i].GetLabelsForDownload();

            yield return StartCoroutine(PreloadAssetsCoroutine(labels, Addressables.MergeMode.Union, onlineLevels[i]));

            Debug.Log("-------------------------------------------------- " + i.ToString());
        }

        Debug.Log("AssetManagement All levels downloaded");

        yield return null;

        isCurrentlyDownloading = false;

        RefreshLevelsList();
    }

    /// <summary>
    /// Walks backwards so a removal does not shift indices still to be visited. With [A, B, C] and
    /// B downloaded, i=1 removes B and i=0 still reaches A.
    /// </summary>
    private void RefreshLevelsList()
    {
        for(int i = onlineLevels.Count - 1; i >= 0; i--)
        {
            if(onlineLevels[i].downloadState == SingleLevel.DownloadState.Downloaded)
            {
                onlineLevels.Remove(onlineLevels[i]);
            }
        }
    }

    /// <summary>
    /// Works like one step of DownloadAllLevels for a single level. The busy flag is held during
    /// the download, and the queue is pruned afterwards.
    /// </summary>
    IEnumerator DownloadSingleLevel(SingleLevel level)
    {
        isCurrentlyDownloading = true;

        List<string> labels = level.GetLabelsForDownload();

        yield return StartCoroutine(PreloadAssetsCoroutine(labels, Addressables.MergeMode.Union, level));

        isCurrentlyDownloading = false;

        RefreshLevelsList();
    }

    private long lastSize;

    /// <summary>
    /// Blocks a second dialog-driven download while one runs. It is cleared at the end of
    /// DownloadNextXLevels.
    /// </summary>
    private bool downloadFromDialogStarted = false;

    public void DownloadNextLevelsFromDialog(int count, DownloadDialog returnHere)
    {
        if (downloadFromDialogStarted)
            return;

        StartCoroutine(DownloadNextXLevels(count, returnHere));
    }

    public void GetDownloadSizeFromDialog(int count, DownloadDialog returnHere)
    {
        StartCoroutine(GetSizeNextXLevels(count, returnHere));
    }

    /// <summary>
    /// Collects the labels of the first count queued levels (fewer if the queue is shorter) into
    /// one list and asks for their combined size. The dialog receives bytes divided by one million,
    /// so 25,000,000 becomes 25. A zero or failed (-1) result sends 20 instead.
    /// </summary>
    IEnumerator GetSizeNextXLevels(int count, DownloadDialog returnHere)
    {
        List<string> labels = new List<string>();

        for(int i = 0; i < count && i < onlineLevels.Count; i++)
        {
            List<string> currLabels = onlineLevels[i].GetLabelsForDownload();
            for(int j = 0; j < currLabels.Count; j++)
            {
                labels.Add(currLabels[j]);
            }
        }

        yield return StartCoroutine(GetDownloadSizeCoroutine(labels, Addressables.MergeMode.Union, true));

        if (lastSize > 0)
            returnHere.SetSizeOfDownload(lastSize / 1000000f);
        else
            returnHere.SetSizeOfDownload(20f);
    }

    /// <summary>
    /// Resets downloadFailed first so an earlier failure does not end this run. After each finished
    /// level it reports i+1 completed. Low space or a failed download stops the loop, and the
    /// dialog then gets DownloadFailed; otherwise it gets DownloadComplete. The queue is pruned
    /// only at the end, so indices stay valid.
    /// </summary>
    IEnumerator DownloadNextXLevels(int count, DownloadDialog returnHere)
    {
        downloadFromDialogStarted = true;
        downloadFailed = false;
        for (int i = 0; i < count && i < onlineLevels.Count; i++)
        {
            Debug.Log("Downloading online level: " + onlineLevels[i].levelName);
            if (GetAvailableSpace() < 5)
            {
                downloadFailed = true;
                Debug.Log("no more space");
                //no more space
                break;
            }

            List<string> labels = onlineLevels[i].GetLabelsForDownload();



            yield return StartCoroutine(PreloadAssetsCoroutine(labels, Addressables.MergeMode.Union, onlineLevels[i]));
            if (downloadFailed)
            {
                break;
            }

            returnHere.SetProgress(i+1);
        }

        if (downloadFailed)
        {
            returnHere.DownloadFailed();
        }
        else
        {
            returnHere.DownloadComplete();
        }

        downloadFromDialogStarted = false;
        RefreshLevelsList();
    }

    /// <summary>
    /// Set by PreloadAssetsCoroutine on failure and by the space check in DownloadNextXLevels,
    /// which reads it after each level.
    /// </summary>
    bool downloadFailed = false;
}
