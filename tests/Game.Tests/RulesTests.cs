/*
 * Drives the game's rules through a Harness: each test builds a company with Play.Base and
 * Play.Staff, sets the calendar with Play.Date, then either plays a script in the talk scene or
 * calls Company.EventExit with an exit string. EventParser's static members carry the context
 * (script, staff member, third party, applicant) into both paths, so each test sets them just
 * before the call that reads them. The assertions then read the company, its staff, the calendar,
 * the event queue and, for the week end, the Save.bin at the harness path.
 */
using System;
using System.IO;
using System.Linq;
using Builds.Event.Script;
using GameCore.Data;
using GameCore.Define;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules under the talks and the calendar: the script engine, the exit outcomes, the week
    /// end, the month end and the checkpoint.</summary>
    public class RulesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each case gets its own
        /// harness, and Dispose tears it down afterwards.
        /// </summary>
        readonly Harness h = new Harness();

        public void Dispose() => h.Dispose();

        /// <summary>The talk scene playing that script with that staff member, opened from the World.</summary>
        string Talk(string script, NpcData npc)
        {
            // The World is started before the talk scene is loaded, matching how the game opens a
            // talk, and the script tests expect to land back on World+MainUI after an exit.
            h.Start("World");
            (EventParser.EventDefined, EventParser.Npc, EventParser.ThirdPartyName, EventParser.Applicant) = (new TextAsset(script), npc, "", null);
            SceneManager.LoadScene("talk");
            // The text Run returns for a zero wait is what the tests compare: the dialogue printed
            // up to the first pending choice or exit.
            return h.Run("wait 0");
        }

        /// <summary>
        /// Runs an exit string straight through Company.EventExit and returns the scene name it
        /// yields ("World", "talk", "GameEnd" or empty in these tests).
        /// </summary>
        static string Exit(Company c, string ret, NpcData npc = null)
        {
            // Exits that act on a staff member take it from EventParser.Npc, so it is always
            // overwritten here, and the null default leaves calendar exits with no subject.
            EventParser.Npc = npc;
            return c.EventExit(ret);
        }


        [Fact]
        public void ScriptSetsVariablesTestsConditionsJumpsAndExits()
        {
            var c = Play.Base();
            var a = c.Npcs.Values.First();
            // The expected text shows left-to-right evaluation: 2+3 then *4 gives F.a = 20, and
            // 20/3-1 prints as 5. B.t is 20>=20, so true. Of the comparisons, only ==, <=, >19 and
            // the plain ${B.t} line print. goto skips "npc:skipped". The undefined ${F.zz} stays
            // literal, and ${Name} expands to the company's name.
            var said = Talk(string.Join("\n", "set:F.a=2+3*4", "set:F.b=${F.a}/3-1", "set:S.s=hi", "set:B.t=${F.a}>=20", "name:${S.s} ${npc.Name}",
                "npc:${F.a} ${F.b} ${S.s} ${Name} ${F.zz}", "ceo:c", "stt:s", "if:${B.t}:npc:t", "if:!${B.t}:npc:not t", "if:${F.a}==20:npc:==", "if:${F.a}!=20:npc:!=",
                "if:${F.a}>=21:npc:>=", "if:${F.a}<=20:npc:<=", "if:${F.a}>19:npc:>", "if:${F.a}<20:npc:<", "goto:on", "npc:skipped", "Label:on",
                "select:A>a", "select:B", "selectwait:", "Label:a", "npc:A", "Label:B", "npc:B", "exit:JavaCorrect"), a);
            // The name: line set the speaker to "hi <staff name>", so every npc: line is prefixed
            // with that.
            var n = "hi " + a.Name + ": ";
            // ceo: lines are spoken by the company's name, stt: lines have an empty speaker, and
            // select options are listed as "  1. A" and "  2. B". Carriage returns are stripped so
            // the check does not depend on the line-ending style.
            Assert.Equal($"{n}20 5 hi {c.Name} ${{F.zz}}\n{c.Name}: c\n: s\n{n}t\n{n}==\n{n}<=\n{n}>\n  1. A\n  2. B\n", said.Replace("\r", ""));
            // Option 2 has no ">" target, and the expected output shows that it runs from the
            // label of the same name, B, printing only "B".
            Assert.Equal($"{n}B\n", h.Run("choose 2").Replace("\r", ""));
            // exit:JavaCorrect closes the talk back to the World and raises the company's QuizJava
            // count from 0 to 1.
            Assert.Equal(("World+MainUI", 1), (h.Scene, c.QuizJava));
        }

        [Theory]
        [InlineData("所持金>CEO+5", "co$")]
        [InlineData("経験値>CEO統率力=300", "coL")]
        [InlineData("所持金>NPC-3", "boss$")]
        [InlineData("経験値>NPC技術力-10", "bossT")]
        [InlineData("経験値>DIR技術力+10", "subT sub2T")]
        [InlineData("経験値>TRE技術力+10", "subT sub2T deepT")]
        public void ActionsChangeThePresidentTheStaffMemberOrTheTreeBelow(string action, string changed)
        {
            var c = Play.Base();
            // Builds a small tree: a Manager boss with a Leader sub and a plain sub2 under it, and
            // deep under sub. This lets the targets be told apart: CEO hits the company, NPC hits
            // the talked boss, DIR hits only boss's direct members, and TRE also reaches deep.
            var boss = Play.Staff(c, "boss", roll: RollType.Manager);
            var sub = Play.Staff(c, "sub", boss: boss, roll: RollType.Leader);
            var sub2 = Play.Staff(c, "sub2", boss: boss);
            var deep = Play.Staff(c, "deep", boss: sub);
            // One space-separated snapshot of the seven watched values. Its positions match the
            // names array, so a column that differs between before and after names what the action
            // changed.
            string State() => string.Join(" ", c.Money, c.Leadership.Exp, boss.Money, boss.Technology.Exp, sub.Technology.Exp, sub2.Technology.Exp, deep.Technology.Exp);
            var before = State().Split(' ');
            // The action line runs when the talk is played, and the trailing select keeps the talk
            // open so the values are read before any exit.
            Talk($"action:{action}\nselect:ok\nselectwait:", boss);
            var after = State().Split(' ');
            var names = new[] { "co$", "coL", "boss$", "bossT", "subT", "sub2T", "deepT" };
            Assert.Equal(changed, string.Join(" ", names.Where((_, i) => before[i] != after[i])));
        }

        [Theory]
        [InlineData("単価+5", "Price", 35, StatusType.Work)]
        [InlineData("単価-5", "Price", 25, StatusType.Work)]
        [InlineData("単価=80", "Price", 80, StatusType.Work)]
        [InlineData("終了", "Price", 0, StatusType.Sales)]
        [InlineData("給与=20", "Salary", 20, StatusType.Educate)]
        [InlineData("給与+5", "Salary", 20, StatusType.Educate)]
        [InlineData("給与-5", "Salary", 10, StatusType.Educate)]
        [InlineData("賞与=7", "Bonus", 7, StatusType.Educate)]
        [InlineData("賞与-2", "Bonus", 2, StatusType.Educate)]
        public void ExitsSetPriceSalaryAndBonus(string ret, string field, int value, StatusType status)
        {
            var c = Play.Base();
            // Each case starts from Price 30, Salary 15 and Bonus 4. For example, the price +5
            // case expects 35 and Work status, the salary -5 case expects 10 and Educate, and the
            // end case zeroes the price and moves the member to Sales.
            var n = Play.Staff(c, "n");
            (n.Price, n.Salary, n.Bonus) = (30, 15, 4);
            Exit(c, ret, n);
            // The field is read by reflection so one theory covers the three fields, and
            // Convert.ToInt32 lets float-typed fields such as Salary compare with the int column.
            Assert.Equal((value, status), (Convert.ToInt32(typeof(NpcData).GetField(field).GetValue(n)), n.Status));
            // Only the price exits are expected to set the PassDate; salary, bonus and end exits
            // leave it unset.
            Assert.Equal(ret.StartsWith("単価"), n.PassDate.IsSet());
        }

        [Theory]
        [InlineData("採用", 10, 0)]
        [InlineData("採用,20,5", 20, 5)]
        public void HireMovesTheApplicantToTheStaffWithItsPay(string ret, int salary, int bonus)
        {
            var c = Play.Base();
            // The applicant exists only in FreeNpcs, and the hire exit finds it through
            // EventParser.Applicant rather than through the staff member.
            var a = new NpcData { Name = "app", Roll = RollType.Applicant };
            c.FreeNpcs.Add(a.ID, a);
            float lead = c.Leadership.Exp;
            EventParser.Applicant = a;
            Exit(c, ret);
            // A bare hire gives salary 10 and bonus 0, while the comma form takes salary and bonus
            // from the exit string (20 and 5). Either way the company's leadership experience
            // rises by 5.
            Assert.Equal((RollType.Member, StatusType.Educate, (float)salary, (float)bonus, lead + 5), (a.Roll, a.Status, a.Salary, a.Bonus, c.Leadership.Exp));
            Assert.True(c.Npcs.ContainsKey(a.ID) && !c.FreeNpcs.ContainsKey(a.ID) && a.HireDate.IsSet());
            Assert.NotNull(c.GetHierarchyByNpc(a));
        }

        [Fact]
        public void DismissedOfficerLeavesItsMembersWithoutASuperior()
        {
            var c = Play.Base();
            var boss = Play.Staff(c, "boss", roll: RollType.Leader);
            var sub = Play.Staff(c, "sub", boss: boss);
            boss.Salary = 30;
            // The text after the comma becomes the RetireReason.
            Exit(c, "解雇,業績不振", boss);
            // Dismissal turns the boss into a Retiree with salary 0, and the member under it is
            // left with an empty ParrentID instead of being moved to another superior.
            Assert.Equal((RollType.Retiree, "業績不振", 0f, Guid.Empty), (boss.Roll, boss.RetireReason, boss.Salary, sub.ParrentID));
            Assert.True(c.FreeNpcs.ContainsKey(boss.ID) && !c.Npcs.ContainsKey(boss.ID));
            Assert.Null(c.GetHierarchyByNpc(boss));
        }

        [Theory]
        [InlineData("skip:休出=1", 1, 0, 2)]
        [InlineData("skip:休出=2", 2, 0, 1)]
        [InlineData("skip:休出=3", 3, 1, 2)]
        [InlineData("skip", 0, 1, 2)]
        public void HolidayWorkSpendsTicketsThenChargedOnesButMaintenanceNone(string ret, int rest, int tickets, int charged)
        {
            var c = Play.Base();
            (c.MyCalendar.Tickets, c.MyCalendar.ChargedTickets) = (1, 2);
            // Every variant returns to the World and moves the calendar to day 1.
            Assert.Equal("World", Exit(c, ret));
            Assert.Equal((rest, tickets, charged, 1), (c.MyCalendar.RestWork, c.MyCalendar.Tickets, c.MyCalendar.ChargedTickets, c.MyCalendar.DayOfWeek));
        }

        [Theory]
        [InlineData(1, 1, 1, 0, 0, "1/1/1/2")]
        [InlineData(1, 1, 5, 0, 5, "1/1/2/1")]
        [InlineData(1, 1, 5, 1, 1, "1/1/1/6")]
        [InlineData(1, 1, 6, 1, 5, "1/1/2/1")]
        [InlineData(1, 4, 5, 0, 7, "1/2/1/1")]
        [InlineData(7, 4, 5, 0, 15, "1/8/1/1")]
        [InlineData(12, 4, 5, 2, 1, "1/12/4/6")]
        [InlineData(12, 4, 7, 2, 63, "2/1/1/1")]
        public void NextDayReportsWeekMonthBonusAndYearEnds(int month, int week, int day, int rest, int bits, string date)
        {
            var c = Play.Base();
            // Day 5 ends the week only when rest is 0; each rest day extends the week, so day 5
            // with rest 1 goes to day 6 and day 6 with rest 1 rolls over. The returned value is 5
            // at a week end, 7 at a month end, 15 at the end of month 7, and 63 at the end of
            // month 12, which also starts year 2.
            Play.Date(c, 1, month, week, day, rest);
            var cal = c.MyCalendar;
            Assert.Equal(bits, cal.nextDay());
            Assert.Equal(date, $"{cal.YearNum}/{cal.Month}/{cal.WeekOfMonth}/{cal.DayOfWeek}");
        }

        [Theory]
        [InlineData(7, 0, 1, 2)]
        [InlineData(11, 0, 1, 1)]
        [InlineData(11, 0, 2, 2)]
        [InlineData(7, 6, 1, 3)]
        public void TalksPassDaysFasterWithMoreChiefsThanLeadershipCovers(int leadership, int added, int talks, int day)
        {
            var c = Play.Base();
            // With leadership 11 one talk leaves the day at 1 and a second talk moves it to 2,
            // while leadership 7 moves it after one talk. Adding six more staff at leadership 7
            // makes a single talk jump two days, to day 3.
            c.Leadership.Exp = leadership * 256;
            for (int i = 0; i < added; i++) Play.Staff(c, "s" + i);
            for (int i = 0; i < talks; i++) Exit(c, "World");
            Assert.Equal(day, c.MyCalendar.DayOfWeek);
        }

        [Fact]
        public void WeekEndChargesLivingTrainsStaffRaisesTroublesOfficersHelpAndApplicantsDrift()
        {
            var c = Play.Base();
            // The base staff are removed so only the members built below take part in the week
            // end.
            c.Npcs.Clear();
            // Week 2, day 5 is a week end with no rest, so the exit runs the weekly rules and
            // writes the checkpoint.
            Play.Date(c, 1, 1, 2, 5);
            var sad = Play.Staff(c, "sad");
            sad.Favor.Exp = 3 * 256;
            var poor = Play.Staff(c, "poor", StatusType.Sales);
            poor.Technology.Exp = 3 * 256;
            poor.Money = -500;
            var boss = Play.Staff(c, "boss", roll: RollType.Leader);
            (boss.Leadership.Exp, boss.Money, boss.Salary) = (12 * 256, 50, 30);
            var broke = Play.Staff(c, "broke", boss: boss);
            broke.Money = -500;
            var gone = new NpcData { Name = "gone", Roll = RollType.Applicant };
            // The applicant has an event queued for it, and the recruit site flag is set. The test
            // expects the week end to remove the applicant, its queued event and the flag
            // together.
            gone.Favor.Exp = 1290;
            c.FreeNpcs.Add(gone.ID, gone);
            c.EventQueItems.Add(new EventQueItem { EventName = "Applicant01", ApplicantGuid = gone.ID });
            c.MyRecruit.OtherSite = true;
            c.Money = -60;
            float tech = sad.Technology.Exp, sales = poor.Sales.Exp;

            // The expected results: low favor gives the sad member a resignation trouble, a
            // negative balance gives poor a money trouble, and the Leader gets an advice trouble.
            // Balances of -500 end at -50 for the Sales member and -40 for broke. A member in the
            // default status gains 100 technology and the Sales member gains 200 sales.
            Exit(c, "toWEnd");
            Assert.Equal(("退社願い01", "金欠社員", "Advice01", ""), (sad.Trouble, poor.Trouble, boss.Trouble, broke.Trouble));
            Assert.Equal((-50f, -40f, tech + 100, sales + 200), (poor.Money, broke.Money, sad.Technology.Exp, poor.Sales.Exp));
            // The Leader's own money is expected to drop below 40 from its starting 50 while its
            // member carries a negative balance.
            Assert.True(boss.Money < 40);
            Assert.False(c.FreeNpcs.ContainsKey(gone.ID) || c.MyRecruit.OtherSite || c.EventQueItems.Any(e => e.ApplicantGuid == gone.ID));
            // The checkpoint read back from disk already holds week 3, so it is saved after the
            // calendar advances.
            Assert.Equal(3, XNodeSelalizer.ReadFrom<Company>(new FileInfo(h.Path("Save.bin"))).MyCalendar.WeekOfMonth);
        }

        [Fact]
        public void WeekEndBringsOrdersToSellersAndEndsLongContractsInTheirWeek()
        {
            var c = Play.Base();
            c.Npcs.Clear();
            Play.Date(c, 3, 1, 1, 5);
            var seller = Play.Staff(c, "seller", StatusType.Sales);
            (seller.Technology.Exp, seller.Sales.Exp) = (5 * 256, 15 * 256);
            var worker = Play.Staff(c, "worker", StatusType.Work);
            (worker.Price, worker.Salary) = (50, 30);
            // The calendar is moved back to month 1 only long enough to stamp the worker's
            // PassDate, then restored to the week end of month 3, so the contract counts as
            // started two months earlier.
            Play.Date(c, 1, 1, 2, 1);
            worker.PassDate.CopyFromAnother(c.MyCalendar);
            Play.Date(c, 3, 1, 1, 5);
            // The week end opens a talk right away, sending the seller to a customer with one of
            // the six level-5 order scripts; the assertions only check that the script is one of
            // those.
            Assert.Equal("talk", Exit(c, "toWEnd"));
            Assert.Equal((seller, "営業先顧客"), (EventParser.Npc, EventParser.ThirdPartyName));
            Assert.Contains(Enumerable.Range(1, 6).Select(k => (Resources.Load($"OrderLv05-0{k}") as TextAsset)?.text), t => t == EventParser.EventDefined.text);
            // The long contract is expected to queue WorkEnd01 for the worker at the head of the
            // queue.
            Assert.Equal(("WorkEnd01", worker.ID), (c.EventQueItems[0].EventName, c.EventQueItems[0].NpcGuid));
        }

        [Fact]
        public void MonthEndReferralsAndOfficersRaisingTheirMembers()
        {
            var c = Play.Base();
            Play.Date(c, 1, 1, 4, 5);
            // With referral enabled, a month end lets the Leader bring an applicant, which is
            // stored in FreeNpcs and linked through the boss's RelationalID.
            c.MyRecruit.MemberExtend = true;
            var boss = Play.Staff(c, "boss", roll: RollType.Leader);
            (boss.Sales.Exp, boss.Leadership.Exp, boss.Technology.Exp, boss.Favor.Exp) = (15 * 256, 15 * 256, 15 * 256, 9 * 256);
            var member = Play.Staff(c, "member", boss: boss);
            float tech = member.Technology.Exp, favor = member.Favor.Exp;
            Exit(c, "toWEnd");
            // The member gains the usual 100 from the week plus 81 from its Leader at the month
            // end.
            Assert.Equal(tech + 100 + 81, member.Technology.Exp);
            Assert.True(member.Favor.Exp > favor);
            var recruit = c.FreeNpcs[Assert.Single(boss.RelationalID)];
            Assert.Equal(("社員紹介制度", RollType.Applicant), (recruit.HireReason, recruit.Roll));
        }

        [Fact]
        public void MonthEndBooksSalesPaysSalariesAndBonusesAndRaisesCreditWithTheScale()
        {
            var c = Play.Base();
            Play.Date(c, 1, 7, 4, 5);
            // Staff is snapshotted before six more members are added, so indexes 0 and 1 stay the
            // two original workers billed at 300 each.
            var staff = c.Npcs.Values.ToArray();
            foreach (var n in staff.Take(2))
            {
                (n.Status, n.Price, n.Salary, n.Bonus) = (StatusType.Work, 300, 20, 10);
                n.PassDate.CopyFromAnother(c.MyCalendar);
            }
            staff[0].Bonus = 0;
            for (int i = 0; i < 6; i++) Play.Staff(c, "s" + i);
            float pocket = staff[1].Money;
            Exit(c, "toWEnd");
            Assert.Equal((2, 1, 3), (c.OfficialSalesAmount, c.OfficialMemberScale, c.Credit));
            // 600 is the two prices of 300 booked at the month end; the other terms are the
            // expected start balance, salaries and bonus for this company.
            Assert.Equal(200 + 600 - 70 - 10, c.Money);
            // The worker whose bonus was set to 0 in a bonus month gets a salary-complaint
            // trouble, while the other worker's own money grows by at least its pay.
            Assert.Equal(("給与不満03", true), (staff[0].Trouble, staff[1].Money >= pocket + 20 + 10 - 10));
        }

        [Fact]
        public void UnpaidSalariesWaitForMoneyAndADeficitBuildsCharismaThenRecoveryCredit()
        {
            var c = Play.Base();
            Play.Date(c, 1, 1, 4, 5);
            c.Money = -100;
            float charisma = c.Charisma.Exp;
            // With the balance below zero the month end pays nobody: the money stays at -100,
            // every member is flagged unpaid, and charisma rises by 3.
            Exit(c, "toWEnd");
            Assert.True(c.IsPayLate && c.Npcs.Values.All(n => n.UnPayed));
            Assert.Equal((-100f, charisma + 3), (c.Money, c.Charisma.Exp));
            c.Money = 100;
            // Once the balance is positive, any following exit settles the late pay, here 60,
            // leaving 40, and clears every flag.
            Exit(c, "World");
            Assert.False(c.IsPayLate || c.Npcs.Values.Any(n => n.UnPayed));
            Assert.Equal(40, c.Money);

            Play.Date(c, 1, 2, 4, 5);
            c.Money = -10;
            // All staff now bill 30 with no salary and no characteristics, so the month's result
            // and the +1 credit follow from the sales alone.
            foreach (var n in c.Npcs.Values) (n.Status, n.Price, n.Salary, n.Characteristic) = (StatusType.Work, 30, 0, new string[0]);
            Exit(c, "toWEnd");
            Assert.Equal((105f, 1), (c.Money, c.Credit));
        }

        [Theory]
        [InlineData(100, 2, 100, 1, 1)]
        [InlineData(100, 1, 100, 1, 0)]
        [InlineData(100, 2, -1, 1, 0)]
        [InlineData(4, 0, 100, 10, 4)]
        [InlineData(0, 0, 100, 1, 3)]
        public void YearEndClearsWithAHundredStaffTwoDirectorsAndNoDebtEndsInYearElevenOrWithNoTeam(int staff, int directors, int money, int year, int status)
        {
            var c = Play.Base();
            c.Npcs.Clear();
            // The first `directors` members are created as Directors and the rest as Members, all
            // as direct staff.
            for (int i = 0; i < staff; i++) Play.Staff(c, "s" + i, roll: i < directors ? RollType.Director : RollType.Member);
            Play.Date(c, year, 12, 4, 5);
            c.Money = money;
            c.EventQueItems.Clear();
            var next = Exit(c, "toWEnd");
            // A non-zero status always goes with a GameEnd exit. The expected statuses: 1 for a
            // full clear, 0 if a director is missing or money is negative, 4 at the end of year
            // 10, and 3 with no staff at all.
            Assert.Equal((status, status > 0), (c.GameEndStatus, next == "GameEnd"));
        }

        [Fact]
        public void EightTroubledStaffForAMonthEndTheGame()
        {
            var c = Play.Base();
            // Eight troubled staff start the countdown on the next exit; a month later, on day 2,
            // the game ends with status 2.
            for (int i = 0; i < 8; i++) Play.Staff(c, "t" + i).Trouble = "退社願い01";
            Exit(c, "World");
            Assert.True(c.ManyTroubledStart.IsSet());
            Play.Date(c, 1, 2, 1, 2);
            Assert.Equal(("GameEnd", 2), (Exit(c, "World"), c.GameEndStatus));
            // The status is reset so the following check is not masked. Removing one trouble
            // leaves seven, which clears ManyTroubledStart on the next exit.
            c.GameEndStatus = 0;
            c.Npcs.Values.First(n => n.Trouble != "").Trouble = "";
            Play.Date(c, 1, 2, 1, 1);
            Exit(c, "World");
            Assert.False(c.ManyTroubledStart.IsSet());
        }

        [Fact]
        public void WeekEndTrimsTheQueueToItsTermAndPlaysTheNext()
        {
            var c = Play.Base();
            // Ten identical queued chats for one member are expected to be cut down to three, and
            // the first of those plays at once with queue playback marked as running.
            for (int i = 0; i < 10; i++) c.EventQueItems.Add(new EventQueItem { EventName = "ChatAll01", NpcGuid = c.Npcs.Keys.First() });
            Assert.Equal("talk", Exit(c, "World"));
            Assert.Equal(3, c.EventQueItems.Count);
            Assert.Equal(c.Npcs.Values.First(), EventParser.Npc);
            Assert.True(c.isQueueExecute);
        }

        [Theory]
        [InlineData("OrderLv05-01", StatusType.Educate, RollType.Member, false, true)]
        [InlineData("OrderLv05-01", StatusType.Work, RollType.Member, false, false)]
        [InlineData("WorkEnd01", StatusType.Educate, RollType.Member, false, false)]
        [InlineData("Officer01-01", StatusType.Work, RollType.Member, false, false)]
        [InlineData("Officer01-01", StatusType.Work, RollType.Leader, false, true)]
        [InlineData("ChatAll01", StatusType.Work, RollType.Member, true, false)]
        public void QueuedEventsNoLongerFittingAreDropped(string name, StatusType status, RollType roll, bool fired, bool played)
        {
            var c = Play.Base();
            var n = Play.Staff(c, "n", status, roll: roll);
            // Firing the member before queuing makes its chat stale, so the queue drops it instead
            // of playing it.
            if (fired) Exit(c, "解雇", n);
            c.EventQueItems.Clear();
            c.EventQueItems.Add(new EventQueItem { EventName = name, NpcGuid = n.ID });
            // A fitting event returns "talk" and an unfitting one returns an empty string, but the
            // queue ends empty in every case: the played item is taken off as it starts.
            Assert.Equal(played ? "talk" : "", c.EventQueExecute());
            Assert.Empty(c.EventQueItems);
        }
    }
}
