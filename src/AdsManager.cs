using Heyzap;

public static class AdsManager
{
    /// <summary>Shows the forced interstitial.</summary>
    public static void ShowAds()
    {
        HZShowOptions m_options = new HZShowOptions();
        m_options.Tag = Constants.HZTAG_FORCED;
        HZInterstitialAd.ShowWithOptions(m_options);
    }

    /// <summary>Shows the rewarded video; its listener in InitPlugins reports a completed view.</summary>
    public static void ShowRewardedAds()
    {
        HZShowOptions m_options = new HZShowOptions();
        m_options.Tag = Constants.HZTAG_REWARDED;
        HZIncentivizedAd.ShowWithOptions(m_options);
    }

    /// <summary>A rewarded video was watched to the end: the free chest on screen pays double.</summary>
    public static void OnRewardedWatched()
    {
        if (FreeChestUI.hasInstance)
        {
            FreeChestUI.instance.videoWatched = true;
        }
    }
}
