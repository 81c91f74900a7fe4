/// <summary>
/// The player's stats that items, accessories and skills modify.
/// </summary>
public enum StatType
{
	Hp,
	Mana,
	Armor,
	Damage,
	SkillPower
}

/// <summary>
/// How a modifier's Amount applies. The second names are the ones the tournament cards use.
/// </summary>
public enum StatModifierType
{
	Additive,
	Max,
	PerSecond,
	Percent,
	Bonus = Additive,
	Value = Max,
	Delta = PerSecond
}
