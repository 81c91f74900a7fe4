using UnityEngine;

/// <summary>The player's purse: gold, gems and forge stones, kept in PlayerPrefs.</summary>
public static class Profile
{
    public static int gold;
    public static int gems;
    /// <summary>Forge stones held, indexed by (int)ItemForgeCost.UPGRADE_MATERIAL.</summary>
    public static int[] material = new int[System.Enum.GetValues(typeof(ItemForgeCost.UPGRADE_MATERIAL)).Length];
    public static bool levelHasStarted;

    private static string MaterialKey(int index)
    {
        return "material_" + (ItemForgeCost.UPGRADE_MATERIAL)index;
    }

    public static void LoadInventory()
    {
        gold = PlayerPrefs.GetInt("gold");
        gems = PlayerPrefs.GetInt("gems");
        for (int i = 0; i < material.Length; i++)
        {
            material[i] = PlayerPrefs.GetInt(MaterialKey(i));
        }
    }

    public static void AddGold(int amount, bool save, bool updateUI = true)
    {
        gold += amount;
        Changed(save, updateUI);
    }

    public static void AddGem(int amount, bool save, bool updateUI = true)
    {
        gems += amount;
        Changed(save, updateUI);
    }

    /// <summary>Whether the purse holds the cost; when short and showPopup, a popup says so.</summary>
    public static bool CheckCurrency(ItemCost cost, bool showPopup)
    {
        bool m_gem = cost.currency == ItemCost.CURRENCY_TYPE.GEM;
        bool m_enough = (m_gem ? gems : gold) >= cost.cost;
        if (!m_enough && showPopup)
        {
            PopUpManager.GetInstance().Show(Localization.Get("STR_NOT_ENOUGH_GOLD_TITLE"),
                Localization.Get(m_gem ? "STR_NOT_ENOUGH_GEMS" : "STR_NOT_ENOUGH_GOLD"), PopUpManager.PopUpButtons.Ok);
        }
        return m_enough;
    }

    /// <summary>Takes the cost when it is there (a popup tells when it is not) and saves; answers whether it did.</summary>
    public static bool Charge(ItemCost cost)
    {
        if (!CheckCurrency(cost, true))
        {
            return false;
        }
        if (cost.currency == ItemCost.CURRENCY_TYPE.GEM)
        {
            AddGem(-cost.cost, true);
        }
        else
        {
            AddGold(-cost.cost, true);
        }
        return true;
    }

    /// <summary>Takes the forge stones when they are there and saves; answers whether it did.</summary>
    public static bool Charge(ItemForgeCost cost)
    {
        if (material[(int)cost.material] < cost.amount)
        {
            return false;
        }
        AddMaterial(cost.material, -cost.amount);
        SaveMaterial();
        return true;
    }

    public static void AddMaterial(ItemForgeCost.UPGRADE_MATERIAL kind, int amount)
    {
        material[(int)kind] += amount;
    }

    public static void SaveMaterial()
    {
        for (int i = 0; i < material.Length; i++)
        {
            PlayerPrefs.SetInt(MaterialKey(i), material[i]);
        }
        PlayerPrefs.Save();
    }

    /// <summary>Adds the stars above the level's saved count to "totalStars" (call before the level saves them).</summary>
    public static void AddLevelStatPoints(int level, string worldId, int stars)
    {
        int m_saved = PlayerPrefs.GetInt("level_0" + level + "_world_" + worldId);
        if (stars > m_saved)
        {
            PlayerPrefs.SetInt("totalStars", PlayerPrefs.GetInt("totalStars") + stars - m_saved);
        }
    }

    /// <summary>At a level start, reports the equipped weapon and armor as used (item event action 0).</summary>
    public static void PlayEventsInventory(bool levelStart)
    {
        if (levelStart)
        {
            ReportUsed(StoreItem.currentWeaponEquipped);
            ReportUsed(StoreItem.currentArmorEquipped);
        }
    }

    private static void ReportUsed(StoreItem item)
    {
        if (item != null)
        {
            PlayEvents.IncrementItemEvent((int)item.type, item.itemIndex, 0, 1);
        }
    }

    private static void Changed(bool save, bool updateUI)
    {
        if (save)
        {
            PlayerPrefs.SetInt("gold", gold);
            PlayerPrefs.SetInt("gems", gems);
            PlayerPrefs.Save();
        }
        if (updateUI)
        {
            GameObject m_camera = GameObject.Find("_Main Camera");
            if (m_camera != null)
            {
                m_camera.SendMessage("UpdateGoldUI");
            }
        }
    }
}
