/*
 * Allows an ad once every numberOfCallBetweenAds calls, keeping the running count under one
 * EncryptedPlayerPrefs key.
 */
using UnityEngine;

public class FrequencyAdvertisingHandler : AdvertisingHandler
{
    public int numberOfCallBetweenAds;

    public override bool CanDisplayAd()
    {
        bool bCanDisplayAd = false;

        int iNumberOfCall = EncryptedPlayerPrefs.GetInt("number_of_call", 0);

        iNumberOfCall++;

        // With a value of 3, calls one and two store 1 and 2; the third reaches 3, allows the ad
        // and stores 0.
        if (iNumberOfCall >= numberOfCallBetweenAds)
        {
            bCanDisplayAd = true;
            EncryptedPlayerPrefs.SetInt("number_of_call", 0);
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("number_of_call", iNumberOfCall);
        }

        return bCanDisplayAd;
    }

    public override void AdDisplayed()
    {
    }
}
