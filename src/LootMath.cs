using UnityEngine;

namespace Loot
{
    public static class LootMath
    {
        /// <summary>
        /// Picks an index at random, each with odds by its rate: a roll of 0 to precision - 1 is laid over the rates'
        /// total, so {30, 70} gives 0 three times in ten. Zero rates are never picked.
        /// </summary>
        public static int GetDropRate(int precision, float[] rates)
        {
            float m_total = 0f;
            foreach (float m_rate in rates)
            {
                m_total += m_rate;
            }
            float m_point = Random.Range(0, precision) * m_total / precision;
            float m_sum = 0f;
            for (int i = 0; i < rates.Length; i++)
            {
                m_sum += rates[i];
                if (m_point < m_sum)
                {
                    return i;
                }
            }
            return rates.Length - 1;
        }
    }
}
