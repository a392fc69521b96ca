// Stand-in for the AdMob SDK (GoogleMobileAds.Api), an ad service: ads load and close on later frames, nothing is shown.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class InterstitialAd
    {
        /// <summary>Stand-in setting: when true, every load fails.</summary>
        public static bool bFailLoads;
        private readonly string sAdUnitId;

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<EventArgs> AdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string _sAdUnitId)
        {
            sAdUnitId = _sAdUnitId;
        }

        /// <summary>Reports AdLoaded, or AdFailedToLoad, from the frame loop.</summary>
        public void LoadAd(AdRequest _request)
        {
            PlayerLoop.Later(() =>
            {
                if (bFailLoads)
                {
                    if (AdFailedToLoad != null) AdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "no fill" });
                }
                else if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
            });
        }

        /// <summary>Releases the ad: its handlers are dropped.</summary>
        public void Destroy()
        {
            AdLoaded = null;
            AdClosed = null;
            AdFailedToLoad = null;
        }

        public void Show()
        {
            Console.WriteLine("Interstitial ad " + sAdUnitId);
            PlayerLoop.Later(() => { if (AdClosed != null) AdClosed(this, EventArgs.Empty); });
        }
    }
}
