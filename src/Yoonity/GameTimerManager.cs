using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yoonity.Game
{
    [Flags]
    public enum GameTimerOptions
    {
        /// <summary>Value and start time are kept in PlayerPrefs, so time passes while the game is closed.</summary>
        Reloading = 1,
        /// <summary>The countdown starts again after each charge; without it the timer gives one charge.</summary>
        Repeating = 2,
        CounterOnly = 4
    }

    /// <summary>A countdown that stores up charges: value grows by one each time span runs out, up to max.</summary>
    public class GameTimer
    {
        public readonly string id;
        public bool enabled = true;
        public int value;

        private readonly TimeSpan span;
        private readonly int max;
        private readonly GameTimerOptions options;
        // When the running countdown began; while full, the countdown waits and starts when a charge is spent.
        private DateTime m_start;
        private bool m_counting = true;

        public GameTimer(string id, TimeSpan span, int max, GameTimerOptions options)
        {
            this.id = id;
            this.span = span;
            this.max = max;
            this.options = options;
            m_start = DateTimeServerU.Now;
            if (Has(GameTimerOptions.Reloading))
            {
                string m_saved = PlayerPrefs.GetString(StartKey, string.Empty);
                if (m_saved != string.Empty)
                {
                    m_start = new DateTime(long.Parse(m_saved), DateTimeKind.Utc);
                    value = PlayerPrefs.GetInt(ValueKey);
                }
            }
            Refresh();
            Save();
        }

        private string ValueKey { get { return "timer_" + id + "_value"; } }
        private string StartKey { get { return "timer_" + id + "_start"; } }

        /// <summary>Time left to the next charge; zero when full or done.</summary>
        public TimeSpan remainingSpan
        {
            get
            {
                if (value >= max || !m_counting)
                {
                    return TimeSpan.Zero;
                }
                TimeSpan m_left = span - (DateTimeServerU.Now - m_start);
                return m_left > TimeSpan.Zero ? m_left : TimeSpan.Zero;
            }
        }

        /// <summary>Adds (or, negative, spends) charges, capped by max.</summary>
        public void Add(int amount)
        {
            Refresh();
            value = Math.Min(value + amount, max);
            Save();
        }

        /// <summary>Counts the charges earned since the last look.</summary>
        internal void Refresh()
        {
            DateTime m_now = DateTimeServerU.Now;
            if (value >= max)
            {
                m_start = m_now;
                return;
            }
            bool m_charged = false;
            while (m_counting && value < max && m_now - m_start >= span)
            {
                value++;
                m_start += span;
                m_counting = Has(GameTimerOptions.Repeating);
                m_charged = true;
            }
            if (m_charged)
            {
                Save();
            }
        }

        private bool Has(GameTimerOptions option)
        {
            return (options & option) != 0;
        }

        private void Save()
        {
            if (Has(GameTimerOptions.Reloading))
            {
                PlayerPrefs.SetInt(ValueKey, value);
                PlayerPrefs.SetString(StartKey, m_start.Ticks.ToString());
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>Holds the game timers and reports each enabled one every second of play.</summary>
    public class GameTimerManager : Singleton<GameTimerManager>
    {
        /// <summary>Raised once a second with the id of each enabled timer.</summary>
        public event Action<string> onTimerUpdate;

        private readonly Dictionary<string, GameTimer> m_timers = new Dictionary<string, GameTimer>();
        private float m_elapsed;

        public void CreateTimer(string id, TimeSpan span, int max, GameTimerOptions options)
        {
            m_timers[id] = new GameTimer(id, span, max, options);
        }

        /// <summary>The timer, brought up to date and enabled again; null for an unknown id.</summary>
        public GameTimer GetTimer(string id)
        {
            GameTimer m_timer;
            if (!m_timers.TryGetValue(id, out m_timer))
            {
                return null;
            }
            m_timer.enabled = true;
            m_timer.Refresh();
            return m_timer;
        }

        /// <summary>The timer keeps counting by the clock but is no longer reported.</summary>
        public void DisableTimer(string id)
        {
            GameTimer m_timer;
            if (m_timers.TryGetValue(id, out m_timer))
            {
                m_timer.enabled = false;
            }
        }

        private void Update()
        {
            // A frame longer than a second still reports once.
            m_elapsed += Time.unscaledDeltaTime;
            if (m_elapsed < 1f)
            {
                return;
            }
            m_elapsed %= 1f;
            foreach (GameTimer m_timer in m_timers.Values)
            {
                if (m_timer.enabled)
                {
                    m_timer.Refresh();
                    if (onTimerUpdate != null)
                    {
                        onTimerUpdate(m_timer.id);
                    }
                }
            }
        }
    }
}
