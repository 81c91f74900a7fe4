using System;

/// <summary>
/// One change to a stat. A Duration above 0 counts down on the StatController; 0 means it lasts
/// until removed.
/// </summary>
[Serializable]
public class StatModifier
{
	public StatType StatName;
	public StatModifierType ModifierType;
	public float Amount;
	public float Duration;
}

/// <summary>
/// A modifier whose Amount depends on the item or skill level: Amount[level], level 0 first.
/// </summary>
[Serializable]
public class StatModifierByLevel
{
	public StatType StatName;
	public StatModifierType ModifierType;
	public float[] Amount;

	public StatModifier TransformToStatModifier(int level, float duration)
	{
		StatModifier modifier = new StatModifier();
		modifier.StatName = StatName;
		modifier.ModifierType = ModifierType;
		modifier.Amount = Amount[level];
		modifier.Duration = duration;
		return modifier;
	}
}
