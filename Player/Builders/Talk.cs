/*
 * Runs the talk scene's event script as console text. Each frame, TalkDriver steps the EventParser
 * and prints dialogue and menu lines, and the builder wires the parser, driver, character slots
 * and sound settings into the scene. A menu pauses the script until Choose is called from outside,
 * which lets it resume.
 */
using System;
using System.Collections.Generic;
using Builds.Event.Script;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    /// <summary>The talk flowchart's part: steps EventParser, prints the lines as "name: text", gathers
    /// Select lines until SelectWait and waits for `choose`, runs actions, gotos and the exit.</summary>
    public class TalkDriver : MonoBehaviour
    {
        public EventParser Parser;
        public DynamicCharacter Ceo, Npc;
        readonly List<string> menu = new List<string>();
        bool menuOpen, finished;

        /// <summary>
        /// True while the script is paused on a menu or has ended.
        /// </summary>
        public bool Waiting => menuOpen || finished;

        void Awake() => GamePlayer.Talk = this;

        void Update()
        {
            // Commands keep running within one frame until a menu opens or the script ends, so
            // several lines can print in a single Update.
            while (!menuOpen && !finished)
            {
                if (!Parser.Iteration())
                {
                    finished = true;
                    return;
                }
                string aug = Parser.GetAug();
                switch (Parser.CurrentCommand)
                {
                    case EventParser.Commands.NPC: Console.WriteLine($"{Npc.NameText.text}: {aug}"); break;
                    case EventParser.Commands.CEO: Console.WriteLine($"{Ceo.NameText.text}: {aug}"); break;
                    case EventParser.Commands.STT: Console.WriteLine($": {aug}"); break;
                    case EventParser.Commands.Select: Parser.AddMenu(aug); break;
                    case EventParser.Commands.SelectWait:
                        menu.Clear();
                        // Entries are read from index 0 until the first empty one, so three
                        // entries stop the loop at i = 3.
                        for (int i = 0; Parser.ReadMenu(i) != string.Empty; i++) menu.Add(Parser.ReadMenu(i));
                        menuOpen = true;
                        ShowMenu();
                        return;
                    case EventParser.Commands.Action: Parser.ExectAction(aug); break;
                    case EventParser.Commands.Goto: Parser.LabelTo(aug); break;
                    case EventParser.Commands.Exit:
                        // This is set before the scene load so that no later frame steps the
                        // parser again.
                        finished = true;
                        SceneManager.LoadScene(Parser.ExitEvent(aug));
                        return;
                }
            }
        }

        public void ShowMenu()
        {
            if (!menuOpen) return;
            for (int i = 0; i < menu.Count; i++) Console.WriteLine($"  {i + 1}. {menu[i]}");
        }

        /// <summary>Picks menu item n (from 1).</summary>
        public bool Choose(int n)
        {
            // An out-of-range pick returns false and leaves the menu open. With three items,
            // Choose(3) runs ExectMenu(2) and Choose(4) is refused.
            if (!menuOpen || n < 1 || n > menu.Count) return false;
            // Closing the menu before running the pick lets the next Update continue the script.
            menuOpen = false;
            Parser.ExectMenu(n - 1);
            return true;
        }
    }

    static class TalkScene
    {
        /// <summary>The talk mixer asset: the same one every time the scene loads.</summary>
        static readonly UnityEngine.Audio.AudioMixer TalkMixer = new UnityEngine.Audio.AudioMixer();

        [SceneBuilder("talk")]
        static void Build()
        {
            var parser = Make<EventParser>("EventParser");
            var driver = parser.gameObject.AddComponent<TalkDriver>();
            driver.Parser = parser;
            driver.Ceo = parser.CeoCharacter.Add<DynamicCharacter>();
            driver.Npc = parser.NpcCharacter.Add<DynamicCharacter>();
            Make<UICanceller>("UICanceller");
            var volume = Make<SoundVolumeConfigurator>("SoundVolumeConfigurator");
            // A linear curve from (0,0) to (1,1), so an input of 0.5 maps to 0.5.
            volume.VolumeGraph = AnimationCurve.Linear(0, 0, 1, 1);
            volume.TalkMixer = TalkMixer;
        }
    }
}
