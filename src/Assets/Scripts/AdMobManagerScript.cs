/*
 * Keeps one persistent banner controller: Awake destroys later duplicates, and ShowBanner creates
 * and loads a bottom banner on first use and re-shows it afterwards.
 */
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// 広告バナーの管理（シーンをまたいで残る）
/// 広告除去を購入済み（userData.adRemove == 1）なら出さない
/// </summary>
public class AdMobManagerScript : MonoBehaviour {

	public static AdMobManagerScript Instance { get; private set; }

	public string adUnitId = "ca-app-pub-0000000000000000/0000000000";

	[HideInInspector]
	public BannerView bannerView;

	void Awake () {
		if (Instance != null) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void ShowBanner () {
		// A purchased ad removal hides a banner that was already created, rather than just
		// skipping creation.
		if (DataManagerScript.Instance.userData.adRemove == 1) {
			HideBanner ();
			return;
		}
		if (bannerView == null) {
			bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.Bottom);
			bannerView.LoadAd (new AdRequest.Builder ().Build ());
		} else {
			bannerView.Show ();
		}
	}

	public void HideBanner () {
		if (bannerView != null) {
			bannerView.Hide ();
		}
	}
}
