/*
 * Builds the Title scene in code and adds the TitleFlow script that drives it. Build first makes
 * the helper objects kept across scenes: sound, the banner and movie ad managers, and the purchase
 * manager with one consumable product. It then makes a CompanyInit whose empty object fields
 * become child objects, adds a Flowchart and a TitleFlow, and wires buttons and toggles to
 * CompanyInit methods through persistent listeners. Each frame, TitleFlow gates the tap on the
 * terms image and reads CompanyInit's private sign-in field until that field holds a bool.
 */
using System.Reflection;
using Fungus;
using Scenes.Title;
using Talvera.Ad.ADG.Banner;
using Talvera.Ad.ADG.Movie;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Util.Purchasing;
using Util.Sounds;
using static Player.SceneKit;

namespace Player.Builders
{
    /// <summary>The title flowchart's part: the tap stops the title music, starts the world music and
    /// loads the scene CompanyInit chose; a refused sign-in opens the disconnect notice once.</summary>
    public class TitleFlow : MonoBehaviour
    {
        /// <summary>
        /// Reads a private instance field through reflection; GetValue hands back a boxed object,
        /// which Update tests with a pattern.
        /// </summary>
        static readonly FieldInfo SignIn = typeof(CompanyInit).GetField("isPlayGamesConnect", BindingFlags.Instance | BindingFlags.NonPublic);
        public CompanyInit Init;
        public Flowchart Chart;
        public Button TapButton;
        /// <summary>
        /// Set once the sign-in answer is seen, so the notice is placed only once and closing it
        /// later is not undone by the next frame.
        /// </summary>
        bool answered;

        /// <summary>The open terms image covers the tap behind it, as the modal does on a screen.</summary>
        void Update()
        {
            TapButton.interactable = !Init.TermOfServiceImage.activeSelf;
            // A null field value fails the bool pattern, so the check repeats every frame until a
            // bool appears.
            if (!answered && SignIn.GetValue(Init) is bool signedIn)
            {
                answered = true;
                Init.PlayGamesDisconnect.SetActive(!signedIn);
            }
        }

        public void Tap()
        {
            Init.StopTitleBGM();
            Init.StartDaemonBGM();
            // The scene name is read from the chart's string variable at tap time, so whatever the
            // chart holds then decides the scene.
            SceneManager.LoadScene(Chart.GetStringVariable("StartScene"));
        }
    }

    static class TitleScene
    {
        /// <summary>The helpers the game keeps across scenes, made on the first title.</summary>
        public static void KeptHelpers()
        {
            Kept<SoundManager>("SoundManager");
            // Kept runs this set-up only when it creates the manager, so reloading the title does
            // not reset the banners.
            Kept<ADGBannerManager>("ADGBannerManager", m =>
            {
                m.TopBanner = new ADGBannerProperties();
                m.BottomBanner = new ADGBannerProperties { RealSize = new Vector2(320, 50), IsShow = true };
                // The location ID is a non-public field, so it is set through reflection on the
                // bottom banner object made just above.
                typeof(ADGBannerProperties).GetField("AndroidLocationID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m.BottomBanner, "10002");
                m.RectangleBanner = new System.Collections.Generic.List<ADGRectangleProperties>();
                m.InterstitialBanner = new System.Collections.Generic.List<ADGISProperties>();
            });
            Kept<UnityIAPManager>("UnityIAPManager", m => m.PurchaseProducts = new[] { TicketProduct() });
            Kept<ADGMovieManager>("ADGMovieManager");
        }

        /// <summary>The charged-ticket product; its purchase calls CompanyDetail.OnCompletePurchase.</summary>
        static PurchaseProduct TicketProduct()
        {
            var p = new PurchaseProduct();
            // A local helper that writes a non-public field of p through reflection, because the
            // product exposes no setters for these fields.
            void Set(string field, object value) => typeof(PurchaseProduct).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p, value);
            Set("_PurchaseProductId", "jp.co.talvera.games.programmer.hole.ticket");
            Set("_ProductType", ProductType.Consumable);
            Set("TargetFullName", typeof(global::Scenes.CompanyInfo.CompanyDetail).FullName);
            return p;
        }

        /// <summary>
        /// GamePlayer.Start finds this attribute by reflection and registers Build as the builder
        /// for the scene named Title.
        /// </summary>
        [SceneBuilder("Title")]
        static void Build()
        {
            KeptHelpers();
            // Make fills each empty object field with a child named after the field, so
            // init.ButtonImage, init.TermOfServiceImage and the rest exist from here on.
            var init = Make<CompanyInit>("CompanyInit");
            Make<UICanceller>("UICanceller");
            var root = init.transform;
            var chart = init.TitleFlowChart.AddComponent<Flowchart>();
            var flow = init.gameObject.AddComponent<TitleFlow>();
            flow.Init = init;
            flow.Chart = chart;

            init.ButtonImage.AddComponent<Image>();
            var tap = init.ButtonImage.AddComponent<Button>();
            // The button starts disabled, and TitleFlow.Update changes only interactable, never
            // enabled.
            tap.enabled = false;
            tap.OnClick(flow, nameof(TitleFlow.Tap));
            flow.TapButton = tap;
            init.TapStartText.AddComponent<Text>().text = "TAP TO START";
            init.TapStartText.SetActive(false);

            var terms = init.TermOfServiceImage.transform;
            // Parenting these under the terms image means deactivating the image also deactivates
            // them, and inactive objects drop out of Find and Show.
            foreach (var t in new[] { init.TermOfServiceToggle, init.PrivacyPolicyToggle }) t.transform.SetParent(terms, false);
            init.AgreeAndStartButton.transform.SetParent(terms, false);
            // The fixed argument tells AgreeChange which toggle changed: 0 for terms, 1 for
            // privacy.
            On(init.TermOfServiceToggle.onValueChanged, init, nameof(CompanyInit.AgreeChange), 0);
            On(init.PrivacyPolicyToggle.onValueChanged, init, nameof(CompanyInit.AgreeChange), 1);
            init.AgreeAndStartButton.OnClick(init, nameof(CompanyInit.AgreeAndStartClick));
            Button("TermOfServiceLink", terms, init, nameof(CompanyInit.TermUrl));
            Button("PrivacyPolicyLink", terms, init, nameof(CompanyInit.PrivacyPolicyUrl));
            init.TermOfServiceImage.SetActive(false);

            init.NoAuthMessageText.transform.SetParent(init.PlayGamesDisconnect.transform, false);
            // NoAuthMessage is a private static field, so GetValue takes null as its instance.
            init.NoAuthMessageText.text = (string)typeof(CompanyInit).GetField("NoAuthMessage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Button("DisconnectOk", init.PlayGamesDisconnect.transform, init, nameof(CompanyInit.DisconnectOkClick));
            // Hidden at build time; TitleFlow.Update shows it only when the sign-in field reads
            // false.
            init.PlayGamesDisconnect.SetActive(false);
            init.LeaderBoardButton.OnClick(init, nameof(CompanyInit.LeaderBoardReference));
            Button("TwitterButton", root, init, nameof(CompanyInit.TwitterPost));
            init.TwitterBarrier.raycastTarget = false;
            init.TwitterBarrier.color = Color.clear; // a see-through cover that only blocks taps
        }
    }
}
