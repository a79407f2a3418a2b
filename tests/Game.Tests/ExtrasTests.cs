/*
 * Exercises ad banners and interstitials, screen capture and sharing, task waiting from
 * coroutines, scene helper components and save-file round trips. Component tests build their
 * objects on bare GameObjects, set private fields by reflection where no public setter exists, and
 * advance frames with Engine.Step. UI tests continue a saved base company from the title into
 * World through World() and drive it with Harness commands such as click, choose and wait. Both
 * kinds read the shared static state these components expose, such as banner IsShown flags,
 * EventParser fields and UIStoper.Cancellers.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Builds.Event.Script;
using Fungus.Examples;
using GameCore;
using GameCore.Data;
using GameCore.Util;
using Player;
using Player.Builders;
using Project;
using Talvera.Ad.ADG.Banner;
using UnityEngine;
using UnityEngine.UI;
using Util.Screens;
using Util.Sounds;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Ads, sharing, the small scene helpers and the save-file forms.</summary>
    public class ExtrasTests
    {
        /// <summary>
        /// These flags reach the private instance fields and the non-public TaskWaiter constructor
        /// used below.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        /// <summary>
        /// Base.xml sits in the StreamingAssets folder beside the test binaries and is read as raw
        /// text in the save-file test.
        /// </summary>
        static readonly FileInfo BaseXml = new FileInfo(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Base.xml"));

        /// <summary>Continues a saved new company from the title into World.</summary>
        static Harness World()
        {
            var h = new Harness();
            // Writing the base company as Save.bin lets the title's ButtonImage continue into
            // World.
            Harness.BaseCompany().WriteTo(new FileInfo(h.Path("Save.bin")));
            h.Start();
            h.Run("click ButtonImage");
            Assert.Equal("World+MainUI", h.Scene);
            return h;
        }

        // ---------------- ads ----------------

        [Fact]
        public void BottomBannerMarkedShownAppearsWhenTheGameStarts()
        {
            using var h = new Harness().Start();
            Assert.True(ADGBottom.IsShown);
            Assert.False(ADGUnitySDK.IsShown);
            h.NoExceptions();
        }

        /// <summary>
        /// AndroidLocationID is private, so it is set by reflection; the id is what ad reports such
        /// as "closed 202" are matched against.
        /// </summary>
        static T Slot<T>(string id, Action<T> set = null) where T : ADGBannerProperties, new()
        {
            var p = new T();
            typeof(ADGBannerProperties).GetField("AndroidLocationID", Hidden).SetValue(p, id);
            set?.Invoke(p);
            return p;
        }

        /// <summary>An ad manager as a scene holds it: its slots set before it wakes.</summary>
        static ADGBannerManager Ads(params ADGISProperties[] interstitials)
        {
            var go = new GameObject("Ads");
            // Deactivating the object before adding the manager delays its Awake until the slots
            // below are filled, since Unity runs Awake only on an active object.
            go.SetActive(false);
            var m = go.AddComponent<ADGBannerManager>();
            // With Span (3, 3), the top banner shows only on every third request.
            m.TopBanner = Slot<ADGBannerProperties>("101", p => { p.IsShow = true; p.Span = new Vector2Int(3, 3); });
            m.BottomBanner = Slot<ADGBannerProperties>("102", p => { p.IsShow = true; p.IntervalSeconds = 60; });
            m.RectangleBanner = new() { Slot<ADGRectangleProperties>("103") };
            m.InterstitialBanner = interstitials.ToList();
            // Activation runs Awake, which gives the bottom banner its first show at once.
            go.SetActive(true);
            return m;
        }

        [Fact]
        public void BannerShowsObeyDisableVisibilityIntervalAndSpanAndEndWithTheManager()
        {
            using var h = new Harness();
            var m = Ads();
            // the top banner shows on every third try; the bottom one at once, then not again within its interval
            Assert.False(ADGUnitySDK.IsShown);
            Assert.True(ADGBottom.IsShown);
            // The first explicit request does not show, and the second does, so the wake counts
            // toward the span.
            m.ShowADG(ADGBannerManager.ADGType.Top);
            Assert.False(ADGUnitySDK.IsShown);
            m.ShowADG(ADGBannerManager.ADGType.Top);
            Assert.True(ADGUnitySDK.IsShown);
            m.ShowADG(ADGBannerManager.ADGType.Top);
            // The request after a show resets NowSpan to 0 and restarts the count.
            Assert.Equal(0, m.TopBanner.NowSpan);
            m.HideADG();
            Assert.False(ADGUnitySDK.IsShown || ADGBottom.IsShown);
            // This request comes well within the 60-second IntervalSeconds after the wake-time
            // show, so it is refused.
            m.ShowADG(ADGBannerManager.ADGType.Bottom);
            Assert.False(ADGBottom.IsShown);

            m.ShowRectangle(0);
            Assert.True(ADGRectangle1.IsShown);
            m.HideRectangle();
            Assert.False(ADGRectangle1.IsShown);

            // the keyboard lift moves the bottom banner by screen scale (dpi 320 / 160) and keeps its base margins
            m.ChangeBottomPosition(100);
            Assert.Equal(new[] { 0, 0, 0, 200 }, ADGBottom.ShownMargin);
            Assert.Equal(new[] { 0, 0, 0, 0 }, ADGBottom.Margin);

            // Destroy takes effect at the end of the frame, so a Step is needed before every
            // banner reports it can no longer be called.
            Object.Destroy(m.gameObject);
            Engine.Step();
            Assert.False(ADGUnitySDK.canCallADG() || ADGBottom.canCallADG() || ADGRectangle1.canCallADG());
            h.NoExceptions();
        }

        [Fact]
        public void AdReportsRunInUpdateOnTheirSlotAndInterstitialsShowOnlyWhenLoaded()
        {
            using var h = new Harness();
            // Two interstitial slots with separate close counters show which slot each report
            // reaches.
            var first = Slot<ADGISProperties>("201");
            var second = Slot<ADGISProperties>("202");
            int closed1 = 0, closed2 = 0;
            first.CallBack[BannerCallBack.OnInterstitialClose] += () => closed1++;
            second.CallBack[BannerCallBack.OnInterstitialClose] += () => closed2++;
            var m = Ads(first, second);

            // A request made before loading does not show; after two frames both slots have loaded
            // and nothing has closed.
            m.ShowInterstitial(0);
            Engine.Step();
            Assert.False(first.IsLoaded);
            Engine.Step();
            Assert.True(first.IsLoaded && second.IsLoaded);
            Assert.Equal(0, closed1);

            // Once loaded, a show uses up only the first slot. Its close callback fires on the
            // next frame, after which the slot loads again.
            m.ShowInterstitial(0);
            Assert.False(first.IsLoaded);
            Assert.True(second.IsLoaded);
            Assert.Equal(0, closed1);
            Engine.Step();
            Assert.Equal(1, closed1);
            Assert.True(first.IsLoaded);

            // The report naming 202 reaches only the second slot's callback, and the one naming no
            // id reaches neither; both are handled on the next Step.
            m.SendMessage("ADGInterstitialClose", "closed 202");
            m.SendMessage("ADGInterstitialClose", "closed by user");
            Engine.Step();
            Assert.Equal((1, 1), (closed1, closed2));
            h.NoExceptions();
        }

        // ---------------- sharing and sign-in ----------------

        [Fact]
        public void TwitterShareButtonPostsTheCapturedScreenAndCompletesOnReturn()
        {
            using var h = new Harness();
            // The capture needs a camera tagged MainCamera.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var share = new GameObject("Share").AddComponent<TwitterController>();
            // The share controller takes its private capture options by reflection, here one
            // option with a null first argument.
            typeof(TwitterController).GetField("ScreenShotOptions", Hidden).SetValue(share, new[] { new ScreenShotOption(null, false) });
            SceneKit.Button("ShareButton", share.transform, share, nameof(TwitterController.Twitter));

            // Run returns the text the click produced, which includes the post body and its
            // attached image path.
            var post = h.Run("click ShareButton");
            Assert.Contains("http://www.game-studio.example/products/games/ros/", post);
            Assert.Contains($"image: {h.Path("shere.png")}", post);
            // The first byte of the PNG signature shows that a real image file was written.
            Assert.Equal(0x89, File.ReadAllBytes(h.Path("shere.png"))[0]);
            // The private ShareResult field must be null after the click returns.
            Assert.Null(typeof(TwitterController).GetField("ShareResult", Hidden).GetValue(share));
            h.NoExceptions();
        }

        [Fact]
        public void ScreenCaptureByFileNameEndsOnceTheFileIsInTheDataFolder()
        {
            using var h = new Harness();
            bool done = false;
            // This local coroutine sets done only after CaptchaScreen's yield completes.
            IEnumerator Capture() { yield return ScreenShotUtil.CaptchaScreen("cap.png"); done = true; }
            new GameObject("User").AddComponent<TaskUser>().StartCoroutine(Capture());
            // One frame is enough for the capture to finish and for the file to appear under the
            // harness data folder.
            Engine.Step();
            Assert.True(done && File.Exists(h.Path("cap.png")));
        }

        // ---------------- game core helpers ----------------

        [Fact]
        public void DummyProviderGivesOneBoardOfTenStaffNamedFromItsList()
        {
            var board = DummyProvicer.Instance;
            // TmpNames is a private static field, so its list of names is read by reflection.
            var names = (string[])typeof(GameBoard).GetField("TmpNames", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Same(board, DummyProvicer.Instance);
            Assert.Equal(10, board.Npcs.Length);
            Assert.All(board.Npcs, n => Assert.Contains(n.Name, names));
            // The board's calendar must match the starting value of a new Calendar.
            Assert.Equal(new Calendar().calendarValue(), board.Calendar.calendarValue());
        }

        /// <summary>
        /// This component hosts coroutines for the task tests; Done turns true only once the
        /// yielded TaskWaiter lets the coroutine go on.
        /// </summary>
        public class TaskUser : MonoBehaviour
        {
            public bool Done;
            public IEnumerator Wait(Task task)
            {
                // TaskWaiter has a non-public constructor that takes the task, so it is created by
                // reflection.
                yield return Activator.CreateInstance(typeof(TaskWaiter), Hidden, null, new object[] { task }, null);
                Done = true;
            }
        }

        [Fact]
        public void TaskWaiterStartsTheTaskWaitsForItAndRaisesItsFault()
        {
            using var h = new Harness();
            var user = new GameObject("User").AddComponent<TaskUser>();
            // The task is created without being started.
            var slow = new Task(() => Thread.Sleep(200));
            user.StartCoroutine(user.Wait(slow));
            Engine.Step();
            Assert.False(user.Done);
            // Task.Wait on a never-started task would not return, so passing this line shows that
            // the waiter started it.
            slow.Wait();
            Engine.Step();
            Assert.True(user.Done);

            var failing = new GameObject("Failing").AddComponent<TaskUser>();
            var fault = Task.Run(() => throw new IOException("disk gone"));
            failing.StartCoroutine(failing.Wait(fault));
            ((IAsyncResult)fault).AsyncWaitHandle.WaitOne();
            Engine.Step();
            // A faulted task stops the coroutine before Done is set, and its message is logged as
            // an engine error.
            Assert.False(failing.Done);
            Assert.Contains(Engine.Errors, e => e.Contains("disk gone"));
        }

        // ---------------- scene helpers ----------------

        [Fact]
        public void MainUIReturnsWithEverySceneAndItsBottomBarHidesWhileACancellerLives()
        {
            using var h = new Harness();
            Harness.BaseCompany().WriteTo(new FileInfo(h.Path("Save.bin")));
            // At the title the company menu is absent; it appears in World and the action menu
            // disappears in talk.
            h.Start();
            Assert.Equal("Title+MainUI", h.Scene);
            Assert.DoesNotContain("[CompanyMenu]", h.Show());
            h.Run("click ButtonImage");
            Assert.Equal("World+MainUI", h.Scene);
            Assert.Contains("[CompanyMenu]", h.Show());
            h.Run("click ActionMenu", "click RestWorkButton");
            Assert.Equal("talk+MainUI", h.Scene);
            Assert.DoesNotContain("[ActionMenu]", h.Show());
            // Exactly one UI canceller is registered while the talk runs.
            Assert.Single(UIStoper.Cancellers);
            h.NoExceptions();
        }

        [Fact]
        public void SubMenuOpensFromNothingOneFrameLater()
        {
            using var h = World();
            Assert.True(GamePlayer.Find<Button>("CompanyMenu").Press());
            Engine.Step();
            var menu = GameObject.Find("CompanySubMenu").transform;
            // The sub menu appears at zero scale on the frame after the press and reaches full
            // scale one frame later.
            Assert.Equal(Vector3.zero, menu.localScale);
            Engine.Step();
            Assert.Equal(Vector3.one, menu.localScale);
            Assert.Contains("[OptionsButton]", h.Show());
        }

        [Fact]
        public void StaffFiguresStayUprightAndNamelessTagsHideTheirPlate()
        {
            using var h = World();
            // The first NPC-tagged figure that has staff data attached is used.
            var figure = GameObject.FindGameObjectsWithTag("NPC").First(g => g.GetComponent<NPCInfo>().Npc != null);
            var tags = Object.FindObjectsOfType<EmptynameToHide>();
            Assert.All(tags, t => Assert.True(t.GetComponent<Image>().enabled));
            figure.transform.rotation = Quaternion.Euler(0, 90, 0);
            // The figure is turned 90 degrees about Y and its name blanked; after 0.2 s its
            // rotation must be identity again and exactly one tag must hide its plate.
            figure.GetComponent<NPCInfo>().Npc.Name = "";
            h.Run("wait 0.2");
            Assert.Equal(Quaternion.identity, figure.transform.rotation);
            Assert.Single(tags, t => !t.GetComponent<Image>().enabled);
            h.NoExceptions();
        }

        [Fact]
        public void OneVolumeConfiguratorIsKeptAndSetsTheTalkMixerFromTheSEVolume()
        {
            using var h = World();
            h.Run("click ActionMenu", "click RestWorkButton");
            var kept = Object.FindObjectOfType<SoundVolumeConfigurator>();
            // The TalkGroup mixer value must follow the SE volume; 0.25 is checked against -60 dB
            // to three decimal places.
            SoundManager.Instance.SEVolume = 0.25f;
            h.Run("wait 0.1");
            Assert.True(kept.TalkMixer.GetFloat("TalkGroup", out float db));
            Assert.Equal(-60f, db, 3);

            // The choice number is the text before the first '.' on the menu line that holds the
            // given label.
            string cancel = h.Show().Split('\n').First(l => l.Contains("やめておく")).Trim().Split('.')[0];
            h.Run($"choose {cancel}");
            Assert.Equal("World+MainUI", h.Scene);
            h.Run("click ActionMenu", "click RestWorkButton");
            // After leaving talk and reopening it, only the first configurator is left.
            Assert.Same(kept, Assert.Single(Object.FindObjectsOfType<SoundVolumeConfigurator>()));
            h.NoExceptions();
        }

        [Fact]
        public void EventSelectChoosesTheScriptTheNextTalkRuns()
        {
            using var h = World();
            var select = new GameObject("EventSelect").AddComponent<EventSelect>();
            // The button first passes Quiz001 to SetEvent and then opens the talk scene.
            var button = SceneKit.Button("QuizEvent", select.transform, select, nameof(EventSelect.SetEvent), Resources.Load("Quiz001"));
            button.OnClick(select.gameObject.AddComponent<SceneOpener>(), nameof(SceneOpener.Open), "talk");
            // EventParser's fields are static, so the speaker name set here is cleared at the end
            // to keep it out of later tests.
            EventParser.ThirdPartyName = "出題者";
            var talk = h.Run("click QuizEvent");
            Assert.Equal("talk+MainUI", h.Scene);
            Assert.Contains("出題者: 社長、Javaクイズです！", talk);
            EventParser.ThirdPartyName = string.Empty;
        }

        [Fact]
        public void FungusMouseEventGivesTheSpriteAStrongColour()
        {
            using var h = new Harness();
            var sprite = new GameObject("Sprite");
            var r = sprite.AddComponent<SpriteRenderer>();
            sprite.AddComponent<SpriteColorChangeFromFungusMouseEvent>();
            Engine.Step();
            // After each of 20 mouse events, the colour's HSV value (max) and saturation ((max -
            // min) / max) must both fall in 0.7-0.9.
            for (int i = 0; i < 20; i++)
            {
                sprite.SendMessage("OnMouseEventFromFungus");
                float max = Math.Max(r.color.r, Math.Max(r.color.g, r.color.b)), min = Math.Min(r.color.r, Math.Min(r.color.g, r.color.b));
                Assert.InRange(max, 0.7f, 0.9f);
                Assert.InRange((max - min) / max, 0.7f, 0.9f);
            }
            h.NoExceptions();
        }

        // ---------------- save files ----------------

        [Fact]
        public void SaveFilesReadBackInTheirEncryptedPlainAndTextForms()
        {
            using var h = new Harness();
            var cal = new Calendar();
            // 23 days and 3 tickets give the calendar values that differ from a new Calendar.
            for (int i = 0; i < 23; i++) cal.nextDay();
            cal.Tickets = 3;
            var bin = new FileInfo(h.Path("Calendar.bin"));
            cal.WriteTo(bin);
            // The binary form must not contain the field name as plain text, while the plain XML
            // form does.
            Assert.DoesNotContain("Tickets", File.ReadAllText(bin.FullName));
            var xml = new FileInfo(h.Path("Calendar.xml"));
            cal.WriteToPlain(xml);
            Assert.Contains("<Tickets>3</Tickets>", File.ReadAllText(xml.FullName));
            // Both forms must read back the same date value and 3 tickets.
            foreach (var read in new[] { XNodeSelalizer.ReadFrom<Calendar>(bin), XNodeSelalizer.ReadFromPlain<Calendar>(xml) })
                Assert.Equal((cal.calendarValue(), 3), (read.calendarValue(), read.Tickets));

            // the streaming-assets text as it comes from a web request on Android
            var fromText = XNodeSelalizer.ReadFrom<Company>(File.ReadAllText(BaseXml.FullName));
            var fromFile = Harness.BaseCompany();
            Assert.Equal(fromFile.Npcs.Values.Select(n => n.Name).OrderBy(n => n), fromText.Npcs.Values.Select(n => n.Name).OrderBy(n => n));
            Assert.Equal(fromFile.MyCalendar.calendarValue(), fromText.MyCalendar.calendarValue());
        }

        [Fact]
        public void CalendarNodesLeaveOutZeroCountsAndReadThemBackAsZero()
        {
            // zero counts are left out and read back as zero; the date always goes
            var cal = new Calendar(1234);
            // A fresh calendar has zero tickets, so its node has no Tickets element.
            var node = cal.CreateNode("Cal");
            Assert.Null(node.Element("Tickets"));
            // Parsing a node without counts must give 0 for RestWork, Tickets and ChargedTickets,
            // while the date fields still round-trip.
            var read = XNodeSelalizer.Parse<Calendar>(node);
            Assert.Equal((cal.YearNum, cal.Month, cal.WeekOfMonth, cal.DayOfWeek, 0, 0, 0),
                (read.YearNum, read.Month, read.WeekOfMonth, read.DayOfWeek, read.RestWork, read.Tickets, read.ChargedTickets));
        }
    }
}
