/*
 * Drives the member screen through the console player and checks both the printed screen text and
 * the company data each command changes. Each test gets its game one of two ways: NewGame plays a
 * new game from the title to World and then opens the member screen, while Members reads Base.xml,
 * keeps only the staff its callback hires and starts the player directly on Member. The first
 * group of tests plays whole jobs: paging, display modes, role, superior, pay, search, detail and
 * dismissal. The second group pins the rules beneath them: the page window, favour-level limits on
 * roles, headcount caps on superiors and how favour and leadership experience move.
 * Company.Instance is shared static state, so each helper sets it up before the player reads it,
 * and every test disposes its Harness to reset the engine.
 */
using System;
using System.IO;
using System.Linq;
using GameCore.Data;
using GameCore.Define;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MemberTests
    {
        /// <summary>
        /// Printed by the pay popups whenever a typed or stepped value leaves its allowed range and
        /// is clamped back into it; the pay tests look for it in the output.
        /// </summary>
        const string OutOfRange = "ErrorMessage: 変更可能範囲を超えましたので、範囲内の値に変更しました";

        /// <summary>A new game from the title (with set-up commands), then ActionMenu, MemberButton.</summary>
        static Harness NewGame(Action<Company> before = null, params string[] setUp)
        {
            // Start runs the title, so ToGameStart must come first to get past the terms and into
            // GameStart.
            var h = new Harness().Start();
            h.Run(Harness.ToGameStart);
            // The set-up commands act on the game-start screen before MainExecute launches the
            // game; with no set-up, only MainExecute runs.
            h.Run(setUp.Append("click MainExecute").ToArray());
            Assert.Equal("World+MainUI", h.Scene);
            // Runs once the new company exists in World but before the member screen opens, so the
            // list is built from the changed data.
            before?.Invoke(Harness.Company);
            h.Run("click ActionMenu", "click MemberButton");
            Assert.Equal("Member+MainUI", h.Scene);
            return h;
        }

        /// <summary>The member screen on a company with only the staff that <paramref name="staff"/> hires.</summary>
        static Harness Members(Action<Company> staff)
        {
            // The Harness is built first because its constructor points GAME_DATA_DIR at a fresh
            // folder, fixes the seed and captures the console before anything is loaded.
            var h = new Harness();
            // BaseCompany makes the loaded company current, and Hire reads Harness.Company, so the
            // staff callback only works after this line.
            var c = Harness.BaseCompany();
            // Clearing Npcs leaves exactly the staff the callback hires, which fixes the row order
            // and the page count each test relies on.
            c.Npcs.Clear();
            staff(c);
            // Opens the member scene directly, without the title or World.
            return h.Start("Member");
        }

        /// <summary>
        /// Gives favour Exp exactly favorLv × 256, which the tests treat as the start of that
        /// level. HireDate is 300 plus the current headcount, so each hire is dated after the
        /// previous one and the rows follow hire order. With no boss, ParrentID stays Guid.Empty,
        /// meaning no superior.
        /// </summary>
        static NpcData Hire(string name, RollType roll = RollType.Member, int favorLv = 6, NpcData boss = null)
        {
            var c = Harness.Company;
            var n = new NpcData { Name = name, Roll = roll, Status = StatusType.Educate, Salary = 15, ParrentID = boss?.ID ?? Guid.Empty, HireDate = new Calendar(300 + c.Npcs.Count) };
            n.Favor.Exp = favorLv * 256;
            c.Npcs.Add(n.ID, n);
            return n;
        }

        /// <summary>
        /// Searches staff first and then free NPCs, and First throws when no one matches, so names
        /// must be unique within a test.
        /// </summary>
        static NpcData Npc(string name) => Harness.Company.Npcs.Values.Concat(Harness.Company.FreeNpcs.Values).First(n => n.Name == name);

        /// <summary>The page buttons' labels, the pressable ones bare and the others in brackets.</summary>
        static string Pages() => string.Join(" ", Enumerable.Range(1, 5).Select(i => GamePlayer.Find<Button>("PageNumber" + i))
            .Select(b => b.interactable ? b.GetComponentInChildren<Text>().text : $"({b.GetComponentInChildren<Text>().text})"));

        /// <summary>
        /// Gives the dropdown's option texts in display order, so the tests can compare the
        /// superior candidates exactly.
        /// </summary>
        static string[] Options(string dropdown) => GamePlayer.Find<Dropdown>(dropdown).options.Select(o => o.text).ToArray();

        // ---- the jobs, as a player does them ----

        [Fact]
        public void ListShowsStaffByHireDateInPagesAndCyclesDisplayModesWithLevelRequirements()
        {
            using var h = NewGame(c =>
            {
                var s = c.Npcs.Values.ToArray();
                (s[1].Status, s[1].Price, s[2].Status, s[3].Money) = (StatusType.Work, 40, StatusType.Wait, -3);
            }, "toggle TargetNpc#4 on", "pick NameSelects 10", "pick NameSelects#2 2");
            var staff = Harness.Company.Npcs.Values.ToArray();
            // Three rows fit on a page, so the fourth staff member goes onto page 2. The page
            // buttons read "() () (1) 2 ()": the current page sits bracketed in the middle button
            // and the unused buttons are blank and disabled.
            var first = h.Show();
            Assert.Contains("NumberText: 4件", first);
            // In the default parameter mode a staff member in training shows a coloured status,
            // then the leadership level and the experience needed for the next level.
            Assert.Contains($"[ViewButton] {staff[0].Name}\nCharismaLabel: 状態\nCharismaText: 啓蒙 (#184D3B)\nLeadershipLabel: {staff[0].Leadership.Lv}-\nLeadershipText: {staff[0].Leadership.NextLvReq}", first);
            // A member out on deployment shows the price label and its value in place of the
            // status.
            Assert.Contains($"[ViewButton] {staff[1].Name}\nCharismaLabel: 単価\nCharismaText: 40\n", first);
            Assert.Contains($"[ViewButton] {staff[2].Name}\nCharismaLabel: 状態\nCharismaText: 待機 (#803700)\n", first);
            Assert.DoesNotContain(staff[3].Name, first);
            Assert.Equal("() () (1) 2 ()", Pages());

            // With two pages in the window, PageNumber4 holds page 2, which shows the single
            // remaining row.
            var second = h.Run("click PageNumber4", "show");
            Assert.Contains($"[ViewButton] {staff[3].Name}", second);
            Assert.Single(GamePlayer.Visible<Scenes.Member.CharacterView>());
            Assert.Contains("[Forwards]", second);
            Assert.DoesNotContain("[Backwards]", second);
            var position = h.Run("click ModeButton", "show");
            Assert.Contains("表示：ポジション", position);
            Assert.Contains($"SalesLabel: {staff[3].Favor.Lv}-\nSalesText: {staff[3].Favor.NextLvReq}", position);
            Assert.Contains("表示：ペイメント", h.Run("click ModeButton", "show"));
            Assert.Contains("SalesLabel: 所持金\nSalesText: -3 (red)", h.Show());
            // Forwards leads from page 2 back to page 1.
            var back = h.Run("click Forwards", "show");
            Assert.Contains($"[ViewButton] {staff[0].Name}", back);
            Assert.DoesNotContain("(red)", back); // the reused row is red no more
            Assert.Contains("表示：パラメータ", h.Run("click ModeButton", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void RoleAndSuperiorChangeFromPositionModeAndFromTheDetail()
        {
            // Favour level 8 makes Leader selectable while Manager stays off limits, as the popup
            // shows.
            using var h = NewGame(c => Npc("Ａ田").Favor.Exp = 8 * 256);
            NpcData a = Npc("Ａ田"), b = Npc("Ｂ山");
            // In position mode, clicking a row opens the role popup for that staff member rather
            // than the detail.
            var popup = h.Run("click ModeButton", "click ViewButton", "show");
            Assert.Contains("<LeaderRadio: off>\n<ManagerRadio: off, off limits>", popup);
            h.Run("toggle LeaderRadio on", "click RollOk");
            Assert.Equal(RollType.Leader, a.Roll);
            Assert.Equal(8 * 256 + 10, a.Favor.Exp); // +5 a step, at Lv 8 times 10 − 8

            float lead = a.Leadership.Exp;
            // The second row's popup lists "none" and the only leader; picking index 1 puts that
            // member under the new leader.
            Assert.Contains("<SuperiorList: 0 of なし / Ａ田>", h.Run("click ViewButton#2", "show"));
            var list = h.Run("pick SuperiorList 1", "click RollOk", "show");
            Assert.Equal(a.ID, b.ParrentID);
            Assert.Equal(lead + 10, a.Leadership.Exp);
            Assert.Contains("[ViewButton] Ａ田\nCharismaLabel: 上長\nCharismaText: なし\nLeadershipLabel: 役職\nLeadershipText: リーダー", list);
            Assert.Contains("[ViewButton] Ｂ山\nCharismaLabel: 上長\nCharismaText: Ａ田", list);

            // Two ModeButton clicks go from position mode back to parameter mode, where a row
            // opens the detail and RollButton reaches the same role popup. Demoting the leader to
            // no role also clears the subordinate's ParrentID.
            var detail = h.Run("click ModeButton", "click ModeButton", "click ViewButton", "click RollButton", "toggle NoneRadio on", "click RollOk", "show");
            Assert.Equal((RollType.Member, Guid.Empty), (a.Roll, b.ParrentID));
            Assert.Equal(8 * 256 + 10 - 120, a.Favor.Exp); // −30 a step, at Lv 8 times 8 − 4
            Assert.Contains("PositionText: 役職なし", detail);
            h.NoExceptions();
        }

        [Fact]
        public void SalaryAndBonusChangeFromPaymentModeAndFromTheDetail()
        {
            using var h = NewGame();
            var b = Npc("Ｂ山");
            float favor = b.Favor.Exp; // Lv 6, salary 15, bonus 0
            // Two ModeButton clicks reach payment mode, and ViewButton#2 opens the second row's
            // pay popup. The bonus goes 0 → 10, while the salary step 15 − 10 = 5 is clamped up to
            // 10, which prints OutOfRange and hides the one-step salary cut.
            var popup = h.Run("click ModeButton", "click ModeButton", "click ViewButton#2", "click UpTenBonus", "click DnTenSalary", "show");
            Assert.Contains("<SalaryInput: \"10\">", popup);
            Assert.Contains(OutOfRange, popup);
            Assert.DoesNotContain("[DnOneSalary]", popup);
            // SBOk applies salary and bonus together; the list row then shows both new figures.
            var list = h.Run("click SBOk", "show");
            Assert.Equal((10f, 10f), (b.Salary, b.Bonus));
            Assert.Equal(favor - 36, b.Favor.Exp); // cut of 5: −10 − 10, bonus +10: +2; −18 at Lv 6 times 6 − 4
            Assert.Contains("[ViewButton] Ｂ山\n", list);
            Assert.Contains("LeadershipText: 10\nTechnologyLabel: 賞与\nTechnologyText: 10", list);

            // From payment mode one click returns to parameter mode. Opening SalaryButton in the
            // detail and confirming with no change closes the popup without touching favour.
            h.Run("click ModeButton", "click ViewButton#2", "click SalaryButton", "click SBOk");
            Assert.DoesNotContain("SBOk", h.Show());
            Assert.Equal(favor - 36, b.Favor.Exp);
            // In the detail's single-value popup, UpOne raises the salary 10 → 11.
            var detail = h.Run("click SalaryButton", "click UpOne", "click SBOk", "show");
            Assert.Equal(11f, b.Salary);
            Assert.Equal(favor - 36 + 8, b.Favor.Exp); // a raise: +2, times 10 − 6
            Assert.Contains("SalaryText: 11万", detail);
            h.NoExceptions();
        }

        [Fact]
        public void SearchNarrowsTheListLogsItsConditionsAndAnEmptySearchShowsAll()
        {
            // Salaries of 25 and 30 put exactly one of the two inside 20–28; the remaining staff
            // fall outside that range too, so only one row is found.
            using var h = NewGame(c => { Npc("Ａ田").Salary = 25; Npc("Ｃ川").Salary = 30; });
            // Each condition becomes part of the search log line printed above the results.
            var found = h.Run("click SearchButton", "pick RollSpecify 1", "type SalaryMin 20", "type SalaryMax 28", "click SearchExecute", "show");
            Assert.Contains("NumberText: 1件", found);
            Assert.Contains("SearchLogText: 役職：なし＞給与20~28\n[ViewButton] Ａ田\n", found);
            Assert.DoesNotContain("Ｃ川", found);
            // SearchClear empties every condition, so executing lists all four staff and drops the
            // log line.
            var all = h.Run("click SearchButton", "click SearchClear", "click SearchExecute", "show");
            Assert.Contains("NumberText: 4件", all);
            Assert.DoesNotContain("SearchLogText", all);
            h.NoExceptions();
        }

        [Fact]
        public void DetailShowsTheMemberChangesStateAndDismissesThroughTheTalk()
        {
            using var h = NewGame();
            var a = Npc("Ａ田");
            // A founding member's detail shows each field; stats are written as level/15.
            var detail = h.Run("click ViewButton", "show");
            foreach (var line in new[] { "NameText: Ａ田", "PositionText: 役職なし", "SuperiorText: なし", "StatusText: 啓蒙", "HireYm: 入社：1年目1月",
                "WayToHire: 採用：\n創業メンバー", "PassYm: 出向：－", "CharismaText: 0万", $"LeadershipText: {a.Leadership.Lv}/15", $"TechnologyText: {a.Technology.Lv}/15",
                $"SalesText: {a.Sales.Lv}/15", "FavorText: 6/15", "CreditText: 0/15", "SalaryText: 15万", "BonusText: 0万", $"MoneyText: {a.Money}万", "Personality1stText: 技術マニア" })
                Assert.Contains(line, detail);
            // The bar fills are level / 15 set on anchorMax.x.
            Assert.Equal(a.Technology.Lv / 15f, GameObject.Find("TechnicalPoint").GetComponent<RectTransform>().anchorMax.x);
            Assert.Equal(6 / 15f, GameObject.Find("LovePoint").GetComponent<RectTransform>().anchorMax.x);

            // WorkRadio is off limits for a member who is not out on deployment.
            Assert.Contains("<WorkRadio: off, off limits>", h.Run("click StateButton", "show"));
            Assert.Contains("StatusText: 営業", h.Run("toggle SalesRadio on", "click StateOk", "show"));
            Assert.Equal(StatusType.Sales, a.Status);

            // Dismissal first opens a talk. Only choosing 1 takes the member out of Npcs; the
            // NpcData object is kept as a retiree with a reason, and the player returns to World.
            Assert.Contains(": Ａ田（役職なし）を解雇しようとしている。", h.Run("click DismissButton"));
            Assert.Equal("talk+MainUI", h.Scene);
            h.Run("choose 1");
            Assert.False(Harness.Company.Npcs.ContainsKey(a.ID));
            Assert.Equal((RollType.Retiree, "業績不振"), (a.Roll, a.RetireReason));
            Assert.Equal("World+MainUI", h.Scene);
            h.NoExceptions();
        }

        // ---- the rules they rest on ----

        [Fact]
        public void PageButtonsKeepAWindowOfFiveAroundTheCurrentPage()
        {
            // Sixteen hires at three a page make six pages, but only five page buttons exist.
            using var h = Members(c => { for (int i = 0; i < 16; i++) Hire("社員" + i); });
            Assert.Equal("(1) 2 3 4 5", Pages());
            // Backwards from page 1 jumps to page 6, and the window shifts to show pages 2–6.
            h.Run("click Backwards");
            Assert.Equal("2 3 4 5 (6)", Pages());
            Assert.Contains("[ViewButton] 社員15\n", h.Show());
            // Button 3 holds page 4, whose first row is index (4 − 1) × 3 = 9. The window centres
            // on page 4, giving pages 2–6.
            h.Run("click PageNumber3");
            Assert.Equal("2 3 (4) 5 6", Pages());
            Assert.Contains("[ViewButton] 社員9\n", h.Show());
            // Near the start the window clamps to pages 1–5, with page 2 current.
            h.Run("click PageNumber1");
            Assert.Equal("1 (2) 3 4 5", Pages());
            h.NoExceptions();
        }

        [Fact]
        public void RoleRadiosAreGreyedByFavourLevelButKeepTheCurrentRole()
        {
            // A leader at favour 7 and a member at favour 9 show which roles each level allows.
            using var h = Members(c => { Hire("リーダー7", RollType.Leader, 7); Hire("メンバー9", favorLv: 9); });
            // At favour 7 the leader's own role stays on while Manager and Director are off
            // limits.
            var leader = h.Run("click ModeButton", "click ViewButton", "show");
            Assert.Contains("<LeaderRadio: on>\n<ManagerRadio: off, off limits>\n<DirectorRadio: off, off limits>", leader);
            Assert.Contains("<LeaderRadio: on>", h.Run("toggle LeaderRadio off", "show")); // the only radio on stays on
            // At favour 9 Leader and Manager are open, but Director is still off limits.
            var member = h.Run("click RollClose", "click ViewButton#2", "show");
            Assert.Contains("<LeaderRadio: off>\n<ManagerRadio: off>\n<DirectorRadio: off, off limits>", member);

            // The detail's RollButton greys the same radios as the position-mode popup.
            var detail = h.Run("click RollClose", "click ModeButton", "click ModeButton", "click ViewButton", "click RollButton", "show");
            Assert.Contains("<LeaderRadio: on>\n<ManagerRadio: off, off limits>", detail);
            Assert.Contains("<ManagerRadio: off>", h.Run("click RollClose", "click CloseButton", "click ViewButton#2", "click RollButton", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void SuperiorListOffersOnlySuperiorsUnderTheirHeadcountCapsAndKeepsTheCurrentOne()
        {
            NpcData full = null;
            // Two directors; two managers under the first director; four leaders under the first
            // manager; nine members under the first leader; and a newcomer at favour 10 with no
            // superior.
            using var h = Members(c =>
            {
                var d1 = Hire("部長1", RollType.Director);
                Hire("部長2", RollType.Director);
                var m1 = Hire("課長1", RollType.Manager, boss: d1);
                Hire("課長2", RollType.Manager, boss: d1);
                full = Hire("班長1", RollType.Leader, boss: m1);
                for (int i = 2; i <= 4; i++) Hire("班長" + i, RollType.Leader, boss: m1);
                for (int i = 0; i < 9; i++) Hire("部下" + i, boss: full);
                Hire("新人", favorLv: 10);
            });
            // Eighteen staff make six pages. The last page holds the eighth and ninth subordinates
            // and the newcomer, so ViewButton#3 is the newcomer.
            h.Run("click ModeButton", "click Backwards", "click ViewButton#3"); // 新人
            // For a member, every director, manager and leader is offered except the leader who
            // already has nine members.
            Assert.Equal(new[] { "なし", "部長1", "部長2", "課長1", "課長2", "班長2", "班長3", "班長4" }, Options("SuperiorList"));
            // Each role radio rebuilds the list before OK. A new leader may only go under a
            // manager below four leaders, and a new manager only under a director below two
            // managers.
            h.Run("toggle LeaderRadio on");
            Assert.Equal(new[] { "なし", "課長2" }, Options("SuperiorList"));
            h.Run("toggle ManagerRadio on");
            Assert.Equal(new[] { "なし", "部長2" }, Options("SuperiorList"));
            h.Run("toggle DirectorRadio on");
            Assert.Equal(new[] { "なし" }, Options("SuperiorList"));

            // A member who is already under a full leader still has that leader as the selected
            // caption, even though the leader would not be offered to anyone else.
            h.Run("click RollClose", "click ViewButton#2"); // 部下8, the ninth under 班長1
            Assert.Equal("班長1", GamePlayer.Find<Dropdown>("SuperiorList").captionText.text);
            h.NoExceptions();
        }

        [Fact]
        public void DemotionFreesSubordinatesAndSuperiorChangesMoveFavourAndLeadership()
        {
            NpcData m = null, l = null, p = null, other = null, friend = null, m2 = null;
            using var h = Members(c =>
            {
                var d = Hire("部長", RollType.Director);
                m = Hire("課長", RollType.Manager, 9, d);
                l = Hire("班長", RollType.Leader, boss: m);
                p = Hire("平", boss: m);
                other = Hire("班長B", RollType.Leader);
                friend = Hire("友人", favorLv: 13, boss: l);
                other.AddRelationalID(friend.ID);
                m2 = Hire("課長2", RollType.Manager);
            });
            var hierarchy = Harness.Company.Hierarchy;
            // ViewButton#2 is the manager, now demoted to Leader. The demotion clears the
            // manager's own superior and frees the leader under them, but the plain member stays
            // under them.
            var shown = h.Run("click ModeButton", "click ViewButton#2", "toggle LeaderRadio on", "click RollOk", "show");
            Assert.Equal((RollType.Leader, Guid.Empty, Guid.Empty, m.ID), (m.Roll, m.ParrentID, l.ParrentID, p.ParrentID));
            Assert.Equal(9 * 256 - 150, m.Favor.Exp); // −30 at Lv 9 times 9 − 4
            Assert.Equal(6 * 256 - 10, l.Favor.Exp);  // −5 at Lv 6 times 6 − 4
            Assert.Contains("[ViewButton] 班長\nCharismaLabel: 上長\nCharismaText: なし", shown);
            // A new Hierarchy object replaces the old one after the demotion.
            Assert.NotSame(hierarchy, Harness.Company.Hierarchy);

            h.Run("click ViewButton#3", "pick SuperiorList 1", "click RollOk"); // 班長 under 課長2
            Assert.Equal((m2.ID, 50f), (l.ParrentID, m2.Leadership.Exp)); // a leader brings 10 + 40

            h.Run("click PageNumber4", "click ViewButton#3", "pick SuperiorList 4", "click RollOk"); // 友人 to 班長B, who knows them
            // The move costs no favour, and the new superior gains only 10 leadership, where
            // taking a leader brought 50.
            Assert.Equal((other.ID, 13 * 256f, 10f), (friend.ParrentID, friend.Favor.Exp, other.Leadership.Exp));
            // SuperiorList 3 is the friend's original leader; moving back away from the
            // acquaintance costs favour.
            h.Run("click ViewButton#3", "pick SuperiorList 3", "click RollOk"); // and back to 班長
            Assert.Equal(l.ID, friend.ParrentID);
            Assert.Equal(13 * 256 - 40, friend.Favor.Exp); // −(10 + 5 × (13 − 11)) at Lv 13 times 15 − 13
            h.NoExceptions();
        }

        [Fact]
        public void PayPopupClampsTypedValuesWithoutApplyingThemAndWeighsRaisesAndCuts()
        {
            NpcData a = null;
            // Salary 30 and favour 1536 = 6 × 256, the start of level 6.
            using var h = Members(c => { a = Hire("社員"); a.Salary = 30; a.Favor.Exp = 1536; });
            // A typed 100 is clamped to 50 and a typed 300 to 255. SBOk after a clamp applies
            // nothing, so salary and bonus stay 30 and 0.
            var popup = h.Run("click ModeButton", "click ModeButton", "click ViewButton", "type SalaryInput 100", "type BonusInput 300", "click SBOk", "show");
            Assert.Contains("<SalaryInput: \"50\">", popup);
            Assert.Contains("<BonusInput: \"255\">", popup);
            Assert.Contains(OutOfRange, popup);
            Assert.DoesNotContain("[UpTenBonus]", popup);
            Assert.Equal((30f, 0f), (a.Salary, a.Bonus));

            // Values typed inside the range are applied by SBOk: the salary rises by 6 and the
            // bonus by 11.
            h.Run("type SalaryInput 36", "type BonusInput 11", "click SBOk");
            Assert.Equal((36f, 11f), (a.Salary, a.Bonus));
            Assert.Equal(1536 + 14 * 4, a.Favor.Exp); // +7 and +7, at Lv 6 times 10 − 6
            // UpOneSalary takes the salary 36 → 37 and DnOneBonus takes the bonus 11 → 10.
            h.Run("click ViewButton", "click UpOneSalary", "click DnOneBonus", "click SBOk");
            Assert.Equal(1536 + 56 - 16, a.Favor.Exp); // a bonus cut costs 10 on top of the salary's +2

            h.Run("click ModeButton", "click ViewButton", "click SalaryButton", "type SBInput 5", "click SBOk");
            Assert.Contains("<SBInput: \"27\">", h.Show());
            Assert.Equal(37f, a.Salary);
            h.Run("click SBOk");
            Assert.Equal(27f, a.Salary);
            Assert.Equal(1536 + 40 - 60, a.Favor.Exp); // cut of 10: −10 − 20, at Lv 6 times 6 − 4
            // The bonus goes 10 → 9 with DnOne, and DnTen's 9 − 10 = −1 is clamped to 0.
            var bonus = h.Run("click BonusButton", "click DnOne", "click DnTen", "show");
            Assert.Contains("<SBInput: \"0\">", bonus);
            Assert.Contains(OutOfRange, bonus);
            h.Run("click SBOk");
            Assert.Equal(0f, a.Bonus);
            h.NoExceptions();
        }

        [Fact]
        public void SearchFiltersBySuperiorPayDiscontentAndLevelsWithDirection()
        {
            NpcData boss = null;
            // A leader at favour 9 with credit 5; a member on deployment under them at price 60;
            // and a plain member with bonus 5.
            using var h = Members(c =>
            {
                boss = Hire("上司", RollType.Leader, 9);
                boss.Credit = 5;
                var w = Hire("出向", boss: boss);
                (w.Status, w.Price, w.PassDate) = (StatusType.Work, 60, new Calendar(266));
                Hire("平").Bonus = 5;
            });
            // Clears the conditions before every search, so each call tests only its own
            // conditions.
            string Search(params string[] cmds) =>
                h.Run(new[] { "click SearchButton", "click SearchClear" }.Concat(cmds).Concat(new[] { "click SearchExecute", "show" }).ToArray());
            // Lists the visible rows' names in display order.
            string Names() => string.Join(" ", GamePlayer.Visible<Scenes.Member.CharacterView>().Select(v => v.Npc.Name));

            // SuperiorSpecify 2 picks the leader, leaving only their subordinate.
            Assert.Contains("SearchLogText: 上長：上司リーダー", Search("pick SuperiorSpecify 2"));
            Assert.Equal("出向", Names());
            // With no superior and price at most 50, the deployed member's 60 drops out.
            Assert.Contains("SearchLogText: 上長：なし＞単価~50", Search("pick SuperiorSpecify 1", "type PriceMax 50"));
            Assert.Equal("上司 平", Names());
            Assert.Contains("SearchLogText: 給与不満・賞与不満あり", Search("toggle SalaryLesser on", "toggle BonusLesser on"));
            Assert.Equal("出向", Names());
            // Favour or credit of at least 5 keeps only the leader, whose credit is 5.
            Assert.Contains("SearchLogText: 好意度・与信　5以上", Search("toggle ParamFavor on", "toggle ParamCredit on", "type LevelSupecify 5", "toggle DirectionAbove on"));
            Assert.Equal("上司", Names());
            // With both directions ticked, only staff at favour level exactly 6 remain; the leader
            // at 9 drops out.
            Search("toggle ParamFavor on", "type LevelSupecify 6", "toggle DirectionAbove on", "toggle DirectionBelow on");
            Assert.Equal("出向 平", Names());
            // All skill levels are at most 0, so every staff member matches.
            Assert.Contains("SearchLogText: 統率力・技術力・営業力　0以下", Search("toggle ParamLeadership on", "toggle ParamTechnology on", "toggle ParamSales on", "type LevelSupecify 0", "toggle DirectionBelow on"));
            Assert.Equal("上司 出向 平", Names());
            h.NoExceptions();
        }

        [Fact]
        public void DetailTellsHowTheMemberWasHiredAndLeavingWorkGoesThroughWorkEnd07()
        {
            // The first hire refers two others, one only through the relation and one also through
            // HireReason; the last hire is on deployment under the referrer.
            using var h = Members(c =>
            {
                var introducer = Hire("紹介者");
                var referred = Hire("紹介された");
                introducer.AddRelationalID(referred.ID);
                Hire("縁故").HireReason = "社員紹介制度";
                introducer.AddRelationalID(Npc("縁故").ID);
                var w = Hire("出向中", boss: introducer);
                (w.Status, w.Price, w.PassDate) = (StatusType.Work, 45, new Calendar(266));
            });
            // The referrer was hired by a plain application.
            Assert.Contains("WayToHire: 採用：一般応募", h.Run("click ViewButton", "show"));
            // The referred member names the referrer even though their HireReason was never set.
            Assert.Contains("WayToHire: 採用：社員紹介制度\n\n紹介者：紹介者", h.Run("click CloseButton", "click ViewButton#2", "show"));
            Assert.Contains("WayToHire: 採用：社員紹介制度\n\n紹介者：紹介者", h.Run("click CloseButton", "click ViewButton#3", "show"));
            // Backwards reaches the page holding the deployed member.
            var work = h.Run("click CloseButton", "click Backwards", "click ViewButton", "show");
            Assert.Contains("SuperiorText: 紹介者\nStatusText: 出向", work);
            Assert.Contains("PassYm: 出向：1年目1月～現在", work);
            Assert.Contains("CharismaText: 45万", work);
            // While on deployment, Learn is off limits and Sales is open.
            Assert.Contains("<LearnRadio: off, off limits>\n<SalesRadio: off>\n<WorkRadio: on>", h.Run("click StateButton", "show"));

            // Leaving deployment first opens a talk; the status does not change until choose 1.
            Assert.Contains("出向中を出向先から引き上げようとしている", h.Run("toggle SalesRadio on", "click StateOk"));
            Assert.Equal(StatusType.Work, Npc("出向中").Status);
            // Confirming sets Sales and resets the price to 0.
            h.Run("choose 1");
            Assert.Equal((StatusType.Sales, 0), (Npc("出向中").Status, Npc("出向中").Price));
            // The referrer's name still shows once the referrer has left.
            Builds.Event.Script.EventParser.Npc = Npc("紹介者");
            // With EventParser.Npc pointed at the referrer, EventExit runs with the dismissal
            // reason before the referred member's detail is opened again.
            Harness.Company.EventExit("解雇");
            Assert.Contains("WayToHire: 採用：社員紹介制度\n\n紹介者：紹介者", h.Run("click ActionMenu", "click MemberButton", "click ViewButton#2", "show"));
            h.NoExceptions();
        }
    }
}
