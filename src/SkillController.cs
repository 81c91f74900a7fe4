using UnityEngine;

/// <summary>
/// On the player: the equipped skills by slot and whether one is being cast.
/// </summary>
public class SkillController : MonoBehaviour
{
	public enum SKILL_STATE
	{
		BASE,
		CASTING
	}

	public SKILL_STATE currentState = SKILL_STATE.BASE;

	// Four slots; the tournament draw always uses slot 3.
	public Skill[] equippedSkills = new Skill[4];

	public void EquipSkill(int slot, Skill skill)
	{
		equippedSkills[slot] = skill;
	}
}
