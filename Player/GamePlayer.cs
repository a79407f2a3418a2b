/*
 * Runs the game headlessly from text commands. Start registers scene builders, loads the first
 * scene around the startup hooks and settles. Execute splits a command into a verb and an
 * argument, then finds active components by object name, where NAME#i picks the i-th match. It
 * acts on the component, and Settle then steps frames until the engine is idle and any open talk
 * is waiting for input. The static Talk links the talk scene's driver with choose, Settle and
 * Show. Show prints what a player would see.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>Does the engine's part: registers the scene builders, loads Title, and after each typed
    /// command runs frames until the scene is idle.</summary>
    public class GamePlayer
    {
        /// <summary>The talk scene's driver, when a talk is open: its menu is what `choose` picks from.</summary>
        public static TalkDriver Talk;

        /// <summary>
        /// Builders must be registered before Load so the first scene can be built; the
        /// BeforeSceneLoad and AfterSceneLoad hooks run on either side of the load.
        /// </summary>
        public void Start(string firstScene = "Title")
        {
            Engine.Reset();
            // Each SceneBuilder attribute registers one builder, so a method marked twice builds
            // two scenes; the method must be parameterless and return void, or CreateDelegate
            // throws.
            foreach (var m in typeof(GamePlayer).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                foreach (var a in m.GetCustomAttributes<SceneBuilderAttribute>())
                    Engine.RegisterScene(a.Scene, (Action)Delegate.CreateDelegate(typeof(Action), m));
            Engine.RunStartupMethods(typeof(AutoUIDeployer).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
            Engine.Load(firstScene);
            Engine.RunStartupMethods(typeof(AutoUIDeployer).Assembly, RuntimeInitializeLoadType.AfterSceneLoad);
            Settle();
        }

        /// <summary>Runs frames until nothing is pending for a while (at most a minute of game time).</summary>
        public void Settle(int quietFrames = 10)
        {
            int quiet = 0;
            for (int i = 0; i < 600 && quiet < quietFrames; i++)
            {
                Engine.Step();
                // quiet counts consecutive idle frames, and one busy frame resets it; with the
                // default of 10, the loop ends after ten idle frames in a row or after 600 steps.
                quiet = Engine.Idle && (Talk == null || Talk.Waiting) ? quiet + 1 : 0;
            }
        }

        /// <summary>
        /// Returns an empty list when no scene is loaded.
        /// </summary>
        public IEnumerable<string> SceneNames => UnityEngine.SceneManagement.SceneManager.sceneCount == 0 ? new string[0]
            : Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);

        /// <summary>Runs one command line; false on quit.</summary>
        public bool Execute(string line)
        {
            // The count of 2 splits only at the first space, so "type Name hello world" gives
            // "type" and "Name hello world".
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank line is ignored and does not step any frames.
            if (parts.Length == 0) return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                // quit, show and unknown verbs return before Settle; every other verb breaks out
                // of the switch and settles afterwards.
                case "quit": return false;
                case "show": Show(); return true;
                case "click": Act<Button>(arg, b => b.Press() ? null : "not pressable"); break;
                // For "type Name", arg becomes "Name " and WithValue splits at that trailing
                // space, giving the text "".
                case "type": WithValue(arg.Contains(' ') ? arg : arg + " ", (name, text) => Type(name, text)); break; // no text: empties the field
                // Any value other than "on" turns the toggle off.
                case "toggle": WithValue(arg, (name, v) => Act<Toggle>(name, t => { if (!t.IsInteractable()) return "not pressable"; t.isOn = v == "on"; return null; })); break;
                case "pick": WithValue(arg, (name, v) => Act<Dropdown>(name, d => { d.value = int.Parse(v); return null; })); break;
                case "slide": WithValue(arg, (name, v) => Slide(name, float.Parse(v, CultureInfo.InvariantCulture))); break;
                case "walk": Walk(arg); break;
                case "tap":
                    var xy = arg.Split(' ');
                    // The coordinates are parsed with the invariant culture, so "1.5" reads the
                    // same in any locale.
                    Input.Tap(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                    break;
                case "choose":
                    // An argument that is not a number reaches Choose as -1; the message prints
                    // when no talk is open or Choose returns false.
                    if (Talk == null || !Talk.Choose(int.TryParse(arg, out var n) ? n : -1)) Console.WriteLine($"no menu item {arg}");
                    break;
                case "wait":
                    // Converts seconds to frames, truncating: with a frame time of 0.05, "wait 2"
                    // steps 40 frames, and Settle still runs afterwards.
                    Engine.Step((int)(float.Parse(arg, CultureInfo.InvariantCulture) / Engine.FrameTime));
                    break;
                default: Console.WriteLine($"unknown command: {parts[0]}"); return true;
            }
            Settle();
            return true;
        }

        static void WithValue(string arg, Action<string, string> act)
        {
            // The split is at the first space, so a name cannot hold spaces but a value can, as in
            // "type Name two words".
            int at = arg.IndexOf(' ');
            if (at < 0) { Console.WriteLine("missing value"); return; }
            act(arg.Substring(0, at), arg.Substring(at + 1));
        }

        /// <summary>Active components of that kind named NAME, or NAME#i for the i-th of them.</summary>
        public static T Find<T>(string name) where T : Component
        {
            int index = 1;
            int hash = name.LastIndexOf('#');
            // hash > 0 keeps a leading "#" as part of the name. For "OK#2" the name is "OK" and
            // the index 2. For a suffix that is not a number, TryParse leaves index at 0 and the
            // whole string stays the name.
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
            // Skip(index - 1) makes the index 1-based; an index of 0 gives Skip(-1), which skips
            // nothing.
            return Visible<T>().Where(c => c.name == name).Skip(index - 1).FirstOrDefault();
        }

        /// <summary>Active components not under a hidden canvas.</summary>
        public static IEnumerable<T> Visible<T>() where T : Component =>
            Object.FindObjectsOfType<T>().Where(c =>
            {
                // Walks up every parent; a disabled Canvas at any level hides the component even
                // though its object is active.
                for (var t = c.transform; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled) return false;
                return true;
            });

        static void Act<T>(string name, Func<T, string> act) where T : Component
        {
            var c = Find<T>(name);
            // act returns null on success or a message saying why it could not act.
            var problem = c == null ? $"no {typeof(T).Name.ToLower()} named {name}" : act(c);
            if (problem != null) Console.WriteLine(problem);
        }

        static void Type(string name, string text)
        {
            // A TMP input field is tried first and set directly, with no interactable check; the
            // legacy InputField must be interactable.
            var tmp = Find<TMPro.TMP_InputField>(name);
            if (tmp != null) { tmp.text = text; return; }
            Act<InputField>(name, f => { if (!f.IsInteractable()) return "not editable"; f.Type(text); return null; });
        }

        static void Slide(string name, float v)
        {
            // A slider is tried before a scrollbar of the same name.
            var s = Find<Slider>(name);
            if (s != null) { s.value = v; return; }
            Act<Scrollbar>(name, b => { b.value = v; return null; });
        }

        /// <summary>Walks the player (the object with a rader) to the named staff member, tutorial NPC or
        /// clerk until its trigger fires.</summary>
        void Walk(string name)
        {
            var walker = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m is NPCRader || m is Scenes.World.TutorialRader);
            // A match is an NPCInfo or TutorialNpc by its Npc's name, a ClerkInfo by its Npc's
            // name or the word "clerk", or a TutorialNpc by its object name; a null Npc never
            // matches by name.
            var target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m =>
                m is NPCInfo i && i.Npc?.Name == name || m is ClerkInfo c && (c.Npc?.Name == name || name == "clerk") || m is Scenes.World.TutorialNpc t && (t.Npc?.Name == name || t.name == name));
            if (walker == null || target == null) { Console.WriteLine($"nobody to walk to named {name}"); return; }
            var agent = walker.GetComponent<UnityEngine.AI.NavMeshAgent>();
            string scene = SceneNames.FirstOrDefault();
            // Stops when the first scene's name changes (the trigger loaded another scene), when
            // either object is destroyed, or after 600 frames.
            for (int i = 0; i < 600 && SceneNames.FirstOrDefault() == scene; i++)
            {
                if (walker == null || target == null) break;
                // straight to a spot beside the target clear of the others: passing them would talk to them first
                var spot = Beside(walker.gameObject, target.gameObject);
                // The spot is recomputed each frame in case the target moves; Warp places the
                // agent without path-finding.
                if (agent != null) agent.Warp(spot);
                else walker.transform.position = spot;
                Engine.Step();
            }
        }

        static Vector3 Beside(GameObject walker, GameObject target)
        {
            var others = Object.FindObjectsOfType<Collider>().Where(c => c.enabled && c.gameObject != walker && c.gameObject != target).ToArray();
            for (int k = 0; k < 16; k++)
            {
                // Tries 16 points 1.5 units from the target, 22.5 degrees apart, starting on +x: k
                // = 4 gives the offset (0, 0, 1.5).
                var p = target.transform.position + new Vector3((float)Math.Cos(k * Math.PI / 8), 0, (float)Math.Sin(k * Math.PI / 8)) * 1.5f;
                // A point is taken only if its horizontal distance to every other enabled
                // collider's centre exceeds that collider's radius plus 1; if no point passes, the
                // target's own position is used.
                if (others.All(c => new Vector3(c.transform.position.x - p.x, 0, c.transform.position.z - p.z).magnitude > c.radius + 1)) return p;
            }
            return target.transform.position;
        }

        /// <summary>What a player would read: active texts (with their colour), images, pressable buttons, toggles, fields and the menu.</summary>
        public void Show()
        {
            Console.WriteLine($"== {string.Join(" + ", SceneNames)} ==");
            foreach (var c in Visible<Component>())
            {
                switch (c)
                {
                    // Skips texts that are empty, disabled, labels of a pressable button, or
                    // direct children of an input field or dropdown, since those lines already
                    // show them. The label of a button that cannot be pressed still prints here.
                    case Text t when t.enabled && t.text != "" && !(t.GetComponentInParent<Button>() is Button pressable && pressable.IsInteractable())
                        && t.transform.parent?.GetComponent<InputField>() == null && t.transform.parent?.GetComponent<Dropdown>() == null:
                        Console.WriteLine($"{t.name}: {t.text}{Tint(t.color)}");
                        break;
                    // Images print only if visible, outside buttons and without child text, so the
                    // decorative ones are not labelled twice.
                    case Image i when i.enabled && i.color.a > 0 && i.GetComponentInParent<Button>() == null && i.GetComponentInChildren<Text>() == null:
                        Console.WriteLine($"({i.name})");
                        break;
                    // Buttons that cannot be pressed are not listed.
                    case Button b when b.IsInteractable():
                        var label = string.Join(" / ", b.GetComponentsInChildren<Text>().Select(x => x.text).Where(x => x != ""));
                        Console.WriteLine(label == "" ? $"[{b.name}]" : $"[{b.name}] {label}");
                        break;
                    case Toggle g:
                        Console.WriteLine($"<{g.name}: {(g.isOn ? "on" : "off")}{(g.IsInteractable() ? "" : ", off limits")}>");
                        break;
                    case Dropdown d:
                        Console.WriteLine($"<{d.name}: {d.value} of {string.Join(" / ", d.options.Select(o => o.text))}>");
                        break;
                    case InputField f:
                        Console.WriteLine($"<{f.name}: \"{f.text}\">");
                        break;
                    case TMPro.TMP_InputField f:
                        Console.WriteLine($"<{f.name}: \"{f.text}\">");
                        break;
                    case Scrollbar s:
                        Console.WriteLine($"<{s.name}: {s.value:0.##}>");
                        break;
                }
            }
            // The talk menu, if any, prints after the components.
            Talk?.ShowMenu();
        }

        /// <summary>A text's colour when it is not the default white: green and red by name, others as #RRGGBB.</summary>
        static string Tint(Color c) => c == Color.white ? "" : c == Color.green ? " (green)" : c == Color.red ? " (red)"
            : $" (#{(int)Math.Round(c.r * 255):X2}{(int)Math.Round(c.g * 255):X2}{(int)Math.Round(c.b * 255):X2})";
    }
}
