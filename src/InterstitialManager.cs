/*
 * Lazily created singleton that decides per location whether to show an AdMob interstitial,
 * counting calls under a per-location key through EncryptedPlayerPrefs. When an ad is due,
 * RequestInterstitial takes over and the stored callback runs when the ad ends. When none is due,
 * nothing is called back, so the caller must carry on from the false return.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System.Collections.Generic;

/// <summary>
/// Admob interstitial main manager
/// </summary>
public class InterstitialManager
{
	#region Singleton
	private static InterstitialManager m_Instance; 
	#endregion

	#region attributes

	private InterstitialAdEnded m_EventInterstitialEnded;
	/// <summary>
	/// Indexed by Location, so the add order must match the enum: LaunchPage 0, PlayAgain 1.
	/// </summary>
	private List<string> m_InterstitialNames = new List<string>();

	#endregion

	#region enum

	public enum Location
	{ 
		LaunchPage,
		PlayAgain
	}
	#endregion

	#region construct & destruct

	public InterstitialManager()
	{
		m_InterstitialNames.Add("YOUR_INTERSTITIAL_AD_UNIT_ID_LAUNCH_PAGE");
		m_InterstitialNames.Add("YOUR_INTERSTITIAL_AD_UNIT_ID_PLAY_AGAIN");
	}

	#endregion

	#region accessor

	public static InterstitialManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new InterstitialManager();
			}
			return InterstitialManager.m_Instance;
		}
	}
	#endregion

	#region public methods
	public delegate void InterstitialAdEnded();

	public bool ShowInterstitial(Location _location, InterstitialAdEnded _delegateEndInterstitial)
	{
		int iIdLocation = (int)_location;

		if (_delegateEndInterstitial != null)
		{
			// A null callback keeps the one stored by an earlier call.
			m_EventInterstitialEnded = _delegateEndInterstitial;
		}

		int iCompteurMenu = EncryptedPlayerPrefs.GetInt("ShowInterstitial" + _location.ToString(), 0);
		// LaunchPage shows from its second call on. This method never resets its counter, so it
		// stays at 1 and each later call shows.
		bool bShowLaunchPage = (_location == Location.LaunchPage && iCompteurMenu >= 1);
		// PlayAgain shows every third call: counters 0 and 1 return false and store 1 and 2, then
		// 2 shows and resets to 0.
		bool bShowPlayAgain = (_location == Location.PlayAgain && iCompteurMenu >= 2);
		if (bShowLaunchPage || bShowPlayAgain)
		{
			if (_location == Location.PlayAgain)
			{
				EncryptedPlayerPrefs.SetInt("ShowInterstitial" + _location.ToString(), 0);
			}
			RequestInterstitial(iIdLocation);
			return true;
		}
		else
		{
			EncryptedPlayerPrefs.SetInt("ShowInterstitial" + _location.ToString(), iCompteurMenu + 1);
            return false;
		}
	}

	#endregion

	#region private methods

	/// <summary>
	/// Each call makes a new ad; it is shown as soon as it loads, and the end callback fires when
	/// it fails or is closed, after which the ad is destroyed.
	/// </summary>
	private bool RequestInterstitial(int _location)
	{
		AdRequest request = new AdRequest.Builder().Build();

		InterstitialAd interstitial = new InterstitialAd(m_InterstitialNames[_location]);
		interstitial.LoadAd(request);

		interstitial.AdFailedToLoad += OnAdFailedToLoad;
		interstitial.AdLoaded += OnAdLoaded;
		interstitial.AdClosed += OnAdClosed;

		return true;
	}

	void OnAdFailedToLoad(object _sender, AdFailedToLoadEventArgs _args)
	{
		((InterstitialAd)_sender).Destroy();
		if (m_EventInterstitialEnded != null)
		{
			m_EventInterstitialEnded();
		}
	}
	void OnAdLoaded(object _sender, System.EventArgs _args)
	{
		((InterstitialAd)_sender).Show();
	}
	void OnAdClosed(object _sender, System.EventArgs _args)
	{
		((InterstitialAd)_sender).Destroy();
		if (m_EventInterstitialEnded != null)
		{
			m_EventInterstitialEnded();
		}
	}
	#endregion

}
