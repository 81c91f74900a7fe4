using System;

/// <summary>A price or a reward: an amount of one currency.</summary>
[Serializable]
public struct ItemCost
{
    public enum CURRENCY_TYPE
    {
        GOLD,
        GEM
    }

    public int cost;
    public CURRENCY_TYPE currency;

    public ItemCost(int cost, CURRENCY_TYPE currency)
    {
        this.cost = cost;
        this.currency = currency;
    }
}
