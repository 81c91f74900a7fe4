/// <summary>
/// The game's settings, keys and service ids. Build switches and the play mode are static fields, so a build (or
/// a test) can change them.
/// </summary>
public static class Constants
{
    public enum GAME_MODE
    {
        MAIN_GAME,
        MAIN_DEMO,
        OFFICIAL_INDIE,
        SURVIVAL,
        TOURNAMENT,
        TOURNAMENT_FREEPLAY
    }

    public enum IAP_VERSIONS
    {
        ANDROID_REGULAR,
        AMAZON_FIRE_WITH_PRODUCT_IDS,
        Mix,
        VERSION3
    }

    // Play state
    public static GAME_MODE gameMode = GAME_MODE.MAIN_GAME;
    public static bool tutorialItemEquiped;

    // Build switches
    public static bool OI_VERSION = false;
    public static IAP_VERSIONS IAP_VERSION = IAP_VERSIONS.ANDROID_REGULAR;
    /// <summary>Seconds between free chests; 0 turns the chest off (the button offers free gold instead).</summary>
    public static int FREE_CHEST_SPAN = 4 * 60 * 60;
    public static bool FREE_GOLDBUTTON = false;
    /// <summary>Rewarded videos offered (the chest's double rewards).</summary>
    public static bool ADS_BUTTON = true;
    public const bool SERVICES_MENU_DEBUG = false;
    public const bool ACHIEVEMENT_DEBUG = false;

    // Levels and items
    public const int MAX_LEVELS = 8;
    public const int MAX_ITEM_LEVEL = 5;
    public const int STORE_STATE_AVAILABLE = (int)StoreItem.State.Available;
    public const int STORE_STATE_OWNED = (int)StoreItem.State.Owned;
    public const int STORE_STATE_EQUIPPED = (int)StoreItem.State.Equipped;
    public const int STORE_STATE_LOCKED = (int)StoreItem.State.Locked;
    /// <summary>Buy button captions, by StoreItem.State.</summary>
    public static readonly string[] STORE_ITEM_BUTTON = { "BUY", "EQUIP", "EQUIPPED", "LOCKED" };
    public const float ASPECT_RATIO_3_4 = 0.75f;

    // Rewards and prices
    /// <summary>Gems for the first, second and third star of a level (OI version).</summary>
    public static readonly int[] OI_VERSION_STAR_GEM_VALUE = { 1, 2, 3 };
    public static readonly int[] IAP_GOLD_PACK_VALUE = { 1000, 2500, 6000, 13000, 28000, 60000 };
    public static readonly int[] IAP_GEM_PACK_VALUE = { 10, 25, 60, 130, 280, 600 };

    // Survival and tournament. The starting waves are indexes into the survival world's waves; wave index 0 is
    // shown as wave 1 in survival, so RewardsScreen's "Wave 8" shows the prize of waves[7].
    public const string SURVIVAL_MODE_WORLD_INDEX = "survival";
    public const int SURVIVAL_STARTING_WAVE = 0;
    public const int TOURNAMENT_STARTING_WAVE = 0;
    public const int SURVIVAL_MAX_ENEMIES = 20;
    public const int SURVIVAL_MAX_REVIVES = 3;
    public const int TOURNAMENT_GAMES_TO_SPECIAL_REWARD = 5;
    public static readonly ItemCost TOURNAMENT_WINNER_REWARD = new ItemCost(500, ItemCost.CURRENCY_TYPE.GOLD);
    public static readonly ItemCost TOURNAMENT_OTHERS_REWARD = new ItemCost(100, ItemCost.CURRENCY_TYPE.GOLD);
    public static readonly ItemCost TOURNAMENT_SPECIAL_REWARD = new ItemCost(10, ItemCost.CURRENCY_TYPE.GEM);
    public static readonly ItemCost TOURNAMENT_REDRAW_COST = new ItemCost(2, ItemCost.CURRENCY_TYPE.GEM);
    public static readonly ItemCost TOURNAMENT_UPGRADE_COST = new ItemCost(100, ItemCost.CURRENCY_TYPE.GOLD);

    // PlayerPrefs keys
    public const string TUTORIAL_KEY = "tutorialStep";
    public const string FIRST_GAME_KEY = "firstGameDone";
    public const string SURVIVAL_BESTWAVE_KEY = "survivalBestWave";
    public const string SURVIVAL_BESTTIME_KEY = "survivalBestTime";
    public const string SURVIVAL_HIGHSCORE_KEY = "survivalHighscore";
    public const string TOURNAMENT_COMPLETED_GAMES_KEY = "tournamentCompletedGames";
    public const string TOURNAMENT_DRAW_LOCKED_KEY = "tournamentDrawLocked";
    public const string TOURNAMENT_DRAWN_ITEM_BASE_KEY = "tournamentDrawnItem_";

    // Services (placeholders) and their tags
    public const string GOOGLE_ANALYTICS_ANDROID_ID = "YOUR_GOOGLE_ANALYTICS_ID";
    public const string LEADERBOARD_MONSTERKILL_ID = "YOUR_LEADERBOARD_ID_MONSTER_KILLS";
    public const string LEADERBOARD_GOLDCOLECTED_ID = "YOUR_LEADERBOARD_ID_GOLD_COLLECTED";
    public const string HZTAG_FORCED = "forced";
    public const string HZTAG_REWARDED = "rewarded";
    public const string PLAYHAVEN_SURVIVAL = "survival";
    public const string PLAYHAVEN_TOURNAMENT = "tournament";
    public const string FLURRY_IAP_CLICK = "iap_click";
    public const string FLURRY_PURCHASE = "purchase";
    public const string ANALYTICS_CAT_BUY = "Buy";
    public const string ANALYTICS_CAT_SURVIVAL = "Survival";
    public const string ANALYTICS_CAT_TOURNAMENT = "Tournament";
    public const string ANALYTICS_ACT_SURVIVAL_STARTED = "Started";
    public const string ANALYTICS_ACT_SURVIVAL_COMPLETED = "Completed";
    public const string ANALYTICS_ACT_SURVIVAL_REVIVED = "Revived";
    public const string ANALYTICS_ACT_TOURNAMENT_STARTED = "Started";
    public const string ANALYTICS_ACT_TOURNAMENT_COMPLETED = "Completed";
}
