using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Yoonity;
using Yoonity.Game;

public class ShopTests : ShopScene
{
    static GameObject[] Lit(Store s)
    {
        return s.GetComponentsInChildren<UIButtonState>(true).Where(b => b.isEnabled).Select(b => b.gameObject).ToArray();
    }

    // The purse shows on opening; a section lights only its button; NextButton goes items -> skills -> play.
    [Fact]
    public void StoreSwitchesSectionsAndNextButtonStartsPlay()
    {
        PlayerPrefs.SetInt("gold", 470);
        PlayerPrefs.SetInt("gems", 23);
        Profile.LoadInventory();
        Store s = Shop();
        Frames(1);
        Assert.Equal(new[] { "470", "23" }, new[] { globals.goldLabel.text, globals.gemLabel.text });
        s.ShowItemStoreAndSnapToWeapons();
        Assert.Equal(new[] { s.ButtonWeapons }, Lit(s));
        Assert.True(s.itemStore.activeSelf && !s.skillStore.activeSelf);
        s.SendMessage("NextButton");
        Assert.Equal(new[] { s.ButtonSkills }, Lit(s));
        Assert.True(s.skillStore.activeSelf && !s.itemStore.activeSelf);
        Time.timeScale = 0f;
        s.SendMessage("NextButton");
        Assert.True(Profile.levelHasStarted);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(s.gameObject.activeSelf);
        Assert.Empty(errors);
    }

    // Chest countdown labels by clock and charges; FreeChest opens the dialog only with a charge.
    [Theory]
    [InlineData(true, 0, "03:59:5", "Free chest")]
    [InlineData(true, 2, "Open", "Free chest[2]")]
    [InlineData(false, 1, "Offline!", null)]
    public void StoreChestLabelsAndFreeChestButton(bool synced, int charges, string time, string title)
    {
        FreeChestUI chest = Chest(charges);
        DateTimeServerU.synced = synced;
        Store s = Shop();
        Frames(1, 1f);
        UILabel[] labels = Get<UILabel[]>(s, "labels");
        Assert.StartsWith(time, labels[2].text);
        Assert.Equal(title, labels[3].text);
        Assert.Equal(synced && charges > 0, Get<UIButton>(s, "freeChestButton").isEnabled);
        s.FreeChest();
        Assert.Equal(charges > 0, chest.inScreen);
        Assert.Empty(errors);
    }

    // Each SnapTo springs the panel to its section's first item.
    [Theory]
    [InlineData("SnapToGold", 0)]
    [InlineData("SnapToGem", 1)]
    [InlineData("SnapToPotions", 2)]
    [InlineData("SnapToElements", 3)]
    [InlineData("SnapToPermanentItems", 4)]
    [InlineData("SnapToWeapons", 5)]
    [InlineData("SnapToArmor", 6)]
    public void ScrollSnapsToItsSection(string snap, int item)
    {
        GameObject p = Panel();
        Frames(1);
        p.SendMessage(snap);
        Host.Run(4f);
        Assert.Equal(new Vector3(-1000 - 100 * item, -240, -47.86f), p.transform.localPosition);
        Assert.Empty(errors);
    }

    // From the store the sequence steps through its five entries and wraps; from the game it stays on the first.
    [Fact]
    public void ScrollSequenceStepsAndWraps()
    {
        GameObject p = Panel();
        StoreScroll sc = p.GetComponent<StoreScroll>();
        Frames(1);
        List<float> seen = new List<float>();
        foreach (bool fromGame in new[] { false, false, true, false, false, false, false })
        {
            sc.SnapToSequence(fromGame);
            Host.Run(4f);
            seen.Add(p.transform.localPosition.x);
        }
        Assert.Equal(new float[] { -1200, -1300, -1200, -1400, -1500, -1600, -1200 }, seen.ToArray());
        Assert.Equal(0f, Time.timeScale);
    }

    // Buying charges and saves Owned; equipping swaps the equipped weapon and its stat modifiers.
    [Fact]
    public void WeaponBuyThenEquipReplacesTheEquippedOne()
    {
        PlayerPrefs.SetInt("gold", 150);
        Profile.LoadInventory();
        StoreItem w0 = On(Weapon("W0", 0, 0));
        StoreItem w1 = On(Weapon("W1", 1, 100));
        Frames(1);
        w1.SendMessage("BuyItem");
        Assert.Equal(50, PlayerPrefs.GetInt("gold"));
        Assert.Equal("50", globals.goldLabel.text);
        Assert.Equal("Owned", PlayerPrefs.GetString("W1"));
        w1.SendMessage("BuyItem");
        Assert.Equal("Equipped", PlayerPrefs.GetString("W1"));
        Assert.Equal("Owned", PlayerPrefs.GetString("W0"));
        Assert.Equal("Equip", w0.buttonLabel.text);
        Assert.Same(w1, StoreItem.currentWeaponEquipped);
        Assert.Equal(1, player.weaponIndex);
        Assert.Equal(11f, Assert.Single(stats.modifiers).Amount);
        Assert.Same(w1, StoreItem.GetItem("W1"));
        Assert.Empty(errors);
    }

    // A locked weapon shows the missing stars (singular/plural) and cannot be bought until totalStars reaches starsToUnlock.
    [Theory]
    [InlineData(1, "2 stars")]
    [InlineData(2, "1 star")]
    [InlineData(3, null)]
    public void WeaponLockedUntilEnoughStars(int stars, string overlay)
    {
        PlayerPrefs.SetInt("totalStars", stars);
        PlayerPrefs.SetString("W1", "Locked");
        Profile.gold = 500;
        StoreItem w = On(Weapon("W1", 1, 100, 3));
        Frames(1);
        w.SendMessage("BuyItem");
        Assert.Equal(overlay, w.lockedOverlayLabel?.text);
        Assert.Equal(overlay == null ? "Owned" : "Locked", PlayerPrefs.GetString("W1"));
        Assert.Equal(overlay == null ? 400 : 500, Profile.gold);
    }

    // Not enough gold: the charge fails, a popup says so, nothing changes.
    [Fact]
    public void NotEnoughGoldChangesNothing()
    {
        PlayerPrefs.SetInt("gold", 50);
        Profile.LoadInventory();
        StoreItem w = On(Weapon("W1", 1, 100));
        Frames(1);
        w.SendMessage("BuyItem");
        Assert.Equal(StoreItem.State.Available, w.currentState);
        Assert.Equal("", PlayerPrefs.GetString("W1"));
        Assert.Equal(50, PlayerPrefs.GetInt("gold"));
        Assert.Equal("100", w.buttonLabel.text);
        Assert.Equal("You need more gold.", PopUpManager.GetInstance().text);
    }

    // A forge roll that fails still spends its stones; short of stones nothing is spent; MAX_ITEM_LEVEL is not upgraded.
    [Theory]
    [InlineData(0, 5, 3, "Forge failed. Try again!")]
    [InlineData(0, 1, 1, "Not enough forgestones.")]
    [InlineData(Constants.MAX_ITEM_LEVEL, 5, 5, null)]
    public void ForgeUpgrade(int level, int stones, int left, string overlay)
    {
        PlayerPrefs.SetString("W1", "Equipped");
        PlayerPrefs.SetInt("W1_LEVEL", level);
        Profile.material[0] = stones;
        StoreItem w = Weapon("W1", 1, 100);
        w.forgeUpgradeCost[0] = new ItemForgeCostEditor { amount = 2, successChance = 0f };
        On(w);
        Frames(1);
        w.SendMessage("BuyItem");
        Assert.Equal(level, PlayerPrefs.GetInt("W1_LEVEL"));
        Assert.Equal(left, Profile.material[0]);
        Assert.Equal(overlay, globals.overlayLabel.text);
        Assert.Empty(errors);
    }

    // A consumable goes into a slot, then each buy adds one saved charge up to its max.
    [Fact]
    public void ConsumableBuyAddsUpToMaxInItsSlot()
    {
        Profile.gold = 100;
        Slots();
        StoreItem p = Consumable("POTION_HP");
        Time.timeScale = 0f;
        Frames(1);
        for (int i = 0; i < 4; i++) p.SendMessage("BuyItem");
        Assert.Same(p, slots.equippedItems[0]);
        Assert.Equal(2, PlayerPrefs.GetInt("POTION_HP_QT"));
        Assert.Equal("2", slots.equippedItemsQtLabel[0].text);
        Assert.Equal(80, PlayerPrefs.GetInt("gold"));
        Assert.Equal("80", globals.goldLabel.text);
        Assert.Same(p, StoreItem.GetItem("POTION_HP"));
        Assert.Empty(errors);
    }

    // A gold or gem pack asks billing, which answers unpaid: nothing is credited; packs are not registered.
    [Theory]
    [InlineData(StoreItem.ItemType.Gold, "YOUR_GOLD_PRODUCT_ID_2")]
    [InlineData(StoreItem.ItemType.Gem, "YOUR_GEM_PRODUCT_ID_2")]
    public void PackBuyGoesToBillingUnpaid(StoreItem.ItemType type, string product)
    {
        StoreItem c = Card("PACK", type);
        c.itemIAPIndex = 1;
        On(c);
        Frames(1);
        c.SendMessage("BuyIAPItem");
        Assert.Equal(new[] { product }, IAP.instance.requests);
        Assert.Equal(0, Profile.gold + Profile.gems + PlayerPrefs.GetInt("gold") + PlayerPrefs.GetInt("gems"));
        Assert.Equal("Buy", c.buttonLabel.text);
        Assert.Null(StoreItem.GetItem("PACK"));
        Assert.Empty(errors);
    }

    // Equip, auto-equip to the lowest free slot, unequip; in play a use takes a saved charge and counts, a timed one blocks its slot and stays in it.
    [Fact]
    public void SlotsEquipAndUseInPlay()
    {
        PlayerPrefs.SetInt("POTION_HP_QT", 2);
        PlayerPrefs.SetInt("RUNE_ARMOR_QT", 2);
        Slots();
        StoreItem p = Consumable("POTION_HP");
        StoreItem r = Consumable("RUNE_ARMOR", 2f);
        Time.timeScale = 0f;
        Frames(1);
        p.SendMessage("BuyItem");
        r.SendMessage("BuyItem");
        r.SendMessage("BuyItem");
        slots.SendMessage("Slot3Button");
        slots.UnequipConsumable(0);
        p.SendMessage("BuyItem");
        Assert.Equal(new[] { p, null, r }, slots.equippedItems);
        Time.timeScale = 1f;
        Frames(1);
        slots.SendMessage("Slot1Button");
        slots.SendMessage("Slot3Button");
        slots.SendMessage("Slot3Button");
        Time.timeScale = 0f;
        Frames(1);
        slots.SelectConsumable(r);
        slots.SendMessage("Slot2Button");
        Assert.Equal(new[] { p, null, r }, slots.equippedItems);
        Time.timeScale = 1f;
        Assert.Equal(1, PlayerPrefs.GetInt("POTION_HP_QT"));
        Assert.Equal(1, PlayerPrefs.GetInt("RUNE_ARMOR_QT"));
        Assert.Equal("1", slots.equippedItemsQtLabel[2].text);
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f), slots.equippedItemsIcons[2].color);
        Assert.Equal(1, PlayerPrefs.GetInt("PotionsUsedCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("ScrollRuneUsedCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("challengeCount"));
        Host.Run(2.5f);
        slots.SendMessage("Slot3Button");
        Assert.Equal(0, PlayerPrefs.GetInt("RUNE_ARMOR_QT"));
        Assert.Empty(errors);
    }

    // An accessory's modifier is on while it sits in a slot, moves with it, and goes when it is unequipped.
    [Fact]
    public void AccessoryModifierFollowsItsSlot()
    {
        Profile.gold = 100;
        Slots();
        StoreItem a = Accessory();
        Time.timeScale = 0f;
        Frames(1);
        a.SendMessage("BuyItem");
        Assert.Same(a, slots.equippedItems[0]);
        Assert.Equal(5f, Assert.Single(stats.modifiers).Amount);
        slots.SelectConsumable(a);
        slots.SendMessage("Slot3Button");
        Assert.Equal(new[] { null, null, a }, slots.equippedItems);
        Assert.Single(stats.modifiers);
        slots.UnequipConsumable(2);
        Assert.Empty(stats.modifiers);
        Assert.Empty(errors);
    }

    // No charge, no chest; with one, opening spends it and pays the roll (doubled after the double-rewards
    // video), each tap shows the next reward, the last closes; all while the store keeps the game paused.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FreeChestPaysAndStepsThroughRewards(bool video)
    {
        if (video)
        {
            Boot();
            Frames(1);
            Scene();
        }
        Slots();
        Consumable("POTION_HP");
        Consumable("POTION_MANA");
        FreeChestUI chest = Chest(0);
        Frames(1);
        chest.Display(true);
        Assert.False(chest.inScreen);
        GameTimerManager.instance.GetTimer("freeChest").Add(1);
        chest.Display(true);
        Time.timeScale = 0f;
        if (video) chest.SendMessage("DoubleRewards");
        List<string> counters = new List<string>();
        List<string> shown = Taps(chest, counters);
        int f = video ? 2 : 1;
        Assert.Equal(0, GameTimerManager.instance.GetTimer("freeChest").value);
        Assert.False(chest.gameObject.activeSelf);
        Assert.InRange(Profile.gold, 50 * f, 150 * f);
        Assert.Equal(Profile.gold, PlayerPrefs.GetInt("gold"));
        Assert.Equal(Profile.gold.ToString(), globals.goldLabel.text);
        Assert.Equal(Enumerable.Range(0, shown.Count).Reverse().Select(i => i + "x"), counters);
        Assert.StartsWith("+" + Profile.gold / f + (video ? " [00ff00](+" + Profile.gold / 2 + ")" : "  Gold"), shown[0]);
        foreach (string s in shown)
        {
            int n = int.Parse(s.Substring(1, s.IndexOf(' ') - 1)) * f;
            string name = s.Substring(s.LastIndexOf("  ") + 2);
            Assert.Equal(name == "Gold" ? Profile.gold : name == "Gems" ? Profile.gems : PlayerPrefs.GetInt(name + "_QT"), n);
        }
        Assert.InRange(shown.Count, 2, 3);
        Assert.Empty(errors);
    }

    // The same store item drawn twice pays the sum under one reward; a tap during the open animation spends no other charge.
    [Fact]
    public void DuplicateStoreDropAddsUp()
    {
        Random.InitState(1);
        Slots();
        Consumable("POTION_HP");
        FreeChestUI chest = Chest(2);
        Frames(1);
        chest.Display(true);
        chest.SendMessage("OpenChest");
        List<string> shown = Taps(chest, new List<string>());
        Assert.Equal(1, GameTimerManager.instance.GetTimer("freeChest").value);
        Assert.Equal(0, Profile.gems);
        Assert.Equal(2, shown.Count);
        Assert.InRange(PlayerPrefs.GetInt("POTION_HP_QT"), 2, 6);
        Assert.Equal("+" + PlayerPrefs.GetInt("POTION_HP_QT") + "  POTION_HP", shown[1]);
        Assert.Empty(errors);
    }
}
