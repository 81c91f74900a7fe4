using System;

public static class DemonsUtils
{
    /// <summary>The item's number: its position in IconDictionary.itemIDs; -1 for an unknown id.</summary>
    public static int GetItemIndex(string id)
    {
        return Array.IndexOf(IconDictionary.itemIDs, id);
    }
}
