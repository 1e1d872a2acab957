// Stand-in for the AdMob Android banner plugin (AdMobAndroid, AdMobAndroidAd): no ads are shown; it only
// keeps the publisher id, whether a banner exists and whether it shows, for tests to read.

public enum AdMobAndroidAd { phone320x50 }

public static class AdMobAndroid
{
	public static string publisherId { get; private set; }
	public static bool bannerExists { get; private set; }
	public static bool bannerShown { get; private set; }

	public static float getScreenDensity() { return 1; }
	public static void init(string publisherId) { AdMobAndroid.publisherId = publisherId; }
	public static void createBanner(AdMobAndroidAd type, float x, float y) { bannerExists = true; bannerShown = true; }
	public static void destroyBanner() { bannerExists = false; bannerShown = false; }
	public static void request() { }
	public static void showBanner(bool show) { bannerShown = bannerExists && show; }
}
