// Stand-in for the Prime31 Google Play Game Services plug-in: a local player, scores, events and achievements kept in memory.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action userSignedOutEvent;

        internal static void RaiseAuthenticationSucceeded(string playerName) { authenticationSucceededEvent?.Invoke(playerName); }
        internal static void RaiseUserSignedOut() { userSignedOutEvent?.Invoke(); }
    }

    public static class PlayGameServices
    {
        public static string playerName = "Player";
        static bool signedIn;
        public static bool eventsLoaded;
        /// <summary>The screens shown: "achievements", "quests", "leaderboards".</summary>
        public static readonly List<string> shown = new List<string>();
        /// <summary>Best score per leaderboard id.</summary>
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, int> events = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

        /// <summary>
        /// Signs in at once and always raises authenticationSucceededEvent, so
        /// authenticationFailedEvent is never raised. The real plug-in asks Google Play Game
        /// Services and reports the outcome later through these events.
        /// </summary>
        public static void authenticate()
        {
            signedIn = true;
            GPGManager.RaiseAuthenticationSucceeded(playerName);
        }

        public static bool isSignedIn() { return signedIn; }

        public static void signOut()
        {
            signedIn = false;
            GPGManager.RaiseUserSignedOut();
        }

        public static void showAchievements() { Show("achievements"); }
        public static void showQuestList() { Show("quests"); }
        public static void showLeaderboards() { Show("leaderboards"); }
        static void Show(string screen) { if (signedIn) shown.Add(screen); }

        public static void submitScore(string leaderboardId, long score, string tag)
        {
            long best;
            if (!scores.TryGetValue(leaderboardId, out best) || score > best) scores[leaderboardId] = score;
        }

        public static void loadAllEvents() { eventsLoaded = true; }

        public static void incrementEvent(string eventId, int steps) { Add(events, eventId, steps); }
        public static void incrementAchievement(string id, int steps) { Add(achievementSteps, id, steps); }

        static void Add(Dictionary<string, int> counts, string id, int steps)
        {
            int n;
            counts.TryGetValue(id, out n);
            counts[id] = n + steps;
        }
    }
}
