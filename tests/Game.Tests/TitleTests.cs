/*
 * Plays the title flow as a user would, through Harness commands that click, toggle, type, pick,
 * walk and tap by object name. The tests read back the scene name, the shown text, Harness.Company
 * and the SoundManager state. SetUp reaches the set-up screen from a first start, while Continue
 * writes a chosen company to Save.bin before starting, so the title finds a saved game. The
 * constructor and Dispose reset static counters, the tutorial position and the talked list,
 * because static state outlives a single test.
 */
using System;
using System.IO;
using System.Linq;
using Builds.Event.Script;
using GameCore.Data;
using GameCore.Define;
using Player;
using Scenes.Title;
using Scenes.World;
using UnityEngine;
using Util.Sounds;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The title, the set-up and the tutorial, played from the title as a new user would.</summary>
    public class TitleTests : IDisposable
    {
        public TitleTests()
        {
            // New companies are made to start with no tickets and no clerk favor, so values from
            // another test class cannot shift what these tests see.
            CompanyInit.Tickets = CompanyInit.ChargedTickets = 0;
            CompanyInit.ClerkFavorExp = 0;
            // the tutorial counts its stages and scripts across loads
            typeof(Talk).GetField("stage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
            typeof(EventParser).GetField("TutorialNo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
        }

        /// <summary>
        /// TalkedIndex is static and the tutorial test reads its exact contents, so it is emptied
        /// after every test.
        /// </summary>
        public void Dispose() => Talk.TalkedIndex.Clear();


        /// <summary>
        /// True when any AudioSource on the sound manager holds a clip named after the enum value,
        /// such as SE_05.
        /// </summary>
        static bool Played(SE se) => SoundManager.Instance.GetComponents<AudioSource>().Any(s => s.clip?.name == se.ToString());

        /// <summary>
        /// The current company's staff names in dictionary order, space-separated, which is the
        /// order the expected strings are written in.
        /// </summary>
        static string Names => string.Join(" ", Harness.Company.Npcs.Values.Select(n => n.Name));

        /// <summary>A first start: the terms agreed and the title tapped, on the set-up screen.</summary>
        static Harness SetUp()
        {
            var h = new Harness().Start();
            h.Run(Harness.ToGameStart);
            Assert.Equal("GameStart+MainUI", h.Scene);
            return h;
        }

        /// <summary>A later start with that company saved: the title, then the tap.</summary>
        static Harness Continue(Action<Company> change)
        {
            var h = new Harness();
            var c = Harness.BaseCompany();
            change(c);
            // The save must exist before Start, because the title decides between the terms screen
            // and the continue path as it opens.
            c.WriteTo(new FileInfo(h.Path("Save.bin")));
            h.Start();
            // The change callback runs before the save is written, so it can also set PlayerPrefs
            // that the start then reads.
            h.Run("click ButtonImage");
            return h;
        }

        [Fact]
        public void NewGameTermsGateTheTapWhichOpensGameStartWithTheBaseCompany()
        {
            using var h = new Harness().Start();
            Assert.Contains("not pressable", h.Run("click ButtonImage"));
            // Each toggle alone leaves the button disabled; it becomes pressable only when both
            // are on, whichever order they are set in.
            Assert.Contains("not pressable", h.Run("toggle TermOfServiceToggle on", "click AgreeAndStartButton"));
            Assert.DoesNotContain("not pressable", h.Run("toggle PrivacyPolicyToggle on", "toggle TermOfServiceToggle off", "toggle TermOfServiceToggle on"));
            Assert.Contains("[AgreeAndStartButton]", h.Show());
            Assert.Contains("not pressable", h.Run("toggle PrivacyPolicyToggle off", "click AgreeAndStartButton"));
            h.Run("toggle PrivacyPolicyToggle on", "click AgreeAndStartButton");
            var screen = h.Show();
            Assert.DoesNotContain("TermOfServiceToggle", screen);
            // After agreeing, the terms toggles disappear and the tap prompt and title music
            // (BGM_02) start.
            Assert.Contains("TapStartText: TAP TO START", screen);
            Assert.True(SoundManager.Instance.IsPlayBGM(BGM.BGM_02));

            // The tap switches the music to BGM_01 and opens set-up with the base company, whose
            // characteristic list is not empty.
            h.Run("click ButtonImage");
            Assert.Equal("GameStart+MainUI", h.Scene);
            Assert.False(SoundManager.Instance.IsPlayBGM(BGM.BGM_02));
            Assert.True(SoundManager.Instance.IsPlayBGM(BGM.BGM_01));
            Assert.Equal("サンプルシステム", Harness.Company.CompanyName);
            Assert.NotEmpty(Harness.Company.Charistics.Params);
            h.NoExceptions();
        }

        [Fact]
        public void ContinueOpensWorldWithTroublesCheckedAndTheSavedVolumes()
        {
            Guid broke = Guid.Empty;
            using var h = Continue(c =>
            {
                var n = c.Npcs.Values.First();
                (broke, n.Trouble, n.Money) = (n.ID, "金欠社員", 3);
                PlayerPrefs.SetFloat("BGMVolume", 0.25f);
                PlayerPrefs.SetFloat("SEVolume", 0.5f);
                PlayerPrefs.Save();
            });
            Assert.Equal("World+MainUI", h.Scene);
            Assert.Equal("", Harness.Company.Npcs[broke].Trouble);
            // The volumes come from the PlayerPrefs saved before the start.
            Assert.Equal((0.25f, 0.5f), (SoundManager.Instance.BGMVolume, SoundManager.Instance.SEVolume));
            h.NoExceptions();
        }

        [Fact]
        public void ContinueWithQueuedEventsTalksTheFirstLiveOne()
        {
            using var h = Continue(c =>
            {
                var (working, other) = (c.Npcs.Values.First(), c.Npcs.Values.Last());
                working.Status = StatusType.Work;
                // The order for a member already at work is stale and is skipped, so the chat
                // plays, and Clerk01 is the only item left queued.
                c.EventQueItems.Add(new EventQueItem { EventName = "OrderLv04-01", NpcGuid = working.ID });
                c.EventQueItems.Add(new EventQueItem { EventName = "ChatAll01", NpcGuid = other.ID });
                c.EventQueItems.Add(new EventQueItem { EventName = "Clerk01" });
            });
            Assert.Equal("talk+MainUI", h.Scene);
            Assert.Equal("ChatAll01", EventParser.EventDefined.name);
            Assert.Equal(Harness.Company.Npcs.Values.Last(), EventParser.Npc);
            Assert.Equal("Clerk01", Assert.Single(Harness.Company.EventQueItems).EventName);
        }

        [Fact]
        public void ContinueWhoseQueuedEventsAllLapsedGoesToTheWorld()
        {
            using var h = Continue(c =>
            {
                var working = c.Npcs.Values.First();
                working.Status = StatusType.Work;
                c.EventQueItems.Add(new EventQueItem { EventName = "OrderLv04-01", NpcGuid = working.ID });
            });
            Assert.Equal("World+MainUI", h.Scene);
            h.NoExceptions();
        }

        [Fact]
        public void ContinueOfAnEndedGameOpensGameEndWithoutTheWorldMusic()
        {
            // A saved end status skips the World and plays neither the World music nor the title
            // music.
            using var h = Continue(c => c.GameEndStatus = 1);
            Assert.StartsWith("GameEnd", h.Scene);
            Assert.False(SoundManager.Instance.IsPlayBGM(BGM.BGM_01));
            Assert.False(SoundManager.Instance.IsPlayBGM(BGM.BGM_02));
        }

        [Fact]
        public void OldPlainSaveXmlIsReadOnlyWithoutSaveBin()
        {
            using (var h = new Harness())
            {
                var c = Harness.BaseCompany();
                c.CompanyName = "旧社";
                // The plain XML save alone is enough to count as a saved game: no terms screen is
                // shown, and its company name is loaded.
                c.WriteToPlain(new FileInfo(h.Path("Save.xml")));
                h.Start();
                Assert.DoesNotContain("TermOfServiceToggle", h.Show());
                h.Run("click ButtonImage");
                Assert.Equal(("World+MainUI", "旧社"), (h.Scene, Harness.Company.CompanyName));
            }
            using (var h = Continue(c => c.CompanyName = "新社"))
            {
                // Here both files exist, and the name written to Save.bin wins over the XML one.
                Harness.BaseCompany().WriteToPlain(new FileInfo(h.Path("Save.xml")));
                h.Start();
                Assert.Equal("新社", Harness.Company.CompanyName);
            }
        }

        [Fact]
        public void ReturnToTheTitlePlaysTheModalSoundAndKeepsTheVolumesSet()
        {
            using var h = Continue(c => { });
            // The live BGM volume is set apart from the stored preference, so the test can show
            // that returning to the title keeps the live value (0.75) rather than reloading 0.1.
            SoundManager.Instance.BGMVolume = 0.75f;
            PlayerPrefs.SetFloat("BGMVolume", 0.1f);
            h.Run("click CompanyMenu", "click OptionsButton", "click ResetButton", "click Yes");
            Assert.Equal("Title+MainUI", h.Scene);
            Assert.True(Played(SE.SE_05));
            Assert.Equal(0.75f, SoundManager.Instance.BGMVolume);
            Assert.True(SoundManager.Instance.IsPlayBGM(BGM.BGM_02));
        }

        [Fact]
        public void SetUpKeepsTheNamesAndRenamesTheTickedMember()
        {
            using var h = SetUp();
            // Only member 2 is ticked, so only its name changes, and both picks at index 0 are
            // expected to give Ｈ山.
            h.Run("type CompanyName ACME", "type PresidentName 鈴木", "toggle TargetNpc#2 on", "pick NameSelects 0", "pick NameSelects#2 0", "click MainExecute");
            Assert.Equal("World+MainUI", h.Scene);
            Assert.Equal(("ACME", "鈴木"), (Harness.Company.CompanyName, Harness.Company.Name));
            Assert.Equal("Ａ田 Ｈ山 Ｃ川 Ｄ島", Names);
            h.NoExceptions();
        }

        [Fact]
        public void TickingAMemberShowsItsNamePartsAndUntickingHidesThem()
        {
            using var h = SetUp();
            var screen = h.Run("toggle TargetNpc#2 on", "show");
            // Ticking a member shows its two name lists set to that member's current parts.
            Assert.Contains("<NameSelects: 5 of Ｈ", screen);
            Assert.Contains("<NameSelects: 0 of 山", screen);
            screen = h.Run("toggle TargetNpc#3 on", "show");
            Assert.Contains("<NameSelects: 6 of", screen);
            Assert.Contains("<NameSelects: 14 of", screen);
            Assert.DoesNotContain("NameSelects", h.Run("toggle TargetNpc#3 off", "show"));
            // Empty company and president names are accepted, and with no member ticked all four
            // names stay as they were.
            h.Run("type CompanyName", "type PresidentName", "click MainExecute");
            Assert.Equal(("", ""), (Harness.Company.CompanyName, Harness.Company.Name));
            Assert.Equal("Ａ田 Ｂ山 Ｃ川 Ｄ島", Names);
        }

        [Theory]
        [InlineData(3, 3, 3, "Ｆ原 Ｔ橋 Ｙ村 Ｍ本", false)] // Ｋ原 on the third
        [InlineData(4, 10, 2, "Ｆ原 Ｔ橋 Ｙ村 Ｍ本", true)] // Ｉ辺 on the fourth
        [InlineData(4, 3, 3, "Ａ田 Ｂ山 Ｃ川 Ｋ原", false)]
        [InlineData(3, 10, 2, "Ａ田 Ｂ山 Ｉ辺 Ｄ島", false)]
        public void SpecialNamePairsRestoreTheOriginalsOnlyOnTheirMember(int member, int first, int second, string names, bool isbn)
        {
            using var h = SetUp();
            // The same pair of picks either renames only the ticked member or, on its own member,
            // replaces all four names with the originals. The fourth member's pair also turns
            // IsbnMode on.
            h.Run($"toggle TargetNpc#{member} on", $"pick NameSelects {first}", $"pick NameSelects#2 {second}", "click MainExecute");
            Assert.Equal((names, isbn), (Names, Harness.Company.IsbnMode));
        }

        [Fact]
        public void SetUpShowsOriginalNamesAsTheirLetterNames()
        {
            using var h = new Harness();
            var c = Company.Instance = Harness.BaseCompany();
            // Staff are given the four original names before GameStart opens, to show how set-up
            // maps them back.
            foreach (var (n, name) in c.Npcs.Values.Zip(new[] { "Ｍ本", "Ｔ橋", "Ｆ原", "Ｙ村" })) n.Name = name;
            h.Start("GameStart");
            Assert.Contains("OrgNames: Ａ田\n<TargetNpc: off>\nOrgNames: Ｂ山\n<TargetNpc: off>\nOrgNames: Ｃ川\n<TargetNpc: off>\nOrgNames: Ｄ島", h.Show().Replace("\r", ""));
            // Each original name is paired with a letter name: Ｍ本 with Ｄ島, Ｔ橋 with Ｂ山, Ｆ原 with Ａ田
            // and Ｙ村 with Ｃ川.
            Assert.Equal("Ｄ島 Ｂ山 Ａ田 Ｃ川", Names);
        }

        [Fact]
        public void TutorialIntroThenFiveTalksInOrderThenWorld()
        {
            using var h = SetUp();
            var intro = h.Run("click executeTutorial");
            Assert.Equal("TutorialWorld+MainUI", h.Scene);
            Assert.Contains("へようこそ: あなたは、IT会社を創り", intro);
            Assert.Contains("注意: チュートリアルで得られた成果が無効になってしまいます。", intro);
            // The receptionist is hidden until the four staff talks are done; then her name tag
            // appears and talking to her ends the tutorial in the World.
            Assert.DoesNotContain("Ｒ子", h.Show());

            Assert.Contains("Ｃ川: はじめまして、Ｃ川です。", h.Run("walk Ｃ川"));
            Assert.Equal("talk+MainUI", h.Scene);
            h.Run("choose 1");
            Assert.Equal("TutorialWorld+MainUI", h.Scene);
            Assert.Contains("Ａ田: Ａ田です。まずは勉強", h.Run("walk Ａ田", "choose 1"));
            Assert.Contains("Ｄ島: Ｄ島です。営業なら", h.Run("walk Ｄ島", "choose 1"));
            Assert.Contains("Ｂ山: Ｂ山です。お給料", h.Run("walk Ｂ山", "choose 1"));
            Assert.Contains("NameTag: Ｒ子", h.Show());
            Assert.Contains("受付のＲ子です", h.Run("walk Ｒ子", "choose 1"));
            Assert.Equal("World+MainUI", h.Scene);
            h.NoExceptions();
        }

        [Fact]
        public void BackFromATutorialTalkThePlayerStandsThereAndTalkedOnesFollowInAChain()
        {
            using var h = SetUp();
            h.Run("click executeTutorial");
            // The player's position is compared with where the first tutorial member stood when
            // the tutorial opened.
            var start = Object.FindObjectOfType<Talk>().TutorialNpcs[0].transform.position;
            h.Run("walk Ｄ島", "choose 1", "walk Ａ田", "choose 1");
            var talk = Object.FindObjectOfType<Talk>();
            var npcs = talk.TutorialNpcs;
            Assert.Equal(start, talk.Player.position);
            // Talked members form a follow chain in the order they were talked to: Ｄ島 (index 3)
            // follows the player and Ａ田 (index 0) follows Ｄ島. Their colliders are turned off so
            // they cannot be talked to again, and the receptionist stays inactive.
            Assert.Equal(talk.Player, npcs[3].GetComponent<TutorialNpc>().Target);
            Assert.Equal(npcs[3].transform, npcs[0].GetComponent<TutorialNpc>().Target);
            Assert.Equal(new[] { false, true, true, false }, npcs.Take(4).Select(n => n.GetComponent<BoxCollider>().enabled));
            Assert.False(npcs[4].activeSelf);
            Assert.Equal(new[] { 3, 0 }, Talk.TalkedIndex);

            // A tap at those screen coordinates, given three seconds, moves the player to (-10, 0,
            // 10), and each follower ends within one unit of the one it follows.
            h.Run("tap 460 1140", "wait 3");
            Assert.Equal(new Vector3(-10, 0, 10), talk.Player.position);
            Assert.True(Vector3.Distance(npcs[3].transform.position, talk.Player.position) < 1);
            Assert.True(Vector3.Distance(npcs[0].transform.position, npcs[3].transform.position) < 1);
        }

        [Fact]
        public void TitleExtrasShareLinksHiddenLeaderboardAndTheNoticeOk()
        {
            using var h = new Harness();
            // A refused sign-in hides the leaderboard button, clears LeaderBoardable and shows the
            // failed-authentication notice until OK is tapped. OK plays SE_05.
            Social.RefuseSignIn = true;
            h.Start();
            Assert.Contains("OpenURL: http://www.game-publisher.example/products/games/TermsOfService.html", h.Run("click TermOfServiceLink"));
            Assert.Contains("OpenURL: https://www.game-publisher.example/personal-information/", h.Run("click PrivacyPolicyLink"));
            Assert.Contains("no button named LeaderBoardButton", h.Run("click LeaderBoardButton"));
            Assert.False(Harness.Company.LeaderBoardable);

            Assert.Contains("Post to Twitter: サンプル社30周年記念ゲーム\n#", h.Run("click TwitterButton").Replace("\r", ""));
            // After sharing, the barrier image stops taking raycasts.
            Assert.False(Object.FindObjectOfType<CompanyInit>().TwitterBarrier.raycastTarget);

            Assert.Contains("NoAuthMessageText: Playゲームの認証に失敗しました。", h.Show());
            h.Run("click DisconnectOk");
            Assert.DoesNotContain("NoAuthMessageText", h.Show());
            Assert.True(Played(SE.SE_05));
            h.NoExceptions();
        }
    }
}
