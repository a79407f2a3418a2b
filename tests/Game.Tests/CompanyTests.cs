using System;
using System.IO;
using System.Linq;
using GameCore.Data;
using GameCore.Define;
using Scenes.CompanyInfo;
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
            var h = new Harness().Start();
            UnityEngine.SceneManagement.SceneManager.LoadScene("World");
            h.Player.Settle();
            Assert.Equal("World+MainUI", h.Scene);
            return h;
        }

        static string Open(Harness h, string button) => h.Run("click CompanyMenu", "click " + button, "show");

        static Calendar Saved(Harness h) => XNodeSelalizer.ReadFrom<Company>(new FileInfo(h.Path("Save.bin"))).MyCalendar;

        [Fact]
        public void CompanyDetailShowsNamesStatsCreditPriceTotalsAndTickets()
        {
            using var h = NewGame();
            var co = Harness.Company;
            var shown = Open(h, "CompanyDetailButton");
            Assert.Contains("CompanyText: サンプルシステム", shown);
            Assert.Contains("NameText: 社長", shown);
            Assert.Contains("MemberNumText: 4", shown);
            Assert.Contains($"CharismaText: {co.Charisma.Lv}/15", shown);
            Assert.Contains($"SalesText: {co.Sales.Lv}/15", shown);
            Assert.Contains("CreditText: 0/15", shown);
            Assert.Contains("DebtLimitText: 50万", shown);
            Assert.Contains($"PriceText: {co.Npcs.Values.Sum(n => n.Price)}万", shown);
            Assert.Contains($"SalaryAllText: {co.Npcs.Values.Sum(n => n.Salary)}万", shown);
            Assert.Contains("TicketNum: 0枚", shown);
            Assert.Contains("ChargedTicketNum: 0枚", shown);
            Assert.Contains("[AdViewButton]", shown);
            Assert.Contains("[ChargeButton]", shown);
            Assert.Equal(co.Charisma.Lv / 15f, GameObject.Find("CharismaPoint").GetComponent<RectTransform>().anchorMax.x);
            h.NoExceptions();
        }

        [Fact]
        public void AdButtonPlaysTheRewardedMovieAndAddsASavedTicket()
        {
            using var h = NewGame();
            Open(h, "CompanyDetailButton");
            var dialog = h.Run("click AdViewButton", "show");
            Assert.Contains("AdViewTicketNum: 0枚", dialog);
            Assert.Contains("[AdViewExecuteButton]", dialog);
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
            var after = h.Run("click BuyExecuteButton", "show");
            Assert.Equal(0, Harness.Company.MyCalendar.ChargedTickets);
            Assert.Contains("[BuyExecuteButton]", after);
            Assert.False(File.Exists(h.Path("Save.bin")));
            Assert.Contains("ChargedTicketNum: 0枚", h.Run("click BuyCloseButton", "show"));
            h.NoExceptions();
        }

        [Fact]
        public void PaidPurchaseAddsFiveSavedChargedTicketsAndClosesTheDialog()
        {
            using var h = NewGame();
            Open(h, "CompanyDetailButton");
            UnityPurchasing.PurchasesPaid = true;
            string after;
            try { after = h.Run("click ChargeButton", "click BuyExecuteButton", "show"); }
            finally { UnityPurchasing.PurchasesPaid = false; }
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
            NpcData Npc(string name) => co.Npcs.Values.First(n => n.Name == name);
            var (a, b, c) = (Npc("Ａ田"), Npc("Ｂ山"), Npc("Ｃ川"));
            a.Roll = RollType.Director;
            b.Roll = RollType.Manager;
            b.ParrentID = a.ID;
            a.RelationalID = new[] { b.ID };
            c.ParrentID = b.ID;
            co.Hierarchy = HierarchyIndex.Parse(co.Npcs);
        }

        [Fact]
        public void OrgTreeShowsRootsNestedMembersAndOpensAContainer()
        {
            using var h = NewGame();
            Nest(Harness.Company);
            var shown = Open(h, "OrgTreeButton");
            Assert.Contains("NameText: Ａ田 　" + RollName.getName(RollType.Director), shown);
            Assert.Contains("CountText: 1人", shown);
            Assert.Contains("[OpenButton] ↓", shown);
            Assert.Contains("NameText: Ｄ島", shown);
            Assert.DoesNotContain("Ｂ山", shown);

            shown = h.Run("click OpenButton", "show");
            Assert.Contains("[OpenButton] ↑", shown);
            Assert.Contains("NameText: 　　Ｂ山 　" + RollName.getName(RollType.Manager), shown);
            Assert.Contains("RelationMark: *", shown);
            Assert.DoesNotContain("Ｃ川", shown);

            shown = h.Run("click OpenButton#2", "show");
            Assert.Contains("NameText: 　　　　Ｃ川", shown);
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

            h.Run("toggle EngineerCharengeToggle on", "toggle PermitToggle on", "toggle PrefferedToggle on", "click ApplyButton");
            Assert.Equal("World+MainUI", h.Scene);
            Assert.True(co.MyRecruit.EngineerCharenge);
            Assert.Equal(ElementaryType.Permit, co.MyRecruit.Elementary);
            Assert.True(co.MyRecruit.ExperiencePreferred);

            // The last week of the month: working through to the week end is the month end.
            for (int i = 0; i < 15; i++) co.MyCalendar.nextDay();
            h.Run("click ActionMenu", "click RestWorkButton", "choose 1");
            Assert.Equal(2, co.MyCalendar.Month);
            Assert.Contains(co.FreeNpcs.Values, n => n.HireReason == "エンジニアチャレンジ");
            h.NoExceptions();
        }
    }
}
