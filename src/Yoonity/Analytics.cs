using UnityEngine;

namespace Yoonity.Analytics
{
    /// <summary>The game's analytics entry point.</summary>
    public static class Analytics
    {
        /// <summary>
        /// Makes the persistent "Analytics" object with its Flurry reporter, the one StoreItem looks up by name.
        /// A second call keeps the first object.
        /// </summary>
        public static void Initialize()
        {
            if (GameObject.Find("Analytics") != null)
            {
                return;
            }
            GameObject m_analytics = new GameObject("Analytics");
            m_analytics.AddComponent<Flurry>();
            Object.DontDestroyOnLoad(m_analytics);
        }
    }
}
