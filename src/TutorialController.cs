using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On "Tutorial": shows the tutorial's step texts while the tutorial is on, keeps the furthest step
/// reached, and takes back the items the tutorial lent.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public static bool tutorialOn;
	public static TutorialController instance;
	public UILabel tutorialLabel;

	// The store items the tutorial lent with StoreItem.EquipItemTutorial, given back by UnequipTutorialItems.
	public List<StoreItem> tutorialItems = new List<StoreItem>();

	void Awake()
	{
		instance = this;
		// The tutorial is the first game, the one InitPlugins sends to "dungeon 1".
		tutorialOn = PlayerPrefs.GetInt(Constants.FIRST_GAME_KEY, 0) == 0;
	}

	public void ShowTutorial(int step)
	{
		if (!tutorialOn)
		{
			return;
		}
		tutorialLabel.text = Localization.Get("STR_TUTORIAL_" + step);
		if (step > PlayerPrefs.GetInt(Constants.TUTORIAL_KEY, 0))
		{
			PlayerPrefs.SetInt(Constants.TUTORIAL_KEY, step);
			PlayerPrefs.Save();
		}
	}

	public void ShowTutorialChest()
	{
		if (tutorialOn)
		{
			tutorialLabel.text = Localization.Get("STR_TUTORIAL_CHEST");
		}
	}

	public void UnequipTutorialItems()
	{
		foreach (StoreItem item in tutorialItems)
		{
			item.UnEquipItem(true);
		}
		tutorialItems.Clear();
		Constants.tutorialItemEquiped = false;
	}
}
