// Stand-in for the ad SDK behind AdMobManagerScript (Google Mobile Ads, namespace GoogleMobileAds.Api): no network, no ads.
// A BannerView only records whether it is loaded and shown; AdMobManagerScript is the only user.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public string AdUnitId { get; private set; }
        public bool IsLoaded { get; private set; }
        public bool IsShown { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { AdUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { IsLoaded = true; IsShown = true; }
        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }
    }
}
