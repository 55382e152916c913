/*
 * Opens this app's store page through an Android intent and keeps a static reference to the most
 * recently woken instance. RateFunct builds the page URL from Application.identifier and starts an
 * ACTION_VIEW intent limited to the store app's package; failures are logged, not rethrown.
 * LogRateImpression records an event through EventLoggingController when that instance exists.
 */
using System.Collections;
using UnityEngine;


public class GPlayAppReview : MonoBehaviour
{
    public static GPlayAppReview instance;
    float rateTime;

    bool isFromSettings;
    void Awake()
    {
        instance = this;
    }

    public void CallAppRate(bool fromSettings)
    {
    }



    IEnumerator CallAppRateCor()
    {
        Debug.Log("CallAppRateCor called");

        yield return null;

    }

    public void RateFunct()
    {

        string url = "https://play.google.com/store/apps/details?id=" + Application.identifier;

        try
        { 

            string playStorePackageName = "com.android.vending";
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url);
            string actionView = new AndroidJavaClass("android.content.Intent").GetStatic<string>("ACTION_VIEW");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", actionView);
            intentObject.Call<AndroidJavaObject>("setData", uriObject);
               
            // Limiting the intent to the store package makes it open in the store app rather than
            // a browser; if that app is missing, startActivity throws and the catch logs it.
            intentObject.Call<AndroidJavaObject>("setPackage", playStorePackageName);
            currentActivity.Call("startActivity", intentObject);
        }
        catch (System.Exception e)
        {
            Debug.Log("EXCEPTION IN RATE: " + e.Message);
        }
    }

    


    void LogRateImpression()
    {
        if (EventLoggingController.instance != null)
        {
            EventLoggingController.instance.LogujFirebase("rate_dialog_impr");
        }

    }

}
