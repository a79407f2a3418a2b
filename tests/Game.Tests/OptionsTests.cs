/*
 * Plays applicants, the phone list, the options screen (volume, save, load, reset) and the
 * end-of-game screens through the console player. Continue saves a prepared company and taps the
 * title, so the saved game opens in whatever scene it calls for: World, or GameEnd once
 * GameEndStatus is set. NewGameOptions plays a new game through the terms into World, and
 * OptionsFromWorld goes on from there to the options screen. xUnit makes a new instance for each
 * test and disposes it afterwards, and this Dispose zeroes CompanyInit's ticket and clerk-favour
 * statics so values left by one test do not reach the next.
 */
using System;
using System.IO;
using System.Linq;
using GameCore.Data;
using Scenes.Title;
using UnityEngine;
using Util.Sounds;
using Xunit;

namespace Game.Tests
{
    /// <summary>Applicants, phone list, options and game end, played from the title and the menus.</summary>
    public class OptionsTests : IDisposable
    {

        /// <summary>
        /// Builds a generated NPC under the Harness's fixed seed, makes them a Member and adds them
        /// to the staff.
        /// </summary>
        static NpcData Hire(Company c, string name)
        {
            var n = NpcData.generateNpc(null);
            n.Name = name;
            n.Roll = GameCore.Define.RollType.Member;
            c.Npcs.Add(n.ID, n);
            return n;
        }

        /// <summary>
        /// Favour Exp is 8 past the start of favorLv. The NPC goes into FreeNpcs, the applicant
        /// pool, with its Roll left as generated.
        /// </summary>
        static NpcData Applicant(Company c, string name, int favorLv = 6)
        {
            var n = NpcData.generateNpc(null);
            n.Name = name;
            n.Favor.Exp = favorLv * 256 + 8;
            c.FreeNpcs.Add(n.ID, n);
            return n;
        }

        /// <summary>A player continuing that saved company: the title, a tap, the scene it opens.</summary>
        static Harness Continue(Company c, Action<Company> change = null)
        {
            // The Harness is created first so that GAME_DATA_DIR points at the fresh folder before
            // save writes to it.
            var h = new Harness();
            // The change runs before the save, so the saved game contains it.
            change?.Invoke(c);
            Company.Instance = c;
            c.save();
            h.Start();
            // Tapping the title continues the saved game.
            h.Run("click ButtonImage");
            return h;
        }

        /// <summary>A new game from the title (terms, tap, start) to World, then the options screen.</summary>
        static Harness NewGameOptions()
        {
            // Ends in World; the options screen is opened by OptionsFromWorld or by the test
            // itself.
            var h = new Harness();
            h.Start();
            h.Run(Harness.ToGameStart.Append("click MainExecute").ToArray());
            Assert.Equal("World+MainUI", h.Scene);
            return h;
        }

        static Harness OptionsFromWorld(Action<Company> change = null)
        {
            // The change lands on the new company before the options screen reads it.
            var h = NewGameOptions();
            change?.Invoke(Harness.Company);
            h.Run("click CompanyMenu", "click OptionsButton");
            Assert.Equal("Options+MainUI", h.Scene);
            return h;
        }

        public void Dispose()
        {
            CompanyInit.Tickets = 0;
            CompanyInit.ChargedTickets = 0;
            CompanyInit.ClerkFavorExp = 0;
        }

        // ---- the jobs, as a player does them ----

        [Fact]
        public void ApplicantListedThenInterviewedAndHired()
        {
            // The applicant is added before the save, so the continued game lists them.
            NpcData applicant = null;
            using var h = Continue(Harness.BaseCompany(), c => applicant = Applicant(c, "面接太郎"));
            h.Run("click ActionMenu", "click ApplicantButton");
            var list = h.Show();
            Assert.Contains("NameText: 面接太郎", list);
            Assert.Contains($"CharismaText: {applicant.Money}", list);
            Assert.Contains($"TechnologyText: {applicant.Technology.Lv}", list);

            // Interview opens a talk, and choose 1 hires the applicant: they move from FreeNpcs to
            // Npcs at salary 20.
            var talk = h.Run("click Interview");
            Assert.Contains("入社希望者（応募者）が面接に来た。", talk);
            Assert.Contains("面接太郎: 面接太郎です。", talk);
            h.Run("choose 1");
            Assert.Equal("World+MainUI", h.Scene);
            Assert.Equal(20, Harness.Company.Npcs[applicant.ID].Salary);
            Assert.False(Harness.Company.FreeNpcs.ContainsKey(applicant.ID));
            h.NoExceptions();
        }

        [Fact]
        public void PhoneListShowsStaffOnThePhoneAndCallsOne()
        {
            // Staff wander about the office; under this seed nobody bumps into the president meanwhile.
            using var h = Continue(Harness.BaseCompany(), c => { for (int i = 0; i < 16; i++) Hire(c, $"社員{i:00}"); UnityEngine.Random.InitState(3); });
            // After continuing with sixteen extra staff, at least one is on the phone list; the
            // first entry is the one called.
            Assert.NotEmpty(Harness.Company.NpcTels);
            var first = Harness.Company.NpcTels[0];
            h.Run("click ActionMenu", "click TelListButton");
            var list = h.Show();
            // There is one Call row for each NpcTels entry.
            Assert.Equal(Harness.Company.NpcTels.Count, list.Split('\n').Count(l => l.StartsWith("[Call]")));
            Assert.Contains($"CharismaText: {first.Price}\nLeadershipText: {first.Leadership.Lv}\nTechnologyText: {first.Technology.Lv}\nSalesText: {first.Sales.Lv}\nNameText: {first.Name}", list);

            // The first Call opens a talk with EventParser.Npc set to that staff member.
            var talk = h.Run("click Call");
            Assert.Equal("talk+MainUI", h.Scene);
            Assert.Same(first, Builds.Event.Script.EventParser.Npc);
            Assert.Contains(first.Name + ": 社長、", talk);
            h.NoExceptions();
        }

        [Fact]
        public void VolumeBarsShowAndSetTheVolumesKeptOnLeaving()
        {
            using var h = OptionsFromWorld();
            Assert.Contains("<BGMMeter: 1>", h.Show());
            // Sliding sets the live BGM volume at once, but nothing is written to PlayerPrefs yet.
            h.Run("slide BGMMeter 0.3");
            Assert.Equal(0.3f, SoundManager.Instance.BGMVolume, 3);
            Assert.False(PlayerPrefs.HasKey("BGMVolume"));
            // Leaving through WorldButton stores only the BGM volume; SE stays unset because it
            // was not moved.
            h.Run("click WorldButton");
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("BGMVolume"), 3);
            Assert.False(PlayerPrefs.HasKey("SEVolume"));
            Assert.Contains("<BGMMeter: 0.3>", h.Run("click CompanyMenu", "click OptionsButton", "show"));
        }

        [Fact]
        public void SaveToSlotsSpendsTicketsAndAsksBeforeOverwriting()
        {
            // Runs the ad view and then gives one charged ticket, so the save button appears.
            using var h = NewGameOptions();
            h.Run("click CompanyMenu", "click CompanyDetailButton", "click AdViewButton", "click AdViewExecuteButton");
            Harness.Company.MyCalendar.ChargedTickets = 1;
            h.Run("click CompanyMenu", "click OptionsButton");
            Assert.Contains("[SaveSlot1] スロット１ / データなし", h.Run("click SaveDialogButton", "show"));
            // The first save leaves Tickets at 0 and ChargedTickets at 1.
            var saved = h.Run("click SaveSlot1", "show");
            Assert.Contains("[SaveSlot1] スロット１ / ", saved);
            Assert.Contains(" / 社長：山田 / サンプルシステム / 1年目1月1週1日 / 社員数4人 / 所持金200万", saved);
            Assert.Equal((0, 1), (Harness.Company.MyCalendar.Tickets, Harness.Company.MyCalendar.ChargedTickets));

            Harness.Company.Money = 123;
            // Saving over a used slot asks first and spends nothing until Yes.
            var ask = h.Run("click SaveSlot1", "show");
            Assert.Contains("スロット１にセーブされているデータを上書き保存します。", ask);
            Assert.Equal(1, Harness.Company.MyCalendar.ChargedTickets);
            // Yes uses the charged ticket, closes the slots and shows the detail with the new
            // money.
            var after = h.Run("click Yes", "show");
            Assert.Equal(0, Harness.Company.MyCalendar.ChargedTickets);
            Assert.Contains("Detail: 所持金123万", after);
            Assert.DoesNotContain("[SaveSlot", after);
            // With no tickets left, the save button disappears.
            h.Run("click SaveClose");
            Assert.DoesNotContain("[SaveDialogButton]", h.Show());
            h.NoExceptions();
        }

        [Fact]
        public void LoadAsksThenOpensWorldWithTheSlotsGame()
        {
            // One ticket pays for the save into slot 1.
            using var h = OptionsFromWorld(c => c.MyCalendar.Tickets = 1);
            h.Run("click SaveDialogButton", "click SaveSlot1", "click SaveClose");
            Harness.Company.Money = 5;
            Harness.Company.MyCalendar.ChargedTickets = 7;
            // Changing money and ChargedTickets after saving shows which values the load brings
            // back.
            var ask = h.Run("click LoadButton", "click LoadSlot1", "show");
            Assert.Contains("スロット１にセーブされているデータをロードします。", ask);
            h.Run("click Yes");
            Assert.Equal("World+MainUI", h.Scene);
            // Money comes from the slot. ChargedTickets keeps 7, and the slot's company is also
            // written to Save.bin.
            Assert.Equal(200, Harness.Company.Money);
            Assert.Equal((0, 7), (Harness.Company.MyCalendar.Tickets, Harness.Company.MyCalendar.ChargedTickets));
            Assert.NotNull(Harness.Company.Charistics);
            Assert.Equal(200, XNodeSelalizer.ReadFrom<Company>(new FileInfo(h.Path("Save.bin"))).Money);
            h.NoExceptions();
        }

        [Fact]
        public void ResetDeletesTheSaveAndCarriesChargedTicketsAndClerkFavorToTheTitle()
        {
            using var h = OptionsFromWorld(c => { c.MyCalendar.Tickets = 2; c.MyCalendar.ChargedTickets = 3; c.Clerk.Favor.Exp = 2000; });
            Assert.True(SoundManager.Instance.IsPlayBGM(BGM.BGM_01));
            // Reset deletes Save.bin and stops the World BGM. Tickets drop to 0, while
            // ChargedTickets and clerk favour are kept. The title no longer asks for the terms.
            h.Run("click ResetButton", "click Yes");
            Assert.Equal("Title+MainUI", h.Scene);
            Assert.False(File.Exists(h.Path("Save.bin")));
            Assert.False(SoundManager.Instance.IsPlayBGM(BGM.BGM_01));
            Assert.Equal((0, 3), (Harness.Company.MyCalendar.Tickets, Harness.Company.MyCalendar.ChargedTickets));
            Assert.Equal(2000, Harness.Company.Clerk.Favor.Exp);
            Assert.DoesNotContain("TermOfServiceToggle", h.Show());
            h.NoExceptions();
        }

        [Fact]
        public void ClearScreenShowsScoresAwardsAndNextGameCarriesTickets()
        {
            // GameEndStatus 1 opens GameEnd on continue. Both quizzes are at 50, and there are 12
            // tickets, 4 charged tickets and clerk favour 900.
            using var h = Continue(Harness.BaseCompany(), c =>
            {
                c.GameEndStatus = 1;
                c.Charisma.Exp += 256;
                c.Npcs.Values.First().Charisma.Exp += 40;
                c.Npcs.Values.Last().Charisma.Exp += 520;
                c.MyCalendar.Tickets = 12;
                c.MyCalendar.ChargedTickets = 4;
                c.QuizJava = 50;
                c.QuizInfra = 50;
                c.Clerk.Favor.Exp = 900;
            });
            Assert.Equal("GameEnd+MainUI", h.Scene);
            // year 1: 310000; the president's level up: 10000; staff growth 10 + 202; the awards' own figures not added
            Assert.Contains("AllPointText: 320212 Point\nClearYMText: 0年\nMemberNumText: 4人\nMoneyText: 200万円\n[LeaderBoardButton]\n"
                + "PointText: 310000 Point\nPointText: 10000 Point\nPointText: 212 Point\nPointText: 202 Point\nPointText: 202 Point\n"
                + "NpcNameText: MVP社長賞 Ｄ島\nNpcNameText: 優秀社員賞 Ｄ島", h.Show());

            // Waiting lets the end screen start its crowd BGM and voice SE.
            h.Run("wait 3");
            Assert.True(SoundManager.Instance.IsPlayBGM(BGM.Audience_BGM_Large));
            Assert.True(SoundManager.Instance.IsPlaySE(SE.Voice302));
            // NextGame deletes the save and stops both sounds; tickets go 12 → 10 while the
            // charged ones and clerk favour stay.
            h.Run("click NextGame");
            Assert.Equal("Title+MainUI", h.Scene);
            Assert.False(File.Exists(h.Path("Save.bin")));
            Assert.False(SoundManager.Instance.IsPlayBGM(BGM.Audience_BGM_Large));
            Assert.False(SoundManager.Instance.IsPlaySE(SE.Voice302));
            Assert.Equal((10, 4), (Harness.Company.MyCalendar.Tickets, Harness.Company.MyCalendar.ChargedTickets));
            Assert.Equal(900, Harness.Company.Clerk.Favor.Exp);
            h.NoExceptions();
        }

        [Fact]
        public void ShareCapturesTheEndScreenAndPostsIt()
        {
            // GameEndStatus 3 shows the zero-staff reason.
            using var h = Continue(Harness.BaseCompany(), c => c.GameEndStatus = 3);
            Assert.Contains("ConditionText: 社員数ゼロ", h.Show());
            // Sharing writes the capture into the data folder and prints the post text with the
            // image path.
            var post = h.Run("click ShareButton");
            var png = h.Path("shere.png");
            Assert.Contains("Post to Twitter: 終わった...\n社員数ゼロ\n#", post);
            Assert.Contains("image: " + h.DataDir + "/shere.png", post);
            // 137 followed by "PNG" is the standard PNG file signature.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(png).Take(4));
            // After the capture the active RenderTexture is null again and the barrier no longer
            // catches taps.
            Assert.Null(RenderTexture.active);
            Assert.False(UnityEngine.Object.FindObjectOfType<Scenes.Options.GameEnd>().TwitterBarrier.raycastTarget);
            h.NoExceptions();
        }

        // ---- the rules they rest on ----

        [Fact]
        public void ApplicantListSkipsLowFavorAndShowsRequirementsInIsbnMode()
        {
            // In IsbnMode the list shows next-level requirements beside the values.
            NpcData shown = null;
            using var h = Continue(Harness.BaseCompany(), c =>
            {
                c.IsbnMode = true;
                shown = Applicant(c, "高好意");
                Applicant(c, "低好意", 4);
                Applicant(c, "退職者").Roll = GameCore.Define.RollType.Member;
            });
            // Of the three applicants, only the one at favour 6 is listed; the one at favour 4 and
            // the one with Roll Member are left out.
            h.Run("click ActionMenu", "click ApplicantButton");
            var list = h.Show();
            Assert.Single(list.Split('\n'), l => l.StartsWith("[Interview]"));
            Assert.Contains($"CharismaLabel: {shown.Money}-6-", list);
            Assert.Contains($"CharismaText: {shown.Favor.NextLvReq}", list);
            Assert.Contains($"SalesText: {shown.Sales.NextLvReq}", list);
        }

        [Fact]
        public void ApplicantIntroducedByAMemberTalksThroughApplicant01()
        {
            // An applicant in a staff member's relations comes as a referral, and that staff
            // member introduces them.
            NpcData introducer = null;
            using var h = Continue(Harness.BaseCompany(), c =>
            {
                var a = Applicant(c, "紹介者");
                introducer = c.Npcs.Values.First();
                introducer.AddRelationalID(a.ID);
            });
            var talk = h.Run("click ActionMenu", "click ApplicantButton", "click Interview");
            Assert.Contains("入社希望者（社員紹介）が面接に来た。", talk);
            Assert.Contains($"{introducer.Name}: 社長、知り合いの紹介者さんを紹介します。", talk);
        }

        [Fact]
        public void SaveButtonIsOffWithoutTicketsAndAMismatchedSlotFileIsDeleted()
        {
            // A new game has no tickets, so the save button is absent.
            using var h = OptionsFromWorld();
            Assert.DoesNotContain("[SaveDialogButton]", h.Show());
            // Each slot file stores a SlotNo that does not match its file's number.
            Harness.Company.SlotNo = 1;
            XNodeSelalizer.WriteTo(Harness.Company, new FileInfo(h.Path("Slot2.bin")));
            Harness.Company.SlotNo = 0;
            XNodeSelalizer.WriteTo(Harness.Company, new FileInfo(h.Path("Slot3.bin")));
            Harness.Company.SlotNo = 3;
            // Opening Load deletes both mismatched files and offers no load slot.
            h.Run("click LoadButton");
            Assert.False(File.Exists(h.Path("Slot2.bin")));
            Assert.DoesNotContain("[LoadSlot", h.Show());
            Assert.False(File.Exists(h.Path("Slot3.bin")));
        }

        [Fact]
        public void OptionsLeftUntouchedSavesNoVolumes()
        {
            using var h = OptionsFromWorld();
            // Sliding the SE meter to 1 still saves nothing, and neither does the untouched BGM
            // meter.
            h.Run("slide SEMeter 1", "click WorldButton");
            Assert.False(PlayerPrefs.HasKey("BGMVolume"));
            Assert.False(PlayerPrefs.HasKey("SEVolume"));
        }

        [Fact]
        public void OverScreenShowsItsReasonAndPlaysItsSounds()
        {
            // GameEndStatus 4 shows the ten-year reason without the clear-years line; after the
            // wait, an SE clip plays but not the crowd BGM.
            using var h = Continue(Harness.BaseCompany(), c => c.GameEndStatus = 4);
            var screen = h.Show();
            Assert.Contains("ConditionText: 目標未達１０年経過", screen);
            Assert.DoesNotContain("ClearYMText", screen);
            h.Run("wait 4");
            var played = SoundManager.Instance.GetComponents<AudioSource>().Select(s => s.clip?.name).ToList();
            Assert.Contains("SE_1_10", played);
            Assert.DoesNotContain("Audience_BGM_Large", played);
        }

        [Fact]
        public void NextGameCarriesNoFreeTicketsUnlessBothQuizzesAreDone()
        {
            // One quiz is one short of 50, so NextGame leaves Tickets at 0.
            using var h = Continue(Harness.BaseCompany(), c => { c.GameEndStatus = 4; c.MyCalendar.Tickets = 5; c.QuizJava = 50; c.QuizInfra = 49; });
            h.Run("click NextGame");
            Assert.Equal("Title+MainUI", h.Scene);
            Assert.Equal(0, Harness.Company.MyCalendar.Tickets);
        }

        [Fact]
        public void AClearAfterTheTitlesSignInSendsBothScoresToTheLeaderboard()
        {
            using var h = new Harness();
            // Builds a hundred-staff company with six directors and money 100000 and saves it
            // before the title starts.
            var c = Play.Base();
            for (int i = c.Npcs.Count; i < 100; i++) Play.Staff(c, "s" + i, roll: i < 6 ? GameCore.Define.RollType.Director : GameCore.Define.RollType.Member);
            Play.Date(c, 1, 12, 4, 1);
            c.Money = 100000;
            c.save();
            // The title shows the leaderboard button and no sign-in message.
            var title = h.Start().Show();
            Assert.DoesNotContain("NoAuthMessageText", title);
            Assert.Contains("[LeaderBoardButton]", title);

            // Resting from World and choosing 1 ends the game.
            h.Run("click ButtonImage", "click ActionMenu", "click RestWorkButton", "choose 1");
            Assert.Equal("GameEnd+MainUI", h.Scene);
            // Substring(14) skips "AllPointText: " to read the total points.
            var all = h.Show().Split('\n').First(l => l.StartsWith("AllPointText: ")).Substring(14).Replace(" Point", "").Trim();
            // The leaderboard receives both the total points and the staff count of 100.
            var board = h.Run("click LeaderBoardButton");
            Assert.Contains("YOUR_VICTORY_POINT_LEADERBOARD_ID: " + all, board);
            Assert.Contains("YOUR_MEMBER_COUNT_LEADERBOARD_ID: 100", board);
        }
    }
}
