/*
 * Drives the end-of-game screen. Start reads Company.Instance.GameEndStatus: a value of 1 shows
 * the clear result with a scored breakdown, and any other value shows the game-over reason. On a
 * clear it computes five point figures, sums the first three into a total, names two award winners
 * and may submit scores to two leaderboards. NextGame carries some values into
 * Scenes.Title.CompanyInit, deletes the save file and stops end-screen audio before loading Title.
 * TwitterPost blocks input with TwitterBarrier and posts a message with a captured image, then
 * unblocks once the share callback sets ShareResult and CompleteShare runs.
 */
using GameCore.Data;
using System.IO;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util;
using Util.Screens;
using Util.Sounds;

namespace Scenes.Options
{
    public class GameEnd : MonoBehaviour
    {
        /// <summary>
        /// ゲームオーバー原因のテキスト
        /// </summary>
        static readonly string[] reasonTexts = new string[] { "悩み社員数８人以上\n1ヶ月継続", "社員数ゼロ", "目標未達１０年経過" };

        /// <summary>
        /// ゲームオーバーのパーツ
        /// </summary>
        public GameObject OverImage;

        /// <summary>
        /// ゲームクリアのパーツ
        /// </summary>
        public GameObject ClearImage;

        /// <summary>
        /// ゲーム終了原因テキストUI
        /// </summary>
        public Text ConditionText;

        /// <summary>
        /// スコアテキストUI
        /// </summary>
        public Text[] PointText;

        /// <summary>
        /// スコアテキストUI
        /// </summary>
        public Text AllPointText;

        /// <summary>
        /// 賞パーツ
        /// </summary>
        public Text[] NpcNameText;

        /// <summary>
        /// クリアした時の年テキスト処理
        /// </summary>
        public Text ClearYMText;

        /// <summary>
        /// 在籍した人数テキスト
        /// </summary>
        public Text MemberNumText;

        /// <summary>
        /// 所持金額テキスト
        /// </summary>
        public Text MoneyText;

        /// <summary>
        /// ビクトリーポイント
        /// </summary>
        const string VictoryPointID = "YOUR_VICTORY_POINT_LEADERBOARD_ID";
        /// <summary>
        /// 在籍人数
        /// </summary>
        const string MemberCountID = "YOUR_MEMBER_COUNT_LEADERBOARD_ID";

        /// <summary>
        /// リーダーボードボタン。在籍人数による表示切り替え用
        /// </summary>
        public Button LeaderBoardButton;

        /// <summary>
        /// ツイート時に操作できないように表示しておく
        /// </summary>
        public Image TwitterBarrier;

        /// <summary>
        /// 戦績キャプチャ時のオプション
        /// </summary>
        [SerializeField]
        ScreenShotOption[] ScreenShotOptions;

        /// <summary>
        /// 戦績共有のコールバック時に使用する結果
        /// </summary>
        bool? ShareResult;

        private void Start()
        {
            if (Company.Instance.GameEndStatus == 1)
            {
                // リザルト画面の処理
                ClearImage.SetActive(true);
                var points = new int[5];
                // クリアした年によるポイント
                var company = Company.Instance;
                // Earlier clears score more: YearNum 4 gives 10000 + (11 - 4) * 30000 = 220000,
                // and YearNum 11 gives 10000. points[1] below counts each president Charisma level
                // gained as 10000 and each exp point as 100, so LvUp 2 and ExpUp 35 give 23500.
                points[0] = 10000 + (11 - company.MyCalendar.YearNum) * 30000;

                // 社長のカリスマ成長ポイント
                points[1] = company.Charisma.LvUp * 10000 + company.Charisma.ExpUp * 100;
                // An award name stays null if no character qualifies, and its label then shows
                // only the prefix.
                var awardNames = new string[2];
                var maxExp = 0;

                foreach (var npc in company.Npcs.Select(e => e.Value))
                {
                    // A level gained counts as 100 exp, so LvUp 1 with ExpUp 40 gives 140, which
                    // is added into points[2].
                    var growth = npc.Charisma.LvUp * 100 + npc.Charisma.ExpUp;
                    points[2] += growth;
                    // points[3] holds the largest growth so far; the strict comparison keeps the
                    // earlier character on a tie, and growth of zero or less never wins because
                    // points[3] starts at 0.
                    if (growth > points[3])
                    {
                        points[3] = npc.Charisma.LvUp * 100 + npc.Charisma.ExpUp;
                        awardNames[0] = npc.Name;
                    }
                    // The second award goes to the highest current Exp rather than to the highest
                    // growth. Its growth value is shown in points[4].
                    if (npc.Charisma.Exp > maxExp)
                    {
                        // Exp is cast to int to fit maxExp, which also starts at 0 with ties kept
                        // by the earlier character.
                        maxExp = (int)npc.Charisma.Exp;
                        points[4] = npc.Charisma.LvUp * 100 + npc.Charisma.ExpUp;
                        awardNames[1] = npc.Name;
                    }
                }


                var all = 0;
                for (var i = 0; i < 5; i++)
                {
                    //賞ポイント = 賞ポイント + 値(内訳表示用)
                    PointText[i].text = points[i].ToString() + " Point";
                    // Only the first three entries make up the total. points[3] and points[4] are award
                    // figures shown for breakdown only.
                    if (i < 3)
                    {
                        //総合得点 += 値
                        all += points[i];
                    }
                }
                // With the figures above, 220000 + 23500 + 140 gives a total of 243640.
                AllPointText.text = all.ToString() + " Point";
                NpcNameText[0].text = "MVP社長賞 " + awardNames[0];
                NpcNameText[1].text = "優秀社員賞 " + awardNames[1];
                // The year shown is YearNum minus 1.
                ClearYMText.text = (company.MyCalendar.YearNum - 1) + "年";
                MemberNumText.text = company.Npcs.Count + "人";
                MoneyText.text = company.Money + "万円";

                // Scores are sent only when LeaderBoardable is set and IsbnMode is off; the member
                // count sent is the final size of Company.Instance.Npcs.
                if (Company.Instance.LeaderBoardable && !Company.Instance.IsbnMode)
                {
                    SocialUtil.SendScore(VictoryPointID, all);

                    SocialUtil.SendScore(MemberCountID, Company.Instance.Npcs.Count);
                }

            }
            else
            {
                // ゲームオーバー画面の処理
                OverImage.SetActive(true);
                ConditionText.text = reasonTexts[Company.Instance.GameEndStatus - 2];
            }

            // Runs for both clear and game over; when LeaderBoardable is false the button is both
            // hidden and made non-interactive.
            LeaderBoardButton.gameObject.SetActive(Company.Instance.LeaderBoardable);
            LeaderBoardButton.interactable = Company.Instance.LeaderBoardable;

            // The SE is played only if SoundManager holds it, the same check GameEndSound uses.
            if (SoundManager.Instance.IsContainsSE(Util.Sounds.SE.SE_0_1))
            {
                SoundManager.Instance.PlaySE(Util.Sounds.SE.SE_0_1);
            }
        }

        /// <summary>
        /// 次のゲームへ
        /// </summary>
        public void NextGame()
        {
            // The save file in persistentDataPath is removed before returning to the title, and a
            // missing file is skipped.
            var saveFile = new FileInfo(Path.Combine(Application.persistentDataPath, "Save.bin"));
            if (saveFile.Exists)
            {
                saveFile.Delete();
            }

            // 両立用チケットの残り枚数を引き継ぐ
            if (Company.Instance.MyCalendar.Tickets > 0
                && Company.Instance.QuizJava > 49
                && Company.Instance.QuizInfra > 49)
            {
                // Tickets carry over only when some remain and both QuizJava and QuizInfra are at
                // least 50, capped at 10, so 14 carries as 10.
                Scenes.Title.CompanyInit.Tickets = Company.Instance.MyCalendar.Tickets;
                if (Scenes.Title.CompanyInit.Tickets > 10)
                {
                    Scenes.Title.CompanyInit.Tickets = 10;
                }
            }

            // ChargedTickets carry over whenever positive, with no cap.
            if (Company.Instance.MyCalendar.ChargedTickets > 0)
            {
                Scenes.Title.CompanyInit.ChargedTickets = Company.Instance.MyCalendar.ChargedTickets;
            }

            // The clerk's favor exp is carried over in every case.
            Scenes.Title.CompanyInit.ClerkFavorExp = Company.Instance.Clerk.Favor.Exp;

            // Audience_BGM_Large and Voice302 are started by GameEndSound; each is stopped here,
            // if playing, before the title loads.
            if(SoundManager.Instance.IsPlayBGM(Util.Sounds.BGM.Audience_BGM_Large))
            {
                SoundManager.Instance.StopBGM(Util.Sounds.BGM.Audience_BGM_Large);
            }

            if(SoundManager.Instance.IsPlaySE(Util.Sounds.SE.Voice302))
            {
                SoundManager.Instance.StopSE(Util.Sounds.SE.Voice302);
            }
            SceneManager.LoadScene("Title");
        }

        /// <summary>
        /// リーダーボードを開く
        /// </summary>
        public void LeaderBoardReference()
        {
            SocialUtil.ShowLeaderboad();
        }

        /// <summary>
        /// リザルトを共有用SNSに投稿する
        /// </summary>
        public void TwitterPost()
        {
            // 共有中は操作を受け付けないようにレイキャストターゲットをオンに
            TwitterBarrier.raycastTarget = true;

            var message = "briveren30周年記念ゲーム\n";

            // 勝利 or 条件
            if (Company.Instance.GameEndStatus == 1)
            {
                message = "勝利！\n\n";
            }
            else
            {
                // Game-over posts include the same reason text as Start, picked by GameEndStatus
                // minus 2.
                message = "終わった...\n" + reasonTexts[Company.Instance.GameEndStatus - 2] + "\n";
            }

            message += "#プログラマーの穴\n";

            string url = null;

            var file = "shere.png";

            // The posting lambda goes to WaitInOrder together with the ScreenShotUtil capture
            // coroutine, which gets the same file name that PostMessage later reads from
            // persistentDataPath.
            StartCoroutine(Util.Coroutines.CoroutineUtil.WaitInOrder(() =>
            {
                var lockObj = new object();
                // The watcher polls ShareResult under lockObj, which the callback below also
                // locks, and calls CompleteShare once a value is set.
                StartCoroutine(Util.Coroutines.CoroutineUtil.WaitUntil(() =>
                {
                    lock (lockObj)
                    {
                        return ShareResult.HasValue;
                    }
                }, () =>
                {
                    CompleteShare(ShareResult.Value);
                }));

                // The callback records whether the post was sent and then clears itself, so it
                // handles only this one post.
                SocialConnector.Callback = (isSend, activityType, stringActivityType) =>
                {
                    lock (lockObj)
                    {
                        ShareResult = isSend;
                    }
                    SocialConnector.Callback = null;
                };

                SocialConnector.PostMessage(SocialConnector.ServiceType.Twitter, message, url, string.Format("{0}/{1}", Application.persistentDataPath, file));
            }, ScreenShotUtil.SynthesisCaptchaScreen(null, file, ScreenShotOptions)));
        }

        /// <summary>
        /// 共有が終わった
        /// </summary>
        /// <param name="result"></param>
        void CompleteShare(bool result)
        {
            // Resetting ShareResult to null makes a later TwitterPost wait for a fresh result; the
            // barrier is lifted whether the post was sent or not.
            ShareResult = null;
            TwitterBarrier.raycastTarget = false;
        }
    }
}
