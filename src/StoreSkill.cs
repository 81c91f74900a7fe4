using UnityEngine;

/// <summary>
/// The skill section of the store (on "01PanelSkills"): the selected skill card, the shared buy
/// button, and which of the detail, equip and upgrade panels shows.
/// </summary>
public class StoreSkill : MonoBehaviour
{
	public GameObject buyButton;
	public GameObject detailPanel;
	public GameObject equipPanel;
	public GameObject upgradePanel;
	public StoreItem selectedSkill;

	public void SelectSkill(GameObject card)
	{
		if (selectedSkill != null)
		{
			selectedSkill.SelectedGlowActive(false);
		}
		selectedSkill = card.GetComponent<StoreItem>();
		selectedSkill.SelectedGlowActive(true);
		ShowDetailSkillPanel();
	}

	public void ShowDetailSkillPanel()
	{
		ShowPanel(detailPanel);
	}

	public void ShowEquipSkillPanel()
	{
		ShowPanel(equipPanel);
	}

	public void ShowUpgradeSkillPanel()
	{
		ShowPanel(upgradePanel);
	}

	void ShowPanel(GameObject panel)
	{
		detailPanel.SetActive(panel == detailPanel);
		equipPanel.SetActive(panel == equipPanel);
		upgradePanel.SetActive(panel == upgradePanel);
	}

	/// <summary>
	/// Puts the card's skill in the player's first free skill slot. A skill already in a slot
	/// stays there; with every slot taken, the equip panel opens so the player picks one.
	/// </summary>
	public void AutoEquipSkill(GameObject card)
	{
		StoreItem item = card.GetComponent<StoreItem>();
		Skill skill = item.itemObject.GetComponent<Skill>();
		SkillController skillCtrl = GameObject.FindWithTag("Player").GetComponent<SkillController>();
		int freeSlot = -1;
		for (int i = skillCtrl.equippedSkills.Length - 1; i >= 0; i--)
		{
			if (skillCtrl.equippedSkills[i] == skill)
			{
				return;
			}
			if (skillCtrl.equippedSkills[i] == null)
			{
				freeSlot = i;
			}
		}
		if (freeSlot < 0)
		{
			ShowEquipSkillPanel();
			return;
		}
		skillCtrl.EquipSkill(freeSlot, skill);
		item.EquipItem(freeSlot, false);
	}
}
