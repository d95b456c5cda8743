/*
 * Runs two ad networks side by side. Start preloads a hidden AdMob banner and both interstitials,
 * and reloads the AdMob interstitial each time it closes. The admob and startapp flags are shared
 * state: ShowAD flips them to alternate interstitials between the networks. ShowBanner only reads
 * the flags, so the banner network it picks depends on which interstitial ran last.
 */
using UnityEngine;
using System.Collections.Generic;
using StartApp;

public class AdLoader : MonoBehaviour {

    public string testDeviceID;
    
    public bool admob;
    public bool startapp;

    public GADBannerSize size = GADBannerSize.SMART_BANNER;
    public TextAnchor anchor = TextAnchor.LowerCenter;

	private GoogleMobileAdBanner banner;
	VideoListenerImplementation videoListener;

    private static Dictionary<string, GoogleMobileAdBanner> _registeredBanners = null;

    void Start()
    {
        GoogleMobileAd.Init();

        banner = GoogleMobileAd.CreateAdBanner(anchor, size);
        // The banner loads in the background but stays hidden until ShowAdmobBanner calls Show.
        banner.ShowOnLoad = false;

        StartAppWrapper.init();
        videoListener = new VideoListenerImplementation();
        StartAppWrapper.setVideoListener(videoListener);
        StartAppWrapper.loadAd();

        GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;

        GoogleMobileAd.LoadInterstitialAd();
    }

	void OnInterstitialClosed()
	{
		// Loads the next interstitial as soon as one closes, so IsInterstitialReady can be true on
		// a later ShowAdMob call.
		GoogleMobileAd.LoadInterstitialAd ();
	}

    void ShowAdMob()
    {
        if (GoogleMobileAd.IsInterstitialReady)
        {
            print("show admob");
            GoogleMobileAd.ShowInterstitialAd();
        }

        // The flags change even when no interstitial was ready, so the next ShowAD still moves on
        // to StartApp.
        admob = true;
        startapp = false;
    }

    void ShowStartApp()
    {
        print("show startapp");
        StartAppWrapper.showAd();
        // Preloads the following StartApp ad straight after showing this one.
        StartAppWrapper.loadAd();

        admob = false;
        startapp = true;
    }

	public void ShowAdmobBanner()
	{
        print("show admob banner");

        StartAppWrapper.removeBanner(StartAppWrapper.BannerPosition.TOP);
		if (banner.IsLoaded && !banner.IsOnScreen) {
            banner.Show ();
		}
	}

    public void ShowStartappBanner()
    {
        print("show startapp banner");

        StartAppWrapper.addBanner(StartAppWrapper.BannerType.AUTOMATIC, StartAppWrapper.BannerPosition.TOP);
        if (banner.IsLoaded && banner.IsOnScreen) {
            banner.Hide();
        }
    }

    public void HideBanner()
    {
        print("hide banner");

        if (banner.IsLoaded && banner.IsOnScreen)
        {
            banner.Hide();
        }
        StartAppWrapper.removeBanner(StartAppWrapper.BannerPosition.TOP);
    }

    public void ShowAD()
    {
        // Starting from false/false, AdMob shows and the flags become true/false. The next call
        // shows StartApp and sets false/true, then AdMob comes again. If both flags are true,
        // nothing runs.
        if (!admob)
        {
            ShowAdMob();
        }
        else if (!startapp)
        {
            ShowStartApp();
        }
    }

    public void ShowBanner()
    {
        if (!admob)
        {
            ShowAdmobBanner();
        }
        else if (!startapp)
        {
            ShowStartappBanner();
        }
    }

	public class VideoListenerImplementation : StartAppWrapper.VideoListener {
		public void onVideoCompleted() {
		}
	}
}
