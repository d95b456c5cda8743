// Stand-in for the StartApp ad SDK (StartApp.StartAppWrapper), an ad service that is not rebuilt:
// no ad is fetched or shown; it keeps what was loaded, shown and which banner is up.
namespace StartApp
{
	public static class StartAppWrapper
	{
		public interface VideoListener { void onVideoCompleted (); }

		public enum BannerType { AUTOMATIC }

		public enum BannerPosition { TOP }

		public static bool adLoaded;
		public static int adsShown;
		public static BannerPosition? banner;

		public static void init () { }

		// No video plays here, so the listener is never called.
		public static void setVideoListener (VideoListener listener) { }

		public static void loadAd () { adLoaded = true; }

		public static void showAd ()
		{
			if (adLoaded)
				adsShown++;
			adLoaded = false;
		}

		public static void addBanner (BannerType type, BannerPosition position) { banner = position; }

		public static void removeBanner (BannerPosition position)
		{
			if (banner == position)
				banner = null;
		}
	}
}
