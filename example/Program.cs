// The start: does the engine's part for the boot scene. It builds the boot scene's objects in code, runs frames through
// the engine stand-in's host loop until InitPlugins has loaded the next scene, and prints what the boot did.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yoonity.Game;

public static class Program
{
    public static void Main()
    {
        // The scene sets the boot object's fields before it wakes: build it inactive, then activate it.
        GameObject boot = new GameObject("InitPlugins");
        boot.SetActive(false);
        InitPlugins init = boot.AddComponent<InitPlugins>();
        init.intro = new GameObject("intro");
        init.introLabel = new GameObject("introLabel").AddComponent<UILabel>();
        init.introTapLabel = new GameObject("introTapLabel");
        init.loading = new GameObject("loading");
        init.loading.SetActive(false);
        boot.SetActive(true);

        for (int frame = 0; frame < 300 && SceneManager.GetActiveScene().name == ""; frame++)
        {
            Host.Frame();
        }

        Console.WriteLine("language saved: " + PlayerPrefs.GetString("Language"));
        foreach (string id in new[] { "freeChest", "matchChest" })
        {
            GameTimer timer = GameTimerManager.instance.GetTimer(id);
            Console.WriteLine("chest timer " + id + ": " + (timer == null ? "none" : timer.value + " ready, next in " + timer.remainingSpan));
        }
        Console.WriteLine("scene loaded: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("interstitial ad fetched: " + Heyzap.HZInterstitialAd.IsAvailable(Constants.HZTAG_FORCED));
        Console.WriteLine("rewarded ad fetched: " + Heyzap.HZIncentivizedAd.IsAvailable(Constants.HZTAG_REWARDED));
        Console.WriteLine("signed in: " + Prime31.PlayGameServices.isSignedIn());
        Console.WriteLine("player prefs: " + PlayerPrefs.path);
    }
}
