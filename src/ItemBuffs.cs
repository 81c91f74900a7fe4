using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On a weapon or armor object: its stat buffs by item level, applied to the player's
/// StatController while the item is equipped.
/// </summary>
public class ItemBuffs : MonoBehaviour
{
	public StatModifierByLevel[] buffsByLevel = new StatModifierByLevel[0];

	// The instances added per level, so DeactivateStatMods removes exactly those.
	Dictionary<int, List<StatModifier>> activeMods = new Dictionary<int, List<StatModifier>>();

	public void ActivateStatMods(int level)
	{
		StatController statCtrl = GameObject.FindWithTag("Player").GetComponent<StatController>();
		if (!activeMods.ContainsKey(level))
		{
			activeMods[level] = new List<StatModifier>();
		}
		foreach (StatModifierByLevel buff in buffsByLevel)
		{
			StatModifier modifier = buff.TransformToStatModifier(level, 0f);
			activeMods[level].Add(modifier);
			statCtrl.AddModifier(modifier);
		}
	}

	public void DeactivateStatMods(int level)
	{
		if (!activeMods.ContainsKey(level))
		{
			return;
		}
		StatController statCtrl = GameObject.FindWithTag("Player").GetComponent<StatController>();
		foreach (StatModifier modifier in activeMods[level])
		{
			statCtrl.RemoveModifier(modifier);
		}
		activeMods.Remove(level);
	}
}
