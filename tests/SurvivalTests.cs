/*
 * Drives the survival waves, the tournament round and the tournament store through a scene built
 * in code, then checks labels, screen visibility, Profile currency, SurvivalManager state and the
 * records saved in PlayerPrefs. Scene wires every object and sets the shared fields, so each test
 * calls it first. Items and Fill supply the store cards and the UI objects the scripts expect.
 * Start, Play, Draw and Kill drive the game through its own messages, and Until advances frames
 * until a condition holds. Most tests end by asserting that the errors collection is empty.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SurvivalManager.SURVIVAL_STATE;
using M = Constants.GAME_MODE;
using T = StoreItem.ItemType;

/// <summary>
/// xUnit builds a new instance for each test, so these fields hold only the objects of the scene
/// that test builds.
/// </summary>
public class SurvivalTests : GameTest
{
    /// <summary>
    /// Locked and Games are PlayerPrefs keys the tests seed and read back. Rec is the exact text a
    /// record label shows when the run beats the stored value.
    /// </summary>
    const string Locked = Constants.TOURNAMENT_DRAW_LOCKED_KEY, Games = Constants.TOURNAMENT_COMPLETED_GAMES_KEY, Rec = "[00bb00]New record!";
    SurvivalManager sm;
    TournamentManager tm;
    TournamentStore store;
    EquipDraw draw;
    Globals globals;
    PlayerController pc;
    ItemSlots slots;
    /// <summary>
    /// There is one card per slot, in the order Weapon, Armor, Consumable, Skill. So cards[k] shows
    /// the item whose stored index Drawn(k) returns.
    /// </summary>
    TournamentItemCard[] cards = new TournamentItemCard[4];

    // The survival scene, reached from the menu after the first game: every object the survival, tournament and store
    // scripts look up, awake together, then started.
    void Scene(M mode)
    {
        // The mode is set before the objects are built and activated, so every component that
        // starts afterwards sees the mode under test.
        Constants.gameMode = mode;
        PlayerPrefs.SetInt(Constants.FIRST_GAME_KEY, 1);
        // The root is created inactive. Every reference below can then be wired before any
        // component on it wakes.
        GameObject root = Make("Scene", null, false);
        DungeonManager dm = Add<DungeonManager>("Dungeon", root);
        dm.gameObject.AddComponent<coDungeonImplementorDinky>();
        dm.worldsTextAsset = new[] { World("survival") };
        dm.exitRooms = dm.bossRooms = new GameObject[0];
        dm.lightMaps = new Texture2D[5];
        pc = Add<PlayerController>("warrior_opt", root);
        pc.tag = "Player";
        pc.gameObject.AddComponent<StatController>();
        pc.gameObject.AddComponent<SkillController>();
        globals = Add<Globals>("_Main Camera", root);
        globals.tag = "MainCamera";
        globals.gameObject.AddComponent<Camera>();
        globals.gameObject.AddComponent<ItemUpgrade>();
        Fill(globals);
        slots = Add<ItemSlots>("ItemSlots", root);
        slots.gameObject.AddComponent<TweenPosition>();
        Fill(slots);
        // Fill made these borders as bare GameObjects, so the sprite and colour tween the slot
        // code uses are added here.
        foreach (GameObject b in slots.equippedItemsBorder) { b.AddComponent<UISprite>(); b.AddComponent<TweenColor>(); }
        Add<TutorialController>("Tutorial", root);
        tm = Add<TournamentManager>("Tournament", root);
        sm = Add<SurvivalManager>("Survival", root);
        store = Add<TournamentStore>("TournamentStore", root);
        store.rewardsScreen = Add<RewardsScreen>("Rewards", store.gameObject);
        // The store and EquipDraw refer to each other, and the tests reach both through the draw
        // field.
        store.equipDraw = draw = Add<EquipDraw>("EquipDraw", store.gameObject);
        draw.tournamentStore = store;
        T[] types = { T.Weapon, T.Armor, T.Consumable, T.Skill };
        for (int i = 0; i < 4; i++)
        {
            cards[i] = Add<TournamentItemCard>("Card" + i, draw.gameObject);
            cards[i].itemType = types[i];
            Fill(cards[i]);
            // The star starts hidden, so the upgrade's change to alpha 1 can be observed.
            cards[i].upgradeStar.alpha = 0;
            // Each card gets two stat rows, each with StatIcon and StatLabel children found by
            // name. The second row is the one a single-stat item leaves hidden.
            for (int j = 0; j < 2; j++)
            {
                GameObject stat = Make("Stat" + j, cards[i].statList.gameObject);
                Add<UISprite>("StatIcon", stat);
                Add<UILabel>("StatLabel", stat);
            }
        }
        draw.itemCards = cards;
        draw.weapons = Items(T.Weapon);
        draw.armors = Items(T.Armor);
        // The player's weapon and armor tables are built from the same objects the draw offers, so
        // an equipped index resolves to the drawn item's buffs.
        pc.weapons = ByIndex(draw.weapons);
        pc.armors = ByIndex(draw.armors);
        draw.consumables = Items(T.Consumable);
        draw.skills = Items(T.Skill);
        Fill(draw);
        draw.drawButton.gameObject.AddComponent<UIButton>();
        Fill(store);
        Fill(store.rewardsScreen);
        // The room's spawn points sit at x=1 and x=2, the boss point at z=5 and the player point
        // at z=-5. The wave, boss and retry tests assert against these positions.
        sm.roomPrefab = Make("Room");
        GameObject spawn = Make("EnemySpawn", sm.roomPrefab);
        Make("S0", spawn).transform.position = new Vector3(1, 0, 0);
        Make("S1", spawn).transform.position = new Vector3(2, 0, 0);
        Make("BossSpawnPoint", sm.roomPrefab).transform.position = new Vector3(0, 0, 5);
        Make("PlayerSpawnPoint", sm.roomPrefab).transform.position = new Vector3(0, 0, -5);
        Host.Prefab(sm.roomPrefab);
        // Both managers point at the same store object.
        sm.tournamentStore = tm.tournamentStore = store.gameObject;
        Fill(sm);
        // Each enemy is registered under its prefab path. The object's name, such as Skeleton, is
        // what LastWaveEndsTheRun counts by.
        foreach (string enemy in new[] { "Skeleton", "Goblin", "Orc", "BossOrc" })
            Host.Register("Prefabs/" + enemy, Add<Enemy>(enemy).gameObject);
        // Activating the root wakes every object at once, and one frame lets them start.
        root.SetActive(true);
        Frames(1);
    }

    // Two store cards of a type, laid out as EquipDraw and TournamentItemCard read them; inactive, so they never Start.
    GameObject[] Items(T type)
    {
        // Each type gets exactly two items, i = 0 and 1. A drawn slot's stored index therefore
        // picks between names like Weapon_0 and Weapon_1, item indexes 10 and 11, and the first
        // two entries of IconDictionary.itemIDs.
        return new[] { 0, 1 }.Select(i =>
        {
            GameObject root = Make(type + "_" + i, null, false), obj = Make("Object", root);
            StoreItem item;
            // A skill has no buy card: its StoreItem sits on the root, and its stat comes from the
            // Skill's damage table.
            if (type == T.Skill)
            {
                item = root.AddComponent<StoreItem>();
                Skill skill = obj.AddComponent<Skill>();
                skill.skillID = "SKILL_" + i;
                // The damage table is read by level, so level 1 shows 10 and level 2 shows 20. The
                // card's stat is "10".
                skill.damage = new float[] { 0, 10, 20 };
                item.statsToShow = new[] { ItemUpgrade.UpgradeType.SkillDamage };
            }
            else
            {
                // Consumables use the potion card and the other types the armor card.
                // TournamentItemCard looks the card up by these names.
                GameObject card = Make(type == T.Consumable ? "card_item_potion" : "card_item_armor", root);
                item = Add<StoreItem>("Button_buy", card);
                item.buttonLabel = Add<UILabel>("Label", card);
                item.buttonLocked = Add<UISprite>("Locked", card).gameObject;
                item.gameObject.AddComponent<UIButton>();
                // itemSlots is set by name through Set rather than assigned, which is why the
                // shared ItemSlots must exist before Items runs.
                Set(item, "itemSlots", slots);
                // The name key is the root's own name, so a card shows, for example, "Weapon_1"
                // for a drawn index of 1.
                Add<UILocalize>("label_item_name", card).key = root.name;
                Add<UILocalize>("label_description", card).key = "DESC_" + i;
                Add<UISprite>("sprite_item_thumb", card).spriteName = "thumb_" + i;
                // A single Damage value buff is worth 5 at level 0 and 8 at level 1. The card
                // shows "Max +5" and, after an upgrade, "Max +8".
                obj.AddComponent<ItemBuffs>().buffsByLevel = new[] { new StatModifierByLevel { StatName = StatType.Damage, ModifierType = StatModifierType.Value, Amount = new float[] { 5, 8 } } };
            }
            item.type = type;
            // Indexes start at 10, so pc.weaponIndex is expected to be 10 plus the drawn index.
            item.itemIndex = 10 + i;
            item.itemObject = obj;
            item.itemID = IconDictionary.itemIDs[i];
            return root;
        }).ToArray();
    }

    // Gives every unset widget, tween, transform and object field (and array entry) of c an object of its own.
    static void Fill(Component c)
    {
        // Only public instance fields are visited, so private UI references are left as they are.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType, e = t.GetElementType();
            // An array is filled only if it is already allocated and its element type counts as
            // UI. Null entries get objects named after the field plus their position, and a null
            // array is skipped.
            if (f.GetValue(c) is Array a && Ui(e))
                for (int i = 0; i < a.Length; i++) a.SetValue(a.GetValue(i) ?? New(e, f.Name + i, c), i);
            else if (Ui(t) && f.GetValue(c) == null) f.SetValue(c, New(t, f.Name, c));
        }
    }

    /// <summary>
    /// Types are matched by name prefix, so every UI widget or Tween component counts. Any other
    /// component field stays null.
    /// </summary>
    static bool Ui(Type t) => t == typeof(GameObject) || t == typeof(Transform) || t.Name.StartsWith("UI") || t.Name.StartsWith("Tween");

    /// <summary>
    /// The new object is a child of c. A GameObject field gets an inactive object, so hidden
    /// screens like PostWaveScreen start hidden and tests can watch activeSelf become true. A
    /// component field gets an active holder with that component added.
    /// </summary>
    static object New(Type t, string name, Component c)
    {
        GameObject go = Make(name, c.gameObject, t != typeof(GameObject));
        return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.AddComponent(t);
    }

    // The player's table of weapon or armor objects, by the store items' indexes.
    static ItemBuffs[] ByIndex(GameObject[] items)
    {
        // The table has 12 entries because the store items use indexes 10 and 11. Entries 0 to 9
        // stay null, and an index of 12 or more would throw.
        ItemBuffs[] byIndex = new ItemBuffs[12];
        // The search includes inactive children, as every item root made by Items is inactive.
        foreach (StoreItem item in items.Select(i => i.GetComponentInChildren<StoreItem>(true))) byIndex[item.itemIndex] = item.itemObject.GetComponent<ItemBuffs>();
        return byIndex;
    }

    static void Until(Func<bool> done)
    {
        // At most 900 frames of 0.1 s are run, which is 90 s of game time. The final assert makes
        // a condition that never holds fail the test instead of looping forever.
        for (int i = 0; i < 900 && !done(); i++) Host.Frame(0.1f);
        Assert.True(done());
    }

    void Kill(int count, bool boss = false)
    {
        // Each SendMessage reaches every EnemyKilled method on the survival object, with boss
        // marking a boss kill.
        for (int i = 0; i < count; i++) sm.SendMessage("EnemyKilled", boss);
    }

    void Start(int wave = -1)
    {
        // The default of -1 keeps whatever wave index the manager already has. Otherwise the index
        // is set before Init runs.
        if (wave >= 0) sm.currentWaveIndex = wave;
        sm.Init();
        Until(() => sm.state == ENEMIES);
    }

    // The pre-run screen's draw (free, or the locked one) and play, until the first wave's enemies come.
    void Play()
    {
        // The play button is hidden until a draw exists, so a new draw is made only when none is
        // locked in.
        if (!store.playButton.activeSelf) Draw();
        tm.SendMessage("Replay");
        Until(() => sm.state == ENEMIES);
    }

    void Draw()
    {
        draw.SendMessage("DrawButton");
        // Fifteen frames of 0.1 s give the draw time to settle before tests read the cards and
        // PlayerPrefs.
        Frames(15, 0.1f);
    }

    /// <summary>
    /// This is the 0 or 1 the draw saved for a slot, matching Items' i.
    /// </summary>
    static int Drawn(int slot) => PlayerPrefs.GetInt(Constants.TOURNAMENT_DRAWN_ITEM_BASE_KEY + slot);

    static string Stat(TournamentItemCard card, int slot) => card.statList.GetChild(slot).Find("StatLabel").GetComponent<UILabel>().text;

    /// <summary>
    /// Destroyed (null) and inactive entries are dropped, so the count is the enemies still in
    /// play.
    /// </summary>
    GameObject[] Active() => sm.enemies.Where(e => e != null && e.activeSelf).ToArray();

    [Fact] // The shipped waves load; a wave spawns its enemies at the spawn points, then its boss, pays and shows the post-wave screen
    public void WaveSpawnsPaysAndShowsPostWaveScreen()
    {
        Scene(M.SURVIVAL);
        // The shipped survival world loads 24 waves.
        Assert.Equal(24, sm.waves.Count);
        // The index is zero-based, so index 7 is announced as "Wave 8".
        sm.currentWaveIndex = 7;
        sm.Init();
        Until(() => globals.overlayLabel.text == "Wave 8");
        Until(() => Active().Length == 7);
        // The seven enemies alternate between S0 at x=1 and S1 at x=2, hence 1 + i % 2.
        Assert.Equal(Enumerable.Range(0, 7).Select(i => new Vector3(1 + i % 2, 0.4f, 0)), Active().Select(e => e.transform.position));
        Assert.Same(sm.enemies, pc.enemies);
        Kill(7);
        Until(() => pc.boss != null);
        Assert.True(pc.boss.GetComponent<Enemy>().isBoss);
        Assert.Equal(new Vector3(0, 0.4f, 5), pc.boss.transform.position);
        Kill(1, true);
        Until(() => sm.PostWaveScreen.activeSelf);
        // Wave 8 pays 5 gems, the same prize the rewards table lists. Time is stopped while the
        // screen is up.
        Assert.Equal(("Wave 8 completed!", "+ 5", "0", "5", 0f), (sm.PostWaveTitle.text, sm.PostWaveGem.text, sm.PostWaveGold.text, globals.gemLabel.text, Time.timeScale));
        // The best wave is saved one-based, as 8.
        Assert.Equal((5, 8), (PlayerPrefs.GetInt("gems"), PlayerPrefs.GetInt(Constants.SURVIVAL_BESTWAVE_KEY)));
        sm.SendMessage("PostWaveButton");
        // PostWaveButton moves to the next index and back to PREWAVE.
        Until(() => sm.currentWaveIndex == 8 && sm.state == PREWAVE);
        Assert.Empty(errors);
    }

    [Theory] // Dying shows the end screen with the three records, new ones marked and saved
    [InlineData(0, 3599, 0, Rec, Rec, Rec)]
    [InlineData(1, 3599, 5, "1", Rec, "5")]
    [InlineData(1, 0, 1, "1", "00:00", Rec)]
    [InlineData(2, 3599, 0, "2", "59:59", "0")]
    public void DyingShowsRecords(int wave, int time, int score, string waveRec, string timeRec, string scoreRec)
    {
        // Each row seeds the stored records. A dying run scores 2, one per survival kill, and its
        // record labels are compared with those values.
        PlayerPrefs.SetInt(Constants.SURVIVAL_BESTWAVE_KEY, wave);
        PlayerPrefs.SetInt(Constants.SURVIVAL_BESTTIME_KEY, time);
        PlayerPrefs.SetInt(Constants.SURVIVAL_HIGHSCORE_KEY, score);
        Scene(M.SURVIVAL);
        Start(1);
        // Twenty frames of 0.1 s give the run two seconds of time before the kills and death.
        Frames(20, 0.1f);
        Kill(2);
        sm.SendMessage("PlayerKilled");
        Assert.True(sm.EndSurvivalScreen.activeSelf);
        // When the time is a record the saved best time is expected to be 0. Otherwise the stored
        // value is left unchanged; the last row, for example, keeps 3599 and shows it as "59:59".
        Assert.Equal(timeRec == Rec ? 0 : time, PlayerPrefs.GetInt(Constants.SURVIVAL_BESTTIME_KEY));
        Assert.Equal(("You reached wave 1", waveRec, timeRec, scoreRec), (sm.EndSurvivalTitle.text, sm.EndSurvivalWaveRec.text, sm.EndSurvivalTimeRec.text, sm.EndSurvivalScoreRec.text));
        Assert.Equal((scoreRec == Rec ? "[00bb00]" : "") + "2", sm.EndSurvivalScore.text);
        // For the first row, stored wave 0 and score 0 are both beaten, so 1 and 2 are saved. For
        // the third row only the score 1 is beaten, so wave stays 1 and score becomes 2.
        Assert.Equal((waveRec == Rec ? 1 : wave, scoreRec == Rec ? 2 : score), (PlayerPrefs.GetInt(Constants.SURVIVAL_BESTWAVE_KEY), PlayerPrefs.GetInt(Constants.SURVIVAL_HIGHSCORE_KEY)));
        Assert.Empty(errors);
    }

    [Fact] // A record wave's time stays when the player dies in the next wave, later
    public void RecordWaveThenDeathKeepsFasterTime()
    {
        PlayerPrefs.SetInt(Constants.SURVIVAL_BESTWAVE_KEY, 2);
        Scene(M.SURVIVAL);
        // Wave index 2 matches the stored best of 2, so completing it makes 3 a new record.
        Start(2);
        Kill(3);
        Until(() => sm.PostWaveScreen.activeSelf);
        sm.SendMessage("PostWaveButton");
        Until(() => sm.currentWaveIndex == 3 && sm.state == ENEMIES);
        Frames(20, 0.1f);
        sm.SendMessage("PlayerKilled");
        // The death comes at least one second after the last completed wave, yet the saved time is
        // that wave's time and not the longer total.
        Assert.True(sm.totalTime >= sm.lastCompletedWaveTime + 1);
        Assert.Equal((3, sm.lastCompletedWaveTime), (PlayerPrefs.GetInt(Constants.SURVIVAL_BESTWAVE_KEY), PlayerPrefs.GetInt(Constants.SURVIVAL_BESTTIME_KEY)));
    }

    [Theory] // ReviveButton with enough gold charges it and resumes; short of gold nothing changes
    [InlineData(100, 50, true)]
    [InlineData(49, 49, false)]
    public void ReviveNeedsGold(int gold, int left, bool revived)
    {
        Scene(M.SURVIVAL);
        // For the first row, 100 gold minus the cost of 50 leaves 50, with one of three revives
        // used and time running again. For the second row, 49 is short, so gold, the DIED state,
        // the three revives and the pause all stay.
        sm.reviveCost = new ItemCost(50, ItemCost.CURRENCY_TYPE.GOLD);
        Profile.gold = gold;
        Start();
        sm.SendMessage("PlayerKilled");
        sm.SendMessage("ReviveButton");
        Assert.Equal((left, !revived, revived ? ENEMIES : DIED, revived ? 2 : 3, revived ? 1f : 0f),
            (Profile.gold, sm.EndSurvivalScreen.activeSelf, sm.state, sm.remainingRevives, Time.timeScale));
    }

    [Fact] // RetryButton revives the player at the spawn point and shows the pre-run screen, whose play starts wave 1
    public void RetryStartsAgain()
    {
        Scene(M.SURVIVAL);
        Play();
        Assert.False(store.gameObject.activeSelf);
        Kill(2);
        sm.SendMessage("PlayerKilled");
        // The player is marked dead and moved to the origin so the assertions can show that
        // RetryButton clears both.
        pc.dead = true;
        pc.transform.position = Vector3.zero;
        sm.SendMessage("RetryButton");
        Assert.Equal((false, false, 1f, 0, 0, 3), (sm.EndSurvivalScreen.activeSelf, pc.dead, Time.timeScale, sm.currentWaveIndex, sm.totalEnemiesKilled, sm.remainingRevives));
        // This is the room's PlayerSpawnPoint.
        Assert.Equal(new Vector3(0, 0, -5), pc.transform.position);
        Assert.True(store.gameObject.activeSelf && store.rewardsTab.activeSelf);
        Play();
        // The restarted run's first wave brings out a single enemy.
        Until(() => Active().Length == 1);
        Assert.Empty(errors);
    }

    [Theory] // A wave without a boss goes straight to POSTWAVE; tournament kills count 10; prizes are paid outside tournaments only
    [InlineData(M.SURVIVAL, 2, 30)]
    [InlineData(M.TOURNAMENT, 20, 0)]
    public void WaveWithoutBossGoesToPostWave(M mode, int score, int gold)
    {
        Scene(mode);
        Start();
        Kill(2);
        Until(() => sm.state != ENEMIES);
        // Two kills score 2 in survival and pay 30 gold. In a tournament each kill scores 10,
        // giving 20, and no gold is paid.
        Assert.Equal((POSTWAVE, score, gold), (sm.state, sm.totalEnemiesKilled, Profile.gold));
        Assert.Null(pc.boss);
    }

    [Theory] // A wave brings out more than 6 of one type at once; the last wave ends survival with the end screen, or the tournament with TournamentEnd
    [InlineData(false)]
    [InlineData(true)]
    public void LastWaveEndsTheRun(bool tournament)
    {
        Scene(tournament ? M.TOURNAMENT : M.SURVIVAL);
        // Index 23 is the last of the 24 waves.
        Start(23);
        Until(() => Active().Count(e => e.name.StartsWith("Skeleton")) > 6);
        // Kills equal to the wave's enemiesTotal clear it, after which the boss appears.
        Kill(sm.waves[23].enemiesTotal);
        Until(() => pc.boss != null);
        Kill(1, true);
        Until(() => sm.EndSurvivalScreen.activeSelf || tm.completedGames > 0);
        // In a tournament the end screen's title is never set, so it stays null. Only the
        // tournament adds a completed game.
        Assert.Equal(tournament ? null : "All waves completed!", sm.EndSurvivalTitle.text);
        Assert.Equal(tournament ? 1 : 0, PlayerPrefs.GetInt(Games));
        Assert.Empty(errors);
    }

    [Theory] // A round's end (TournamentEnd) saves one more game, unlocks the draw and shows the reset store, whose play starts the
             // next round with the new draw's stats alone (the upgraded weapon's go); only the tutorial tournament pays (others reward)
    [InlineData(M.TOURNAMENT, 0)]
    [InlineData(M.TOURNAMENT_FREEPLAY, 100)]
    public void TournamentEndCountsGameAndResetsStore(M mode, int gold)
    {
        // Two stored games become three when this round ends, so the special reward shows 3/5.
        PlayerPrefs.SetInt(Games, 2);
        Scene(mode);
        Profile.gold = 100;
        Draw();
        // The upgrade costs 100, which spends all the gold.
        draw.SendMessage("UpgradeWeaponButton");
        Play();
        sm.SendMessage("PlayerKilled");
        Assert.True(store.gameObject.activeSelf);
        Assert.Equal((3, 0, false, "Draw", 1f, true), (PlayerPrefs.GetInt(Games), PlayerPrefs.GetInt(Locked), store.playButton.activeSelf, draw.drawButtonLabel.text, cards[0].questionLabel.alpha, store.rewardsTab.activeSelf));
        Assert.Equal("Special reward: 3/5 games", store.rewardsScreen.specialTitleLabel.text);
        // In TOURNAMENT, gold stays at 0 and no popup appears. In FREEPLAY, the 100 others reward
        // brings gold back to 100 and its popup shows.
        Assert.Equal((gold, gold > 0), (Profile.gold, PopUpManager.GetInstance().shown));
        Play();
        // Only two modifiers remain, the new draw's weapon and armor, so the upgraded weapon's
        // stat from the last round is gone.
        Assert.Equal((Constants.TOURNAMENT_STARTING_WAVE, 2), (sm.currentWaveIndex, pc.GetComponent<StatController>().modifiers.Count));
        Assert.Empty(errors);
    }

    [Theory] // GiveRewards pays 500 for position 1, else 100, always in gold (the others reward's currency)
    [InlineData(1, 500, "You won the tournament! Reward: 500")]
    [InlineData(3, 100, "You finished in place 3. Reward: 100")]
    [InlineData(0, 100, "Tournament over. Reward: 100")]
    public void GiveRewardsPaysByPosition(int position, int gold, string text)
    {
        Scene(M.TOURNAMENT);
        tm.GiveRewards(position);
        PopUpManager popup = PopUpManager.GetInstance();
        Assert.Equal(("Tournament results", text), (popup.title, popup.text));
        // The gold is stored, saved under the "gold" key and shown on the label, and gems are left
        // untouched.
        Assert.Equal((gold, gold, 0, gold.ToString()), (Profile.gold, PlayerPrefs.GetInt("gold"), Profile.gems, globals.goldLabel.text));
        Assert.Empty(errors);
    }

    [Fact] // The first draw is free, a redraw costs 2 gems, and without them it fails
    public void FirstDrawFreeRedrawCostsGems()
    {
        Scene(M.TOURNAMENT);
        // Two gems pay for exactly one redraw.
        Profile.gems = 2;
        Assert.Equal(("Draw", false), (draw.drawButtonLabel.text, store.playButton.activeSelf));
        Draw();
        // The free draw leaves both gems, locks the draw and shows the play button. The button
        // then offers a redraw at 2 gems.
        Assert.Equal((2, true, 1, "Draw again", "2", "icon_gem"), (Profile.gems, store.playButton.activeSelf, PlayerPrefs.GetInt(Locked), draw.drawButtonLabel.text, draw.drawButtonCost.text, draw.drawButtonCurrency.spriteName));
        Draw();
        Assert.Equal((0, "0"), (Profile.gems, globals.gemLabel.text));
        Draw();
        // The third draw finds no gems, so it charges nothing and shows the popup instead.
        Assert.Equal((0, "You need more gems."), (Profile.gems, PopUpManager.GetInstance().text));
        Assert.Empty(errors);
    }

    [Fact] // Init restores a locked draw, and the next draw is paid
    public void InitRestoresLockedDraw()
    {
        PlayerPrefs.SetInt(Locked, 1);
        // Every slot is stored as index 1, so the restored cards show the items named Weapon_1 and
        // Armor_1.
        for (int i = 0; i < 4; i++) PlayerPrefs.SetInt(Constants.TOURNAMENT_DRAWN_ITEM_BASE_KEY + i, 1);
        Scene(M.TOURNAMENT);
        Profile.gems = 2;
        Assert.Equal((true, "Weapon_1", "Armor_1", "Draw again"), (store.playButton.activeSelf, cards[0].itemNameLabel.text, cards[1].itemNameLabel.text, draw.drawButtonLabel.text));
        Draw();
        Assert.Equal(0, Profile.gems);
    }

    [Fact] // An upgrade is bought once per slot, needs its gold, and locks the redraw
    public void UpgradeOncePerSlotLocksRedraw()
    {
        Scene(M.TOURNAMENT);
        Profile.gold = 250;
        Profile.gems = 2;
        Draw();
        // Weapon is pressed twice and Armor last. The second Weapon press buys nothing, and Armor
        // finds only 50 gold left.
        foreach (string button in new[] { "Weapon", "Weapon", "Consumable", "Armor" }) draw.SendMessage("Upgrade" + button + "Button");
        Assert.Equal(new[] { true, false, true, false }, draw.upgrades);
        // 250 minus the two 100 upgrades leaves 50. Once an upgrade is bought, the draw button is
        // disabled.
        Assert.Equal((50, "No draws left", false), (Profile.gold, draw.drawButtonLabel.text, draw.drawButton.GetComponent<UIButton>().isEnabled));
        Draw();
        // The blocked redraw leaves both gems.
        Assert.Equal(2, Profile.gems);
    }

    [Theory] // Playing equips the drawn weapon and armor with their stats (level 0, or 1 upgraded), consumable (1, or 3
             // upgraded, slot 0) and skill (level 1, or 2 upgraded, slot 3)
    [InlineData(false, 1, 1)]
    [InlineData(true, 3, 2)]
    public void PlayEquipsDrawnItems(bool upgrade, int quantity, int level)
    {
        Scene(M.TOURNAMENT);
        Profile.gold = 400;
        Draw();
        if (upgrade) foreach (T type in new[] { T.Weapon, T.Consumable, T.Skill }) draw.SendMessage("Upgrade" + type + "Button");
        // Replay is called directly here, and two frames let the equipment be applied.
        tm.Replay();
        Frames(2);
        Skill skill = pc.GetComponent<SkillController>().equippedSkills[3];
        Assert.Equal((10 + Drawn(0), 10 + Drawn(1), IconDictionary.itemIDs[Drawn(2)], quantity), (pc.weaponIndex, pc.armorIndex, slots.equippedItems[0].itemID, slots.equippedItems[0].consumableCurrentQt));
        Assert.False(PlayerPrefs.HasKey(slots.equippedItems[0].itemSlotKey)); // a drawn item's slot isn't saved
        Assert.Equal(("SKILL_" + Drawn(3), level, false), (skill.skillID, skill.currentLevel, store.gameObject.activeSelf));
        // The weapon's Damage buff is 5 at level 0 or 8 when upgraded, and the armor adds 5.
        Assert.Equal(new float[] { upgrade ? 8 : 5, 5 }, pc.GetComponent<StatController>().modifiers.Select(m => m.Amount));
        Assert.Empty(errors);
    }

    [Fact] // Empty it shows the slot type and "?"; filled, the item's name, sprite and stats, every stat after a redraw; the upgrade button's two states
    public void ItemCardShowsDrawAndUpgrade()
    {
        Scene(M.TOURNAMENT);
        Profile.gold = 100;
        TournamentItemCard weapon = cards[0];
        // Before a draw, the weapon card shows its slot type, the question mark and a 100-coin
        // upgrade.
        Assert.Equal(("Weapon", 1f, false, "UPGRADE", "100", "icon_coin"), (weapon.itemNameLabel.text, weapon.questionLabel.alpha, weapon.itemCard.activeSelf, weapon.upgradeButtonLabel.text, weapon.upgradeButtonCost.text, weapon.upgradeButtonCurrency.spriteName));
        Draw();
        Assert.Equal(("Weapon_" + Drawn(0), "thumb_" + Drawn(0), 0f, true), (weapon.itemNameLabel.text, weapon.itemSprite.spriteName, weapon.questionLabel.alpha, weapon.itemCard.activeSelf));
        // A weapon with a single buff leaves its second stat row hidden.
        Assert.Equal(("icon_damage", "[3ce900]Max +5", false), (weapon.statList.GetChild(0).Find("StatIcon").GetComponent<UISprite>().spriteName, Stat(weapon, 0), weapon.statList.GetChild(1).gameObject.activeSelf));
        Assert.Equal(("1", IconDictionary.consumableID_IconsDct[IconDictionary.itemIDs[Drawn(2)]], "DESC_" + Drawn(2)), (cards[2].quantityLabel.text, cards[2].itemSprite.spriteName, cards[2].descriptionLabel.text));
        Assert.Equal(("SKILL_" + Drawn(3) + "_NAME", "SKILL_" + Drawn(3), "10"), (cards[3].itemNameLabel.text, cards[3].itemSprite.spriteName, Stat(cards[3], 0)));
        // An Hp delta buff (2 at level 0) is added to every weapon and a second damage stat to
        // every skill. This lets the redraw's cards fill both rows whichever item is drawn.
        foreach (ItemBuffs b in draw.weapons.Select(w => w.GetComponentInChildren<ItemBuffs>(true)))
            b.buffsByLevel = b.buffsByLevel.Append(new StatModifierByLevel { StatName = StatType.Hp, ModifierType = StatModifierType.Delta, Amount = new float[] { 2, 3 } }).ToArray();
        foreach (GameObject s in draw.skills) s.GetComponent<StoreItem>().statsToShow = new[] { ItemUpgrade.UpgradeType.SkillDamage, ItemUpgrade.UpgradeType.SkillDamage };
        Profile.gems = 2;
        Draw(); // the redraw's weapon and skill have two stats, and their cards show both
        Assert.Equal((true, "icon_hp", "+2/sec", true, "10"), (weapon.statList.GetChild(1).gameObject.activeSelf, weapon.statList.GetChild(1).Find("StatIcon").GetComponent<UISprite>().spriteName, Stat(weapon, 1), cards[3].statList.GetChild(1).gameObject.activeSelf, Stat(cards[3], 1)));
        draw.SendMessage("UpgradeWeaponButton");
        // The upgrade switches the button to UPGRADED, hides its cost, shows the star and moves
        // the stat to the level 1 value of 8.
        Assert.Equal(("UPGRADED", 0f, 1f, "[3ce900]Max +8"), (weapon.upgradeButtonLabel.text, weapon.upgradeButtonCost.alpha, weapon.upgradeStar.alpha, Stat(weapon, 0)));
        Assert.Empty(errors);
    }

    [Fact] // The survival table shows the prizes of waves 8, 16 and 24
    public void SurvivalRewardsTable()
    {
        Scene(M.SURVIVAL);
        RewardsScreen r = store.rewardsScreen;
        Assert.Equal((true, false, "Survival rewards"), (r.survivalRewards.activeSelf, r.tournamentRewards.activeSelf, r.titleLabel.text));
        // The prizes are 5, 10 and 20 gems for waves 8, 16 and 24.
        Assert.Equal(new[] { "Wave 8", "5", "Wave 16", "10", "Wave 24", "20" }, new[] { r.wave8Label, r.wave8Prize, r.wave16Label, r.wave16Prize, r.wave24Label, r.wave24Prize }.Select(l => l.text));
        Start(7);
        // Starting at index 7 announces the same "Wave 8" text the table uses.
        Assert.Equal(r.wave8Label.text, globals.overlayLabel.text);
        Assert.Empty(errors);
    }

    [Theory] // The special reward's progress; SpecialButton after 5 games pays 10 gems and resets the count
    [InlineData(4, 0, "Special reward: 4/5 games", "Special reward: 4/5 games")]
    [InlineData(5, 10, "Special reward ready!", "Special reward: 0/5 games")]
    public void SpecialRewardPaysAfterFiveGames(int games, int gems, string before, string after)
    {
        PlayerPrefs.SetInt(Games, games);
        Scene(M.TOURNAMENT);
        RewardsScreen r = store.rewardsScreen;
        Assert.Equal(("500", "100", before, games == 5), (r.winnerRewardLabel.text, r.othersRewardLabel.text, r.specialTitleLabel.text, r.specialButton.activeSelf));
        r.SendMessage("SpecialButton");
        // With 4 games the button stays hidden and the press changes nothing. With 5 games it pays
        // 10 gems and the count drops to 0, which is 5 % 5.
        Assert.Equal((gems, after, games % 5), (Profile.gems, r.specialTitleLabel.text, PlayerPrefs.GetInt(Games)));
        Assert.Empty(errors);
    }
}
