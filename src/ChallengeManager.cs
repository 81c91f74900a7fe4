using UnityEngine;
using Yoonity;

/// <summary>
/// The current challenge: a kind of deed to count (challengeType, e.g. 4 potions used, 5 scrolls or runes used)
/// and its progress, saved in PlayerPrefs.
/// </summary>
public class ChallengeManager : Singleton<ChallengeManager>
{
    private const string COUNT_KEY = "challengeCount";

    /// <summary>2 shows the challenge button in its hidden look.</summary>
    public int State;
    public int challengeType = 4;

    /// <summary>Counts deeds of the current challenge's kind; others are ignored.</summary>
    public void AddCount(int amount, int challengeType)
    {
        if (challengeType != this.challengeType)
        {
            return;
        }
        PlayerPrefs.SetInt(COUNT_KEY, PlayerPrefs.GetInt(COUNT_KEY) + amount);
        PlayerPrefs.Save();
    }

    public void ShowCurrent()
    {
        PopUpManager.GetInstance().Show(Localization.Get("STR_CHALLENGE_TITLE"),
            Localization.Get("STR_CHALLENGE_TEXT") + " (" + PlayerPrefs.GetInt(COUNT_KEY) + ")", PopUpManager.PopUpButtons.Ok);
    }
}
