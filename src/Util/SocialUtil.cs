/*
 * Thin wrappers over Unity's Social API. Authentication installs Google Play Games with a default
 * configuration as the active platform and then signs the local user in, so it must run first for
 * the other calls to reach Play Games. The remaining methods forward directly to Social for the
 * leaderboard UI, scores, the achievements UI and achievement progress, and each passes its
 * success flag to the optional callback.
 */
using System;


using UnityEngine;
using UnityEngine.SocialPlatforms;


namespace Util
{

    public static class SocialUtil
    {
        /// <summary>
        /// ログインユーザー認証
        /// </summary>
        /// <param name="onComplete">ユーザー認証結果のコールバック 結果:成功(true)か失敗(false)</param>
        public static void Authentication(Action<bool> onComplete = null)
        {
            var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .Build();
            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            // Activate makes Play Games the platform behind Social, which every later Social call
            // here uses.
            GooglePlayGames.PlayGamesPlatform.Activate();

            Social.localUser.Authenticate(onComplete);
        }



        /// <summary>
        /// ゲームセンターの表示
        /// </summary>
        public static void ShowLeaderboad()
        {

            Social.ShowLeaderboardUI();
        }


        /// <summary>
        /// リーダーボードへのスコア送信
        /// </summary>
        /// <param name="leaderboardID">リーダーボードのID</param>
        /// <param name="score">スコア</param>
        /// <param name="onComplete">送信結果のコールバック 結果:成功(true)か失敗(false)</param>
        public static void SendScore(string leaderboardID, long score, Action<bool> onComplete = null)
        {
            Social.ReportScore(score, leaderboardID, onComplete);
        }


        /// <summary>
        /// 実績UI画面の表示
        /// </summary>
        public static void ShowAchievement()
        {
            Social.ShowAchievementsUI();
        }


        /// <summary>
        /// 実績へのデータ送信
        /// </summary>
        /// <param name="achievementID">実績のID</param>
        /// <param name="score">加算する数値 1の場合、achievementIDに指定した達成の設定に合わせて、achievementIDの達成状況がUnlockedになる。</param>
        /// <param name="onComplete">送信結果のコールバック 結果:成功(true)か失敗(false)</param>
        public static void SendAchievement(string achievementID, long score, Action<bool> onComplete = null)
        {
            // The long score is passed as the double progress value that ReportProgress takes.
            Social.ReportProgress(achievementID, score, onComplete);
        }
    }
}
