using System.Collections.Generic;

/// <summary>
/// Sprite names for the game's items and stats. itemIDs is the one list of consumable, accessory and forge stone
/// ids; an item's position in it is its number (DemonsUtils.GetItemIndex).
/// </summary>
public static class IconDictionary
{
    public static readonly string[] itemIDs =
    {
        // Consumables: potions, then scrolls and runes
        "POTION_HP", "POTION_MANA", "POTION_HP_BIG", "POTION_MANA_BIG",
        "SCROLL_FIRE", "SCROLL_ICE", "RUNE_ARMOR", "RUNE_DAMAGE",
        // Accessories
        "ACCESSORY_RING_HP", "ACCESSORY_RING_MANA", "ACCESSORY_AMULET_ARMOR", "ACCESSORY_AMULET_DAMAGE",
        // Forge stones, in ItemForgeCost.UPGRADE_MATERIAL order
        "FORGESTONE_FIRE", "FORGESTONE_ICE", "FORGESTONE_EARTH", "FORGESTONE_LIGHT"
    };

    /// <summary>Item id to sprite name: "icon_" and the id in lower case.</summary>
    public static readonly Dictionary<string, string> consumableID_IconsDct = new Dictionary<string, string>();

    public static readonly Dictionary<StatType, string> statName_IconsDct = new Dictionary<StatType, string>
    {
        { StatType.Hp, "icon_hp" },
        { StatType.Mana, "icon_mana" },
        { StatType.Armor, "icon_armor" },
        { StatType.Damage, "icon_damage" },
        { StatType.SkillPower, "icon_skills" }
    };

    static IconDictionary()
    {
        foreach (string m_id in itemIDs)
        {
            consumableID_IconsDct[m_id] = "icon_" + m_id.ToLowerInvariant();
        }
    }

    /// <summary>The tables are built on first use, so this only makes sure that has happened.</summary>
    public static void Init()
    {
    }
}
