using Fungus;
using Scenes.Options;
using Scenes.World;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Builders
{
    /// <summary>The name shown over a tutorial figure, as the player reads it on the screen.</summary>
    public class TutorialNameTag : MonoBehaviour
    {
        public TutorialNpc Figure;
        public Text Name;

        void LateUpdate() => Name.text = Figure.Npc?.Name ?? "";
    }

    static class StartScenes
    {
        /// <summary>Company and president name fields, the four starting members to tick (one at a time),
        /// the two name-part lists, and the start and tutorial buttons. MainUI's bottom bar is hidden.</summary>
        [SceneBuilder("GameStart")]
        static void BuildGameStart()
        {
            var setUp = Make<SetUp>("SetUp");
            setUp.gameObject.AddComponent<UICanceller>();
            setUp.Descript.SetActive(false);
            setUp.CharaSelect.SetActive(false);
            setUp.NameSpecify.SetActive(false);
            var group = setUp.CharaSelect.AddComponent<ToggleGroup>();
            group.allowSwitchOff = true;
            setUp.TargetNpc = new Toggle[4];
            setUp.OrgNames = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                var toggle = setUp.TargetNpc[i] = Make<Toggle>("TargetNpc", setUp.CharaSelect.transform);
                toggle.group = group;
                On(toggle.onValueChanged, setUp, nameof(SetUp.ChangeToggle));
                setUp.OrgNames[i] = Make<Text>("OrgNames", toggle.transform);
            }
            setUp.NameSelects = new Dropdown[2];
            for (int i = 0; i < 2; i++) setUp.NameSelects[i] = (Dropdown)Part(typeof(Dropdown), "NameSelects", setUp.NameSpecify.transform);
            Button("MainExecute", setUp.transform, setUp, nameof(SetUp.MainExecute));
            Button("executeTutorial", setUp.transform, setUp, nameof(SetUp.executeTutorial));
        }

        /// <summary>The town of the tutorial: the walking player with a tutorial rader, the four starting
        /// members and (hidden until the fifth stage) the clerk standing round it, and Talk with its
        /// dialog. MainUI's bottom bar is hidden.</summary>
        [SceneBuilder("TutorialWorld")]
        static void BuildTutorialWorld()
        {
            var root = Obj("TutorialWorld").transform;
            root.gameObject.AddComponent<UICanceller>();
            var player = WorldScene.Walker(root);
            player.AddComponent<TutorialRader>();

            var talk = Obj("Talk", root).AddComponent<Talk>();
            talk.Player = player.transform;
            talk.Camera = root.Find("Main Camera");
            talk.Dialog = Make<SayDialog>("Dialog", talk.transform);
            // apart enough that a straight walk between two of them passes no third one
            var spots = new[] { new Vector3(-6, 0, 6), new Vector3(6, 0, 6), new Vector3(-6, 0, -6), new Vector3(6, 0, -6), new Vector3(0, 0, 10) };
            talk.TutorialNpcs = new GameObject[spots.Length];
            for (int i = 0; i < spots.Length; i++)
            {
                var npc = talk.TutorialNpcs[i] = Obj("TutorialNpc", root, i < spots.Length - 1);
                npc.tag = "NPC";
                npc.transform.position = spots[i];
                npc.AddComponent<NavMeshAgent>();
                npc.AddComponent<BoxCollider>();
                var figure = npc.AddComponent<TutorialNpc>();
                figure.NpcIndex = i;
                var tag = npc.AddComponent<TutorialNameTag>();
                tag.Figure = figure;
                tag.Name = Make<Text>("NameTag", npc.transform);
            }
        }
    }
}
