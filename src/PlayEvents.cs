using Prime31;

/// <summary>Game services events, sent only while the player is signed in.</summary>
public static class PlayEvents
{
    public static void IncrementEvent(string id)
    {
        Increment(id, 1);
    }

    /// <summary>
    /// An item event: type is the (int)StoreItem.ItemType, index the item's number, action 0 used, 1 bought,
    /// 2 not enough to buy, 3 upgrade tried.
    /// </summary>
    public static void IncrementItemEvent(int type, int index, int action, int amount)
    {
        Increment("YOUR_PLAY_EVENT_ID_ITEM_" + type + "_" + index + "_" + action, amount);
    }

    private static void Increment(string id, int steps)
    {
        if (PlayGameServices.isSignedIn())
        {
            PlayGameServices.incrementEvent(id, steps);
        }
    }
}
