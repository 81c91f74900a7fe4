using UnityEngine;

/// <summary>
/// A skill's data. Every per-level array is indexed by level: 0 is not learned, 1 is the level
/// a bought skill starts at.
/// </summary>
public class Skill : MonoBehaviour
{
	public string skillID;
	public StatModifierByLevel[] casterBuffs = new StatModifierByLevel[0];
	public StatModifierByLevel[] enemyBuffs = new StatModifierByLevel[0];
	public float[] damage;
	public float[] manaCost;
	public float[] duration;
	public int currentLevel;

	public void SetSkillLevel(int level)
	{
		currentLevel = level;
	}
}
