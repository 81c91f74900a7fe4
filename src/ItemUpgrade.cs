using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names the stats an item or skill shows and upgrades, and reads a skill's amount for each at a
/// given level.
/// </summary>
public class ItemUpgrade : MonoBehaviour
{
	// The stat kinds follow StatType's order, so ByStat can map a StatType to each group.
	public enum UpgradeType
	{
		SkillDamage, SkillManaCost, SkillDuration, VampirismHP,
		Hp, Mana, Armor, Damage, SkillPower,
		CasterHp, CasterMana, CasterArmor, CasterDamage, CasterSkillPower,
		EnemyHp, EnemyMana, EnemyArmor, EnemyDamage, EnemySkillPower
	}

	public static Dictionary<StatType, UpgradeType> statBuffsDct = ByStat(UpgradeType.Hp);
	public static Dictionary<StatType, UpgradeType> casterBuffsDct = ByStat(UpgradeType.CasterHp);
	public static Dictionary<StatType, UpgradeType> enemyBuffsDct = ByStat(UpgradeType.EnemyHp);

	// Sprite names: "icon_" and the kind in lower case, e.g. "icon_skilldamage", "icon_enemyarmor".
	public static Dictionary<UpgradeType, string> statIconsDct = Icons();

	static Dictionary<StatType, UpgradeType> ByStat(UpgradeType first)
	{
		Dictionary<StatType, UpgradeType> dct = new Dictionary<StatType, UpgradeType>();
		foreach (StatType stat in Enum.GetValues(typeof(StatType)))
		{
			dct[stat] = first + (int)stat;
		}
		return dct;
	}

	static Dictionary<UpgradeType, string> Icons()
	{
		Dictionary<UpgradeType, string> dct = new Dictionary<UpgradeType, string>();
		foreach (UpgradeType type in Enum.GetValues(typeof(UpgradeType)))
		{
			dct[type] = "icon_" + type.ToString().ToLower();
		}
		return dct;
	}

	/// <summary>
	/// True when the amount at level 1 differs from level 2, i.e. upgrading changes it.
	/// </summary>
	public bool StatAmountChanges(UpgradeType type, Skill skill)
	{
		return GetAmountByType(type, skill, 1) != GetAmountByType(type, skill, 2);
	}

	/// <summary>
	/// The skill's amount of that kind at the level; 0 when the skill has no such buff.
	/// </summary>
	public float GetAmountByType(UpgradeType type, Skill skill, int level)
	{
		switch (type)
		{
		case UpgradeType.SkillDamage:
			return skill.damage[level];
		case UpgradeType.SkillManaCost:
			return skill.manaCost[level];
		case UpgradeType.SkillDuration:
			return skill.duration[level];
		}
		foreach (StatModifierByLevel buff in skill.casterBuffs)
		{
			// The same rule as StoreItem: vampirism's percent Hp buff is its own kind.
			bool vampirism = skill.skillID == "SKILL_VAMPIRISM" && buff.ModifierType == StatModifierType.Percent && buff.StatName == StatType.Hp;
			if (type == (vampirism ? UpgradeType.VampirismHP : casterBuffsDct[buff.StatName]))
			{
				return buff.Amount[level];
			}
		}
		foreach (StatModifierByLevel buff in skill.enemyBuffs)
		{
			if (type == enemyBuffsDct[buff.StatName])
			{
				return buff.Amount[level];
			}
		}
		return 0f;
	}
}
