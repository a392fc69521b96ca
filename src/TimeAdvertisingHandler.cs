/*
 * Allows an ad once secondsBetweenAds have passed since AdDisplayed last stored the local time as
 * a FILETIME tick string.
 */
using UnityEngine;
using System;

public class TimeAdvertisingHandler : AdvertisingHandler
{
    public float secondsBetweenAds;

    public override bool CanDisplayAd()
    {
        bool bCanDisplayAd = false;

        float secondsSinceLastAd = SecondsSinceLastAd();

        if (secondsSinceLastAd >= secondsBetweenAds)
        {
            bCanDisplayAd = true;
        }

        return bCanDisplayAd;
    }

    public override void AdDisplayed()
    {
        EncryptedPlayerPrefs.SetString("time_of_the_last_ad", DateTime.Now.ToFileTime().ToString());
    }

    float SecondsSinceLastAd()
    {
        // With no stored time, the default "0" makes the gap enormous, so the first check allows
        // an ad.
        long lastAdTime = long.Parse(EncryptedPlayerPrefs.GetString("time_of_the_last_ad", "0"));
        long currentTime = DateTime.Now.ToFileTime();
        long deltatime = (currentTime - lastAdTime);

        // FILETIME and TimeSpan ticks are both 100 ns, and the long division truncates: 25,000,000
        // ticks gives 2 seconds.
        return deltatime / TimeSpan.TicksPerSecond;
    }
}
