using System;

/// <summary>What a forge upgrade takes: an amount of one forge stone, and its chance to succeed.</summary>
[Serializable]
public class ItemForgeCost
{
    public enum UPGRADE_MATERIAL
    {
        Fire,
        Ice,
        Earth,
        Light
    }

    public UPGRADE_MATERIAL material;
    public int amount;
    /// <summary>0 to 100.</summary>
    public float successChance;

    /// <summary>The localized stone name, from STR_MATERIAL_FIRE etc.</summary>
    public static string UpgradeMaterialName(UPGRADE_MATERIAL material)
    {
        return Localization.Get("STR_MATERIAL_" + material.ToString().ToUpperInvariant());
    }
}

/// <summary>The forge cost of one level as set on a store item (StoreItem.forgeUpgradeCost).</summary>
[Serializable]
public class ItemForgeCostEditor
{
    public ItemForgeCost.UPGRADE_MATERIAL material;
    public int amount;
    public float successChance;

    public ItemForgeCost ToForgeCost()
    {
        return new ItemForgeCost { material = material, amount = amount, successChance = successChance };
    }
}
