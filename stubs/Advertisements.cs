// Stand-in for Unity Ads (UnityEngine.Advertisements), an ad service that is not rebuilt: no ad is
// fetched; once initialized an ad is ready, and a shown ad is watched to its end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isSupported = true;
		public static bool allowPrecache;
		public static bool initialized;

		public static void Initialize (string appId, bool testMode) { initialized = true; }

		public static bool isReady (string zoneId) => initialized;

		public static void Show (string zoneId, ShowOptions options)
		{
			options.resultCallback (isReady (zoneId) ? ShowResult.Finished : ShowResult.Failed);
		}
	}
}
