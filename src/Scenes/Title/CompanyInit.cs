/*
 * Runs the title screen. Start launches CompanyInitiator, which restores volumes, starts the title
 * BGM, begins Play Games sign-in, builds Company.Instance from the save file, the older XML save
 * or the bundled Base.xml, and picks the scene the title Flowchart goes to next. The start button
 * is enabled only once all of that is done. Static fields carry tickets and clerk favor from a
 * reset in the options screen into the fresh company. The other methods handle UI events: the
 * terms agreement, the title and daemon BGM, the leaderboard, and a Twitter post whose result a
 * coroutine waits for.
 */
using System;
using System.Collections;
using System.IO;
using GameCore.Data;
using GameCore.Data.Characteristic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Util;
using Util.Coroutines;
using Util.Sounds;
using Util.Singleton;
using Fungus;

namespace Scenes.Title
{
    public class CompanyInit : MonoBehaviour
    {
        public GameObject ButtonImage;
        public GameObject TapStartText;
        public GameObject TitleFlowChart;

        // 復元必要なデータ
        public static int Tickets;
        /// <summary>
        /// Set by the options reset and used once in CompanyInitiator, which adds the value to the
        /// fresh company and then zeroes it.
        /// </summary>
        public static int ChargedTickets;
        /// <summary>
        /// Also decides whether the terms of service screen is shown on a fresh start: it appears
        /// only when this is zero.
        /// </summary>
        public static float ClerkFavorExp;

        public GameObject TermOfServiceImage;

        public Toggle TermOfServiceToggle;
        public Toggle PrivacyPolicyToggle;

        public Button AgreeAndStartButton;

        public GameObject PlayGamesDisconnect;
        
        public Text NoAuthMessageText;

        public Button LeaderBoardButton;

        public Image TwitterBarrier;

        private const string NoAuthMessage = "Playゲームの認証に失敗しました。\nこのゲームでは、\nリーダーボードを利用できません。";

        public Text VersionInfo;

        /// <summary>
        /// Null until the sign-in callback answers, and read as false while still null.
        /// </summary>
        private bool? isPlayGamesConnect;
        /// <summary>
        /// Null while a post is pending. The SocialConnector callback sets it, and CompleteShare
        /// clears it again.
        /// </summary>
        private bool? ShareResult;

        /// <summary>
        /// Scene name handed to the Flowchart. StartDaemonBGM also reads it.
        /// </summary>
        private string nextScene = string.Empty;

        private void Start()
        {
            Application.targetFrameRate = 30;

            VersionInfo.text = "ver " + Application.version;

            StartCoroutine(CompanyInitiator());
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private IEnumerator CompanyInitiator()
        {
            bool isContinue = false;
            // When SE_05 is already loaded, it is played. Otherwise the volumes saved by the
            // options screen are restored from PlayerPrefs.
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                ModalChange();
            }else{
                // 音量取得

                if (PlayerPrefs.HasKey("BGMVolume"))
                {
                    SoundManager.Instance.BGMVolume = PlayerPrefs.GetFloat("BGMVolume");
                }
                if (PlayerPrefs.HasKey("SEVolume"))
                {
                    SoundManager.Instance.SEVolume = PlayerPrefs.GetFloat("SEVolume");
                }
            }

            // タイトルBGM
            while (!SoundManager.Instance.IsContainsBGM(BGM.BGM_02))
            {
                // Waits one frame at a time until the title BGM is loaded.
                yield return null;
            }
            SoundManager.Instance.PlayBGM(BGM.BGM_02);

            // Sign-in starts here. Only an answer that arrives before the assignment to
            // LeaderBoardable below counts; a later answer does not change it.
            SocialUtil.Authentication(ReceivePlayGamesAuth);

            // データ読込
            var fileInfo = new FileInfo(Path.Combine(Application.persistentDataPath, "Save.bin"));
            var oldFileInfo = new FileInfo(Path.Combine(Application.persistentDataPath, "Save.xml"));

            // Save.bin is read with ReadFrom and the older Save.xml with ReadFromPlain. Either one
            // counts as a continued game.
            if (fileInfo.Exists)
            {
                Debug.Log("init-SaveFile:"+Path.Combine(Application.persistentDataPath,"Save.bin"));
                Company.Instance = XNodeSelalizer.ReadFrom<Company>(fileInfo);
                isContinue = true;
            }
            else if (oldFileInfo.Exists)
            {
                Debug.Log("init-SaveFile:" + Path.Combine(Application.persistentDataPath, "Save.xml"));
                Company.Instance = XNodeSelalizer.ReadFromPlain<Company>(oldFileInfo);
                isContinue = true;
            }
            else
            {
                // On a fresh start, the terms screen is shown unless a reset carried over a
                // nonzero favor exp. The coroutine waits only one frame and then goes on loading.
                if (CompanyInit.ClerkFavorExp == 0f)
                {
                    this.TermOfServiceImage.SetActive(true);
                    this.TermOfServiceToggle.isOn = false;
                    this.PrivacyPolicyToggle.isOn = false;
                    this.AgreeAndStartButton.interactable = false;
                    yield return null;
                }
                var basePath = Path.Combine(Application.streamingAssetsPath, "Base.xml");
                
                Debug.Log("init-BaseFile:"+basePath);
                
                
                 // A streaming assets path containing :// cannot be read as a file, so it is
                 // fetched with UnityWebRequest and parsed from the text.
                 if (basePath.Contains("://"))
                {
                    Debug.Log("init-URL");
                    //  Androidの場合のみ
                    using UnityWebRequest www = UnityWebRequest.Get(basePath);
                    yield return www.SendWebRequest();
                    // 読み込んだテキスト出力
                    string resultString = www.downloadHandler.text;
                    Company.Instance = XNodeSelalizer.ReadFrom<Company>(resultString);
                }
                else
                {
                    Debug.Log("init-File");
                    Company.Instance = XNodeSelalizer.ReadFromPlain<Company>(new FileInfo(basePath));
                }
                // Each carried value is added once and then zeroed, so a later visit to the title
                // does not add it again. For example, a reset with ChargedTickets 3 adds 3 to the
                // count from Base.xml.
                if (CompanyInit.Tickets > 0)
                {
                    Company.Instance.MyCalendar.Tickets += CompanyInit.Tickets;
                    CompanyInit.Tickets = 0;
                }
                if (CompanyInit.ChargedTickets > 0)
                {
                    Company.Instance.MyCalendar.ChargedTickets += CompanyInit.ChargedTickets;
                    CompanyInit.ChargedTickets = 0;
                }
                if (CompanyInit.ClerkFavorExp != 0f)
                {
                    Company.Instance.Clerk.Favor.Exp = CompanyInit.ClerkFavorExp;
                    CompanyInit.ClerkFavorExp = 0f;
                }
            }
            Company.Instance.Charistics = Characteristics.LoadAsset();
            Company.Instance.LeaderBoardable = (isPlayGamesConnect ?? false);
            Company.Instance.SlotNo = 0;

            // タイトルFlowchartの変数$StartSceneを決定
            Flowchart fc = TitleFlowChart.GetComponent<Flowchart>();
            // A new game goes to GameStart and an ended game to GameEnd. Otherwise any queued
            // events supply the scene.
            if (!isContinue)
            {
                nextScene = "GameStart";
            }
            else if (Company.Instance.GameEndStatus > 0)
            {
                nextScene = "GameEnd";
            }
            else if (Company.Instance.EventQueItems.Count != 0)
            {
                // The value returned by EventQueExecute is used as the scene name. It is empty when
                // every queued event has lapsed; the World below then follows, as at a week end.
                nextScene = Company.Instance.EventQueExecute();
            }
            if (nextScene == string.Empty)
            {
                nextScene = "World";
                // Trouble conditions are checked only when heading to World.
                Company.Instance.CheckTroubleCondition();
            }
            fc.SetStringVariable("StartScene", nextScene);
            //  リーダーボードボタン表示・非表示
            LeaderBoardButton.gameObject.SetActive(Company.Instance.LeaderBoardable);
            LeaderBoardButton.interactable = Company.Instance.LeaderBoardable;

            // The start button and the tap prompt are turned on last, so no tap can happen before
            // Company.Instance and nextScene are set.
            this.ButtonImage.GetComponent<Button>().enabled = true;
            this.TapStartText.SetActive(true);
        }

        /// <summary>
        /// 利用規約同意チェック変更
        /// </summary>
        public void AgreeChange(int idx)
        {
            // The start button needs both toggles on, and unticking either one disables it again.
            if (this.TermOfServiceToggle.isOn && this.PrivacyPolicyToggle.isOn)
            {
                this.AgreeAndStartButton.interactable = true;
            }
            else
            {
                this.AgreeAndStartButton.interactable = false;
            }
        }

        public void AgreeAndStartClick()
        {
            this.ModalChange();
            this.TermOfServiceImage.SetActive(false);
        }

        public void TermUrl()
        {
            Application.OpenURL("http://www.game-publisher.example/products/games/TermsOfService.html");
        }

        public void PrivacyPolicyUrl()
        {
            Application.OpenURL("https://www.game-publisher.example/personal-information/");
        }

        /// <summary>
        /// たまご孵化の直前に呼ばれる
        /// </summary>
        public void StopTitleBGM()
        {
            SoundManager.Instance.StopBGM(BGM.BGM_02, false);
        }

        public void StartDaemonBGM()
        {
            // BGM_01 is skipped when heading to GameEnd, and plays only if it has been loaded.
            if (nextScene != "GameEnd" && SoundManager.Instance.IsContainsBGM(BGM.BGM_01))
            {
                SoundManager.Instance.PlayBGM(BGM.BGM_01);
            }
        }

        /// <summary>
        /// 効果音を鳴らす
        /// </summary>
        public void ModalChange()
        {
            if(SoundManager.Instance.IsContainsSE(SE.SE_05)){
                SoundManager.Instance.PlaySE(SE.SE_05);
            }
        }

        public void ReceivePlayGamesAuth(bool isSuccess)
        {
            this.isPlayGamesConnect = isSuccess;
        }

        /// <summary>
        /// Ｇｏｏｇｌｅ　Ｐｌａｙ認証解除時のＯｋボタン押下時
        /// </summary>
        public void DisconnectOkClick()
        {
            ModalChange();
            PlayGamesDisconnect.SetActive(false);
        }

        /// <summary>
        /// リーダーボードを表示する
        /// </summary>
        public void LeaderBoardReference()
        {
            SocialUtil.ShowLeaderboad();
        }

        public void TwitterPost()
        {
            // The barrier image takes raycasts while the share is pending, blocking other taps
            // until CompleteShare turns it off.
            this.TwitterBarrier.raycastTarget = true;
            var dispMessage = "サンプル社30周年記念ゲーム\n#プログラマーの穴\n";
            string imagePath = null;

            //  使われるのは１回だけなので、objectでロックする
            object lockObj = new object();
            // The coroutine checks each frame, under the same lock the callback writes under,
            // until a result has been stored, then calls CompleteShare.
            StartCoroutine(CoroutineUtil.WaitUntil(() =>
            {
                lock (lockObj)
                {
                    return this.ShareResult != null;
                }
            }, () =>
            {
                CompleteShare((bool)this.ShareResult);
            }));

            // The callback clears itself after one answer, so each post installs its own.
            SocialConnector.Callback = (isSend, activityType, stringActivityType) =>
            {
                lock (lockObj)
                {
                    this.ShareResult = isSend;
                }
                //  クリアする
                SocialConnector.Callback = null;
            };

            SocialConnector.PostMessage(SocialConnector.ServiceType.Twitter, dispMessage, imagePath, null);
        }

        private void CompleteShare(bool result)
        {
            // Resetting to null makes the next post wait for a fresh answer.
            ShareResult = null;
            this.TwitterBarrier.raycastTarget = false;
        }
    }
}
