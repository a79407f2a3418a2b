/*
 * Posts a Twitter share with a screenshot through SocialConnector. Twitter builds the message and
 * hands CoroutineUtil.WaitInOrder two pieces: a capture coroutine that composites
 * ScreenShotOptions into a file, and an action that posts that file. The post callback stores the
 * sent flag in ShareResult. On resume from pause, CompleteShare clears that result.
 */
using UnityEngine;

using Util.Coroutines;
using Util.Screens;

namespace Project
{
    public class TwitterController : MonoBehaviour
    {
        [SerializeField]
        private ScreenShotOption[] ScreenShotOptions;
        private bool? ShareResult;

        private const byte Heal = 5;

        public void Twitter()
        {
            Twitter(null);
        }

        public void Twitter(string addMessage)
        {
            // Optional text goes on its own line ahead of the fixed message. Null or empty text
            // adds nothing.
            var message = $"{(!string.IsNullOrEmpty(addMessage) ? $"{addMessage}\n" : string.Empty)}ごはんのおかずで戦うRPG！おかずサーガ\nhttp://www.game-studio.example/products/games/ros/\n#おかずサーガ";
            var filePath = "shere.png";

            this.StartCoroutine(CoroutineUtil.WaitInOrder(() =>
            {
                object lockObj = new object();
                // The callback clears itself after its first call, so each post installs a fresh
                // one.
                SocialConnector.Callback = (isSend, activityType, stringActivityType) =>
                 {
                     lock (lockObj)
                     {
                         ShareResult = isSend;
                     }
                     SocialConnector.Callback = null;
                 };
                SocialConnector.PostMessage(SocialConnector.ServiceType.Twitter, message, null, $"{Application.persistentDataPath}/{filePath}");
            }, ScreenShotUtil.SynthesisCaptchaScreen(null, filePath, ScreenShotOptions)));
        }

        private void OnApplicationPause(bool pause)
        {
            // A pause value of false means the app is resuming, and a result recorded earlier is
            // handled only at this point.
            if (!pause && ShareResult.HasValue)
            {
                CompleteShare(ShareResult.Value);
            }
        }

        private void CompleteShare(bool result)
        {
            ShareResult = null;
        }
    }
}
