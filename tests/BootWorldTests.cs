using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Heyzap;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Yoonity.Game;
using BT = PlayServicesMenuButton.ButtonType;

public class BootWorldTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every one and empties the
    /// static score and shown-board records. PlayGameServices.events is not cleared here, which is
    /// why the stairs test compares against counts taken before it acts.
    /// </summary>
    public BootWorldTests()
    {
        PlayGameServices.scores.Clear();
        PlayGameServices.shown.Clear();
    }


    static DungeonManager Dungeon()
    {
        GameObject go = Make("Dungeon", active: false);
        go.AddComponent<coDungeonImplementorDinky>();
        DungeonManager dm = go.AddComponent<DungeonManager>();
        dm.worldsTextAsset = new[] { World("world1"), World("world2"), World("survival") };
        dm.exitRooms = new[] { Make("ExitRoom") };
        GameObject boss = Make("BossRoom");
        boss.transform.position = new Vector3(100, 0, 0);
        Make("PlayerSpawnPoint", boss).transform.localPosition = new Vector3(5, 1, 7);
        dm.bossRooms = new[] { Make("OtherRoom"), boss };
        go.SetActive(true);
        return dm;
    }

    /// <summary>
    /// Returns Globals so tests can read what the scripts store on the camera, such as boss,
    /// bossRoom, enemiesPool and bossRoomEntered; the gold and gem labels are separate root
    /// objects.
    /// </summary>
    static Globals MainCamera()
    {
        GameObject cam = Make("_Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Globals globals = cam.AddComponent<Globals>();
        globals.goldLabel = Add<UILabel>("gold");
        globals.gemLabel = Add<UILabel>("gems");
        return globals;
    }

    /// <summary>
    /// One slot per level up to Constants.MAX_LEVELS, named by 1-based index: i = 0 gives
    /// "01.levelButton_01" and i = 9 gives "010.levelButton_010". With button2 the LevelButton2
    /// sits on a "Button" child of the slot; otherwise the LevelButton is on the slot itself. Each
    /// button gets three star sprites and a "Label" child, which the card tests read.
    /// </summary>
    static LevelButton[] Levels(GameObject grid, bool button2)
    {
        grid.AddComponent<UIGrid>();
        var levels = new LevelButton[Constants.MAX_LEVELS];
        for (int i = 0; i < levels.Length; i++)
        {
            GameObject slot = Make("0" + (i + 1) + ".levelButton_0" + (i + 1), grid);
            GameObject b = button2 ? Make("Button", slot) : slot;
            levels[i] = button2 ? b.AddComponent<LevelButton2>() : b.AddComponent<LevelButton>();
            levels[i].stars = new[] { Add<UISprite>("Star1", b), Add<UISprite>("Star2", b), Add<UISprite>("Star3", b) };
            Add<UILabel>("Label", b);
        }
        return levels;
    }

    /// <summary>
    /// Star alphas in order; a level with two stars reads {1, 1, 0} in the card tests.
    /// </summary>
    static float[] Stars(LevelButton b) => b.stars.Select(s => s.alpha).ToArray();

    /// <summary>
    /// The UIButton, TweenPosition, Icon sprite and type are all in place before activation, so
    /// PlayServicesMenuButton sees its type when it starts.
    /// </summary>
    static PlayServicesMenuButton Button(BT type, GameObject parent = null)
    {
        GameObject go = Make(type.ToString(), parent, active: false);
        go.AddComponent<UIButton>();
        go.AddComponent<TweenPosition>();
        Add<UISprite>("Icon", go);
        PlayServicesMenuButton b = go.AddComponent<PlayServicesMenuButton>();
        b.type = type;
        go.SetActive(true);
        return b;
    }

    /// <summary>
    /// Sprite name of the first UISprite on the object or below it; on these buttons that is the
    /// Icon child, since the button object itself has no sprite.
    /// </summary>
    static string Icon(Component c) => c.GetComponentInChildren<UISprite>().spriteName;

    // Scroll / Worlds (WorldGrid) / W<n> cards, and the shared "LevelGrid".
    static (WorldGrid, LevelButton[]) WorldSelect()
    {
        // WorldGrid lives on "Worlds" under the scroll view's object and is activated only after
        // its selectedWorldName label is set. The level buttons form a separate root "LevelGrid"
        // of LevelButton2 slots.
        GameObject worlds = Make("Worlds", Add<UIScrollView>("Scroll").gameObject, active: false);
        WorldGrid grid = worlds.AddComponent<WorldGrid>();
        grid.selectedWorldName = Add<UILabel>("SelectedWorldName");
        worlds.SetActive(true);
        return (grid, Levels(Make("LevelGrid"), true));
    }

    static WorldCard2 Card2(WorldGrid grid, int world)
    {
        // Cards are children of the grid object, named "W<world>_card". Every field WorldCard2
        // uses is filled before activation, and the world-name label sits under a "Card" child.
        GameObject go = Make("W" + world + "_card", grid.gameObject, active: false);
        go.AddComponent<UIButtonScale>();
        WorldCard2 c = go.AddComponent<WorldCard2>();
        c.border = Add<UISprite>("Border", go).gameObject;
        c.background = Add<UISprite>("Background", go).gameObject;
        c.lockedSprite = Add<UISprite>("Lock", go);
        c.starSprite = Add<UISprite>("Star", go);
        c.lockedBar = Add<UISprite>("LockedBar", go);
        c.lockedText = Add<UILabel>("LockedText", go);
        c.totalStarsLabel = Add<UILabel>("Stars", go);
        Add<UILabel>("label_world_name", Make("Card", go));
        go.SetActive(true);
        return c;
    }

    // Boot saves the system's language, loads the inventory, makes the chest timers off, fetches ads, signs in, loads the scene.
    [Theory]
    [InlineData("pt-BR", "Portuguese", 0, "dungeon 1")]
    [InlineData("ja-JP", "Japanese", 1, "menu_new")]
    [InlineData("fr-FR", "English", 1, "menu_new")]
    public void BootSavesLanguageLoadsInventoryAndScene(string culture, string language, int firstGameDone, string scene)
    {
        // Gold 123 checks that Boot loads the inventory into Profile. The first-game flag picks
        // the scene: 0 gives "dungeon 1" and 1 gives "menu_new".
        PlayerPrefs.SetInt("gold", 123);
        PlayerPrefs.SetInt(Constants.FIRST_GAME_KEY, firstGameDone);
        // Set to 1 so that reading 0 afterwards shows Boot cleared it.
        PlayerPrefs.SetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY, 1);
        HZInterstitialAd.SetDisplayListener(null);
        HZIncentivizedAd.SetDisplayListener(null);
        HZInterstitialAd.ShowWithOptions(new HZShowOptions { Tag = Constants.HZTAG_FORCED });
        HZIncentivizedAd.ShowWithOptions(new HZShowOptions { Tag = Constants.HZTAG_REWARDED });
        // The UI culture is swapped only around Boot, and finally restores it even if Boot throws,
        // so later code on the thread keeps its culture. pt-BR and ja-JP save their own language,
        // while fr-FR saves English.
        CultureInfo was = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try { Boot(); }
        finally { CultureInfo.CurrentUICulture = was; }
        Assert.Equal(language, PlayerPrefs.GetString("Language"));
        Assert.Equal(123, Profile.gold);

        // The scene change shows only after a frame has run.
        Frames(1);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY));
        Assert.True(HZInterstitialAd.IsAvailable(Constants.HZTAG_FORCED));
        Assert.True(HZIncentivizedAd.IsAvailable(Constants.HZTAG_REWARDED));
        Assert.True(PlayGameServices.isSignedIn());
        // Any timer update in the next two seconds would land in reported. It stays empty while
        // both chest timers exist, which matches the timers being off.
        var reported = new List<string>();
        GameTimerManager.instance.onTimerUpdate += reported.Add;
        Host.Run(2f);
        Assert.Empty(reported);
        Assert.NotNull(GameTimerManager.instance.GetTimer("freeChest"));
        Assert.NotNull(GameTimerManager.instance.GetTimer("matchChest"));
        Assert.Empty(errors);
    }

    // A failed rewarded ad shows "video not available"; a completed one doubles the free chest's rewards.
    [Fact]
    public void BootRewardedAdFailureShowsPopupAndCompletionReachesChest()
    {
        PlayerPrefs.SetInt(Constants.FIRST_GAME_KEY, 1);
        Boot();
        Frames(1);
        // Built inactive, with the private fields m_tapLabel, m_double and m_clips filled through
        // Set, so FreeChestUI finds them when it activates.
        GameObject go = Make("FreeChest", active: false);
        go.AddComponent<AudioSource>();
        FreeChestUI chest = go.AddComponent<FreeChestUI>();
        Set(chest, "m_tapLabel", Add<UILabel>("TapLabel"));
        Set(chest, "m_double", Add<UILabel>("Double"));
        Set(chest, "m_clips", new[] { new AudioClip() });
        go.SetActive(true);

        // A fresh GUID tag can never have been fetched, so this show fails: the popup must carry
        // the not-available text and the chest stays unrewarded.
        HZIncentivizedAd.ShowWithOptions(new HZShowOptions { Tag = "never-fetched-" + Guid.NewGuid() });
        PopUpManager popup = PopUpManager.GetInstance();
        Assert.True(popup.shown);
        Assert.Equal(Localization.Get("STR_MAT_VIDEO_NOT_AVAILABLE"), popup.text);
        Assert.False(chest.videoWatched);

        // The rewarded tag is available after Boot, as the boot test checks, so this show
        // completes and reaches the chest's videoWatched.
        HZIncentivizedAd.ShowWithOptions(new HZShowOptions { Tag = Constants.HZTAG_REWARDED });
        Assert.True(chest.videoWatched);
        Assert.Empty(errors);
    }

    // The shipped worlds load with the parser's defaults and the matched exit and boss rooms.
    [Fact]
    public void WorldsLoadWithParserDefaults()
    {
        DungeonManager dm = Dungeon();
        dm.LoadWorldsXML();
        // World ids come from the assets' contents rather than their names: world1 loads as "w1".
        Assert.Equal(new[] { "w1", "w2", "survival" }, DungeonManager.worlds.Select(w => w.id));
        Assert.Equal(12, DungeonManager.worlds[1].starsNeeded);
        var d = DungeonManager.worlds[0].dungeons;
        Assert.Equal(new[] { coDungeonGenerator.enTwists.Straight, coDungeonGenerator.enTwists.Minor, coDungeonGenerator.enTwists.Major },
            new[] { d[0].twists, d[1].twists, d[5].twists });
        Assert.Equal(new[] { 101, -404 }, new[] { d[0].fixedSeed, d[2].fixedSeed });
        Assert.Equal(new[] { 3, 1 }, d[0].enemiesType[0].Select(e => e.qt));
        // Dungeons without their own values get the parser's defaults: survivalRewards {0, 0} and
        // an empty boss prefab name, while d[7] names BossOrc.
        Assert.Equal(new[] { 0, 0 }, d[0].survivalRewards);
        Assert.Equal(new[] { "", "BossOrc" }, new[] { d[0].bossPrefabName, d[7].bossPrefabName });
        Assert.Equal(new[] { 4, 2, 0 }, d[0].startDeaths);
        var waves = DungeonManager.worlds[2].dungeons;
        // In the survival world the first dungeon's rewards are {30, 0} and the eighth's are {0,
        // 5}, concatenated here into one sequence.
        Assert.Equal(new[] { 30, 0, 0, 5 }, waves[0].survivalRewards.Concat(waves[7].survivalRewards));
        var rooms = dm.GetComponent<coDungeonImplementorDinky>();
        // Loading also hands the rooms to the implementor on the same object. Its Exit is the
        // single exit room, and its BossRoom is the same object as dm.bossRoom, which is
        // "BossRoom" rather than the first-listed OtherRoom.
        Assert.Equal("ExitRoom", rooms.Exit.name);
        Assert.Same(dm.bossRoom, rooms.BossRoom);
        Assert.Equal("BossRoom", dm.bossRoom.name);
        Assert.Empty(errors);
    }

    // SaveLevelStars keeps only an improvement; the OI build pays one gem entry per new star.
    [Theory]
    [InlineData(false, 0)]
    [InlineData(true, 5)]
    public void SaveLevelStarsKeepsImprovementsAndPaysNewStarsInOI(bool oi, int gems)
    {
        // The row with OI_VERSION true expects 5 gems for the stars gained below, and the row with
        // false expects none.
        Constants.OI_VERSION = oi;
        DungeonManager dm = Dungeon();
        dm.LoadWorldsXML();
        // World index 1 and dungeon index 2 give the key "level_02_world_w2": the dungeon index in
        // two digits and the world's id.
        DungeonManager.indexOfWorld = 1;
        DungeonManager.indexOfDungeon = 2;
        // Trace: 1 star is already saved. SaveLevelStars(3) raises it to 3 and adds 3 - 1 = 2 to
        // totalStars. SaveLevelStars(2) is below 3 and changes nothing, so the level stays at 3
        // and totalStars at 2.
        PlayerPrefs.SetInt("level_02_world_w2", 1);
        dm.SaveLevelStars(3);
        dm.SaveLevelStars(2);
        PlayerPrefs.Reload();
        Assert.Equal(3, PlayerPrefs.GetInt("level_02_world_w2"));
        Assert.Equal(2, PlayerPrefs.GetInt("totalStars"));
        Assert.Equal(gems, PlayerPrefs.GetInt("gems"));
    }

    // SetEnemiesPrefabs2 fills the stages and tells "_Main Camera"; the level's goals reach "_portal".
    [Fact]
    public void SetEnemiesPrefabsPreloadsOnCameraAndGoalsReachPortal()
    {
        // Each enemy prefab gets an Enemy component and is registered under "Prefabs/<name>", so
        // the dungeon can load it by path.
        var prefabs = new Dictionary<string, GameObject>();
        foreach (string n in new[] { "Skeleton", "Goblin", "Orc", "BossOrc" })
        {
            prefabs[n] = Make(n);
            prefabs[n].AddComponent<Enemy>();
            Host.Register("Prefabs/" + n, prefabs[n]);
        }
        Globals globals = MainCamera();
        Portal portal = Add<Portal>("_portal");
        DungeonManager dm = Dungeon();
        dm.LoadWorldsXML();
        // Dungeon 7 has a boss, which the isBoss check on globals.boss below relies on.
        DungeonManager.indexOfDungeon = 7;
        dm.SetEnemiesPrefabs2();
        dm.GetLevelCompletionTime();
        dm.GetLevelEnemiesToKill();

        // Each stage gets its prefabs in order: stage 0 Goblin then Orc, stage 1 Orc then
        // Skeleton. The camera's pool holds four entries, as many as the registered prefabs.
        Assert.Equal(new[] { prefabs["Goblin"], prefabs["Orc"] }, DungeonLevelInfo.enemiesPrefabs[0]);
        Assert.Equal(new[] { prefabs["Orc"], prefabs["Skeleton"] }, DungeonLevelInfo.enemiesPrefabs[1]);
        Assert.True(globals.boss.GetComponent<Enemy>().isBoss);
        Assert.Same(dm.bossRoom, globals.bossRoom);
        Assert.Equal(4, globals.enemiesPool.Count);
        // The level's time limit and kill count reach the Portal on "_portal": 360 and 18 for this
        // dungeon.
        Assert.Equal(360, portal.completionTime);
        Assert.Equal(18, portal.enemiesToKill);
        Assert.Empty(errors);
    }

    // The player entering the trigger is moved to the spawn point after the fade-out; tutorial 4 shows after the fade-in.
    [Fact]
    public void BossTeleportMovesPlayerAfterFadeThenShowsTutorial()
    {
        Globals globals = MainCamera();
        GameObject map = Make("_MapCamera");
        map.transform.position = new Vector3(1, 30, 2);
        GameObject player = Make("warrior_opt");
        player.tag = "Player";
        // This collider is what the trigger receives below; its object carries the Player tag.
        Collider body = player.AddComponent<Collider>();
        UILabel tutorialLabel = Tutorial().tutorialLabel;
        // The fade lasts 0.5 s, and both the move and the tutorial are timed around it.
        TweenColor fade = Make("ScreenFade").AddComponent<TweenColor>();
        fade.duration = 0.5f;
        Dungeon().LoadWorldsXML();
        GameObject trigger = Make("BossTeleport");
        trigger.AddComponent<Collider>();
        BossTeleport teleport = trigger.AddComponent<BossTeleport>();
        // One frame lets every component run its start-up before the trigger fires.
        Frames(1);

        // OnTriggerEnter is non-public, so it is called through reflection with the player's
        // collider.
        typeof(BossTeleport).GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(teleport, new object[] { body });
        // After 10 frames the fade-out is still running: the player has not moved and the boss
        // room is not yet entered.
        Frames(10);
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.False(globals.bossRoomEntered);
        Frames(6);
        // Six frames later the player is on the spawn point: boss room (100,0,0) plus local
        // (5,1,7) gives (105,1,7). The map camera keeps its x and z while its y goes from 30 to 0.
        Assert.Equal(new Vector3(105, 1, 7), player.transform.position);
        Assert.Equal(new Vector3(1, 0, 2), map.transform.position);
        Assert.True(globals.bossRoomEntered);
        Assert.Null(tutorialLabel.text);
        // The tutorial follows the fade-in: 16 more frames bring step 4's text, and the saved
        // tutorial step becomes 4.
        Frames(16);
        Assert.Equal(Localization.Get("STR_TUTORIAL_4"), tutorialLabel.text);
        Assert.Equal(4, PlayerPrefs.GetInt(Constants.TUTORIAL_KEY));
        Assert.Empty(errors);
    }

    static TutorialController Tutorial()
    {
        GameObject tutorial = Make("Tutorial", active: false);
        TutorialController controller = tutorial.AddComponent<TutorialController>();
        controller.tutorialLabel = Add<UILabel>("TutorialLabel");
        tutorial.SetActive(true);
        return controller;
    }

    // In the first game each stairs event is sent once and the tutorial's steps show; after it, neither.
    [Fact]
    public void StairsEventsSentOnceInFirstGameOnly()
    {
        const string open = "YOUR_PLAY_EVENT_ID_STAIRS_DISCOVERED", closed = "YOUR_PLAY_EVENT_ID_STAIRS_CLOSED";
        // Reads how many times an event was sent, or 0 if it never was. The checks compare with
        // the counts taken before acting, because the event record is not cleared between tests.
        int Count(string id) => PlayGameServices.events.TryGetValue(id, out int n) ? n : 0;
        // No first-game flag is set here, and Boot opens "dungeon 1", the same scene the boot test
        // gets with the flag at 0.
        Boot();
        Frames(1);
        Assert.Equal("dungeon 1", SceneManager.GetActiveScene().name);
        int open0 = Count(open), closed0 = Count(closed);
        TutorialController tutorial = Tutorial();
        StairsExit2 stairs = Add<StairsExit2>("StairsExit");
        // Two opens and two closes add just one to each count, so repeats are dropped.
        foreach (bool opened in new[] { true, true, false, false }) stairs.SendMessage("SendEventStairs", opened);
        Assert.Equal(new[] { open0 + 1, closed0 + 1 }, new[] { Count(open), Count(closed) });
        tutorial.ShowTutorial(1);
        Assert.Equal(Localization.Get("STR_TUTORIAL_1"), tutorial.tutorialLabel.text);

        // LoadMainMenu and a second Boot end the first game. After that neither event is counted,
        // and ShowTutorial(2) shows no text and leaves the saved step at 1.
        MainCamera().LoadMainMenu();
        Frames(1);
        Boot();
        Frames(1);
        tutorial = Tutorial();
        stairs = Add<StairsExit2>("StairsExit");
        foreach (bool opened in new[] { true, false }) stairs.SendMessage("SendEventStairs", opened);
        Assert.Equal(new[] { open0 + 1, closed0 + 1 }, new[] { Count(open), Count(closed) });
        tutorial.ShowTutorial(2);
        Assert.Equal(1, PlayerPrefs.GetInt(Constants.TUTORIAL_KEY));
        Assert.Null(tutorial.tutorialLabel.text);
        Assert.Empty(errors);
    }

    /// <summary>
    /// Counts OnDisable calls, that is, how many times the label's object went inactive while this
    /// behaviour was enabled.
    /// </summary>
    class Probe : MonoBehaviour
    {
        public int disables;
        void OnDisable() => disables++;
    }

    // The label's object goes off and on once per enable.
    [Fact]
    public void LabelRefreshTogglesObjectOncePerEnable()
    {
        GameObject label = Make("Label");
        Probe probe = label.AddComponent<Probe>();
        GameObject go = Make("TextCorrector", active: false);
        // The private field "go" points the corrector at the label object before it activates.
        Set(go.AddComponent<TextCorrectorapFont>(), "go", label);
        go.SetActive(true);
        // Three frames cover the off-and-on, and exactly one disable means the label was switched
        // once.
        Frames(3);
        Assert.Equal(1, probe.disables);
        // Turning the corrector off and on enables it a second time, which toggles the label once
        // more and leaves it active.
        go.SetActive(false);
        go.SetActive(true);
        Frames(3);
        Assert.Equal(2, probe.disables);
        Assert.True(label.activeSelf);
        Assert.Empty(errors);
    }

    // The menu buttons follow the sign-in events; SignIn while signed in asks to confirm and Yes signs out, while
    // signed out it signs in; a destroyed menu's handlers no longer run.
    [Fact]
    public void ServicesMenuFollowsSignInAndConfirmsSignOut()
    {
        // The menu is built inactive and its buttons are assigned before it activates. The buttons
        // were activated under the still-inactive menu.
        GameObject menu = Make("PlayServicesMenu", active: false);
        PlayServicesMenuControl control = menu.AddComponent<PlayServicesMenuControl>();
        PlayServicesMenuButton achievements = Button(BT.Achievements, menu), auth = Button(BT.Authenticate, menu);
        control.buttons = new[] { achievements, auth };
        menu.SetActive(true);
        // Signed out at first: the achievements button is disabled and the sign-in icon shows the
        // plain controller.
        Frames(1);
        Assert.False(achievements.GetComponent<UIButton>().enabled);
        Assert.Equal("games_controller", Icon(auth));
        PlayGameServices.authenticate();
        Assert.True(achievements.GetComponent<UIButton>().enabled);
        Assert.Equal("games_controller_grey", Icon(auth));
        Assert.True(QuestsManager.instance.active);

        // While signed in, SignIn only asks: a Yes/No popup with the sign-out question appears,
        // and the session stays until YesButton.
        menu.SendMessage("SignIn");
        PopUpManager popup = PopUpManager.GetInstance();
        Assert.Equal(PopUpManager.PopUpButtons.YesNo, popup.buttons);
        Assert.Equal(Localization.Get("STR_PGS_OUT_CONFIRM"), popup.text);
        Assert.True(PlayGameServices.isSignedIn());
        popup.YesButton();
        Assert.False(PlayGameServices.isSignedIn());
        Assert.False(achievements.GetComponent<UIButton>().enabled);
        Assert.Equal("games_controller", Icon(auth));
        Assert.False(QuestsManager.instance.active);

        menu.SendMessage("SignIn");
        Assert.True(PlayGameServices.isSignedIn());
        Assert.True(achievements.GetComponent<UIButton>().enabled);
        Assert.Equal("games_controller_grey", Icon(auth));

        // The icon sprite is kept before the menu goes. Destroy is deferred to the end of the
        // frame, so Frames(1) completes it, and the grey icon after signOut shows the destroyed
        // menu's handlers did not run.
        UISprite authIcon = auth.GetComponentInChildren<UISprite>();
        UnityEngine.Object.Destroy(menu);
        Frames(1);
        PlayGameServices.signOut();
        Assert.Equal("games_controller_grey", authIcon.spriteName);
        Assert.Empty(errors);
    }

    // LeaderBoard submits kills and gold only above what was last submitted, then shows the boards.
    [Fact]
    public void LeaderBoardSubmitsOnlyAboveLastSubmitted()
    {
        PlayGameServices.authenticate();
        // Kills equal what was last submitted (40) and are skipped. Gold at 900 is above 500, so
        // it is submitted and then saved as the new submitted value.
        PlayerPrefs.SetInt("MonsterKillCount", 40);
        PlayerPrefs.SetInt("MonsterKillCount_Submited", 40);
        PlayerPrefs.SetInt("GoldColectCount", 900);
        PlayerPrefs.SetInt("GoldColectCount_Submited", 500);
        Add<PlayServicesMenuControl>("PlayServicesMenu").SendMessage("LeaderBoard");
        Assert.False(PlayGameServices.scores.ContainsKey(Constants.LEADERBOARD_MONSTERKILL_ID));
        Assert.Equal(900, PlayGameServices.scores[Constants.LEADERBOARD_GOLDCOLECTED_ID]);
        PlayerPrefs.Reload();
        Assert.Equal(900, PlayerPrefs.GetInt("GoldColectCount_Submited"));
        Assert.Equal(new[] { "leaderboards" }, PlayGameServices.shown);
    }

    // The challenge button's look follows ChallengeManager.State.
    [Theory]
    [InlineData(2, "games_matches")]
    [InlineData(0, "games_matches_green")]
    public void ChallengeButtonLookFollowsState(int state, string sprite)
    {
        // State 2 gives the plain "games_matches" icon and state 0 the green one; the icon is read
        // after one frame.
        ChallengeManager.instance.State = state;
        PlayServicesMenuButton button = Button(BT.Challenges);
        Frames(1);
        Assert.Equal(sprite, Icon(button));
    }

    // A level opens once the level before it has stars; the card shows the world's name and its stars as "NN/24".
    [Fact]
    public void WorldCardOpensLevelsAfterStarredOnesAndShowsStars()
    {
        Dungeon();
        // Level 0 has 3 stars and level 1 has 2, so the card shows 3 + 2 = 5 as "05/24".
        PlayerPrefs.SetInt("level_00_world_w1", 3);
        PlayerPrefs.SetInt("level_01_world_w1", 2);
        // W1_card sits under Panel under the scroll view, with Grid_level and both labels under
        // its Card child.
        GameObject go = Make("W1_card", Make("Panel", Add<UIScrollView>("Scroll").gameObject), active: false);
        GameObject card = Make("Card", go);
        LevelButton[] levels = Levels(Make("Grid_level", card), false);
        UILabel name = Add<UILabel>("label_world_name", card), stars = Add<UILabel>("label_level_stars", card);
        go.AddComponent<WorldCard>();
        go.SetActive(true);
        Frames(1);
        Assert.Equal("Dark Crypt", name.text);
        Assert.Equal("05/24", stars.text);
        // Levels 0 and 1 have stars, which opens levels 0 to 2. Level 2 has none, so levels 3 and
        // 4 stay closed. Open levels show their 1-based number and a closed one has no text.
        Assert.Equal(new[] { true, true, true, false, false }, levels.Take(5).Select(l => l.active));
        Assert.Equal(new[] { "01", "02", "03", null }, levels.Take(4).Select(l => l.transform.Find("Label").GetComponent<UILabel>().text));
        // Two stars on level 1 read as alphas {1, 1, 0}.
        Assert.Equal(new[] { 1f, 1f, 0f }, Stars(levels[1]));

        // One star on level 2 is picked up on the next frame: level 3 opens and the total becomes
        // 3 + 2 + 1 = 6.
        PlayerPrefs.SetInt("level_02_world_w1", 1);
        Frames(1);
        Assert.True(levels[3].active);
        Assert.False(levels[4].active);
        Assert.Equal("06/24", stars.text);
        Assert.Empty(errors);
    }

    // A world unlocks when the stars reach its requirement ("N star(s)" to go before); the saved world is selected and fills the level grid; a click saves it.
    [Theory]
    [InlineData(9, "3 stars")]
    [InlineData(11, "1 star")]
    public void WorldCard2UnlocksAtRequirementSelectsAndSaves(int totalStars, string toGo)
    {
        Dungeon();
        // World 2 needs 12 stars, so 9 leaves "3 stars" to go and 11 leaves "1 star", in the
        // singular.
        PlayerPrefs.SetInt("totalStars", totalStars);
        PlayerPrefs.SetInt("level_00_world_w1", 2);
        // lastLevelIndex 3 comes back as the grid's selectedLevelIndex. With no lastWorldIndex
        // saved, the first world, "Dark Crypt", is selected.
        PlayerPrefs.SetInt("lastLevelIndex", 3);
        var (grid, levels) = WorldSelect();
        WorldCard2 first = Card2(grid, 1), second = Card2(grid, 2);
        Frames(1);
        Assert.Equal("02/24", first.totalStarsLabel.text);
        Assert.Equal(toGo, second.lockedText.text);
        Assert.False(second.GetComponent<UIButtonScale>().enabled);
        Assert.Equal("Dark Crypt", grid.selectedWorldName.text);
        Assert.Equal(3, grid.selectedLevelIndex);
        // Level 0 has 2 stars, so levels 0 and 1 are open and level 2 is not.
        Assert.Equal(new[] { true, true, false }, levels.Take(3).Select(l => l.active));
        Assert.Equal(new[] { 1f, 1f, 0f }, Stars(levels[0]));

        // Clicking the card while it is locked saves nothing.
        second.SendMessage("OnClick");
        Assert.False(PlayerPrefs.HasKey("lastWorldIndex"));
        // Raising the grid's total to 12 meets the requirement. After a frame the card clears its
        // locked text, shows "00/24" and enables its button scale, and a click then saves world
        // index 1 and resets the level index to 0.
        grid.totalStars = 12;
        Frames(1);
        Assert.Equal("", second.lockedText.text);
        Assert.Equal("00/24", second.totalStarsLabel.text);
        Assert.True(second.GetComponent<UIButtonScale>().enabled);
        second.SendMessage("OnClick");
        PlayerPrefs.Reload();
        Assert.Equal(1, PlayerPrefs.GetInt("lastWorldIndex"));
        Assert.Equal(0, PlayerPrefs.GetInt("lastLevelIndex"));
        Assert.Empty(errors);
    }

    // A saved world that has its stars but is locked in the demo shows the unlock popup instead of being selected.
    [Fact]
    public void WorldCard2LockedBeyondStarsShowsUnlockPopup()
    {
        // In demo mode the second world has its 12 stars and counts as unlocked. Being the saved
        // world, it shows the demo popup instead of being selected, so the selection stays at
        // world 0 and the first level button stays closed.
        Constants.gameMode = Constants.GAME_MODE.MAIN_DEMO;
        Dungeon();
        PlayerPrefs.SetInt("totalStars", 12);
        PlayerPrefs.SetInt("lastWorldIndex", 1);
        var (grid, levels) = WorldSelect();
        WorldCard2 card = Card2(grid, 2);
        Frames(1);
        Assert.True(card.worldUnlocked);
        PopUpManager popup = PopUpManager.GetInstance();
        Assert.True(popup.shown);
        Assert.Equal(Localization.Get("STR_WORLD_LOCKED_DEMO"), popup.text);
        Assert.Equal(0, grid.selectedWorldIndex);
        Assert.False(levels[0].active);
        Assert.Empty(errors);
    }
}
