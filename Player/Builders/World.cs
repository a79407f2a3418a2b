using Scenes.World;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Builders
{
    static class WorldScene
    {
        /// <summary>The walking player and the camera above it, as World and TutorialWorld hold them.</summary>
        public static GameObject Walker(Transform scene)
        {
            var player = Obj("Player", scene);
            player.tag = "Player";
            player.AddComponent<NavMeshAgent>();
            player.AddComponent<CapsuleCollider>().isTrigger = true;
            player.Add<MoveToClickPoint>().IsControll.SetActive(false);
            var camera = Obj("Main Camera", scene);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraControl>();
            camera.transform.position = new Vector3(0, 20, -5);
            Obj("EventSystem", scene).AddComponent<EventSystem>();
            return player;
        }

        /// <summary>A staff figure: tagged NPC, walking, with its sprite named Tanuki.</summary>
        static GameObject StaffFigure(Transform prefabs)
        {
            var npc = Obj("NPC", prefabs);
            npc.tag = "NPC";
            npc.AddComponent<NavMeshAgent>();
            npc.AddComponent<BoxCollider>();
            npc.AddComponent<NPCInfo>();
            npc.AddComponent<AngleStoper>();
            Obj("Tanuki", npc.transform).AddComponent<SpriteRenderer>();
            return npc;
        }

        /// <summary>A name tag: follows its figure and shows the name and the chosen stat.</summary>
        static GameObject NameTag(Transform prefabs)
        {
            var tag = Obj("NameTag", prefabs);
            tag.AddComponent<Image>();
            var follow = tag.Add<UIFollowTarget>();
            tag.AddComponent<EmptynameToHide>().Name = follow.NameView;
            return tag;
        }

        [SceneBuilder("World")]
        static void Build()
        {
            var root = Obj("World").transform;
            Walker(root).AddComponent<NPCRader>();
            var prefabs = Prefabs("World");
            var factory = Make<NPCFactory>("NPCFactory", root);
            factory.NPCObject = StaffFigure(prefabs);
            factory.NPCInfoObject = NameTag(prefabs);
            factory.InfoDeployTo.gameObject.AddComponent<Canvas>();
            Button("EasySwitch", root, factory, nameof(NPCFactory.EasySwitch));

            var clerk = factory.Cleak.gameObject;
            clerk.tag = "Clerk";
            clerk.AddComponent<NavMeshAgent>();
            clerk.AddComponent<BoxCollider>();
            clerk.transform.position = new Vector3(-6, 0.5f, 8);
            var tag = Make<UIFollowClerkTarget>("ClerkTag", factory.InfoDeployTo);
            tag.targetinfo = factory.Cleak;
        }
    }
}
