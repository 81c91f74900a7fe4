using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>The game's data tables, read from Resources. There is one: the free chest drops.</summary>
public static class GameDataManager
{
    private static readonly Dictionary<Type, object> s_tables = new Dictionary<Type, object>();

    public static void Load()
    {
        TextAsset m_asset = Resources.Load("FreeChestDrops") as TextAsset;
        s_tables[typeof(FreeChestDropData)] = FreeChestDropData.Parse(m_asset.text);
    }

    /// <summary>The loaded table of that type; null before Load.</summary>
    public static T GetDataBase<T>() where T : class
    {
        object m_table;
        s_tables.TryGetValue(typeof(T), out m_table);
        return m_table as T;
    }
}

/// <summary>
/// What a free chest can hold: amount is how many drops one chest pays; data[0] is gold, data[1] gems, the rest
/// store items (type 1).
/// </summary>
public class FreeChestDropData
{
    public class FreeChestDrop
    {
        public string id;
        public int type;
        /// <summary>Chance in percent for gold and gems; a weight among the store drops.</summary>
        public float rate;
        /// <summary>Amount range, max excluded.</summary>
        public float min;
        public float max;
    }

    public int amount;
    public FreeChestDrop[] data;

    /// <summary>Text form: lines starting with # are comments; the first line is amount, then one drop a line:
    /// id,type,rate,min,max.</summary>
    internal static FreeChestDropData Parse(string text)
    {
        FreeChestDropData m_table = new FreeChestDropData();
        List<FreeChestDrop> m_drops = new List<FreeChestDrop>();
        bool m_first = true;
        foreach (string m_raw in text.Split('\n'))
        {
            string m_line = m_raw.Trim();
            if (m_line.Length == 0 || m_line.StartsWith("#"))
            {
                continue;
            }
            if (m_first)
            {
                m_table.amount = int.Parse(m_line);
                m_first = false;
                continue;
            }
            string[] f = m_line.Split(',');
            m_drops.Add(new FreeChestDrop
            {
                id = f[0].Trim(),
                type = int.Parse(f[1]),
                rate = float.Parse(f[2], CultureInfo.InvariantCulture),
                min = float.Parse(f[3], CultureInfo.InvariantCulture),
                max = float.Parse(f[4], CultureInfo.InvariantCulture)
            });
        }
        m_table.data = m_drops.ToArray();
        return m_table;
    }
}
