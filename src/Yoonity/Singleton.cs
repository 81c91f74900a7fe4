using UnityEngine;

namespace Yoonity
{
    /// <summary>
    /// One instance of T reached through instance. A scene object registers itself in Awake; when none did (or it
    /// was destroyed), instance makes a new GameObject holding T.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T instance
        {
            get
            {
                if (s_instance == null)
                {
                    // AddComponent runs Awake, which registers the new component already.
                    s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return s_instance;
            }
        }

        /// <summary>Whether an instance exists, without making one.</summary>
        public static bool hasInstance
        {
            get { return s_instance != null; }
        }

        protected virtual void Awake()
        {
            InitSinglenton(true);
        }

        /// <summary>Makes this the instance; persistent: it survives scene loads.</summary>
        protected void InitSinglenton(bool persistent)
        {
            s_instance = this as T;
            if (persistent)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
