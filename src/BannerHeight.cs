/*
 * Returns the banner ad height, multiplied by the display density on Android, or 0 when no banner
 * service exists; e.g. height 50 at density 2 gives 100.
 */
using UnityEngine;
using TabTale.Plugins.PSDK;

public class BannerHeight {
	public static float GetHeight() {
		IPsdkBanners bannersService = PSDKMgr.Instance.GetBannersService();
		
		if (bannersService != null) {
			float height = bannersService.GetAdHeight() * GetScale();
			return height;	
		}
		
		return 0;
	}
	
	private static float GetScale() {
		if (Application.platform == RuntimePlatform.Android) {
			return DisplayMetricsAndroid.Density;
		}

		return 1;
	}
}
