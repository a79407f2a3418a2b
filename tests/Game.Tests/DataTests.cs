/*
 * Checks the game's data against the code that reads it. The first test walks every name from
 * EventNames. For each one it builds a fresh base company with a small director, leader and member
 * team, and points the static EventParser fields at the script asset and its speakers. It then
 * loads the talk scene and picks the first choice until no menu is left, collecting any name whose
 * talk never ends or ends outside the accepted scenes. The second test checks that a new company's
 * founders have no superior and that generated staff never carry both of two named traits or more
 * than four traits.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Builds.Event.Script;
using GameCore.Data;
using GameCore.Define;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        /// <summary>Every event name the code can build: fixed names, numbered families, quizzes and
        /// the orders WeekEndNpcThinking can produce (kind 01-05 by its branches, 06 in training).</summary>
        static IEnumerable<string> EventNames()
        {
            var names = new List<string> { "ChatAll01", "Clerk01", "RestWork01", "Dismiss01", "金欠社員", "退社願い01", "退社願い02" };
            names.AddRange(Enumerable.Range(1, 5).Select(i => $"Tutorial{i:00}"));
            names.AddRange(Enumerable.Range(1, 5).Select(i => $"Applicant{i:00}"));
            names.AddRange(Enumerable.Range(1, 7).Select(i => $"WorkEnd{i:00}"));
            names.AddRange(Enumerable.Range(1, 3).SelectMany(i => new[] { $"Officer{i:00}-01", $"Officer{i:00}-02", $"Advice{i:00}", $"給与不満{i:00}" }));
            names.AddRange(Enumerable.Range(1, 50).Select(i => $"Quiz{i:000}"));
            // Range(501, 51) yields 501 through 551, so quiz names run Quiz001-Quiz050 and
            // Quiz501-Quiz551.
            names.AddRange(Enumerable.Range(501, 51).Select(i => $"Quiz{i:000}"));
            // Each kind maps to an inclusive level range: kind 2 with (4, 14) gives 14 - 4 + 1 =
            // 11 names, OrderLv04-02 to OrderLv14-02.
            var kinds = new Dictionary<int, (int from, int to)> { [1] = (4, 15), [2] = (4, 14), [3] = (5, 15), [4] = (4, 13), [5] = (6, 15), [6] = (4, 15) };
            foreach (var k in kinds)
                names.AddRange(Enumerable.Range(k.Value.from, k.Value.to - k.Value.from + 1).Select(lv => $"OrderLv{lv:00}-{k.Key:00}"));
            return names;
        }

        [Fact]
        public void EveryEventScriptRunsThroughTheTalkToAnExitTheGameAccepts()
        {
            using var h = new Harness();
            var failures = new List<string>();
            Harness.BaseCompany();
            h.Start("World");
            foreach (var name in EventNames())
            {
                // A fresh company for each event keeps the roles, statuses and queued events set
                // for one script out of the next.
                var c = Harness.BaseCompany();
                var staff = c.Npcs.Values.ToArray();
                // a director with a leader and members below, so officer and advice events have a team
                staff[0].Roll = RollType.Director;
                staff[1].Roll = RollType.Leader;
                // Staff 1 and 2 report to the director, and staff 3 reports to the leader.
                staff[1].ParrentID = staff[2].ParrentID = staff[0].ID;
                staff[3].ParrentID = staff[1].ID;
                // WorkEnd scripts need a working director, and kind-06 orders need one in
                // training; every other event gets Sales.
                staff[0].Status = name.StartsWith("WorkEnd") ? StatusType.Work : name.EndsWith("-06") ? StatusType.Educate : StatusType.Sales;
                // The index is rebuilt after the ParrentID changes so that it matches the team
                // above.
                c.Hierarchy = HierarchyIndex.Parse(c.Npcs);
                // The queue is cleared so that no leftover event runs in place of the script under
                // test.
                c.EventQueItems.Clear();
                var applicant = NpcData.generateNpc(null);
                c.FreeNpcs.Add(applicant.ID, applicant);
                EventParser.EventDefined = Resources.Load(name) as TextAsset;
                // Applicant scripts and RestWork01 run without an Npc, and Clerk01 speaks as the
                // company clerk.
                EventParser.Npc = name.StartsWith("Applicant") || name == "RestWork01" ? null : name == "Clerk01" ? c.Clerk : staff[0];
                EventParser.Applicant = name.StartsWith("Applicant") ? applicant : null;
                EventParser.ThirdPartyName = string.Empty;
                // A missing asset is recorded and skipped before the talk scene is loaded.
                if (EventParser.EventDefined == null) { failures.Add(name + ": missing"); continue; }

                SceneManager.LoadScene("talk");
                h.Run("wait 0");
                var talk = GamePlayer.Talk;
                // The loop presses the first choice until Run reports no menu item, capped at 100
                // presses so that a looping script cannot hang the test.
                for (int steps = 0; talk != null && steps < 100 && !h.Run("choose 1").Contains("no menu item"); steps++) { }
                // Only the first scene of a combined name such as "World+MainUI" is compared.
                var scene = h.Scene.Split('+')[0];
                if (talk != null || !new[] { "World", "talk", "TutorialWorld", "GameEnd" }.Contains(scene)) failures.Add($"{name}: exit {(talk != null ? "none" : scene)}");
            }
            Assert.Empty(failures);
            h.NoExceptions();
        }

        [Fact]
        public void NewGameFoundersHaveNoSuperiorAndNewStaffDrawBalancedTraits()
        {
            using var h = new Harness();
            var c = Harness.BaseCompany();
            Assert.All(c.Npcs.Values, n => Assert.Equal(Guid0, n.ParrentID));
            // The named characteristic's first effect must read as 10 from the base data.
            Assert.Equal(10f, c.Charistics.Params["技術マニア"].Effects[0].Value);
            // 200 draws give the random trait generator many chances to break either rule.
            for (int i = 0; i < 200; i++)
            {
                var traits = NpcData.generateNpc(null).Characteristic;
                Assert.False(traits.Contains("下戸") && traits.Contains("ウワバミ"));
                Assert.True(traits.Length <= 4);
            }
        }

        /// <summary>
        /// ParrentID holds the empty Guid when an NPC has no superior.
        /// </summary>
        static readonly System.Guid Guid0 = System.Guid.Empty;
    }
}
