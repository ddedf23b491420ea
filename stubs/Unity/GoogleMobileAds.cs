// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad service is reached; a loaded ad is
// ready at once, and showing or destroying one prints a line.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { Console.WriteLine("Google Mobile Ads: banner shown"); }

        public void Destroy() { Console.WriteLine("Google Mobile Ads: banner destroyed"); }
    }

    public class InterstitialAd
    {
        bool loaded;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }

        /// <summary>True once loaded, until shown.</summary>
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            loaded = false;
            Console.WriteLine("Google Mobile Ads: interstitial shown");
        }
    }
}
