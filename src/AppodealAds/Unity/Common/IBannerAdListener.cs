namespace AppodealAds.Unity.Common
{
	public interface IBannerAdListener
	{
		/// <summary>
		/// isPrecache marks whether the loaded banner is a precache one.
		/// </summary>
		void onBannerLoaded(bool isPrecache);

		void onBannerFailedToLoad();

		void onBannerShown();

		void onBannerClicked();
	}
}
