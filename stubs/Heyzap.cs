// Stand-in for the Heyzap ads plug-in: ads are available only for the tags that were fetched; showing one uses it up.
using System;
using System.Collections.Generic;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public static bool started;
        public static void Start(string publisherId, int flags) { started = true; }
    }

    public class HZShowOptions
    {
        public string Tag = "default";
    }

    /// <summary>One kind of ad: the fetched tags and the display listener.</summary>
    class HZAdKind
    {
        readonly HashSet<string> fetched = new HashSet<string>();
        readonly bool rewarded;
        public Action<string, string> listener;

        public HZAdKind(bool rewarded) { this.rewarded = rewarded; }

        public void Fetch(string tag) { fetched.Add(tag); }
        public bool IsAvailable(string tag) { return fetched.Contains(tag); }

        // An unfetched ad reports "failed"; a fetched one is used up, then reports show (and the reward) and hide.
        public void Show(string tag)
        {
            if (!fetched.Remove(tag))
            {
                listener?.Invoke("failed", tag);
                return;
            }
            listener?.Invoke("show", tag);
            if (rewarded) listener?.Invoke("incentivized_result_complete", tag);
            listener?.Invoke("hide", tag);
        }
    }

    public static class HZInterstitialAd
    {
        static readonly HZAdKind ads = new HZAdKind(false);
        public static void Fetch(string tag) { ads.Fetch(tag); }
        public static bool IsAvailable(string tag) { return ads.IsAvailable(tag); }
        public static void SetDisplayListener(Action<string, string> listener) { ads.listener = listener; }
        public static void ShowWithOptions(HZShowOptions options) { ads.Show(options.Tag); }
    }

    public static class HZIncentivizedAd
    {
        static readonly HZAdKind ads = new HZAdKind(true);
        public static void Fetch(string tag) { ads.Fetch(tag); }
        public static bool IsAvailable(string tag) { return ads.IsAvailable(tag); }
        public static void SetDisplayListener(Action<string, string> listener) { ads.listener = listener; }
        public static void ShowWithOptions(HZShowOptions options) { ads.Show(options.Tag); }
    }
}
