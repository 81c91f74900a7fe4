using UnityEngine;

/// <summary>
/// On the player ("warrior_opt", tag Player): keeps the equipment and targets it is sent, puts on
/// the stats of a drawn weapon and armor, and comes back to life when a revive is paid.
/// </summary>
public class PlayerController : MonoBehaviour
{
  public int weaponIndex;
  public int armorIndex;
  // The weapon and armor objects by item index, as the scene sets them.
  public ItemBuffs[] weapons = new ItemBuffs[0];
  public ItemBuffs[] armors = new ItemBuffs[0];
  // The buffs put on for the weapon (0) and the armor (1), and at which level, so they come off as they went on.
  ItemBuffs[] appliedBuffs = new ItemBuffs[2];
  int[] appliedLevels = new int[2];
  public bool dead;
  public GameObject[] enemies;
  public GameObject boss;

  public void ChangeWeapon(ItemInfo weapon) {
    weaponIndex = weapon.itemIndex;
  }

  public void ChangeArmor(int armor) {
    armorIndex = armor;
  }

  public void ActivateWeaponStatMods(int level) {
    ApplyBuffs(0, weapons[weaponIndex], level);
  }

  public void DeactivateWeaponStatMods(int level) {
    RemoveBuffs(0);
  }

  public void ActivateArmorStatMods(int level) {
    ApplyBuffs(1, armors[armorIndex], level);
  }

  public void DeactivateArmorStatMods(int level) {
    RemoveBuffs(1);
  }

  void ApplyBuffs(int slot, ItemBuffs buffs, int level) {
    appliedBuffs[slot] = buffs;
    appliedLevels[slot] = level;
    buffs.ActivateStatMods(level);
  }

  void RemoveBuffs(int slot) {
    if (appliedBuffs[slot] != null) {
      appliedBuffs[slot].DeactivateStatMods(appliedLevels[slot]);
      appliedBuffs[slot] = null;
    }
  }

  // SurvivalManager checks the balance before it sends this; a zero cost is always paid.
  public void Revive(ItemCost cost) {
    if (!Profile.Charge(cost)) {
      return;
    }
    dead = false;
    GameObject globals = GameObject.Find("_Main Camera");
    if (globals != null) {
      globals.SendMessage("UpdateGoldUI");
    }
  }

  public void EnemiesReceiver(GameObject[] activeEnemies) {
    enemies = activeEnemies;
  }

  public void BossReceiver(GameObject activeBoss) {
    boss = activeBoss;
  }
}
