/*
 * Boots the game. Awake starts analytics, loads game data, saves a language picked from the system
 * language and loads the inventory. The Start coroutine then syncs server time, creates the chest
 * timers, wires and prefetches the Heyzap interstitial and rewarded ads, and starts achievements,
 * analytics and Play Games sign-in before loading the first scene. Because Awake runs before
 * Start, the saved language and inventory are in place before any scene switch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Yoonity;
using Yoonity.Analytics;
using Yoonity.Game;

using UnityEngine.SceneManagement;

using Heyzap;

public class InitPlugins : MonoBehaviour {

	private	bool popupDismissed;

    private bool introDone = false;
    public float[] introLabelDelay = new float[3];

	[HideInInspector]
	public GameObject intro;
	[HideInInspector]
	public UILabel introLabel;
	[HideInInspector]
	public GameObject introTapLabel;

    [HideInInspector]
    public GameObject loading;

    #region Unity
    void Awake()
    {
		Analytics.Initialize ();
        GameDataManager.Load();

        // Portuguese and Japanese get their own language, and every other system language falls
        // back to English.
        string m_currentLanguage = "English";
        string m_LanguageID = "en";
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Portuguese:
                m_currentLanguage = "Portuguese";
                m_LanguageID = "pt";
                break;
            case SystemLanguage.Japanese:
                m_currentLanguage = "Japanese";
                m_LanguageID = "ja";
                break;
            default:
                m_currentLanguage = "English";
                m_LanguageID = "en";
                break;
        }

        PlayerPrefs.SetString("Language", m_currentLanguage);
        PlayerPrefs.Save();

        Profile.LoadInventory();
    }

    void FacebookInitCallback()
    {
    }

	IEnumerator Start()
	{
        DateTimeServerU.SyncTime();

        // The chest timers exist only when FREE_CHEST_SPAN is positive; with DebugU enabled they
        // run 30 seconds and 1 minute instead of FREE_CHEST_SPAN seconds and 1 hour.
        if (Constants.FREE_CHEST_SPAN > 0)
        {
            GameTimerManager.instance.CreateTimer("freeChest", !DebugU.enabled ? new TimeSpan(0, 0, Constants.FREE_CHEST_SPAN) : new TimeSpan(0, 0, 30), 1, GameTimerOptions.Reloading | GameTimerOptions.Repeating);
            GameTimerManager.instance.CreateTimer("matchChest", !DebugU.enabled ? new TimeSpan(1, 0, 0) : new TimeSpan(0, 1, 0), 2, GameTimerOptions.Reloading | GameTimerOptions.Repeating | GameTimerOptions.CounterOnly);

            // Both timers are left disabled after creation.
            GameTimerManager.instance.DisableTimer("freeChest");
            GameTimerManager.instance.DisableTimer("matchChest");
        }

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 1);
        HZInterstitialAd.SetDisplayListener((state, tag) =>
        {
            // Fetching again after each show or failure keeps a new ad loading for the same tag.
            if(state == "failed" || state == "show")
            {
                HZInterstitialAd.Fetch(tag);
            }
            if(state == "failed")
            {
                var m_options = new HZShowOptions();
                m_options.Tag = tag;
                // A failed interstitial is shown again only when the refetch for the same tag has an
                // ad ready, so a failure does not show, fail and refetch without end.
                if (HZInterstitialAd.IsAvailable(tag))
                {
                    HZInterstitialAd.ShowWithOptions(m_options);
                }
            }
            // Game audio is paused while an ad plays its own sound and resumes when that sound
            // ends.
            if (state == "audio_starting")
            {
                AudioListener.pause = true;
            }

            if (state == "audio_finished")
            {
                AudioListener.pause = false;
            }
        });

        HZIncentivizedAd.SetDisplayListener((state, tag) =>
        {
            if(state == "failed" || state == "show")
            {
                HZIncentivizedAd.Fetch(tag);
            }
            if(state == "failed")
            {
               // A failed rewarded video tells the player that none is available rather than
               // showing one again.
               PopUpManager.GetInstance().Show(Localization.Get("STR_MAT_WATCH_VIDEO_TITLE"), Localization.Get("STR_MAT_VIDEO_NOT_AVAILABLE"), PopUpManager.PopUpButtons.Ok);
            }
            if (state == "audio_starting")
            {
                AudioListener.pause = true;
            }

            if (state == "audio_finished")
            {
                AudioListener.pause = false;
            }

            // Only a completed view reaches AdsManager.OnRewardedWatched.
            if (state == "incentivized_result_complete") {
                AdsManager.OnRewardedWatched();

            }
        });

		// Both ad kinds are fetched at startup so one can be ready the first time it is needed.
		HZInterstitialAd.Fetch (Constants.HZTAG_FORCED);
        HZIncentivizedAd.Fetch (Constants.HZTAG_REWARDED);

        AchievementsManager.instance.Initialize();

        PushNotificationsAndroid.instance.clearLocalNotifications();

        // Load Google Analytics
        EasyAnalytics.Instance.trackerWithTrackingId (Constants.GOOGLE_ANALYTICS_ANDROID_ID, false);
        EasyAnalytics.Instance.setStartSession (true);
		EasyAnalytics.Instance.sendView ("/DemonsAndDungeons");

        // Launch the Play Service to sync player data ...
        Prime31.PlayGameServices.authenticate();

        // load game
        LoadGame();

        // Create Icon Dictionary
        IconDictionary.Init ();

        yield return null;
	}

    void Sigin()
    {

    }

    #endregion
    void Close()
	{
		popupDismissed = true;
	}

	void LoadGame()
	{
        // loading and intro must be assigned before Start calls this.
        loading.SetActive(true);

        intro.SetActive (false);
		// The tournament draw lock is cleared on every launch.
		PlayerPrefs.SetInt (Constants.TOURNAMENT_DRAW_LOCKED_KEY, 0);
		// A missing FIRST_GAME_KEY reads as 0, so a fresh install starts in the first dungeon and
		// any other value opens the menu; LoadScene switches at the next frame, so the rest of
		// Start still runs first.
		if (PlayerPrefs.GetInt (Constants.FIRST_GAME_KEY, 0) == 0) {
			SceneManager.LoadScene ("dungeon 1");
		} else {
            SceneManager.LoadScene("menu_new");
        }

    }
}
