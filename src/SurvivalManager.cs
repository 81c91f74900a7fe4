/*
 * Runs a wave-based survival or tournament run. PrepareSurvival builds the wave list from one
 * world's dungeon data and resets counters and records. It must run before Init, which reads
 * waves[currentWaveIndex], builds the room and enemy pools and starts the state machine.
 * ChangeState coroutines move through PREWAVE, ENEMIES, BOSS and POSTWAVE, while Update spawns
 * pooled enemies on an interval and moves on when the kill counts reach the wave totals. Kills,
 * death and despawns arrive as messages, and the active-enemy array is pushed to the player after
 * it changes. Outside tournaments, finishing a wave pays its rewards and saves records to
 * PlayerPrefs, and the result screens pause time until a button handler revives, retries or
 * leaves.
 */
using UnityEngine;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using System;

public class SurvivalManager : MonoBehaviour {
    /// <summary>
    /// One entry per dungeon of the survival world, in dungeon order, with waveNumber equal to
    /// index + 1.
    /// </summary>
    public List<WaveInfo> waves = new List<WaveInfo>();

    public SURVIVAL_STATE state;
    /// <summary>
    /// Set on every state change; ReviveButton restores it so play resumes in the state that was
    /// active before DIED.
    /// </summary>
    SURVIVAL_STATE previousState;
    bool isTournament;
    public int currentWaveIndex;
    WaveInfo currentWave;
    public float enemySpawnInterval = 1f;
    float enemySpawnTimer;

    public GameObject roomPrefab;
    GameObject survivalRoom;
    Transform playerSpawnPoint;
    Transform[] spawnPoints;
    Transform bossSpawnPoint;
    /// <summary>
    /// Round-robin index into spawnPoints, reset at each PREWAVE and wrapped back to 0 in Update.
    /// </summary>
    int spawnPointToUse;
    /// <summary>
    /// One array of 10 instances per enemy type, in the same order as currentWave.enemies, so a
    /// type index from Update addresses both lists.
    /// </summary>
    List<GameObject[]> enemiesPool = new List<GameObject[]>(); 
    
    public int currentBestWave;
    public float currentBestTime;
    public int currentHighscore;

    Color recordColor = new Color(0f, 170f, 0f);
    public int totalEnemiesKilled;
    public float totalTime;
    public int lastCompletedWaveTime;
    public ItemCost reviveCost;
    public int remainingRevives;
    int totalGoldAwarded;
    int totalGemAwarded;
    /// <summary>
    /// Flags for [0] wave, [1] time and [2] score, recreated on each PrepareSurvival and read by
    /// the end screen.
    /// </summary>
    public bool[] brokenRecords;

    public class WaveInfo {
        public class Enemy {
            public string prefab;
            /// <summary>
            /// Count still to spawn, decremented on each successful spawn.
            /// </summary>
            public int qt;
            public int killedQt;
        }

        public int waveNumber;
        public int goldPrize;
        public int gemPrize;
        public List<Enemy> enemies;   // enemies to spawn
        public string bossPrefabName;

        /// <summary>
        /// Sum of all qt values at load; the wave ends its enemy phase when enemiesKilled reaches
        /// it.
        /// </summary>
        public int enemiesTotal;      // total to spawn
        public int enemiesKilled;     // enemies that are already died
        public bool bossKilled;
    }

    public enum SURVIVAL_STATE {
        PREWAVE,
        ENEMIES,
        BOSS,
        POSTWAVE,
        DIED
    }

    /// <summary>
    /// Each enemy type gets a pool of 10 instances, and ActivateEnemy searches all of them.
    /// </summary>
    GameObject[] enemiesPrefabs;   // to preload up to 10 enemies of this type
    /// <summary>
    /// Null when the current wave has no boss, which makes BOSS skip straight to POSTWAVE.
    /// </summary>
    GameObject bossPool;           // 1 instance only

    /// <summary>
    /// Active enemy slots, sized SURVIVAL_MAX_ENEMIES; a null or inactive entry counts as free.
    /// </summary>
    public GameObject[] enemies;

    [HideInInspector] public UILabel timerLabel;
    [HideInInspector] public GameObject EndSurvivalScreen;
    [HideInInspector] public UILabel EndSurvivalTitle;
    [HideInInspector] public UILabel EndSurvivalWave;
    [HideInInspector] public UILabel EndSurvivalWaveRec;
    [HideInInspector] public UILabel EndSurvivalTime;
    [HideInInspector] public UILabel EndSurvivalTimeRec;
    [HideInInspector] public UILabel EndSurvivalScore;
    [HideInInspector] public UILabel EndSurvivalScoreRec;
    [HideInInspector] public UILabel EndSurvivalGold;
    [HideInInspector] public UILabel EndSurvivalGem;
    [HideInInspector] public GameObject EndSurvivalFreeGold;
    [HideInInspector] public UIButtonState reviveBtnState;
    [HideInInspector] public UISprite reviveIcon;
    [HideInInspector] public UILabel reviveCostLabel;
    [HideInInspector] public UILabel reviveRemaining;

    [HideInInspector] public GameObject PostWaveScreen;
    [HideInInspector] public UILabel PostWaveTitle;
    [HideInInspector] public UILabel PostWaveGold;
    [HideInInspector] public UILabel PostWaveGem;

    // external references
    DungeonManager dungeonMgr;
    GameObject player;
    GameObject globals;
    ItemSlots itemSlots;
    TournamentManager tournamentMgr;
    public GameObject tournamentStore;


    void Awake () {
        dungeonMgr = GameObject.Find("Dungeon").GetComponent<DungeonManager>();
        player = GameObject.Find("warrior_opt");
        globals = GameObject.Find("_Main Camera");
        itemSlots = GameObject.Find("ItemSlots").GetComponent<ItemSlots>();
        tournamentMgr = GameObject.Find("Tournament").GetComponent<TournamentManager>();

        enemies = new GameObject[Constants.SURVIVAL_MAX_ENEMIES];
        // The worlds data is loaded here so that LoadWavesFromWorldsInfo can call findWorld later.
        dungeonMgr.LoadWorldsXML();
        timerLabel.gameObject.SetActive(false);
    }

    public void PrepareSurvival() {
        // Freeplay tournaments count as tournaments too, which means no timer label, rewards or
        // saved records.
        isTournament = Constants.gameMode == Constants.GAME_MODE.TOURNAMENT || Constants.gameMode == Constants.GAME_MODE.TOURNAMENT_FREEPLAY;

        LoadWavesFromWorldsInfo();
        
        currentBestWave = PlayerPrefs.GetInt(Constants.SURVIVAL_BESTWAVE_KEY, 0);
        // 3599 seconds shows as 59:59, so the first run that reaches a given wave in less time
        // replaces it.
        currentBestTime = PlayerPrefs.GetInt(Constants.SURVIVAL_BESTTIME_KEY, 3599);      // put good value as default
        currentHighscore = PlayerPrefs.GetInt(Constants.SURVIVAL_HIGHSCORE_KEY, 0);

        if (!isTournament) {
            timerLabel.gameObject.SetActive(true);
        }
        
        itemSlots.NewGameStarted();
        // Waves before the starting index are skipped; waveNumber stays 1-based for display and
        // records.
        currentWaveIndex = !isTournament ? Constants.SURVIVAL_STARTING_WAVE : Constants.TOURNAMENT_STARTING_WAVE;
        enemySpawnTimer = 0f;

        brokenRecords = new bool[3];

        totalEnemiesKilled = 0;
        totalTime = 0f;
        totalGoldAwarded = 0;
        totalGemAwarded = 0;
        lastCompletedWaveTime = 0;
        remainingRevives = Constants.SURVIVAL_MAX_REVIVES;
        
        LightmapData[] lightMaps = LightmapSettings.lightmaps;
        if(lightMaps != null && lightMaps.Length > 0)
        {
            // Range(1, 49) returns 1 to 48, and integer division by 10 maps that to 0–4 (for
            // example 37 → 3), which picks one of five lightmaps.
            lightMaps[0].lightmapFar = DungeonManager.instance.lightMaps[UnityEngine.Random.Range(1, 49) / 10];
            LightmapSettings.lightmaps = lightMaps;
        }

        // prepare the tournament store 
        tournamentStore.GetComponent<TournamentStore>().Init();
        tournamentStore.GetComponent<TournamentStore>().ShowTournamentStoreTab(TournamentStore.TOURNAMENT_STORE_TABS.Rewards);

        // The tag is only written to the log.
        string placementTag = Constants.gameMode == Constants.GAME_MODE.SURVIVAL ? Constants.PLAYHAVEN_SURVIVAL : Constants.PLAYHAVEN_TOURNAMENT;
        
        AdsManager.ShowAds();
        Debug.Log("PrepareSurvival." + placementTag);
    }
    
    public void Init () {
        // Runs at the start of the run and again after every completed wave, with currentWaveIndex
        // already advanced.
        currentWave = waves[currentWaveIndex];

        // Returns early once the room exists, so the room and spawn points are built only once.
        SetSurvivalRoom();

        // Destruction of old prefabs must happen after destruction of parent GameObjects
        // so here objects are actually destroyed and not only deactivated for next run
        UnloadEnemies();
        // UnloadEnemies also clears enemiesPool, so the pools built next start at index 0 and line
        // up with the new wave's enemy list.
        UnloadBoss();

        SetEnemiesPrefabs();
        PreloadEnemies();
        PreloadBoss();

        if(Constants.gameMode == Constants.GAME_MODE.SURVIVAL) {
            EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_SURVIVAL, Constants.ANALYTICS_ACT_SURVIVAL_STARTED, null, 1, true);
        }

        GameObject.Find("Tutorial").SendMessage ("ShowTutorial", 1);
        // ChangeState changes state before its first yield, so Update sees PREWAVE in the same
        // frame.
        StartCoroutine( ChangeState(SURVIVAL_STATE.PREWAVE) );
    }

    void Update () {
        // update time only if not died and during real game play. Between waves does not count
        if (state != SURVIVAL_STATE.PREWAVE && state != SURVIVAL_STATE.POSTWAVE) {
            // Time.deltaTime is scaled, so the total stops growing while a screen has set
            // timeScale to 0.
            totalTime += Time.deltaTime;
            timerLabel.text = TimeToString(totalTime);
        }

        switch (state) {
        case SURVIVAL_STATE.ENEMIES:
            enemySpawnTimer += Time.deltaTime;
            if (enemySpawnTimer >= enemySpawnInterval) {
                // A type is chosen at random on each tick. If that type has no spawns left, the
                // timer is not reset, so another type is tried on the next frame.
                int random = UnityEngine.Random.Range(0, currentWave.enemies.Count);
                if (currentWave.enemies[random].qt > 0) {
                    if (spawnPointToUse == spawnPoints.Length) {
                        spawnPointToUse = 0;
                    }
                    // When no slot or pooled instance is free, nothing is counted and the timer
                    // stays over the interval, so spawning is retried every frame.
                    if (ActivateEnemy(spawnPoints[spawnPointToUse].position, random)) {
                        currentWave.enemies[random].qt--;
                        spawnPointToUse++;
                        enemySpawnTimer = 0f;
                    }
                }
                // This check runs only on frames where the timer has passed the interval. Once the
                // state becomes BOSS, the ENEMIES branch stops, so the change starts only once.
                if (currentWave.enemiesKilled >= currentWave.enemiesTotal) {
                    StartCoroutine( ChangeState(SURVIVAL_STATE.BOSS) );
                }
            }
            break;
        case SURVIVAL_STATE.BOSS:
            if (currentWave.bossKilled) {
                // The state changes to POSTWAVE right away, so this branch does not start the
                // coroutine a second time.
                StartCoroutine( ChangeState(SURVIVAL_STATE.POSTWAVE) );
            }
            break;
        // ... and not in the other situations
        }
    }

    IEnumerator ChangeState (SURVIVAL_STATE newState) {
        Debug.LogWarning("(ChangeState) state: " + newState);
        previousState = state;
        state = newState;
        switch(newState) {
        case SURVIVAL_STATE.PREWAVE:
            yield return new WaitForSeconds (1f);
            // The shown number counts from the starting wave: if the start index is S,
            // waves[S].waveNumber is S + 1, so the first wave of the run shows as 1.
            int waveNumberToShow = currentWave.waveNumber - (!isTournament ? Constants.SURVIVAL_STARTING_WAVE : Constants.TOURNAMENT_STARTING_WAVE);
            globals.SendMessage("ShowOverlayTextReceiver", string.Format(Localization.Get("STR_WAVE_START"),waveNumberToShow.ToString()));
            spawnPointToUse = 0;
            yield return new WaitForSeconds (3f);
            // ENEMIES begins about 4 seconds after PREWAVE was entered.
            StartCoroutine( ChangeState(SURVIVAL_STATE.ENEMIES) );
            break;
        case SURVIVAL_STATE.ENEMIES:
            enemySpawnTimer = 0;
            break;
        case SURVIVAL_STATE.BOSS:
            if (bossPool != null) {
                yield return new WaitForSeconds (3f);
                // The return value is ignored; if the boss is already active, nothing spawns.
                ActivateBoss(bossSpawnPoint.position);
            } else {
                StartCoroutine( ChangeState(SURVIVAL_STATE.POSTWAVE) );
            }
            break;
        case SURVIVAL_STATE.POSTWAVE:
            if (!isTournament) {
                // A finished wave counts fully, with the time at which it was finished.
                SaveHighscore(currentWave.waveNumber, totalEnemiesKilled, totalTime);
                lastCompletedWaveTime = (int)totalTime;
                
                if (currentWave.goldPrize > 0) {
                    Profile.AddGold(currentWave.goldPrize, true);
                    totalGoldAwarded += currentWave.goldPrize;
                }

                if (currentWave.gemPrize > 0) {
                    Profile.AddGem(currentWave.gemPrize, true);
                    totalGemAwarded += currentWave.gemPrize;
                }

                yield return new WaitForSeconds (4f);
                if (currentWaveIndex == waves.Count - 1) {
                    ShowEndSurvivalScreen(true);
                } else {
                    // ShowPostWaveScreen sets timeScale to 0, so the scaled 2-second wait below
                    // only runs out after PostWaveButton restores time.
                    ShowPostWaveScreen();
                    yield return new WaitForSeconds(2f);
                    currentWaveIndex++;
                    Init();
                }
            } else {
                yield return new WaitForSeconds(4f);
                // Tournaments give no rewards and save no records; after the last wave, control
                // passes to TournamentEnd.
                if(currentWaveIndex == waves.Count - 1) {
                    tournamentMgr.TournamentEnd();
                } else {
                    currentWaveIndex++;
                    Init();
                }
            }
            break;
        case SURVIVAL_STATE.DIED:
            if (!isTournament) {
                // Dying counts only the waves before the current one as reached, at the time the
                // last of them was completed.
                SaveHighscore(currentWave.waveNumber - 1, totalEnemiesKilled, lastCompletedWaveTime);
                // Reports the number of fully completed waves.
                EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_SURVIVAL, Constants.ANALYTICS_ACT_SURVIVAL_COMPLETED, null, currentWave.waveNumber-1, true);
                ShowEndSurvivalScreen(false);
            } else {
                tournamentMgr.TournamentEnd();
            }
            break;
        }
    }

    /// <summary>
    /// Called by message when the player dies.
    /// </summary>
    void PlayerKilled () {
        StartCoroutine( ChangeState(SURVIVAL_STATE.DIED) );
    }

    /// <summary>
    /// Boss kills set the wave's bossKilled flag but are not counted in enemiesKilled. Both kinds
    /// add to the score: 1 per kill, or 10 in a tournament.
    /// </summary>
    void EnemyKilled (bool isBoss) {
        if (!isBoss) {
            currentWave.enemiesKilled++;
        } else {
            currentWave.bossKilled = true;
        }

        if (!isTournament) {
            totalEnemiesKilled++;
        } else {
            totalEnemiesKilled += 10;
        }
    }

    /// <summary>
    /// Sum of qt over the wave's types, which is the number of enemies not yet spawned.
    /// </summary>
    int getRemainingEnemies () {
        int tot = 0;
        for (int i=0; i<currentWave.enemies.Count; i++) {
            tot += currentWave.enemies[i].qt;
        }
        return tot;
    }

    /// <summary>
    /// Builds one WaveInfo per dungeon of the survival world, reading gold from survivalRewards[0],
    /// gems from [1] and enemies only from enemiesType[0].
    /// </summary>
    void LoadWavesFromWorldsInfo () {
        
        DungeonManager.World world = dungeonMgr.findWorld(Constants.SURVIVAL_MODE_WORLD_INDEX);

        int waveNumber = 1;
        waves.Clear();

        foreach (DungeonManager.World.Dungeon dungeon in world.dungeons) {
            WaveInfo wave = new WaveInfo();
            wave.waveNumber = waveNumber;
            wave.goldPrize = dungeon.survivalRewards[0];
            wave.gemPrize = dungeon.survivalRewards[1];
            wave.enemies = new List<WaveInfo.Enemy>();

            foreach (DungeonManager.World.Dungeon.Enemy enemyInfo in dungeon.enemiesType[0]) {
                WaveInfo.Enemy enemy = new WaveInfo.Enemy();
                enemy.prefab = enemyInfo.prefab;
                enemy.qt = enemyInfo.qt;
                enemy.killedQt = 0;
                wave.enemiesTotal += enemyInfo.qt;
                wave.enemies.Add(enemy);
            }
            // An empty name is kept as empty, and PreloadBoss reads that as a wave without a boss.
            if (!dungeon.bossPrefabName.Equals(string.Empty)) {
                wave.bossPrefabName = dungeon.bossPrefabName;
            } else {
                wave.bossPrefabName = string.Empty;
            }
            wave.enemiesKilled = 0;
            wave.bossKilled = false;

            waves.Add(wave);
            waveNumber++;
        }
    }

    void SetSurvivalRoom () {
        if (survivalRoom != null) {
            return;
        }

        Debug.Log (this.name);
        survivalRoom = (GameObject) Instantiate (roomPrefab);

        // The spawn points are the children of EnemySpawn, in child order, which is the order the
        // round-robin uses.
        Transform spawn = survivalRoom.transform.FindChild ("EnemySpawn");
        spawnPoints = new Transform[spawn.childCount];
        for (int i=0; i<spawn.childCount; i++) {
            spawnPoints[i] = spawn.GetChild(i);
        }

        bossSpawnPoint = survivalRoom.transform.FindChild ("BossSpawnPoint");
        playerSpawnPoint = survivalRoom.transform.FindChild ("PlayerSpawnPoint");
        PositionPlayer();
    }

    public void PositionPlayer () {
        // reposition player
        if (playerSpawnPoint != null) {
            player.transform.position = playerSpawnPoint.position;
        }
    }

    void SetEnemiesPrefabs () {
        enemiesPrefabs = new GameObject[currentWave.enemies.Count];
        for (int i=0; i<currentWave.enemies.Count; i++) {
            // Loaded from Resources under "Prefabs/", at the same index as the wave's enemy entry.
            enemiesPrefabs[i] = Resources.Load("Prefabs/" + currentWave.enemies[i].prefab, typeof(GameObject)) as GameObject;
        }
    }

    void PreloadEnemies () {
        for (int i=0; i<enemiesPrefabs.Length; i++) {
            // Ten instances per type caps how many of one type can be alive at once; beyond that,
            // ActivateEnemy fails for that type.
            GameObject[] pool = new GameObject[10];
            for (int j=0; j<pool.Length; j++) {
                pool[j] = (GameObject) Instantiate (enemiesPrefabs[i]);
                pool[j].SetActive(false);
                // Parked far below the level while inactive.
                pool[j].transform.position = new Vector3 (pool[j].transform.position.x, -10000, pool[j].transform.position.z);
            }
            enemiesPool.Add(pool);
        }
    }

    void PreloadBoss () {
        if (!currentWave.bossPrefabName.Equals(string.Empty)) {
            bossPool = (GameObject) Instantiate (Resources.Load("Prefabs/" + currentWave.bossPrefabName));
            // The boss flag is sent while the instance is still active, then the instance is
            // hidden until ActivateBoss.
            bossPool.SendMessage("SetBoss", true);
            bossPool.SetActive(false);
        } else {
            bossPool = null;
        }
    }

    public void UnloadEnemies () {
        for (int i=0; i<enemiesPool.Count; i++) {
            for (int j=0; j<enemiesPool[i].Length; j++) {
                Destroy (enemiesPool[i][j].gameObject);
            }
        }
        // Emptied so that the next PreloadEnemies rebuilds the list from index 0.
        enemiesPool.Clear();
    }

    public void UnloadBoss () {
        if (bossPool != null) {
            Destroy (bossPool.gameObject);
        }
    }

    /// <summary>
    /// Takes the first free slot in enemies and fills it with the first inactive instance of the
    /// requested type. It returns false if either one is missing, and pushes the slot array to the
    /// player in all cases.
    /// </summary>
    bool ActivateEnemy (Vector3 pos, int enemyType) {
        GameObject enemy = null;
        for (int i=0; i<enemies.Length; i++) {
            if (enemies[i] == null || !enemies[i].activeSelf) {
                // find next available enemy on the pool
				for (int j=0; j<enemiesPool[enemyType].Length; j++) {
                    if (!enemiesPool[enemyType][j].activeSelf) {
                        enemy = enemiesPool[enemyType][j];
                        break;
                    }
                }
                if (enemy == null) {
                    return false;
                }
                enemies[i] = enemy;
                enemies[i].transform.position = pos;
                // Raises the spawn by 0.4 above the spawn point.
                enemies[i].transform.position = new Vector3 (enemies[i].transform.position.x, enemies[i].transform.position.y+0.4f, enemies[i].transform.position.z);
                enemies[i].SetActive(true);
                enemies[i].SendMessage("Init");
                Vector3 objectPos = enemies[i].transform.InverseTransformPoint(player.transform.position );
                // The player position is taken in the enemy's local space, and atan2(x, z) gives
                // the yaw to face it. For example, a player at local (1, 0, 0) gives 90°.
                float angle = Mathf.Atan2(objectPos.x, objectPos.z) * Mathf.Rad2Deg;
                enemies[i].transform.Rotate( 0, angle, 0, Space.Self);
                break;
            }
        }
        player.SendMessage ("EnemiesReceiver", enemies); 
        return enemy != null;
    }

    bool ActivateBoss (Vector3 pos) {
        GameObject boss = null;

        // There is only one boss instance, so if it is already active, activation fails.
        if (!bossPool.activeSelf) {
            boss = bossPool;
        }

        if (boss == null) {
            return false;
        }
        boss.transform.position = pos;
        boss.transform.position = new Vector3 (boss.transform.position.x, boss.transform.position.y+0.4f, boss.transform.position.z);

        boss.SetActive(true);
        boss.SendMessage("Init");
        Vector3 objectPos = boss.transform.InverseTransformPoint(player.transform.position );
        float angle = Mathf.Atan2(objectPos.x, objectPos.z) * Mathf.Rad2Deg;
        boss.transform.Rotate( 0, angle, 0, Space.Self);

        Debug.Log ("(ActivateEnemy) Boss activated: " + boss.name, boss.gameObject);
        player.SendMessage ("BossReceiver", boss); 
        return boss != null;
    }

    /// <summary>
    /// Clears every slot that holds this object and re-sends the array to the player after each
    /// cleared slot.
    /// </summary>
    void DeactivateEnemy (GameObject enemy) {
        for (int i=0; i<enemies.Length; i++) {
            if (enemies[i] == enemy) {
                enemies[i] = null;
                player.SendMessage ("EnemiesReceiver", enemies); 
            }
        }
    }

    // POST WAVE SCREEN
    void ShowPostWaveScreen () {
        // Pauses play until PostWaveButton.
        Time.timeScale = 0;

        PostWaveTitle.text = string.Format(Localization.Get("STR_WAVE_NUMBER_COMPLETED"),currentWave.waveNumber);
        // A "+ " prefix is added only for positive amounts: 50 shows "+ 50" and 0 shows "0".
        PostWaveGold.text = (currentWave.goldPrize <=0 ? string.Empty : "+ ")+ currentWave.goldPrize.ToString();
        PostWaveGem.text = (currentWave.gemPrize <= 0 ? string.Empty : "+ ") + currentWave.gemPrize.ToString();

        PostWaveScreen.SetActive(true);
    }

    void PostWaveButton () {
        PostWaveScreen.SetActive(false);
        // Resuming time also lets the 2-second wait in ChangeState run out, so the next wave's
        // Init follows.
        Time.timeScale = 1f;
    }

    // END SCREEN (WHEN DIED)
    void ShowEndSurvivalScreen (bool finished) {
        Time.timeScale = 0;
        // A death shows the previous wave as reached; a full clear shows the current one.
        string lastCompletedWave = (currentWave.waveNumber - (!finished ? 1 : 0)).ToString();

        if (finished) {
            EndSurvivalTitle.text = Localization.Get("STR_WAVE_COMPLETED_ALL");
        } else {
            EndSurvivalTitle.text = string.Format(Localization.Get("STR_WAVE_REACHED"),lastCompletedWave);
        }

        // [00bb00] is an NGUI colour tag that turns the value green when its record was broken.
        EndSurvivalWave.text = (brokenRecords[0] ? "[00bb00]" : "") + lastCompletedWave;
        EndSurvivalTime.text = (brokenRecords[1] ? "[00bb00]" : "") + TimeToString(lastCompletedWaveTime);
        EndSurvivalScore.text = (brokenRecords[2] ? "[00bb00]" : "") + totalEnemiesKilled.ToString();

        EndSurvivalWaveRec.text = (!brokenRecords[0]) ? currentBestWave.ToString() : "[00bb00]" + Localization.Get("STR_NEW_RECORD");
        EndSurvivalTimeRec.text = (!brokenRecords[1]) ? TimeToString(currentBestTime) : "[00bb00]" + Localization.Get("STR_NEW_RECORD");
        EndSurvivalScoreRec.text = (!brokenRecords[2]) ? currentHighscore.ToString() : "[00bb00]" + Localization.Get("STR_NEW_RECORD");

        EndSurvivalGold.text = totalGoldAwarded.ToString();
        EndSurvivalGem.text = totalGemAwarded.ToString();

        if (reviveCost.currency == ItemCost.CURRENCY_TYPE.GOLD) {
            reviveIcon.spriteName = "icon_coin";
        } else if (reviveCost.currency == ItemCost.CURRENCY_TYPE.GEM) {
            reviveIcon.spriteName = "icon_gem";
        }
        reviveCostLabel.text = reviveCost.cost.ToString();
        reviveRemaining.text = "x " + remainingRevives.ToString();
        if (Constants.FREE_GOLDBUTTON) {
            // When FREE_GOLDBUTTON is true, the free-gold object is hidden.
            EndSurvivalFreeGold.SetActive(false);
        }

        EndSurvivalScreen.SetActive(true);

        // The revive button is disabled once no revives are left.
        reviveBtnState.SetEnable(remainingRevives > 0);
    }

    /// <summary>
    /// The wave record comes first: a new best wave also sets the time and lets the score be set.
    /// </summary>
    void SaveHighscore (int wave, int score, float time) {
        // Example: the best is wave 3, 400 s, score 20, and the player dies on wave 5 (wave = 4)
        // at 300 s with 25 kills. This branch stores wave 4 and 300 s, and the next branch stores
        // 25.
        if (currentBestWave < wave) {
            PlayerPrefs.SetInt(Constants.SURVIVAL_BESTWAVE_KEY, wave);
            currentBestWave = wave;
            brokenRecords[0] = true;
            PlayerPrefs.SetInt(Constants.SURVIVAL_BESTTIME_KEY, (int)time);
            currentBestTime = (int)time;
            brokenRecords[1] = true;
            brokenRecords[2] = false;
        }

        // A score counts only when the wave matches or beats the stored best, and after the first
        // branch it does.
        if (currentBestWave <= wave && currentHighscore < score) {
            PlayerPrefs.SetInt(Constants.SURVIVAL_HIGHSCORE_KEY, score);
            currentHighscore = score;
            brokenRecords[2] = true;
        }

        // After the first branch the times are equal, so only a faster run on the same best wave
        // gets here.
        if (currentBestWave == wave && currentBestTime > time) {
            PlayerPrefs.SetInt(Constants.SURVIVAL_BESTTIME_KEY, (int)time);
            currentBestTime = (int)time;
            brokenRecords[1] = true;
        }
    }

    void ReviveButton () {
        if (remainingRevives <= 0) {
            return;
        }

        bool enoughGold = Profile.CheckCurrency(reviveCost, false);
        // Revive is sent before the result of the currency check is used. The count, state and
        // timeScale change only when that check passed.
        player.SendMessage("Revive", reviveCost);
        if (enoughGold) {
            EndSurvivalScreen.SetActive(false);
            remainingRevives--;
            // Going back to the pre-death state lets Update carry on spawning, or waiting for the
            // boss, where it stopped.
            state = previousState;
            Time.timeScale = 1f;

            if (Constants.gameMode == Constants.GAME_MODE.SURVIVAL) {
                EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_SURVIVAL, Constants.ANALYTICS_ACT_SURVIVAL_REVIVED, null, remainingRevives, true);
            }
        }
    }

    void RetryButton () {
        EndSurvivalScreen.SetActive(false);
        // Revives the player at no cost before resetting the run.
        player.SendMessage("Revive", new ItemCost(0, ItemCost.CURRENCY_TYPE.GOLD));
        
        string placementTag = Constants.gameMode == Constants.GAME_MODE.SURVIVAL ? Constants.PLAYHAVEN_SURVIVAL : Constants.PLAYHAVEN_TOURNAMENT;
        Debug.Log("Retry." + placementTag);

        UnloadEnemies();
        UnloadBoss();
        // Rebuilds the waves and resets all counters and records.
        PrepareSurvival();
        PositionPlayer();
        Time.timeScale = 1f;
    }

    void MainMenuButton () {
        globals.SendMessage("LoadMainMenu");
    }

    string TimeToString (float time) {
        // The fraction is dropped and only minutes and seconds are shown, so 3725 s (1 h 2 min 5
        // s) becomes "02:05".
        TimeSpan t = TimeSpan.FromSeconds((long)time);
        return string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
    }
}
