using System.Linq;
using Builds.Event.Script;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        [Fact]
        public void PlayerShowsTheTitleAndLoadsEveryRegisteredScene()
        {
            using var h = new Harness();
            h.Start();
            var title = h.Show();
            Assert.Contains("== Title + MainUI ==", title);
            Assert.Contains("TapStartText: TAP TO START", title);
            Assert.Contains("<TermOfServiceToggle: off>", title);
            Assert.Contains("unknown command: dance", h.Run("dance"));
            Assert.Contains("no button named Nowhere", h.Run("click Nowhere"));

            h.Run(Harness.ToGameStart);
            var npc = Harness.Company.Npcs.Values.First();
            foreach (var scene in Engine.SceneNames.ToArray())
            {
                EventParser.EventDefined = Resources.Load<TextAsset>("ChatAll01");
                EventParser.Npc = npc;
                Harness.Company.GameEndStatus = scene == "GameEnd" ? 2 : 0;
                Engine.Load(scene);
                Engine.Step(3);
                Assert.True(Engine.Errors.Count == 0, scene + ": " + string.Join("\n", Engine.Errors));
            }
        }
    }
}
