// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): sign-in succeeds
// locally unless a test sets RefuseSignIn; leaderboard scores and achievement progress are kept in memory, and the
// leaderboard and achievement screens print them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        // best score per leaderboard id, best progress per achievement id
        static readonly SortedDictionary<string, long> scores = new SortedDictionary<string, long>();
        static readonly SortedDictionary<string, double> progress = new SortedDictionary<string, double>();

        /// <summary>Set by a test only: the next sign-ins answer false.</summary>
        public static bool RefuseSignIn;

        public static ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback) => KeepBest(scores, board, score, callback);

        public static void ReportProgress(string achievementID, double value, Action<bool> callback) => KeepBest(progress, achievementID, value, callback);

        public static void ShowLeaderboardUI() => Print("Leaderboards:", "  (no scores)", scores);

        public static void ShowAchievementsUI() => Print("Achievements:", "  (no progress)", progress);

        /// <summary>Keeps the higher of the kept and the reported value; refused without a sign-in.</summary>
        static void KeepBest<T>(SortedDictionary<string, T> kept, string id, T value, Action<bool> callback) where T : IComparable<T>
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            if (!kept.TryGetValue(id, out T best) || best.CompareTo(value) < 0)
            {
                kept[id] = value;
            }
            callback?.Invoke(true);
        }

        static void Print<T>(string title, string none, SortedDictionary<string, T> kept)
        {
            Console.WriteLine(title);
            if (kept.Count == 0)
            {
                Console.WriteLine(none);
            }
            foreach (var item in kept)
            {
                Console.WriteLine($"  {item.Key}: {item.Value}");
            }
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = !RefuseSignIn;
                callback?.Invoke(authenticated);
            }
        }
    }
}
