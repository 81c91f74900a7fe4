using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// On "_Main Camera": answers the messages that the store, item slots, dungeon and survival
/// screens send to the globals object.
/// </summary>
public class Globals : MonoBehaviour
{
  public UILabel goldLabel;
  public UILabel gemLabel;
  public UILabel overlayLabel;
  public GameObject store;
  public ItemSlots itemSlots;

  public bool bossRoomEntered;
  public GameObject boss;
  public GameObject bossRoom;
  public List<GameObject> enemiesPool = new List<GameObject>();
  public int chests;

  // The labels show the purse loaded at boot from the scene's start, not only after it changes.
  void Start() {
    UpdateGoldUI();
  }

  public void UpdateGoldUI() {
    goldLabel.text = Profile.gold.ToString();
    gemLabel.text = Profile.gems.ToString();
  }

  public void ShowItemSlots(bool show) {
    if (itemSlots == null) {
      itemSlots = GameObject.Find("ItemSlots").GetComponent<ItemSlots>();
    }
    itemSlots.ShowSlots(show);
  }

  public void ResumeGame() {
    store.SetActive(false);
    Time.timeScale = 1f;
  }

  public void ShowOverlayTextReceiver(string text) {
    overlayLabel.text = text;
    overlayLabel.gameObject.SetActive(true);
  }

  // InitPlugins and Store read the first-game flag; leaving a game is what sets it.
  public void LoadMainMenu() {
    PlayerPrefs.SetInt(Constants.FIRST_GAME_KEY, 1);
    PlayerPrefs.Save();
    SceneManager.LoadScene("menu_new");
  }

  // The forge: forgeUpgradeCost[itemLevel] is the cost of going from itemLevel to itemLevel + 1.
  public void ShowForge(GameObject storeItemObject) {
    StoreItem item = storeItemObject.GetComponent<StoreItem>();
    item.itemForgeCost = item.forgeUpgradeCost[item.itemLevel].ToForgeCost();
    switch (item.UpgradeItem()) {
      case UPGRADE_RETURN.SUCCESS: ShowOverlayTextReceiver(Localization.Get("STR_FORGE_SUCCESS")); break;
      case UPGRADE_RETURN.FAILED_BY_RANDOM: ShowOverlayTextReceiver(Localization.Get("STR_FORGE_FAILED")); break;
      case UPGRADE_RETURN.FAILED_BY_CHARGE: ShowOverlayTextReceiver(Localization.Get("STR_FORGE_NO_MATERIAL")); break;
    }
  }

  public void BossRoomEnter() {
    bossRoomEntered = true;
  }

  public void PreloadBoss(string prefabName) {
    if (string.IsNullOrEmpty(prefabName)) {
      return;
    }
    boss = (GameObject)Instantiate(Resources.Load("Prefabs/" + prefabName));
    boss.SendMessage("SetBoss", true);
    boss.SetActive(false);
  }

  // The room may be null when the level has none.
  public void SetBossAvailable(GameObject room) {
    bossRoom = room;
  }

  public void PreloadEnemies() {
    foreach (GameObject[] stage in DungeonLevelInfo.enemiesPrefabs) {
      foreach (GameObject prefab in stage) {
        GameObject enemy = (GameObject)Instantiate(prefab);
        enemy.SetActive(false);
        enemiesPool.Add(enemy);
      }
    }
  }

  public void InitChests(int count) {
    chests = count;
  }
}
