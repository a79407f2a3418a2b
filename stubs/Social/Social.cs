// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): sign-in succeeds
// locally unless a test sets RefuseSignIn; leaderboard scores and achievement progress are kept in memory, and the
// leaderboard and achievement
// screens print them.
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

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            if (!scores.TryGetValue(board, out long best) || best < score)
            {
                scores[board] = score;
            }
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double value, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            if (!progress.TryGetValue(achievementID, out double best) || best < value)
            {
                progress[achievementID] = value;
            }
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboards:");
            if (scores.Count == 0)
            {
                Console.WriteLine("  (no scores)");
            }
            foreach (var score in scores)
            {
                Console.WriteLine($"  {score.Key}: {score.Value}");
            }
        }

        public static void ShowAchievementsUI()
        {
            Console.WriteLine("Achievements:");
            if (progress.Count == 0)
            {
                Console.WriteLine("  (no progress)");
            }
            foreach (var item in progress)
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
