/*
 * Builds the shop's test scenes: the constructor lays down a camera carrying Globals and its purse
 * labels, plus a tagged player with stat, player and skill controllers, and each factory then adds
 * one piece (the scroll panel, the store, the item slots, store item cards, the free chest).
 * Factories create objects inactive, fill their fields (private ones through reflection), and only
 * then activate them, so Awake and Start run on a complete object. Shop depends on the globals
 * from Scene. Chest prepares the clock, the "freeChest" timer and the game data before its UI
 * exists. Taps then drives the chest open tap by tap.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Yoonity;
using Yoonity.Game;

public abstract class ShopScene : GameTest
{
    protected Globals globals;
    protected StatController stats;
    protected PlayerController player;
    protected ItemSlots slots;
    protected UILabel rewardLabel, counterLabel;

    protected ShopScene()
    {
        // Profile.levelHasStarted is static, so it is cleared here; otherwise a store test that
        // starts play would leave it true for the next test.
        Profile.levelHasStarted = false;
        // A fixed seed makes random draws, such as chest rewards, repeat from run to run; a test
        // can still reseed afterwards, as DuplicateStoreDropAddsUp does with 1.
        Random.InitState(7);
        Scene();
    }

    /// <summary>The objects every shop scene has: the globals with the purse labels, and the player.</summary>
    protected void Scene()
    {
        GameObject cam = Make("_Main Camera");
        cam.AddComponent<Camera>();
        globals = cam.AddComponent<Globals>();
        globals.goldLabel = Add<UILabel>("gold");
        globals.gemLabel = Add<UILabel>("gems");
        globals.overlayLabel = Add<UILabel>("overlay");
        GameObject p = Make("warrior_opt");
        p.tag = "Player";
        stats = p.AddComponent<StatController>();
        player = p.AddComponent<PlayerController>();
        p.AddComponent<SkillController>();
    }

    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Looks up non-public instance fields only, unlike GameTest.Set, which also finds public ones;
    /// a wrong name makes GetField return null and the cast call throws.
    /// </summary>
    protected static T Get<T>(object o, string f) { return (T)o.GetType().GetField(f, Private).GetValue(o); }
    /// <summary>
    /// Activates the component's object and returns the same component, so a freshly built inactive
    /// object can be woken inside one expression.
    /// </summary>
    protected static T On<T>(T c) where T : Component { c.gameObject.SetActive(true); return c; }

    protected static GameObject Panel()
    {
        // Seven children sit at x = 1005 + 100 * i, so "04Gold01" is at 1005 and "01Armor01" at
        // 1605.
        GameObject p = Make("01PanelItems", null, false);
        p.AddComponent<UIPanel>();
        p.AddComponent<UIScrollView>();
        StoreScroll sc = p.AddComponent<StoreScroll>();
        string[] names = { "04Gold01", "05Gems01", "000Consumable01", "000Material01", "02Accessory01", "00Weapon00", "01Armor01" };
        for (int i = 0; i < names.Length; i++)
        {
            Transform t = Make(names[i], p).transform;
            t.localPosition = new Vector3(1005 + 100 * i, 0, 0);
            // Gold and gems are left out of the sequence; from i = 2 on, the items fill
            // snapSequentialItemsPositions[0..4], for example "000Consumable01" goes to slot 0, so
            // that array must hold at least five entries.
            if (i > 1) sc.snapSequentialItemsPositions[i - 2] = t;
        }
        p.SetActive(true);
        return p;
    }

    protected Store Shop()
    {
        // The panel is built and active before the store, and the store object wakes only at the
        // final SetActive, after every reference is filled.
        Panel();
        GameObject go = Make("Store", null, false);
        Store s = go.AddComponent<Store>();
        globals.store = go;
        // Section buttons get UIButtonState and UISprite; ButtonShop is a plain object, so only
        // these eight are found when the enabled button states are gathered.
        GameObject B(string n) { GameObject b = Make(n, go); b.AddComponent<UIButtonState>(); b.AddComponent<UISprite>(); return b; }
        s.ButtonShop = Make("Shop", go);
        s.ButtonSkills = B("Skills"); s.ButtonPotions = B("Potions"); s.ButtonElements = B("Elements"); s.ButtonArmor = B("Armor");
        s.ButtonWeapons = B("Weapons"); s.ButtonPermanentEquipment = B("Permanent"); s.ButtonCurrency = B("Currency"); s.ButtonGems = B("Gems");
        s.itemStore = Make("items", go);
        s.skillStore = Make("skills", go);
        StoreSkill ss = s.skillStore.AddComponent<StoreSkill>();
        ss.detailPanel = Make("detail", s.skillStore); ss.equipPanel = Make("equip", s.skillStore); ss.upgradePanel = Make("upgrade", s.skillStore);
        s.skillSlam = Make("slam", go, false);
        s.skillSlam.AddComponent<StoreItem>().selectedGlowSprite = s.skillSlam.AddComponent<UISprite>();
        s.buttonsGrid = Add<UIGrid>("grid", go).transform;
        s.itemsGrid = Add<UIGrid>("itemsGrid", go);
        s.freeGoldButton = Make("freeGold", go); s.backButton = Make("back", go); s.freeGems = Make("freeGems", go); s.smsButton = Make("sms", go);
        s.fadeRight = Add<UIAnchor>("fadeR", go).gameObject; s.fadeLeft = Add<UIAnchor>("fadeL", go).gameObject;
        // An empty array instead of null gives the store a HUD list with nothing in it.
        s.inGameHUD = new GameObject[0];
        // In the chest tests, entries 2 and 3 of these four labels hold the chest countdown and
        // its title.
        UILabel[] labels = new UILabel[4];
        for (int i = 0; i < 4; i++) labels[i] = Add<UILabel>("label", go);
        Set(s, "labels", labels);
        Set(s, "freeChestButton", Add<UIButton>("chest", go));
        Set(s, "disabledFreeChestButton", Add<UIButton>("match", go));
        Set(s, "disabledFreeChestSprite", Make("matchSprite", go));
        Set(s, "freeButtonsGrid", Add<UIGrid>("freeGrid", go));
        TweenLight light = Add<TweenLight>("light", go);
        light.gameObject.AddComponent<UISprite>();
        light.enabled = false;
        Set(s, "m_tweenLight", light);
        go.SetActive(true);
        return s;
    }

    protected ItemSlots Slots()
    {
        GameObject go = Make("ItemSlots", null, false);
        slots = go.AddComponent<ItemSlots>();
        go.AddComponent<TweenPosition>();
        // The three slots are written by index into the component's arrays, which must already
        // hold at least three entries.
        for (int i = 0; i < 3; i++)
        {
            GameObject b = Make("border", go);
            b.AddComponent<UISprite>();
            b.AddComponent<TweenColor>();
            slots.equippedItemsBorder[i] = b;
            slots.equippedItemsIcons[i] = Add<UISprite>("icon", go);
            slots.equippedItemsQtLabel[i] = Add<UILabel>("qt", go);
            slots.equippedItemsQtBg[i] = Add<UISprite>("qtBg", go);
        }
        slots.closeButton = Make("close", go);
        slots.itemSlotsGrid = Make("grid", go);
        return On(slots);
    }

    protected static StoreItem Card(string id, StoreItem.ItemType type, int cost = 0, GameObject parent = null)
    {
        // The card stays inactive and is returned that way, so callers can set more fields before
        // waking it; its cost is always in gold.
        GameObject go = Make(id, parent, false);
        go.AddComponent<UIButton>();
        StoreItem c = go.AddComponent<StoreItem>();
        c.itemID = id;
        c.type = type;
        c.itemCost = new ItemCost(cost, ItemCost.CURRENCY_TYPE.GOLD);
        c.buttonLocked = Add<UISprite>("locked", go).gameObject;
        c.buttonUnlocked = Make("unlocked", go); c.buttonOwned = Make("owned", go); c.buttonEquipped = Make("equipped", go);
        c.buttonLabel = Add<UILabel>("label", go);
        c.itemImageTarget = Add<UISprite>("image", go);
        c.itemNameTarget = Add<UILabel>("name", go);
        c.itemNameTarget.text = id;
        c.consumableQtLabel = Add<UILabel>("qt", go);
        c.coinSprite = Add<UISprite>("coin", go).gameObject;
        c.starGridGO = Make("stars", go);
        // One star sprite is added for each level up to Constants.MAX_ITEM_LEVEL.
        for (int i = 0; i < Constants.MAX_ITEM_LEVEL; i++) Add<UISprite>("star", c.starGridGO);
        return c;
    }

    protected static StoreItem Weapon(string id, int index, int cost, int stars = 0)
    {
        // The card sits under "grid", which sits under "card", so the item is two levels below a
        // root object.
        StoreItem c = Card(id, StoreItem.ItemType.Weapon, cost, Make("grid", Make("card")));
        c.itemIndex = index;
        c.starsToUnlock = stars;
        c.itemObject = Make("weapon");
        // At level 0 the damage is 10 + index; W1 with index 1 gives 11, the single modifier
        // expected after equipping it.
        c.itemObject.AddComponent<ItemBuffs>().buffsByLevel = new[]
        {
            new StatModifierByLevel { StatName = StatType.Damage, Amount = new float[] { 10 + index, 20, 30, 40, 50, 60 } }
        };
        c.label01 = Add<UILabel>("label01", c.gameObject).gameObject;
        GameObject Icon() { UISprite s = Add<UISprite>("icon", c.gameObject); s.depth = -1; return s.gameObject; }
        c.iconArmor = Icon(); c.iconHp = Icon(); c.iconDamage = Icon(); c.iconMana = Icon(); c.iconSkills = Icon();
        c.panelLocked = Make("panelLocked");
        Add<UILabel>("label_level_required", c.panelLocked);
        Host.Prefab(c.panelLocked);
        return c;
    }

    protected static StoreItem Consumable(string id, float duration = 0f)
    {
        // Every consumable costs 10 gold and holds at most 2 charges; the potion flag comes from
        // the id, so "POTION_HP" is a potion and "RUNE_ARMOR" is not.
        StoreItem c = Card(id, StoreItem.ItemType.Consumable, 10);
        c.consumableQtMax = 2;
        c.consumableDuration = duration;
        c.consumableIsPotion = id.StartsWith("POTION");
        c.consumableModifier = new StatModifier { StatName = StatType.Hp, Amount = 5 };
        return On(c);
    }

    protected static StoreItem Accessory()
    {
        StoreItem c = Card("ACCESSORY_RING_HP", StoreItem.ItemType.Accessory, 30);
        // At level 0 the ring adds 5 Hp, the modifier amount seen once it is equipped.
        c.accessoryModifier = new StatModifierByLevel { StatName = StatType.Hp, Amount = new float[] { 5, 6, 7, 8, 9, 10 } };
        c.itemDescTarget = Add<UILabel>("desc", c.gameObject);
        c.itemDescTarget.gameObject.AddComponent<UILocalize>().key = "ACCESSORY_DESC";
        return On(c);
    }

    protected FreeChestUI Chest(int charges)
    {
        // The clock is synced, and the "freeChest" timer is created and loaded with charges,
        // before GameDataManager.Load and before the chest UI exists.
        DateTimeServerU.SyncTime();
        GameTimerManager.instance.CreateTimer("freeChest", new System.TimeSpan(4, 0, 0), 3, GameTimerOptions.Reloading | GameTimerOptions.Repeating);
        GameTimerManager.instance.GetTimer("freeChest").Add(charges);
        GameDataManager.Load();
        GameObject go = Make("FreeChest", null, false);
        FreeChestUI c = go.AddComponent<FreeChestUI>();
        go.AddComponent<AudioSource>();
        Set(c, "m_chestAnimator", go.AddComponent<Animator>());
        Set(c, "m_tapLabel", Add<UILabel>("tap", go));
        // Three scale tweens start disabled; each one calls OnRewardTweenEnd on the chest object
        // when it finishes.
        UITweener[] tweens = new UITweener[3];
        for (int i = 0; i < 3; i++)
        {
            tweens[i] = Add<TweenScale>("reward", go);
            tweens[i].eventReceiver = go;
            tweens[i].callWhenFinished = "OnRewardTweenEnd";
            tweens[i].enabled = false;
        }
        Set(c, "m_rewardTweens", tweens);
        // Both labels are also kept in fields so that Taps can read them after each tap.
        Set(c, "m_rewardLabel", rewardLabel = Add<UILabel>("rewardLabel", go));
        Set(c, "m_double", Add<UILabel>("double", Make("doubleButton", go)));
        Set(c, "m_rewardCounterLabel", counterLabel = Add<UILabel>("counter", go));
        Set(c, "m_rewardSprite", Add<UISprite>("sprite", go));
        Set(c, "m_clips", new[] { new AudioClip() });
        return On(c);
    }

    protected List<string> Taps(FreeChestUI chest, List<string> counters)
    {
        List<string> shown = new List<string>();
        // At most six taps, and no further tap once the chest has left the screen.
        for (int i = 0; i < 6 && chest.inScreen; i++)
        {
            chest.SendMessage("OpenChest");
            Host.Run(2.5f);
            // Text is recorded only while the chest is still shown, so the tap that closes it adds
            // nothing; counters grows in step with the returned list.
            if (chest.inScreen)
            {
                shown.Add(rewardLabel.text);
                counters.Add(counterLabel.text);
            }
        }
        return shown;
    }
}
