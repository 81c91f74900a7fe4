using UnityEngine;

/// <summary>
/// On the player ("warrior_opt", tag Player): keeps the equipment and targets it is sent, and
/// comes back to life when a revive is paid.
/// </summary>
public class PlayerController : MonoBehaviour
{
  public int weaponIndex;
  public int armorIndex;
  public bool dead;
  public GameObject[] enemies;
  public GameObject boss;

  public void ChangeWeapon(ItemInfo weapon) {
    weaponIndex = weapon.itemIndex;
  }

  public void ChangeArmor(int armor) {
    armorIndex = armor;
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
