using UnityEngine;

/// <summary>
/// The world select grid: the player's total stars, the selected world and level, and the demo's
/// lock on the worlds past its own.
/// </summary>
public class WorldGrid : MonoBehaviour
{
	public int totalStars;
	public int selectedWorldIndex;
	public int selectedLevelIndex;
	public UILabel selectedWorldName;

	// Worlds from this index on are locked in the demo, whatever their stars.
	public int demoWorlds = 1;

	void Awake()
	{
		totalStars = PlayerPrefs.GetInt("totalStars");
	}

	public void SelectWorld(int worldIndex)
	{
		selectedWorldIndex = worldIndex;
	}

	public void SelectLevel(int levelIndex)
	{
		selectedLevelIndex = levelIndex;
		PlayerPrefs.SetInt("lastLevelIndex", levelIndex);
		PlayerPrefs.Save();
	}

	public bool IsLockedWorld(int worldIndex)
	{
		return Constants.gameMode == Constants.GAME_MODE.MAIN_DEMO && worldIndex >= demoWorlds;
	}

	public void ShowUnlockPopup()
	{
		PopUpManager.GetInstance().Show(Localization.Get("STR_WORLD_LOCKED_TITLE"), Localization.Get("STR_WORLD_LOCKED_DEMO"), PopUpManager.PopUpButtons.Ok);
	}
}
