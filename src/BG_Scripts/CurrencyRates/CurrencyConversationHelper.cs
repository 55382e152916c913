/*
 * Converts a price in a given ISO currency into US dollars using a table of rates read from JSON.
 * The table is built lazily on the first conversion from a JSON string cached in PlayerPrefs; if
 * that cache is empty, it is seeded from a bundled text resource and saved. StoreJsonInMemory lets
 * other code overwrite the cached JSON. The static dictionary is built only while it is null, so
 * newly stored JSON affects conversions only once the dictionary is built again, such as in a new
 * process.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;

public class CurrencyConversationHelper
{    
    /// <summary>
    /// Built once and kept for the lifetime of the process; the keys are ISO codes from the JSON
    /// "rates" object.
    /// </summary>
    private static Dictionary<string, float> currencyConversationsDictionary;

    private string isoCurrencyCode;
    private float valueForConverting;


    private const string isoCodeForUSD = "USD";

    

    private const string json_rates_key = "rates";
    private const string json_currency_prefs_key = "json_currency_prefs_key";
    
    private const string jsonFileResourcePath = "CurrencyRates/currency_rates";

    /// <summary>
    /// Returns 0 when either currency is missing from the table or when any exception occurs,
    /// including a missing resource or unparsable JSON.
    /// </summary>
    public static float ReturnPriceInUSDollars(string isoCode, float valueForConverting)
    {

        float outPutValue = 0;

        try
        {
            if(currencyConversationsDictionary == null)
            {
                InitializeConversationDictionary();
            }
            // The USD entry must exist too, because both rates are expressed against the same base
            // in the JSON.
            if (currencyConversationsDictionary.ContainsKey(isoCode) && currencyConversationsDictionary.ContainsKey(isoCodeForUSD))
            {
                float valueOfIsoInCurrencyRates = currencyConversationsDictionary[isoCode];

                float valueOfIsoForUSD = currencyConversationsDictionary[isoCodeForUSD];

                // Converts to the base unit, then to dollars: with rates EUR 0.9 and USD 1.0, 9
                // EUR gives (9 / 0.9) * 1.0 = 10.
                outPutValue = (valueForConverting / valueOfIsoInCurrencyRates) * valueOfIsoForUSD;
            }
        }
        catch (Exception)
        {
        }

        return outPutValue;
    }

    private static void InitializeConversationDictionary()
    {
        // Assigned before parsing, so a parse failure leaves a non-null, partial table that later
        // calls do not rebuild.
        currencyConversationsDictionary = new Dictionary<string, float>();
        // Expects a top-level object whose "rates" member maps ISO codes to numbers.
        JSONNode jsonNode = JSON.Parse(GetJsonFromMemory())[json_rates_key];

        foreach (var isocode in jsonNode.Keys)
        {
            currencyConversationsDictionary.Add(isocode, jsonNode[isocode].AsFloat);
        }

    }

    public static void StoreJsonInMemory(string jsonString)
    {
        PlayerPrefs.SetString(json_currency_prefs_key, jsonString);
        PlayerPrefs.Save();
    }

    private static string GetJsonFromMemory()
    {
        //if we dont have anything in shared preferences
        if (!PlayerPrefs.HasKey(json_currency_prefs_key))
        {
            
            //We need to take it from resources
            string jsonString =  GetJsonFromResources();

            // Caches the bundled JSON so later reads come from PlayerPrefs.
            StoreJsonInMemory(jsonString);

            return jsonString;
        }
        else
        {
            //Return it from preferences
            return PlayerPrefs.GetString(json_currency_prefs_key);
        }
    }

    private static string GetJsonFromResources()
    {
        // A missing or non-text resource makes the cast null and throws here; the exception is
        // caught in ReturnPriceInUSDollars.
        return (Resources.Load(jsonFileResourcePath) as TextAsset).text;
    }
}
