/*
 * Describes one ad unit as an asset: its provider, platform unit ids, ad type, and enabled and
 * ready flags. InitializeAd creates a host GameObject, adds the component matching adType and
 * calls LoadAd. A placement checks HasAdReady and calls ShowAd, which remembers that placement;
 * AdShown clears the ready flag, and AdClosed reports the show back to the remembered placement,
 * so ShowAd must come before AdClosed. Click and reward events are passed to the AdsManager
 * instance.
 */
using UnityEngine;
using Ads.AdInterfaces;
using System;

[CreateAssetMenu(fileName = "AdPlacementSettings", menuName = "Ads/Ad Unit", order = 0)]
public class AdUnitId : ScriptableObject{

    public string remoteConfigId;
    public string uniqueId;

    public bool isEnabled;

    /// <summary>
    /// Cleared by AdShown; HasAdReady also needs isEnabled.
    /// </summary>
    public bool isReady;
    
    public bool isNative;
    
    public AdProvider adProvider;
    public string adUnitIdAndroid = "";
    public string adUnitIdIos = "";
    
    public AdType adType;
    
    private CustomAdInstance customAdInstance;
    private GameObject adInstanceObject;

    /// <summary>
    /// Set by ShowAd and read by AdClosed; null until the first ShowAd.
    /// </summary>
    private AdPlacementSettings currentPlacementSettings;

    public enum AdProvider{
        AdMob,
        Anzu,
        Adverty,
        AdInMo,
        
        AdMix
    }
    
    public enum AdType{
        Interstitial,
        NativeInterstitial,
        RewardedInterstitial,
        RewardedVideo,
        Banner,
        NativeBanner,
        AppOpen,
        InGameAdd
    }
    
    /*******  Ad Control   ********/
    
    public void InitializeAd()
    {
        // A disabled unit gets no host object, no component and no load.
        if (!isEnabled)
        {
            Debug.Log("ad unit inactive");
            return;
        }
        
        // The host object's name includes the ad type.
        adInstanceObject = new GameObject("adInstanceObject" + adType);
        
        switch (adType) {
            case AdType.Interstitial:
                customAdInstance = adInstanceObject.AddComponent<CustomAdMobInterstitialInstance>();
                break;
            case AdType.NativeInterstitial:
                customAdInstance = adInstanceObject.AddComponent<CustomAdMobNativeInterstitialInstance>();
                break;
            case AdType.RewardedInterstitial:

                customAdInstance = adInstanceObject.AddComponent<CustomAdMobRewardedInterstitialInstance>();
                break;
            case AdType.RewardedVideo:

                customAdInstance = adInstanceObject.AddComponent<CustomAdMobRewardedInstance>();
                break;
            case AdType.Banner:

                customAdInstance = adInstanceObject.AddComponent<CustomAdMobBannerInstance>();
                break;
            case AdType.NativeBanner:

                customAdInstance = adInstanceObject.AddComponent<CustomAdMobNativeBannerInstance>();
                break;
            case AdType.AppOpen:

                customAdInstance = adInstanceObject.AddComponent<CustomAdMobAppOpenInstance>();
                break;
        // InGameAdd gets a host object but no component, and LoadAd still runs.
        case AdType.InGameAdd:
            break;
        default:
                // Any unlisted adType value throws after the host object has been created.
                throw new ArgumentOutOfRangeException();
        }

        LoadAd();
    }

    public bool HasAdReady()
    {
        return isEnabled && isReady;
    }

    public void LoadAd()
    {
    }

    public void ShowAd(AdPlacementSettings placementSettings)
    {
        currentPlacementSettings = placementSettings;
    }

    public void HideAd()
    {
    }
    
    public void AdShown()
    {
        isReady = false;
    }

    public void AdClosed()
    {
        currentPlacementSettings.DidShowAd();
    }

    public void AdClicked()
    {
        Ads.AdsManager.instance.InterstitialClicked();
    }
    
    public void AdRewarded()
    {
        Ads.AdsManager.instance.RewardVideoWatched();
    }

    public void AdRewardedInterstitial()
    {
        Ads.AdsManager.instance.RewardedInterstitialWatched();
    }
    
    /*****  Json  *****/

    public string GetJson()
    {
        string json = JsonUtility.ToJson(this);

        if (!Application.isPlaying)
        {
            Debug.Log(json);
        }
                
        return json;
    }

    public void LoadFromJson(string json)
    {
        Debug.Log("Loading to :" + remoteConfigId + " \n" + json);

        // Overwrites this asset's own fields in place, and fields absent from the JSON keep their
        // values, unlike AdPlacementSettings, which copies chosen fields.
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
