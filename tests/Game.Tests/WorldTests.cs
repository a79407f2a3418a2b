/*
 * Tests the World scene by driving a text harness with commands such as "walk", "choose", "click",
 * "tap" and "wait", then checking the shown text, live scene objects and company data. Play builds
 * the shared inputs. Base gives a stock company, NewGame plays from the title into the World, and
 * World starts the scene straight from a prepared company. Statics such as NPCFactory.EasyIndex,
 * the CompanyInit counters and Company.Instance are set before each start, so one test's state
 * does not leak into the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GameCore.Data;
using GameCore.Define;
using Scenes.Title;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>What the world and rules tests share: the base company, a new game up to the World, dates, staff.</summary>
    static class Play
    {
        /// <summary>
        /// EasyIndex is static, so it is reset to 0 here before the stock company is built;
        /// otherwise the name-tag parameter left by an earlier test would carry over.
        /// </summary>
        public static Company Base()
        {
            NPCFactory.EasyIndex = 0;
            return Harness.BaseCompany();
        }

        /// <summary>A new game from the title (terms, tap, set-up) to the World, the company changed first.</summary>
        public static Harness NewGame(Action<Company> change = null)
        {
            (CompanyInit.Tickets, CompanyInit.ChargedTickets, CompanyInit.ClerkFavorExp, NPCFactory.EasyIndex) = (0, 0, 0, 0);
            var h = new Harness().Start();
            h.Run(Harness.ToGameStart);
            // The change runs after the set-up screens and before MainExecute, so its edits are
            // already in place when the World scene is entered.
            change?.Invoke(Harness.Company);
            h.Run("click MainExecute");
            Assert.Equal("World+MainUI", h.Scene);
            return h;
        }

        /// <summary>
        /// Skips the title entirely by placing the company in the static Company.Instance and
        /// starting the harness directly in "World"; callers must build all state first.
        /// </summary>
        public static Harness World(Company c)
        {
            Company.Instance = c;
            return new Harness().Start("World");
        }

        /// <summary>
        /// Sets the calendar by parsing an XML element through ApplyNode; for example Date(c, 1, 5,
        /// 4, 1) gives year 1, month 5, week 4, day 1 and RestWork 0.
        /// </summary>
        public static void Date(Company c, int y, int m, int w, int d, int rest = 0) => c.MyCalendar.ApplyNode(XElement.Parse(
            $"<c><YearNum>{y}</YearNum><Month>{m}</Month><WeekOfMonth>{w}</WeekOfMonth><DayOfWeek>{d}</DayOfWeek><RestWork>{rest}</RestWork></c>"));

        /// <summary>A staff member with every level at 6.</summary>
        public static NpcData Staff(Company c, string name, StatusType status = StatusType.Educate, NpcData boss = null, RollType roll = RollType.Member)
        {
            var n = new NpcData { Name = name, Status = status, Roll = roll, ParrentID = boss?.ID ?? Guid.Empty };
            // Level 6 is set as 6 * 256 = 1536 exp, the same scale the hint tests use with 7 * 256
            // for level 7.
            n.Favor.Exp = n.Technology.Exp = n.Sales.Exp = n.Leadership.Exp = 6 * 256;
            c.Npcs.Add(n.ID, n);
            // The hierarchy is reparsed after every add so it includes the new member; a boss must
            // be created before its staff, because ParrentID copies the boss's ID.
            c.Hierarchy = HierarchyIndex.Parse(c.Npcs);
            return n;
        }

        /// <summary>
        /// Searches the live harness company by display name; First throws if nobody has that name.
        /// </summary>
        public static NpcData Npc(string name) => Harness.Company.Npcs.Values.First(n => n.Name == name);
    }

    /// <summary>The World: overview, header, walking, talks to staff and clerk, rest work and the menu.</summary>
    public class WorldTests
    {
        /// <summary>
        /// EasyIndex 0 shows favor. Each EasySwitch click then steps through leadership,
        /// technology, sales, money and back to favor, so five clicks come full circle.
        /// </summary>
        [Fact]
        public void WorldOverviewShowsPlanTargetLimitTicketsAndNameTagsThatEasySwitchCycles()
        {
            using var h = Play.NewGame(c => c.MyCalendar.Tickets = 3);
            var screen = h.Show();
            foreach (var line in new[] { "BudgetPlan: 収入0万円\n支出60万円", "ClearTarget: 事業部0/2\n社員数4/100", "TimeLimit: あと　10年", "TicketNum: 3枚",
                "ChargedTicketNum: 0枚", "EasyParam: 好意度", "NameView: Ｒ子", "NameView: Ａ田", "NameView: Ｄ島", "[EasySwitch]" })
                Assert.Contains(line, screen);
            // The name tag is matched through its target's NpcData, so it reads the same object
            // Play.Npc returns.
            var tag = Object.FindObjectsOfType<UIFollowTarget>().First(t => t.targetinfo.Npc.Name == "Ａ田");
            var a = Play.Npc("Ａ田");
            var names = new[] { "統率力", "技術力", "営業力", "所持金", "好意度" };
            var values = new[] { a.Leadership.Lv, a.Technology.Lv, a.Sales.Lv, (int)a.Money, a.Favor.Lv };
            Assert.Equal(values[4].ToString(), tag.ParamView.text);
            for (int i = 0; i < 5; i++)
            {
                Assert.Contains("EasyParam: " + names[i], h.Run("click EasySwitch", "show"));
                Assert.Equal(values[i].ToString(), tag.ParamView.text);
            }
            h.NoExceptions();
        }

        [Fact]
        public void HeaderShowsTheDayTheWeekendWithHolidayWorkTheCautionAndMoney()
        {
            using var h = Play.NewGame(c => c.MyCalendar.Tickets = 1);
            Assert.Contains("DaysAccumulatedText: 1年目1月第1週", h.Show());
            Assert.Contains("mon: 月 (#336699)\ntue: 火\nwed: 水 (green)", h.Run("walk Ａ田", "choose 3", "show")); // day 2: past days in the bar's colour
            // Both staff get a trouble, yet the caution reads 悩み1人, so only one of these two
            // trouble kinds is counted as a worry.
            Play.Npc("Ｂ山").Trouble = "金欠社員";
            Play.Npc("Ｃ川").Trouble = "Advice01";
            Harness.Company.Money = -12;
            // The short wait lets the header refresh before it is shown.
            var screen = h.Run("wait 0.1", "show");
            Assert.Contains("(CautionImage)\nCautionText: 悩み1人", screen);
            Assert.Contains("MoneyText: ￥-12万", screen);
            Harness.Company.IsPayLate = true;
            Assert.Contains("CautionText: 給与遅配", h.Run("wait 0.1", "show"));
            h.Run("click ActionMenu", "click RestWorkButton", "choose 1", "click ActionMenu", "click RestWorkButton", "choose 1");
            screen = h.Show();
            Assert.Contains("mon: 土\n", screen); // today in white
            Assert.DoesNotContain("tue:", screen);
            // RestWork is set directly to 2 here, and a tue slot holding 日 appears, so the number
            // of weekend slots follows RestWork.
            Harness.Company.MyCalendar.RestWork = 2;
            Assert.Contains("tue: 日", h.Run("wait 0.1", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void TapWalksThePlayerThereWithTheCameraBehindButNotWhileTheControlIsOn()
        {
            using var h = Play.NewGame();
            var player = GameObject.FindGameObjectWithTag("Player").transform;
            // The camera offset is captured before the walk, so the assertion can check that the
            // camera moved exactly as far as the player.
            var offset = Camera.main.transform.position - player.position;
            h.Run("tap 640 1060", "wait 3");
            Assert.Equal((new Vector3(5, 0, -9), offset), (player.position, Camera.main.transform.position - player.position));
            player.GetComponent<MoveToClickPoint>().IsControll.SetActive(true);
            // With IsControll active, the second tap must leave the player at the first tap's end
            // point.
            h.Run("tap 440 1060", "wait 3");
            Assert.Equal(new Vector3(5, 0, -9), player.position);
        }

        [Fact]
        public void TalkToStaffChatsThenPlaysThePendingTroubleOnce()
        {
            // The quiz counters 50 and 51 are the values the chat theory maps to ChatAll01, so the
            // first talk here is a plain chat rather than a quiz.
            using var h = Play.NewGame(c =>
            {
                c.Npcs.Values.First(n => n.Name == "Ｂ山").Trouble = "退社願い01";
                (c.QuizJava, c.QuizInfra) = (50, 51);
            });
            var a = Play.Npc("Ａ田");
            float tech = a.Technology.Exp;
            var talk = h.Run("walk Ａ田");
            Assert.Contains("Ａ田: 社長、お疲れ様です。", talk);
            Assert.Contains("2. 仕事のアドバイスをする", talk);
            Assert.Contains("Ａ田: はい、勉強します！", h.Run("choose 2"));
            // Choosing the advice option must add at least 20 technology exp and return to the
            // World.
            Assert.Equal(("World+MainUI", true), (h.Scene, a.Technology.Exp >= tech + 20));
            Assert.Contains("Ｂ山: 社長、お話があります。", h.Run("walk Ｂ山"));
            // The trouble is cleared as soon as its script starts, before any choice, so the next
            // talk falls back to the normal greeting.
            Assert.Equal("", Play.Npc("Ｂ山").Trouble);
            h.Run("choose 1");
            Assert.Contains("Ｂ山: 社長、お疲れ様です。", h.Run("walk Ｂ山"));
            h.NoExceptions();
        }

        [Theory]
        [InlineData(2, 7, "Quiz008")]
        [InlineData(2, 50, "ChatAll01")]
        [InlineData(3, 9, "Quiz510")]
        [InlineData(3, 51, "ChatAll01")]
        [InlineData(0, 0, "ChatAll01")]
        public void ChatPicksTheNextQuizOfTheRolledKindUntilAllAreDone(int roll, int done, string script)
        {
            var c = Play.Base();
            (c.QuizJava, c.QuizInfra) = (done, done);
            // The lambda reseeds for every candidate s. First keeps the first seed whose first
            // Range(0, 4) equals roll, and reseeding with it replays that sequence for
            // ChatAndQuiz. If no seed in 0..98 fits, First throws.
            UnityEngine.Random.InitState(Enumerable.Range(0, 99).First(s => { UnityEngine.Random.InitState(s); return UnityEngine.Random.Range(0, 4) == roll; }));
            // The data ties the next quiz to the done count: roll 2 with 7 done gives Quiz008,
            // roll 3 with 9 done gives Quiz510, and 50 or 51 done, or roll 0, give ChatAll01.
            Builds.Event.Script.EventParser.ChatAndQuiz(c.Npcs.Values.First());
            Assert.Equal(((TextAsset)Resources.Load(script)).text, Builds.Event.Script.EventParser.EventDefined.text);
        }

        [Fact]
        public void TalkToTheClerkAndThanksRaiseHerFavor()
        {
            // The clerk's line repeats the weekday and the two tickets set here; option 3 thanks
            // her and must raise her favor exp.
            using var h = Play.NewGame(c => c.MyCalendar.Tickets = 2);
            float favor = Harness.Company.Clerk.Favor.Exp;
            Assert.Contains("Ｒ子: 今日は今週の1日目、チケットは2枚お持ちです。", h.Run("walk clerk"));
            Assert.Contains("Ｒ子: どういたしまして！", h.Run("choose 3"));
            Assert.Equal(("World+MainUI", true), (h.Scene, Harness.Company.Clerk.Favor.Exp > favor));
            h.NoExceptions();
        }

        [Fact]
        public void RestWorkSpendsTicketsForHolidayWorkAndShowsTheMark()
        {
            using var h = Play.NewGame(c => (c.MyCalendar.Tickets, c.MyCalendar.ChargedTickets) = (1, 2));
            Assert.Contains("2. 土日とも出勤する（チケット2枚）", h.Run("click ActionMenu", "click RestWorkButton"));
            h.Run("choose 2");
            var cal = Harness.Company.MyCalendar;
            // Working both days costs two tickets. The result (2, 0, 1) shows the single plain
            // ticket is spent before one charged ticket.
            Assert.Equal((2, 0, 1), (cal.RestWork, cal.Tickets, cal.ChargedTickets));
            var marks = h.Show();
            Assert.Contains("(RestWorkMark)", marks);
            Assert.DoesNotContain("(MaintenanceMark)", marks);
            Assert.Contains("今週の休日出勤はもう承っています。", h.Run("click ActionMenu", "click RestWorkButton"));
            h.Run("choose 2");
            // After the refused second request, the saved company in Save.bin still holds one
            // charged ticket, so the refusal spent nothing.
            Assert.Equal(1, XNodeSelalizer.ReadFrom<Company>(new FileInfo(h.Path("Save.bin"))).MyCalendar.ChargedTickets);
            h.NoExceptions();
        }

        [Fact]
        public void MenuButtonsOpenOneSubMenuAtATimeAndCloseItAgain()
        {
            using var h = Play.NewGame();
            // Clicks one button and returns, space-joined, which of the two sub-menu buttons are
            // visible. The second ActionMenu click must hide RestWorkButton and yield "".
            string Open(string click)
            {
                var shown = h.Run(click, "show");
                return string.Join(" ", new[] { "OrgTreeButton", "RestWorkButton" }.Where(b => shown.Contains("[" + b + "]")));
            }
            Assert.Equal(("OrgTreeButton", "RestWorkButton", ""), (Open("click CompanyMenu"), Open("click ActionMenu"), Open("click ActionMenu")));
        }

        /// <summary>
        /// Head counts trace as boss plus plain-1, the troubled, and "under". (20, 0) gives 21
        /// people, seating 15 and phoning 5. (3, 6) gives 10 people, seating 9 and phoning none.
        /// "under" is in neither list in any case.
        /// </summary>
        [Theory]
        [InlineData(20, 0, 15, 5)]
        [InlineData(10, 10, 15, 5)]
        [InlineData(3, 6, 9, 0)]
        public void SeatsGoToTopStaffAndTroubledFirstAtMostFifteenTheRestToThePhone(int plain, int troubled, int seated, int phoned)
        {
            var c = Play.Base();
            c.Npcs.Clear();
            var boss = Play.Staff(c, "boss", roll: RollType.Leader);
            // The loop starts at 1 because the boss counts as one of the plain staff.
            for (int i = 1; i < plain; i++) Play.Staff(c, "p" + i);
            for (int i = 0; i < troubled; i++) Play.Staff(c, "t" + i, boss: boss).Trouble = "退社願い01";
            Play.Staff(c, "under", boss: boss);
            using var h = Play.World(c);
            var seats = Object.FindObjectsOfType<NPCInfo>().Select(i => i.Npc).ToList();
            // The troubled count must equal the seated troubled count, so every troubled member
            // gets a seat.
            Assert.Equal((seated, phoned, troubled), (seats.Count, c.NpcTels.Count, seats.Count(n => n.Trouble != "")));
            Assert.DoesNotContain(seats.Concat(c.NpcTels), n => n.Name == "under");
            // Seat positions must all differ, one seat per seated member.
            Assert.Equal(seats.Count, seats.Select(n => n.SeatPos).Distinct().Count());
        }

        [Theory]
        [InlineData("troubled 11", "悩み社員増えてますね")]
        [InlineData("troubled 12", "悩み放置しすぎです")]
        [InlineData("troubled 16", "手遅れかも")]
        [InlineData("money -100", "給与払えませーん")]
        [InlineData("money 20", "給与遅配近いです")]
        [InlineData("money 50", "今月は余裕がありません")]
        [InlineData("bonus 7", "賞与月です")]
        [InlineData("staff", "社長、お忙し過ぎでは？\n役職者を育てましょうよ")]
        [InlineData("applicant", "応募面接待ちのＺ山さん")]
        [InlineData("trainee 3", "業務に就いたのに研修")]
        [InlineData("nobonus 12", "業務に就いたのに\n賞与がゼロ")]
        [InlineData("expert", "技術力7以上は営業しよう")]
        [InlineData("underpaid", "業務に就いた社員は\n昇給")]
        [InlineData("none", "")]
        public void HintShowsTheFirstRuleThatHolds(string setUp, string hint)
        {
            var c = Play.Base();
            var kind = setUp.Split(' ');
            // TryParse leaves n at 0 when the last token is not a number, for example "staff" or
            // "expert".
            int.TryParse(kind.Last(), out int n);
            var first = c.Npcs.Values.First();
            switch (kind[0])
            {
                case "troubled":
                    // Copying the calendar starts the many-troubled period today. Money is raised
                    // to 5000 so the low-money hints seen with 20 and 50 do not apply.
                    c.ManyTroubledStart.CopyFromAnother(c.MyCalendar);
                    for (int i = 0; i < n; i++) Play.Staff(c, "t" + i).Trouble = "退社願い01";
                    Play.Staff(c, "adviser").Trouble = "Advice01";
                    c.Money = 5000;
                    break;
                case "money": c.Money = n; break;
                // Month 7 together with a nonzero bonus on the first staff member gives the
                // bonus-month hint.
                case "bonus": Play.Date(c, 1, n, 1, 1); first.Bonus = 200; break;
                case "staff": Play.Staff(c, "e"); break;
                case "applicant":
                    var a = new NpcData { Name = "Ｚ山", Roll = RollType.Applicant };
                    a.Favor.Exp = 1311;
                    c.FreeNpcs.Add(a.ID, a);
                    break;
                case "expert": first.Technology.Exp = 7 * 256; break;
                case "trainee": case "nobonus": case "underpaid":
                    // trainee 3 and nobonus 12 move the date to week 4 of that month; underpaid
                    // keeps the current date.
                    if (n > 0) Play.Date(c, 1, n, 4, 1);
                    (first.Status, first.Price, first.Salary, first.Bonus) = (StatusType.Work, 40, kind[0] == "trainee" ? 15 : 20, kind[0] == "underpaid" ? 5 : 0);
                    first.Technology.Exp = 7 * 256;
                    // PassDate is copied after any date change, so it holds the date just set.
                    first.PassDate.CopyFromAnother(c.MyCalendar);
                    break;
            }
            using var h = Play.World(c);
            var factory = Object.FindObjectOfType<NPCFactory>();
            Assert.StartsWith(hint, factory.Hint.text);
            // The hint title must be shown exactly when a hint text is expected.
            Assert.Equal(hint != "", factory.HintTitle.activeSelf);
        }

        [Fact]
        public void StaffShowTroubleColoursAndMoneyBelowZeroInPink()
        {
            var c = Play.Base();
            var staff = c.Npcs.Values.ToArray();
            (staff[0].Trouble, staff[1].Trouble, staff[2].Money) = ("金欠社員", "Advice02", -3);
            // With 0 showing favor and each click advancing one step, presetting 3 and clicking
            // once lands on money, which the pink check needs.
            NPCFactory.EasyIndex = 3;
            using var h = Play.World(c);
            h.Run("click EasySwitch");
            // The sprite turns orange (1, 0.5, 0) for 金欠社員 only; Advice02 and negative money leave
            // it white.
            Assert.Equal(new[] { new Color(1f, 0.5f, 0f, 1f), Color.white, Color.white },
                staff.Take(3).Select(n => Object.FindObjectsOfType<NPCInfo>().First(i => i.Npc == n).GetComponentInChildren<SpriteRenderer>().color));
            // The tag text turns pink (1, 0.5, 1) only for the member with money -3.
            Assert.Equal(new[] { Color.white, new Color(1f, 0.5f, 1f, 1f) },
                staff.Skip(1).Take(2).Select(n => Object.FindObjectsOfType<UIFollowTarget>().First(t => t.targetinfo.Npc == n).ParamView.color));
        }

        [Fact]
        public void StaffAndClerkWalkBetweenTheirSeatAndAPointNearby()
        {
            var c = Play.Base();
            using var h = Play.World(c);
            var walkers = Object.FindObjectsOfType<NavMeshAgent>().Where(a => !a.CompareTag("Player")).ToArray();
            // The clerk has no NPCInfo, so the null-conditional falls back to the clerk's seat.
            Vector3 Seat(NavMeshAgent a) => a.GetComponent<NPCInfo>()?.Npc.SeatPos ?? c.Clerk.SeatPos;
            var seen = walkers.ToDictionary(a => a, a => "");
            // Twenty samples, one second apart, because the wait runs after each pass.
            for (int i = 0; i < 20; i++, h.Run("wait 1"))
                foreach (var a in walkers)
                {
                    float d = Vector3.Distance(a.destination, Seat(a));
                    Assert.True(d < 20);
                    // An exact zero distance counts as heading to the seat ("S"); any other
                    // distance under 20 counts as a nearby point ("A").
                    seen[a] += d == 0 ? "S" : "A";
                }
            // Five agents are expected besides the player.
            Assert.Equal(5, walkers.Length);
            Assert.All(walkers, a => Assert.True(seen[a].Contains("S") && seen[a].Contains("A")));
            Assert.Equal("World+MainUI", h.Scene);
        }
    }
}
