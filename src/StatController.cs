using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the player: the stat modifiers in force. Timed modifiers (Duration above 0 when added) count
/// down and are dropped at zero; ItemSlots reads that same instance to free its slot. A modifier
/// added with Duration 0 stays until RemoveModifier.
/// </summary>
public class StatController : MonoBehaviour
{
	public List<StatModifier> modifiers = new List<StatModifier>();

	public void AddModifier(StatModifier modifier)
	{
		modifiers.Add(modifier);
	}

	public void RemoveModifier(StatModifier modifier)
	{
		modifiers.Remove(modifier);
	}

	void Update()
	{
		for (int i = modifiers.Count - 1; i >= 0; i--)
		{
			StatModifier modifier = modifiers[i];
			if (modifier.Duration <= 0f)
			{
				continue;
			}
			modifier.Duration -= Time.deltaTime;
			if (modifier.Duration <= 0f)
			{
				modifiers.RemoveAt(i);
			}
		}
	}
}
