/*
 * Builds the Applicant, TelList, Options and GameEnd scenes, plus EndScreenAnimation, which plays
 * the end screen's sounds in sequence. Applicant and TelList each build a row template and hand it
 * to a deploy component. Options fills hidden save and load canvases with three slots each and
 * confirm panels wired to the Options component. GameEnd gives the screen its own tagged camera
 * and fills the clear and over images. Both images start hidden, so each image's
 * EndScreenAnimation begins only when that image is shown.
 */
using System.Collections;
using System.Reflection;
using Scenes.CEOAction;
using Scenes.Options;
using UnityEngine;
using UnityEngine.UI;
using Util.Screens;
using static Player.SceneKit;

namespace Player.Builders
{
    /// <summary>The end screen animation's part: once its image shows, it raises the animation events
    /// (the GameEndSound hooks on the same object) one after another.</summary>
    public class EndScreenAnimation : MonoBehaviour
    {
        public string[] Events;

        /// <summary>
        /// As a coroutine, Start begins on the first frame the object is active, so an image built
        /// inactive starts its sequence when shown. Events must be set before then.
        /// </summary>
        IEnumerator Start()
        {
            foreach (var e in Events)
            {
                // The wait comes before each event, so with four events they fire at 0.5, 1.0, 1.5
                // and 2.0 seconds.
                yield return new WaitForSeconds(0.5f);
                // SendMessage calls the method of that name on every component of this GameObject,
                // which is where GameEndSound is added.
                SendMessage(e);
            }
        }
    }

    static class OptionsScenes
    {
        /// <summary>A list row template: the view with its texts and a button that calls View.</summary>
        static T Row<T>(string name, Transform prefabs, string button) where T : MonoBehaviour
        {
            var row = Make<T>(name, prefabs);
            // The method is named by a string, so each T used here needs a View method for the
            // click to reach.
            Button(button, row.transform, row, "View");
            return row;
        }

        [SceneBuilder("Applicant")]
        static void Applicant()
        {
            // The label texts are overridden after the row is made, and the deploy component keeps
            // the row as its template.
            var row = Row<ApplicantView>("Applicant", Prefabs("Applicant"), "Interview");
            row.CharismaLabel.text = "所持金";
            row.LeadershipLabel.text = "統率力";
            row.TechnologyLabel.text = "技術力";
            row.SalesLabel.text = "営業力";
            var list = Obj("ApplicantList");
            list.AddComponent<Canvas>();
            list.AddComponent<ApplicantDeploy>().CharacterInfoObject = row.gameObject;
        }

        [SceneBuilder("TelList")]
        static void TelList()
        {
            var row = Row<TelListView>("Tel", Prefabs("TelList"), "Call");
            var list = Obj("TelList");
            list.AddComponent<Canvas>();
            list.AddComponent<TelListDeploy>().CharacterInfoObject = row.gameObject;
        }

        /// <summary>A save or load slot: a button with its details, shown filled or empty.</summary>
        static GameObject Slot(string name, Transform parent, Scenes.Options.Options options, string method, int idx)
        {
            var slot = Button(name, parent, options, method, idx).gameObject;
            var detail = slot.Add<SaveDataDetail>();
            // One slot-number text sits in each state's image, so it shows whether the slot is
            // filled or empty.
            detail.SlotNo = new[] { Make<Text>("SlotNo", detail.ExistImage.transform), Make<Text>("SlotNo", detail.NoneImage.transform) };
            detail.ExistTexts = new Text[6];
            // All six detail texts share the name Detail and are told apart only by their order in
            // ExistTexts.
            for (int i = 0; i < 6; i++) detail.ExistTexts[i] = Make<Text>("Detail", detail.ExistImage.transform);
            Make<Text>("Empty", detail.NoneImage.transform).text = "データなし";
            return slot;
        }

        /// <summary>A hidden confirm panel with its heads-up text and yes/no buttons.</summary>
        static void Confirm(GameObject panel, Text headsup, Scenes.Options.Options options, string yes, string no)
        {
            // A null heads-up text is skipped. The reset panel passes null because its text is
            // made directly under the panel.
            if (headsup != null) headsup.transform.SetParent(panel.transform, false);
            Button("Yes", panel.transform, options, yes);
            Button("No", panel.transform, options, no);
            panel.SetActive(false);
        }

        [SceneBuilder("Options")]
        static void Options()
        {
            var options = Make<Scenes.Options.Options>("Options");
            var root = options.transform;
            options.gameObject.AddComponent<Canvas>();
            On(options.BGMMeter.onValueChanged, options, nameof(Scenes.Options.Options.ChangeBGMVolume));
            On(options.SEMeter.onValueChanged, options, nameof(Scenes.Options.Options.ChangeSEVolume));
            options.SaveDialogButton.OnClick(options, nameof(Scenes.Options.Options.SaveButton));
            Button("LoadButton", root, options, nameof(Scenes.Options.Options.LoadButton));
            Button("ResetButton", root, options, nameof(Scenes.Options.Options.ResetButton));
            Button("InquiryButton", root, options, nameof(Scenes.Options.Options.InqueryUrl));

            var save = options.SaveCanvas.transform;
            options.SaveSlots = new GameObject[3];
            // The slot index i (0 to 2) goes to the handler while the names count from 1, so
            // SaveSlot1 passes 0.
            for (int i = 0; i < 3; i++) options.SaveSlots[i] = Slot($"SaveSlot{i + 1}", save, options, nameof(Scenes.Options.Options.SaveSlotButton), i);
            Button("SaveClose", save, options, nameof(Scenes.Options.Options.SaveClose));
            // The confirm panel is moved under the save canvas, so hiding the canvas also hides
            // the panel.
            options.SaveConfirm.transform.SetParent(save, false);
            Confirm(options.SaveConfirm, options.SaveHeadsup, options, nameof(Scenes.Options.Options.SaveConfirmYes), nameof(Scenes.Options.Options.SaveConfirmClose));
            // The canvas is hidden only after all slots and the confirm panel are in place.
            options.SaveCanvas.SetActive(false);

            var load = options.LoadCanvas.transform;
            options.LoadSlots = new GameObject[3];
            for (int i = 0; i < 3; i++) options.LoadSlots[i] = Slot($"LoadSlot{i + 1}", load, options, nameof(Scenes.Options.Options.LoadSlotButton), i);
            Button("LoadCancel", load, options, nameof(Scenes.Options.Options.LoadCancel));
            options.LoadConfirm.transform.SetParent(load, false);
            Confirm(options.LoadConfirm, options.LoadHeadsup, options, nameof(Scenes.Options.Options.LoadConfirmYes), nameof(Scenes.Options.Options.LoadConfirmClose));
            options.LoadCanvas.SetActive(false);

            Make<Text>("ResetHeadsup", options.ResetConfirm.transform).text = "セーブデータを削除して最初から始めます。";
            Confirm(options.ResetConfirm, null, options, nameof(Scenes.Options.Options.ResetExecute), nameof(Scenes.Options.Options.ResetConfirmClose));
        }

        [SceneBuilder("GameEnd")]
        static void GameEnd()
        {
            var end = Make<Scenes.Options.GameEnd>("GameEnd");
            var root = end.transform;
            end.gameObject.AddComponent<Canvas>();
            var camera = Obj("Main Camera", root);
            // The MainCamera tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            // ScreenShotOptions is a non-public instance field, so it is set by reflection. If no
            // field of that name exists, GetField returns null and this call throws.
            typeof(Scenes.Options.GameEnd).GetField("ScreenShotOptions", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(end, new[] { new ScreenShotOption(camera.AddComponent<Camera>(), false) });

            var clear = end.ClearImage.transform;
            end.PointText = new Text[5];
            for (int i = 0; i < 5; i++) end.PointText[i] = Make<Text>("PointText", clear);
            end.NpcNameText = new[] { Make<Text>("NpcNameText", clear), Make<Text>("NpcNameText", clear) };
            // These texts move under the clear image, so they show and hide with it. The condition
            // text goes under the over image instead.
            foreach (var t in new[] { end.AllPointText, end.ClearYMText, end.MemberNumText, end.MoneyText }) t.transform.SetParent(clear, false);
            end.ConditionText.transform.SetParent(end.OverImage.transform, false);

            end.ClearImage.Add<GameEndSound>();
            // Each event name is a method raised through SendMessage on this object, listed in
            // play order.
            end.ClearImage.AddComponent<EndScreenAnimation>().Events = new[] { "PlayBell07", "PlayClear", "StartClearBGM", "StartClap04Loop" };
            end.OverImage.Add<GameEndSound>();
            end.OverImage.AddComponent<EndScreenAnimation>().Events = new[] { "PlayPi18", "PlayFm004", "PlayFm010", "PlayBom09", "PlayCrash25", "PlayAtherGameOver" };
            end.ClearImage.SetActive(false);
            end.OverImage.SetActive(false);

            end.LeaderBoardButton.OnClick(end, nameof(Scenes.Options.GameEnd.LeaderBoardReference));
            Button("NextGame", root, end, nameof(Scenes.Options.GameEnd.NextGame));
            Button("ShareButton", root, end, nameof(Scenes.Options.GameEnd.TwitterPost));
            end.TwitterBarrier.raycastTarget = false;
            end.TwitterBarrier.color = Color.clear; // a see-through cover that only blocks taps
            end.gameObject.AddComponent<UICanceller>();
        }
    }
}
