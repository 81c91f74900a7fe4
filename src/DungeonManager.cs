/*
 * Parses each world XML text asset into a static list of worlds and their dungeons, then serves
 * the dungeon picked by the static indexOfWorld and indexOfDungeon to the rest of the game.
 * Because the list is static and LoadWorldsXML returns early once it has entries, parsing happens
 * once per run. While parsing it also picks the exit and boss room prefabs and hands them to the
 * coDungeonImplementorDinky on the same object. Dungeon data reaches other objects through
 * SendMessage, and star results are kept in PlayerPrefs.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;

public class DungeonManager : MonoBehaviour {

  public Texture2D[] lightMaps;
  public static DungeonManager instance;
  public TextAsset[] worldsTextAsset;
  public bool setExitRoom = false;
  public GameObject[] exitRooms;
  public GameObject[] bossRooms;
  [HideInInspector]
  public GameObject exitRoom;
  [HideInInspector]
  public GameObject bossRoom;
  /// <summary>
  /// Static, so the parsed worlds and the selected indices outlive this component and any scene
  /// reload.
  /// </summary>
  public static List<World> worlds = new List<World>();
  public static int indexOfWorld = 0;
  public static int indexOfDungeon = 0;

  public int [] dungeonsStars = new int[8];

  public int worldCount;
  public string worldName;
  public int starsNeeded;
  public int completionTime;

  public struct World {
    public string id;
    public string name;
    public int starsNeeded;
    public List<Dungeon> dungeons;

    public struct Dungeon {
      public string bossPrefabName;
      public coDungeonGenerator.enDungeonSize size;
      public coDungeonGenerator.enTwists twists;
      public int rooms;
      public int lightmap;
      public int chests;
      /// <summary>
      /// One inner list per child of the dungeon's enemies element, in file order, and each inner
      /// list holds that stage's enemy entries.
      /// </summary>
      public List<List<Enemy>> enemiesType;
      /// <summary>
      /// startDeaths and startRewards are parallel lists, with one pair per child of the stars
      /// element.
      /// </summary>
      public List<int> startDeaths;
      public List<int> startRewards;
      /// <summary>
      /// Index 0 is the survival gold reward and index 1 the gem reward, and both default to 0.
      /// </summary>
      public int[] survivalRewards;
      public int completionTime;
      public int enemiesToKill;
      public int fixedSeed;

      public struct Enemy{
        public string prefab;
        public float percentage;
        public int qt;
      }
    }
  }
  void Awake() {
    instance = this;
  }

  public void LoadWorldsXML() {
    // If there are zero text assets, worlds stays empty and a later call parses again.
    if (worlds.Count > 0) return;
    worlds = new List<World> ();
    for (int i = 0; i < worldsTextAsset.Length; i++) {
      World w = new World();

      MemoryStream memoryStream = new MemoryStream(worldsTextAsset[i].bytes);
      var xmlTextReader = new XmlTextReader(memoryStream);
      // A null resolver keeps the reader from fetching external DTDs or entities that the XML
      // refers to.
      xmlTextReader.XmlResolver = null;
      var xmlDoc = XDocument.Load(xmlTextReader);
      // Required attributes are read without null checks, so a missing one throws and stops the
      // load.
      var xWorld = xmlDoc.Element("world");
      w.name = xWorld.Attribute("name").Value;
      w.id = xWorld.Attribute("world_id").Value;
      w.starsNeeded = int.Parse(xWorld.Attribute("stars_needed").Value);

      var xWorldDungeons = xWorld.Element("dungeons");
      w.dungeons = new List<World.Dungeon>();

      foreach (var xDungeon in xWorldDungeons.Elements()) {
        var dungeon = new World.Dungeon();

        var xDungeonSize = xDungeon.Attribute("size").Value;
        // A size string that matches no case leaves size at the enum's zero default.
        switch (xDungeonSize) {
        case "tiny":
          dungeon.size = coDungeonGenerator.enDungeonSize.Tiny;
          break;
        case "small":
          dungeon.size = coDungeonGenerator.enDungeonSize.Small;
          break;
        case "medium":
          dungeon.size = coDungeonGenerator.enDungeonSize.Medium;
          break;
        case "large":
          dungeon.size = coDungeonGenerator.enDungeonSize.Large;
          break;
        case "huge":
          dungeon.size = coDungeonGenerator.enDungeonSize.Huge;
          break;
        }

        if (xDungeon.Attribute ("twists") != null) {
          xDungeonSize = xDungeon.Attribute("twists").Value;
          switch (xDungeonSize) {
          case "straight":
            dungeon.twists = coDungeonGenerator.enTwists.Straight;
            break;
          case "major":
            dungeon.twists = coDungeonGenerator.enTwists.Major;
            break;
          default:
            dungeon.twists = coDungeonGenerator.enTwists.Minor;
            break;
          }
        } else dungeon.twists = coDungeonGenerator.enTwists.Minor;

        dungeon.rooms = int.Parse(xDungeon.Attribute("rooms").Value);
        dungeon.lightmap = int.Parse(xDungeon.Attribute("lightmap").Value);
        dungeon.chests = int.Parse(xDungeon.Attribute("chests").Value);
        if(xDungeon.Attribute("seed") != null){
          dungeon.fixedSeed = int.Parse(xDungeon.Attribute("seed").Value);
        }else{
          dungeon.fixedSeed = -404;
        }
        // The last exitRooms entry whose name equals exitPrefab wins, and null entries are
        // skipped. exitRoom is not reset between dungeons, so a dungeon that matches nothing keeps
        // the earlier choice. The implementor is overwritten for every dungeon, so after loading
        // it holds the exit room of the last dungeon parsed.
        for(int j = 0; j < exitRooms.Length; j++){
          if(exitRooms[j] == null)continue;
          if(exitRooms[j].name == xDungeon.Attribute("exitPrefab").Value){
            exitRoom = exitRooms[j];
          }
        }
        this.GetComponent<coDungeonImplementorDinky>().Exit = exitRoom;
        
        //--------------------------
        //SET BOSS ROOM
        
        for(int j = 0; j < bossRooms.Length; j++){
          if(bossRooms[j] == null)continue;
          if(bossRooms[j].name == xDungeon.Attribute("bossRoom").Value){
            bossRoom = bossRooms[j];
          }
        }

        // The boss room follows the same last-match rule, and the implementor is only updated once
        // some boss room has been found, for this dungeon or an earlier one.
        if(bossRoom != null){
          this.GetComponent<coDungeonImplementorDinky>().BossRoom = bossRoom;
        }
        
        if(xDungeon.Element("boss") != null){
          dungeon.bossPrefabName = xDungeon.Element("boss").Value;
        } else {
          dungeon.bossPrefabName = string.Empty;
        }

        dungeon.enemiesType = new List<List<World.Dungeon.Enemy>>();
        foreach (var xEnemyStage in xDungeon.Element("enemies").Elements()) {
          var subList = new List<World.Dungeon.Enemy>();
          foreach (var xEnemyType in xEnemyStage.Elements()) {
            var enemy = new World.Dungeon.Enemy();
            enemy.prefab = xEnemyType.Attribute("prefab_name").Value;
            if(xEnemyType.Attribute("qt") != null) {
              enemy.qt = int.Parse(xEnemyType.Attribute("qt").Value);
            } else {
              enemy.qt = 1;
            }
            subList.Add(enemy);
          }
          dungeon.enemiesType.Add(subList);
        }

        dungeon.startDeaths = new List<int>();
        dungeon.startRewards = new List<int>();
        // Each child needs deaths and reward attributes. Both are appended in the same pass, so
        // the two lists stay index-aligned.
        foreach (XElement xStarsReward in xDungeon.Element("stars").Elements()) {
          dungeon.startDeaths.Add(int.Parse(xStarsReward.Attribute("deaths").Value));
          dungeon.startRewards.Add(int.Parse(xStarsReward.Attribute("reward").Value));
        }

        dungeon.survivalRewards = new int[] { 0, 0 };
        if (xDungeon.Element("survival") != null) {
          XElement xSurvivalRewards = xDungeon.Element("survival");
          if (xSurvivalRewards.Attribute("gold") != null ){
            dungeon.survivalRewards[0] = int.Parse(xSurvivalRewards.Attribute("gold").Value);
          }
          if (xSurvivalRewards.Attribute("gem") != null ){
            dungeon.survivalRewards[1] = int.Parse(xSurvivalRewards.Attribute("gem").Value);
          }
        }

        dungeon.completionTime = int.Parse(xDungeon.Attribute("time").Value);
        dungeon.enemiesToKill = int.Parse(xDungeon.Attribute("enemies").Value);

        w.dungeons.Add(dungeon);
      }

      worlds.Add(w);
    }
  }

  /// <summary>
  /// LoadWorldsXML must have run and both indices must be in range. Each enemy prefab is loaded
  /// from Resources under Prefabs/ by name, keeping the stage grouping so enemiesPrefabs[s][k]
  /// matches enemiesType[s][k]. A name with no prefab gives a null entry.
  /// </summary>
  public void SetEnemiesPrefabs2() {
    DungeonLevelInfo.enemiesPrefabs = new List<GameObject[]>();

    World currWorld = worlds[indexOfWorld];
    World.Dungeon currDungeon = currWorld.dungeons[indexOfDungeon];

    foreach (List<World.Dungeon.Enemy> currList in currDungeon.enemiesType) {
      GameObject[] subList = new GameObject[currList.Count];
      for (int i = 0; i < currList.Count; i++) {
        subList[ i ] = Resources.Load ("Prefabs/" + currList[i].prefab, typeof(GameObject)) as GameObject;
      }
      DungeonLevelInfo.enemiesPrefabs.Add(subList);
    }

    Camera.main.SendMessage ("PreloadBoss", worlds [indexOfWorld].dungeons [indexOfDungeon].bossPrefabName, SendMessageOptions.RequireReceiver);
    Camera.main.SendMessage("SetBossAvailable", bossRoom);
    Camera.main.SendMessage ("PreloadEnemies");
  }

  public void SetChests() {
    Camera.main.SendMessage ("InitChests", worlds [indexOfWorld].dungeons [indexOfDungeon].chests, SendMessageOptions.RequireReceiver);
  }

  private void UnlockPortalExitRoom() {
    bossRoom.BroadcastMessage("SetPortalOpen");
  }

  /// <summary>
  /// Loads the XML on first use, so the name is available before any dungeon is chosen.
  /// </summary>
  public string GetWorldName(int worldIndex) {
    LoadWorldsXML();
    worldName = worlds[worldIndex].name;
    return worldName;
  }

  public int GetStarsNeeded(int worldIndex) {
    LoadWorldsXML();
    starsNeeded = worlds[worldIndex].starsNeeded;
    return starsNeeded;
  }

  /// <summary>
  /// Unlike the two getters above, this does not call LoadWorldsXML, so worlds must already be
  /// loaded.
  /// </summary>
  public int GetCompletionTime(int worldIndex, int levelIndex) {
    completionTime = worlds[worldIndex].dungeons[levelIndex].completionTime;
    return completionTime;
  }

  public void setIndexOfDungeon(int dungeonIndex){
    indexOfDungeon = dungeonIndex;
  }

  public void setIndexOfWorld(int worldIndex){
    indexOfWorld = worldIndex;
  }

  /// <summary>
  /// Returns a default World with null name, id and dungeons when no id matches.
  /// </summary>
  public World findWorld(string worldId) {
    for (int i = 0; i < worlds.Count; i++) {
      if (worlds[i].id.Equals(worldId)) {
        return worlds[i];
      }
    }
    return new World();
  }

  public int getWorldIndex(){
    return indexOfWorld;
  }
  public int getDungeonIndex(){
    return indexOfDungeon;
  }
  public string getWorldId() {
    return worlds[getWorldIndex()].id;
  }

  /// <summary>
  /// The key is "level_0", the level number, "_world_", then the world id. For example, level 3 of
  /// world "w1" reads "level_03_world_w1". GetInt gives 0 for a key never saved.
  /// </summary>
  public int GetLevelSave(int level, int worldNumber) {
    return PlayerPrefs.GetInt("level_0" + level + "_world_" + worlds[worldNumber].id);
  }

  public int GetLevelSave(int level, string worldID) {
    return PlayerPrefs.GetInt("level_0" + level + "_world_" + worldID);
  }

  public void GetLevelCompletionTime() {
    GameObject go = GameObject.Find("_portal");
    if(go != null) {
      go.SendMessage("LevelCompletionTimeReceiver", worlds[indexOfWorld].dungeons[indexOfDungeon].completionTime);
    }
  }

  public void GetLevelEnemiesToKill() {
    GameObject go = GameObject.Find("_portal");
    if(go != null) {
      go.SendMessage("LevelEnemiesToKillReceiver", worlds[indexOfWorld].dungeons[indexOfDungeon].enemiesToKill);
    }
  }

  /// <summary>
  /// Only an improvement is saved: if the stored count is already at least stars, nothing changes.
  /// </summary>
  public void SaveLevelStars(int stars) {

    int lastStarNumber = GetLevelSave(indexOfDungeon, getWorldId()); 
    if (lastStarNumber >= stars){
      return;
    }


    Profile.AddLevelStatPoints(indexOfDungeon, getWorldId(), stars);

    if (Constants.OI_VERSION){

      // Grants the gem value for each newly reached star index. Going from 1 to 3 stars adds table
      // entries 1 and 2.
      for( int i = lastStarNumber; i < stars ; i++ )
      {
        Profile.AddGem (Constants.OI_VERSION_STAR_GEM_VALUE[i], true);
      }
    }


    // Uses the same key layout as GetLevelSave, so the next read sees the new count, and Save
    // writes it out at once.
    PlayerPrefs.SetInt("level_0" + indexOfDungeon + "_world_" + getWorldId(), stars);


    PlayerPrefs.Save();
  }
}
