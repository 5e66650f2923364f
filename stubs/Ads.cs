// Stand-in for the ad service: it records what it is asked and shows no ad.
using System.Collections.Generic;

public class Ads
{
    static Ads instance;

    /// <summary>Every request, in order.</summary>
    public readonly List<string> Requests = new List<string>();

    public static Ads Instance()
    {
        if (instance == null)
            instance = new Ads();
        return instance;
    }

    public void PrepareBannerAds() { Requests.Add("PrepareBannerAds"); }
    public void PrepareInterstitialAds() { Requests.Add("PrepareInterstitialAds"); }
    public void HideBannerAds() { Requests.Add("HideBannerAds"); }
    public void DestroyBannerAds() { Requests.Add("DestroyBannerAds"); }
    public void DestroyInterstitialAds() { Requests.Add("DestroyInterstitialAds"); }
}
