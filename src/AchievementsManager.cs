using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Yoonity;

/// <summary>
/// Counts the player's deeds in PlayerPrefs (under the key) and what of them has been sent to game services
/// (key + "_Submited"). Counts with an achievement go to it as increments while signed in.
/// </summary>
public class AchievementsManager : Singleton<AchievementsManager>
{
    public static int total_GPS_Calls;

    private static readonly Dictionary<string, string> s_achievementIds = new Dictionary<string, string>
    {
        { "PotionsUsedCount", "YOUR_ACHIEVEMENT_ID_POTIONS_USED" },
        { "ScrollRuneUsedCount", "YOUR_ACHIEVEMENT_ID_SCROLLS_RUNES_USED" },
        { "UpgradeSkillCount", "YOUR_ACHIEVEMENT_ID_SKILL_UPGRADES" }
    };

    /// <summary>Progress made while signed out is sent when the player signs in.</summary>
    public void Initialize()
    {
        GPGManager.authenticationSucceededEvent -= OnSignedIn;
        GPGManager.authenticationSucceededEvent += OnSignedIn;
    }

    private void OnSignedIn(string player)
    {
        RefreshAchievements();
    }

    public void AddToKey(string key, int amount, bool save, bool check)
    {
        PlayerPrefs.SetInt(key, GetKeyValue(key) + amount);
        if (save)
        {
            PlayerPrefs.Save();
        }
        if (check)
        {
            Submit(key);
        }
    }

    public int GetKeyValue(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public int GetKeySubimited(string key)
    {
        return PlayerPrefs.GetInt(key + "_Submited");
    }

    public void SetSubimitedKey(string key, int value)
    {
        PlayerPrefs.SetInt(key + "_Submited", value);
        PlayerPrefs.Save();
    }

    /// <summary>Sends every achievement's unsent progress.</summary>
    public void RefreshAchievements()
    {
        foreach (string m_key in s_achievementIds.Keys)
        {
            Submit(m_key);
        }
    }

    private void Submit(string key)
    {
        string m_id;
        if (!PlayGameServices.isSignedIn() || !s_achievementIds.TryGetValue(key, out m_id))
        {
            return;
        }
        int m_steps = GetKeyValue(key) - GetKeySubimited(key);
        if (m_steps > 0)
        {
            total_GPS_Calls++;
            PlayGameServices.incrementAchievement(m_id, m_steps);
            SetSubimitedKey(key, GetKeyValue(key));
        }
    }
}
