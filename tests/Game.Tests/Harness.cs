using System;
using System.IO;
using System.Linq;
using GameCore.Data;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>One game run per test: a fresh GAME_DATA_DIR, the console player started on Title, its
    /// printed output captured, a fixed random seed.</summary>
    public class Harness : IDisposable
    {
        public readonly string DataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        public readonly GamePlayer Player = new GamePlayer();
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public Harness()
        {
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            UnityEngine.Random.InitState(1);
            UnityEngine.Debug.Quiet = true;
            Console.SetOut(output);
        }

        /// <summary>The player's commands from a new title through the terms and the tap into GameStart.</summary>
        public static readonly string[] ToGameStart = { "toggle TermOfServiceToggle on", "toggle PrivacyPolicyToggle on", "click AgreeAndStartButton", "click ButtonImage" };

        /// <summary>The new game as Base.xml holds it, read afresh with the traits, made the current company.</summary>
        public static Company BaseCompany()
        {
            var c = XNodeSelalizer.ReadFromPlain<Company>(new FileInfo(System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Base.xml")));
            c.Charistics = GameCore.Data.Characteristic.Characteristics.LoadAsset();
            return Company.Instance = c;
        }

        public string Path(string file) => System.IO.Path.Combine(DataDir, file);

        /// <summary>Starts the player (on Title unless another scene is given).</summary>
        public Harness Start(string scene = "Title")
        {
            Player.Start(scene);
            return this;
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            int from = output.GetStringBuilder().Length;
            foreach (var c in commands) Player.Execute(c);
            return output.ToString().Substring(from);
        }

        public string Show() => Run("show");
        public string Scene => string.Join("+", Player.SceneNames);
        public static Company Company => Company.Instance;

        /// <summary>No exception was thrown by the game's code.</summary>
        public void NoExceptions() => Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception"));

        public void Dispose()
        {
            Engine.Reset();
            GamePlayer.Talk = null;
            Social.RefuseSignIn = false;
            ((System.Collections.IDictionary)typeof(Social).GetField("scores", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            Console.SetOut(console);
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
