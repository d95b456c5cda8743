// Stand-in for the AdMob plugin (GoogleMobileAd, GoogleMobileAdBanner, GADBannerSize), an ad service
// that is not rebuilt: ads load at once and nothing is shown; it keeps what was shown.
using System;
using UnityEngine;

public enum GADBannerSize { SMART_BANNER }

public static class GoogleMobileAd
{
	public static event Action OnInterstitialClosed;
	public static bool IsInterstitialReady { get; private set; }
	public static int interstitialsShown;
	public static GoogleMobileAdBanner banner;

	public static void Init () { }

	public static GoogleMobileAdBanner CreateAdBanner (TextAnchor anchor, GADBannerSize size) => banner = new GoogleMobileAdBanner ();

	public static void LoadInterstitialAd () { IsInterstitialReady = true; }

	// The viewer closes the interstitial as soon as it is shown.
	public static void ShowInterstitialAd ()
	{
		IsInterstitialReady = false;
		interstitialsShown++;
		OnInterstitialClosed?.Invoke ();
	}
}

// Loaded as soon as it is created, and off screen until shown.
public class GoogleMobileAdBanner
{
	public bool ShowOnLoad;
	public bool IsLoaded => true;
	public bool IsOnScreen { get; private set; }

	public void Show () { IsOnScreen = true; }

	public void Hide () { IsOnScreen = false; }
}
