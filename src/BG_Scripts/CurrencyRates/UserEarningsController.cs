/*
 * Keeps a persistent lifetime total of user revenue in US dollars and reports it. This singleton
 * MonoBehaviour listens to three static UnityEvents. One registers a product's local price, one
 * converts a registered product's price through CurrencyConversationHelper and adds it, and one
 * adds a dollar amount directly. Each addition updates the saved total, a user property, the
 * session counters and the one-time milestone events. On Start it refreshes the rate JSON from the
 * web when the last successful fetch is missing or older than 1440 minutes. When the app pauses,
 * it logs the session totals and resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Networking;
using Boomlagoon.JSON;

public class UserEarningsController : MonoBehaviour
{
    /// <summary>
    /// Dollar thresholds in ascending order; FireAppropriateFBEvents stops at the first floor not
    /// exceeded, so the ordering matters.
    /// </summary>
    private List<UserEarningsFloors> _userEarningsFloorList = new List<UserEarningsFloors>
    {
        new UserEarningsFloors(0.05f,"ltv_0005"),
        new UserEarningsFloors(0.1f,"ltv_0010"),
        new UserEarningsFloors(0.5f,"ltv_0050"),
        new UserEarningsFloors(1f,"ltv_0100"),
        new UserEarningsFloors(5f,"ltv_0500"),
        new UserEarningsFloors(10f,"ltv_1000"),

    };

    public static UserEarningsController instance;

    private const string USER_TOTAL_EARNINGS_PREFS_KEY = "USER_TOTAL_EARNINGS_PREFS_KEY";

    /// <summary>
    /// Every read and write goes to PlayerPrefs, and each write is saved at once, so the total
    /// survives restarts.
    /// </summary>
    private float UserTotalEarningsInUsDollars
    {
        get => PlayerPrefs.GetFloat(USER_TOTAL_EARNINGS_PREFS_KEY, 0f);
        set
        {
            PlayerPrefs.SetFloat(USER_TOTAL_EARNINGS_PREFS_KEY, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The arguments are the amount in dollars and whether it came from an ad.
    /// </summary>
    public class AddNewUserEarningsEvent : UnityEvent<float, bool>
    {

    }

    public static readonly AddNewUserEarningsEvent addNewUserEarningsEvent = new AddNewUserEarningsEvent();


    public class InAppPrice
    {
        float inappValue;
        string isoCurrencyCode;

        public InAppPrice(float inappValue, string isoCurrencyCode)
        {
            this.inappValue = inappValue;
            this.isoCurrencyCode = isoCurrencyCode;
        }

        public float InappValue => inappValue;

        public string IsoCurrencyCode => isoCurrencyCode;
    }

    /// <summary>
    /// Static and keyed by product id; the first price registered for an id is kept and later ones
    /// are ignored.
    /// </summary>
    private static Dictionary<string, InAppPrice> inappPricesDictionary = new Dictionary<string, InAppPrice>();

    public class AddNewInAppPriceEvent : UnityEvent<string, InAppPrice>
    {

    }

    public static readonly AddNewInAppPriceEvent addNewInAppPriceEvent = new AddNewInAppPriceEvent();


    public class AddNewInappToEarnings : UnityEvent<string>
    {

    }

    public static readonly AddNewInappToEarnings addNewInappToEarnings = new AddNewInappToEarnings();

    private System.DateTime currentDate;
    private System.DateTime oldDate;
    private const string currency_fetch_success_time_prefs_key = "currency_fetch_success_time_prefs_key";
    /// <summary>
    /// Minutes, so 1440 means one day.
    /// </summary>
    private const double min_time_diff_between_requests = 1440;
    public string jsonCurrencyLink = "https://rates.example/latest.json";

    /// <summary>
    /// Example: a last success 25 hours ago gives 1500 minutes, which is greater than 1440, so a
    /// refresh is needed.
    /// </summary>
    private bool CheckIfCurrencyRefreshIsRequired()
    {
        if (!PlayerPrefs.HasKey(currency_fetch_success_time_prefs_key))
        {
            return true;
        }

        currentDate = System.DateTime.Now;
        // The timestamp is stored as the string form of DateTime.ToBinary and is decoded back
        // here.
        oldDate = System.DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(currency_fetch_success_time_prefs_key, System.DateTime.Now.ToBinary().ToString())));

        System.TimeSpan difference = currentDate.Subtract(oldDate);

        Debug.LogWarning("difference.Minutes: " + difference.TotalMinutes);

        return (difference.TotalMinutes) > min_time_diff_between_requests;

    }

    private const string rev_property_name = "total_rev_property";

    private float currentSessionRevenue;
    private float currentSessionRevenueForAds;

	/// <summary>
	/// Only the first instance survives scene loads; later copies are destroyed before their Start
	/// runs, so listeners are attached once.
	/// </summary>
	private void Awake()
	{
        if(instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
	}

	// Start is called before the first frame update
	void Start()
    {
        // The listeners are attached in Start, so events raised before this point are not handled.
        addNewUserEarningsEvent.AddListener(AddNewUserEarningsHandler);
        addNewInAppPriceEvent.AddListener(AddNewInAppPriceHandler);
        addNewInappToEarnings.AddListener(AddNewInAppToEarningsHandler);
        if (CheckIfCurrencyRefreshIsRequired())
        {
            StartCoroutine(CurrencyRefresher());
        }
    }

    private IEnumerator CurrencyRefresher()
    {

            // Get it from the web
            using (UnityWebRequest www = UnityWebRequest.Get(jsonCurrencyLink))
        {
            yield return www.SendWebRequest();

            // Only a network error stops the body being stored; in that case the timestamp is
            // unchanged, so the next Start tries again.
            if (!www.isNetworkError)
            {
                CurrencyConversationHelper.StoreJsonInMemory(www.downloadHandler.text);
                PlayerPrefs.SetString(currency_fetch_success_time_prefs_key, System.DateTime.Now.ToBinary().ToString());
                PlayerPrefs.Save();
            }
        }

        
    }

    private void AddNewUserEarningsHandler(float newEarnings, bool isAd)
    {
        // The total is written before FireAppropriateFBEvents, so the milestones are checked
        // against the new total.
        UserTotalEarningsInUsDollars += newEarnings;

        currentSessionRevenue += newEarnings;

        SetUserTotalRevProperty();

        FireAppropriateFBEvents();
        if (isAd)
        {
            // The ad counter is a subset of currentSessionRevenue, which has already been
            // increased above.
            currentSessionRevenueForAds += newEarnings;
        }
    }

    private void AddNewInAppPriceHandler(string inappId, InAppPrice inappPrice)
    {
        if (!inappPricesDictionary.ContainsKey(inappId))
        {
            inappPricesDictionary.Add(inappId, inappPrice);
        }
    }

    /// <summary>
    /// An unknown id or a failed conversion still passes 0 through, which refreshes the user
    /// property and the milestones without changing the total.
    /// </summary>
    private void AddNewInAppToEarningsHandler(string inappID)
    {
        float value = 0;

        if (inappPricesDictionary.ContainsKey(inappID))
        {
            InAppPrice inappPrice = inappPricesDictionary[inappID];
            value = CurrencyConversationHelper.ReturnPriceInUSDollars(inappPrice.IsoCurrencyCode, inappPrice.InappValue);
        }

		AddNewUserEarningsHandler(value, false);
    }

    private void SetUserTotalRevProperty()
    {
        if(EventLoggingController.instance != null)
        {
            EventLoggingController.instance.SetUserProperty(rev_property_name, UserTotalEarningsInUsDollars.ToString());
        }
    }

    private void FireAppropriateFBEvents()
    {
        // Example: a total of 0.7 exceeds 0.05, 0.1 and 0.5, then the loop stops at 1; each floor
        // logs its event only once ever.
        for (int i = 0; i < _userEarningsFloorList.Count && UserTotalEarningsInUsDollars > _userEarningsFloorList[i].UserFloorValue; ++i)
        {
            _userEarningsFloorList[i].LogAppropriateEventIfNeeded();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void ResetRevenueForCurrentSession()
    {
        currentSessionRevenue = 0;
        currentSessionRevenueForAds = 0;
    }

    /// <summary>
    /// Session revenue therefore covers the time since the last pause, not since launch.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if(EventLoggingController.instance != null)
            {
                EventLoggingController.instance.LogEventForCurrentSessionEarnings(currentSessionRevenue);
            }
            if (EventLoggingController.instance != null)
            {
                EventLoggingController.instance.LogEventForCurrentSessionEarningsForAds(currentSessionRevenueForAds);
            }
            ResetRevenueForCurrentSession();
        }
    }
}
