/*
 * Drives a fresh game through Harness with scripted commands (click, toggle, choose, wait, show)
 * and checks the company screens: the detail panel's texts and bars, the ad and charged-ticket
 * dialogs, the organisation tree and the recruit settings. Each test starts from NewGame, changes
 * the live Harness.Company where it needs a setup that play would take long to reach, then asserts
 * on the text dump that show returns, on the live state, and through Saved on what Save.bin holds.
 * Switches that outlive one game, the ad-through toggle and UnityPurchasing.PurchasesPaid, are put
 * back in finally blocks. Every test ends with NoExceptions.
 */
using System;
using System.IO;
using System.Linq;
using GameCore.Data;
using GameCore.Define;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CompanyTests
    {
        /// <summary>A new game from the title, in World.</summary>
        static Harness NewGame()
        {
            // Runs the harness's route to the game start plus a click on MainExecute; the scene
            // assertion fails every caller at once if that route stops reaching World with MainUI.
            var h = new Harness().Start();
            h.Run(Harness.ToGameStart.Append("click MainExecute").ToArray());
            Assert.Equal("World+MainUI", h.Scene);
            return h;
        }

        /// <summary>
        /// Opens the company menu, presses the given button and returns the show dump of the screen
        /// that results.
        /// </summary>
        static string Open(Harness h, string button) => h.Run("click CompanyMenu", "click " + button, "show");

        /// <summary>
        /// Reads the whole Company back from Save.bin in the harness folder, so the ticket
        /// assertions prove what was written to disk, not only what is in memory.
        /// </summary>
        static Calendar Saved(Harness h) => XNodeSelalizer.ReadFrom<Company>(new FileInfo(h.Path("Save.bin"))).MyCalendar;

        [Fact]
        public void CompanyDetailShowsNamesStatsCreditPriceTotalsAndTickets()
        {
            using var h = NewGame();
            var co = Harness.Company;
            var shown = Open(h, "CompanyDetailButton");
            Assert.Contains("CompanyText: サンプルシステム", shown);
            Assert.Contains($"NameText: {co.Name}", shown);
            Assert.Contains("MemberNumText: 4", shown);
            Assert.Contains($"CharismaText: {co.Charisma.Lv}/15", shown);
            Assert.Contains($"SalesText: {co.Sales.Lv}/15", shown);
            // A new game has credit 0 on a scale of 15; compare 20/20 in the Isbn mode test, where
            // the scale grows with the credit.
            Assert.Contains("CreditText: 0/15", shown);
            Assert.Contains("DebtLimitText: 50万", shown);
            // Both totals are summed over all hired NPCs of the live company, so these checks hold
            // whatever the starting staff are paid.
            Assert.Contains($"PriceText: {co.Npcs.Values.Sum(n => n.Price)}万", shown);
            Assert.Contains($"SalaryAllText: {co.Npcs.Values.Sum(n => n.Salary)}万", shown);
            Assert.Contains("TicketNum: 0枚", shown);
            Assert.Contains("ChargedTicketNum: 0枚", shown);
            Assert.Contains("[AdViewButton]", shown);
            Assert.Contains("[ChargeButton]", shown);
            // The charisma bar's fill is level over 15, read from the right edge of
            // CharismaPoint's anchors; for example, level 3 gives 0.2.
            Assert.Equal(co.Charisma.Lv / 15f, GameObject.Find("CharismaPoint").GetComponent<RectTransform>().anchorMax.x);
            h.NoExceptions();
        }

        [Fact]
        public void AdButtonPlaysTheRewardedMovieAndAddsASavedTicket()
        {
            using var h = NewGame();
            Open(h, "CompanyDetailButton");
            // Before any movie the dialog shows 0 tickets and offers the execute button.
            var dialog = h.Run("click AdViewButton", "show");
            Assert.Contains("AdViewTicketNum: 0枚", dialog);
            Assert.Contains("[AdViewExecuteButton]", dialog);
            // The finished movie's reward raises the count to 1, closes the dialog and saves,
            // which the Save.bin read below confirms.
            var after = h.Run("click AdViewExecuteButton", "show");
            Assert.Contains("TicketNum: 1枚", after);
            Assert.DoesNotContain("AdViewExecuteButton", after);
            Assert.Equal(1, Saved(h).Tickets);
            // The next movie loads at once, so the button works again.
            Assert.Contains("[AdViewButton]", after);
            h.NoExceptions();
        }

        [Fact]
        public void TestThroughToggleGivesATicketWithoutTheAd()
        {
            using var h = NewGame();
            Open(h, "CompanyDetailButton");
            try
            {
                // With the toggle on, the ad button grants the ticket at once and no dialog opens.
                var shown = h.Run("toggle TestAdThroughToggle on", "click AdViewButton", "show");
                Assert.Contains("TicketNum: 1枚", shown);
                Assert.DoesNotContain("AdViewExecuteButton", shown);
                Assert.Equal(1, Saved(h).Tickets);
                // The toggle's state outlives the scene.
                Assert.Contains("<TestAdThroughToggle: on>", h.Run("click WorldButton", "click CompanyMenu", "click CompanyDetailButton", "show"));
            }
            finally { h.Run("toggle TestAdThroughToggle off"); }
            h.NoExceptions();
        }

        [Fact]
        public void BuyingChargedTicketsAnswersUnpaidAndAddsNothing()
        {
            using var h = NewGame();
            Open(h, "CompanyDetailButton");
            var dialog = h.Run("click ChargeButton", "show");
            Assert.Contains("BuyChargedTicketNum: 0枚", dialog);
            // Without a paid purchase the dialog stays open and the count stays 0.
            var after = h.Run("click BuyExecuteButton", "show");
            Assert.Equal(0, Harness.Company.MyCalendar.ChargedTickets);
            Assert.Contains("[BuyExecuteButton]", after);
            // Nothing is saved at all, so a new game still has no Save.bin after the failed
            // purchase.
            Assert.False(File.Exists(h.Path("Save.bin")));
            Assert.Contains("ChargedTicketNum: 0枚", h.Run("click BuyCloseButton", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void PaidPurchaseAddsFiveSavedChargedTicketsAndClosesTheDialog()
        {
            using var h = NewGame();
            Open(h, "CompanyDetailButton");
            // PurchasesPaid is static, so it is reset in finally even when a step throws.
            UnityPurchasing.PurchasesPaid = true;
            string after;
            try { after = h.Run("click ChargeButton", "click BuyExecuteButton", "show"); }
            finally { UnityPurchasing.PurchasesPaid = false; }
            // One purchase adds 5 charged tickets, both live and in Save.bin.
            Assert.Equal(5, Harness.Company.MyCalendar.ChargedTickets);
            Assert.Equal(5, Saved(h).ChargedTickets);
            Assert.Contains("ChargedTicketNum: 5枚", after);
            Assert.DoesNotContain("BuyExecuteButton", after);
            // Two or more charged tickets turn the buy button off.
            Assert.DoesNotContain("[ChargeButton]", after);
            h.NoExceptions();
        }

        /// <summary>Ａ田 directs Ｂ山 (with the relation mark), who leads Ｃ川; Ｄ島 stays alone.</summary>
        static void Nest(Company co)
        {
            // First throws when no NPC has the name, so Nest depends on the new game's starting
            // staff including these four names.
            NpcData Npc(string name) => co.Npcs.Values.First(n => n.Name == name);
            var (a, b, c) = (Npc("Ａ田"), Npc("Ｂ山"), Npc("Ｃ川"));
            a.Roll = RollType.Director;
            b.Roll = RollType.Manager;
            b.ParrentID = a.ID;
            // This link is what puts RelationMark: * in the tree; the leaf test clears it and the
            // mark disappears.
            a.RelationalID = new[] { b.ID };
            c.ParrentID = b.ID;
            // Hierarchy is parsed again from Npcs after the edits, so the tree sees the new
            // ParrentID links and roles.
            co.Hierarchy = HierarchyIndex.Parse(co.Npcs);
        }

        [Fact]
        public void OrgTreeShowsRootsNestedMembersAndOpensAContainer()
        {
            using var h = NewGame();
            Nest(Harness.Company);
            var shown = Open(h, "OrgTreeButton");
            // A collapsed root shows ↓ and hides its reports, so Ｂ山 must not be in the dump yet.
            Assert.Contains("NameText: Ａ田 　" + RollName.getName(RollType.Director), shown);
            Assert.Contains("CountText: 1人", shown);
            Assert.Contains("[OpenButton] ↓", shown);
            Assert.Contains("NameText: Ｄ島", shown);
            Assert.DoesNotContain("Ｂ山", shown);

            shown = h.Run("click OpenButton", "show");
            Assert.Contains("[OpenButton] ↑", shown);
            // Each level of depth adds two full-width spaces before the name: Ｂ山 at depth 1 has
            // two, Ｃ川 at depth 2 has four.
            Assert.Contains("NameText: 　　Ｂ山 　" + RollName.getName(RollType.Manager), shown);
            Assert.Contains("RelationMark: *", shown);
            Assert.DoesNotContain("Ｃ川", shown);

            // After Ａ田 opens, the second OpenButton on screen is Ｂ山's, and pressing it reveals Ｃ川.
            shown = h.Run("click OpenButton#2", "show");
            Assert.Contains("NameText: 　　　　Ｃ川", shown);
            // Pressing the first OpenButton again closes Ａ田's branch and its arrow turns back to
            // ↓.
            Assert.Contains("[OpenButton] ↓", h.Run("click OpenButton", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void RecruitSettingsApplyAndTheMonthEndRecruitsByThem()
        {
            using var h = NewGame();
            var co = Harness.Company;
            var shown = Open(h, "RecruitButton");
            Assert.Contains("<MyHomepageToggle: on>", shown);
            Assert.Contains("<OtherSiteToggle: off>", shown);
            Assert.Contains("<WelcomeToggle: on>", shown);
            Assert.Contains("<PermitToggle: off>", shown);

            // Apply returns to World and writes each toggled option into MyRecruit.
            h.Run("toggle EngineerCharengeToggle on", "toggle PermitToggle on", "toggle PrefferedToggle on", "click ApplyButton");
            Assert.Equal("World+MainUI", h.Scene);
            Assert.True(co.MyRecruit.EngineerCharenge);
            Assert.Equal(ElementaryType.Permit, co.MyRecruit.Elementary);
            Assert.True(co.MyRecruit.ExperiencePreferred);

            // Money is raised so the month end can afford the engineer challenge; the last test
            // leaves it as a new game has it and the challenge stops.
            co.Money = 1000;
            MonthEnd(h);
            // A hire made through the challenge carries its reason, and the setting stays on for
            // the next month.
            Assert.Contains(co.FreeNpcs.Values, n => n.HireReason == "エンジニアチャレンジ");
            Assert.True(co.MyRecruit.EngineerCharenge);
            h.NoExceptions();
        }

        /// <summary>From the last week of the month, the rest work's "work through to the week end".</summary>
        static void MonthEnd(Harness h)
        {
            // Fifteen nextDay calls move the calendar on without the UI; choose 1 answers the rest
            // dialog, and month 2 proves the month end was crossed.
            for (int i = 0; i < 15; i++) Harness.Company.MyCalendar.nextDay();
            h.Run("click ActionMenu", "click RestWorkButton", "choose 1");
            Assert.Equal(2, Harness.Company.MyCalendar.Month);
        }

        // ---- the rules the jobs rest on ----

        [Fact]
        public void DetailShowsLevelRequirementsInIsbnModeAndStretchesTheCreditBar()
        {
            using var h = NewGame();
            var co = Harness.Company;
            // In Isbn mode the labels show the level and the texts show the next level's
            // requirement, so no /15 scale appears.
            co.IsbnMode = true;
            co.Credit = 20;
            var shown = Open(h, "CompanyDetailButton");
            Assert.Contains($"CharismaLabel: {co.Charisma.Lv}-", shown);
            Assert.Contains($"CharismaText: {co.Charisma.NextLvReq}", shown);
            Assert.Contains($"TechnologyText: {co.Technology.NextLvReq}", shown);
            Assert.DoesNotContain("/15", shown);
            Assert.Contains("CreditText: 20/20", shown);
            // Credit 20 of 20 fills the credit bar completely.
            Assert.Equal(1f, GameObject.Find("CreditPoint").GetComponent<RectTransform>().anchorMax.x);
            // The expected limit is a fixed figure for credit 20, so a change to the debt rule
            // must update it.
            Assert.Contains("DebtLimitText: 3050万", shown);
            h.NoExceptions();
        }

        [Fact]
        public void AdButtonNeedsFewerThanTenTicketsAndBuyButtonFewerThanTwoCharged()
        {
            using var h = NewGame();
            var co = Harness.Company;
            // Ten tickets hide the ad button, while one charged ticket still leaves the buy
            // button.
            co.MyCalendar.Tickets = 10;
            co.MyCalendar.ChargedTickets = 1;
            var shown = Open(h, "CompanyDetailButton");
            Assert.DoesNotContain("[AdViewButton]", shown);
            Assert.Contains("[ChargeButton]", shown);
            co.MyCalendar.Tickets = 9;
            // The button comes back within 0.2 seconds without reopening, so the panel rechecks
            // the ticket count while it stays open.
            Assert.Contains("[AdViewButton]", h.Run("wait 0.2", "show"));

            co.MyCalendar.ChargedTickets = 2;
            // Two charged tickets hide the buy button once the panel is opened again.
            Assert.DoesNotContain("[ChargeButton]", h.Run("click WorldButton", "click CompanyMenu", "click CompanyDetailButton", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void AdRewardCountsOncePerMovieOnlyWhileThePanelIsOpen()
        {
            using var h = NewGame();
            var co = Harness.Company;
            Open(h, "CompanyDetailButton");
            // Cancelling the dialog gives nothing.
            Assert.Contains("TicketNum: 0枚", h.Run("click AdViewButton", "click AdViewCloseButton", "show"));
            // Opened a second time, and hidden and shown again, the panel still adds one ticket a movie.
            h.Run("click WorldButton", "click CompanyMenu", "click CompanyDetailButton");
            // Hiding and showing the panel must not make one movie count twice; the count must be
            // exactly 1.
            var panel = UnityEngine.Object.FindObjectOfType<Scenes.CompanyInfo.CompanyDetail>().gameObject;
            panel.SetActive(false);
            panel.SetActive(true);
            h.Run("click AdViewButton", "click AdViewExecuteButton");
            Assert.Equal(1, co.MyCalendar.Tickets);
            // A movie finished after the panel closed adds nothing.
            h.Run("click WorldButton");
            // A movie started directly, after the panel has closed, finishes during wait 1 and
            // must leave the count at 1.
            Talvera.Ad.ADG.Movie.ADGMovieManager.Instance.Show(null);
            h.Run("wait 1");
            Assert.Equal(1, co.MyCalendar.Tickets);
            h.NoExceptions();
        }

        [Fact]
        public void OrgTreeLeafRoleCountsZeroAndDeeperRowsGetLighter()
        {
            using var h = NewGame();
            var co = Harness.Company;
            Nest(co);
            var (a, b, c) = (co.Npcs.Values.First(n => n.Name == "Ａ田"), co.Npcs.Values.First(n => n.Name == "Ｂ山"), co.Npcs.Values.First(n => n.Name == "Ｃ川"));
            // Clearing the relation and giving Ｃ川 a role checks that a leaf row shows its role,
            // counts 0 and has no mark.
            a.RelationalID = new Guid[0];
            c.Roll = RollType.Leader;
            co.Hierarchy = HierarchyIndex.Parse(co.Npcs);
            var shown = h.Run("click CompanyMenu", "click OrgTreeButton", "click OpenButton", "click OpenButton#2", "show");
            Assert.Contains("NameText: 　　　　Ｃ川 　" + RollName.getName(RollType.Leader), shown);
            Assert.Contains("CountText: 0人", shown);
            Assert.DoesNotContain("RelationMark: *", shown);
            // Ａ田 and Ｂ山 open; Ｃ川 has no button.
            Assert.Equal(2, Player.GamePlayer.Visible<Button>().Count(x => x.name == "OpenButton"));

            // A row's colour is the Image on the parent of its NameText.
            Color Row(string name) => Player.GamePlayer.Visible<Text>().First(t => t.name == "NameText" && t.text.Contains(name)).transform.parent.GetComponent<Image>().color;
            var step = new Color(0.16f, 0.12f, 0.04f);
            // Each level deeper adds step to the row colour: Ｂ山 is one step over Ａ田, Ｃ川 two.
            Assert.Equal(Row("Ａ田") + step, Row("Ｂ山"));
            Assert.Equal(Row("Ａ田") + step + step, Row("Ｃ川"));
            h.NoExceptions();
        }

        [Fact]
        public void RecruitScreenShowsSavedRadioAndCloseKeepsTheSettings()
        {
            using var h = NewGame();
            var r = Harness.Company.MyRecruit;
            // Values set before opening must be what the toggles show, as the saved radio choice.
            r.Elementary = ElementaryType.Cannot;
            r.MemberExtend = true;
            var shown = Open(h, "RecruitButton");
            Assert.Contains("<CannotToggle: on>", shown);
            Assert.Contains("<WelcomeToggle: off>", shown);
            Assert.Contains("<ExtendToggle: on>", shown);

            // Close leaves MyRecruit as it was, so the toggles changed here are dropped.
            h.Run("toggle WelcomeToggle on", "toggle ExtendToggle off", "click CloseButton");
            Assert.Equal("World+MainUI", h.Scene);
            Assert.Equal(ElementaryType.Cannot, r.Elementary);
            Assert.True(r.MemberExtend);

            // The same changes followed by Apply are kept.
            h.Run("click CompanyMenu", "click RecruitButton", "toggle WelcomeToggle on", "toggle ExtendToggle off", "click ApplyButton");
            Assert.Equal(ElementaryType.Welcome, r.Elementary);
            Assert.False(r.MemberExtend);
            h.NoExceptions();
        }

        [Fact]
        public void EngineerChallengeStopsAtTheMonthEndWhenFundsRunShort()
        {
            using var h = NewGame();
            var co = Harness.Company;
            // Money stays as a new game starts it, so at the month end the challenge is switched
            // off.
            h.Run("click CompanyMenu", "click RecruitButton", "toggle MyHomepageToggle off", "toggle EngineerCharengeToggle on", "click ApplyButton");
            MonthEnd(h);
            Assert.False(co.MyRecruit.EngineerCharenge);
            // No free NPC has any hire reason, so nothing was recruited by either route.
            Assert.DoesNotContain(co.FreeNpcs.Values, n => n.HireReason != "");
            h.NoExceptions();
        }
    }
}
