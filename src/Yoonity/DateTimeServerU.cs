using System;
using UnityEngine;

namespace Yoonity
{
    /// <summary>The clock the game timers use: the time server's answer plus the real time played since it was asked.</summary>
    public static class DateTimeServerU
    {
        public static bool synced;

        private static DateTime s_serverTime;
        private static float s_syncRealtime;

        /// <summary>Asks the time server (UTC) and starts counting from its answer.</summary>
        public static void SyncTime()
        {
            s_serverTime = TimeServer.GetTime();
            s_syncRealtime = Time.realtimeSinceStartup;
            synced = true;
        }

        /// <summary>Server time once synced; the machine clock (UTC) before.</summary>
        public static DateTime Now
        {
            get { return synced ? s_serverTime.AddSeconds(Time.realtimeSinceStartup - s_syncRealtime) : DateTime.UtcNow; }
        }
    }
}
