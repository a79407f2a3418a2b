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
        public static GameObject Walker(Transform scene, Vector3 start = default)
        {
            var player = Obj("Player", scene);
            player.tag = "Player";
            player.transform.position = start;
            player.AddComponent<NavMeshAgent>();
            player.AddComponent<CapsuleCollider>().isTrigger = true;
            player.Add<MoveToClickPoint>().IsControll.SetActive(false);
            var camera = Obj("Main Camera", scene);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraControl>();
            camera.transform.position = start + new Vector3(0, 20, -5);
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

        /// <summary>A UI object placed on the screen (it has a RectTransform).</summary>
        static GameObject UiObj(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A name tag over a figure: the name, and below it the stat EasySwitch chose.</summary>
        static GameObject NameTag(string name, Transform parent, out Text nameView, out Text paramView)
        {
            var tag = UiObj(name, parent);
            tag.AddComponent<Image>();
            nameView = Make<Text>("NameView", tag.transform);
            paramView = Make<Text>("ParamView", tag.transform);
            tag.AddComponent<EmptynameToHide>().Name = nameView;
            return tag;
        }

        [SceneBuilder("World")]
        static void Build()
        {
            var root = Obj("World").transform;
            // the player starts in front of the desks; the clerk walks around its seat (SeatPos, never set: the origin)
            Walker(root, new Vector3(0, 0, -9)).AddComponent<NPCRader>();
            var prefabs = Prefabs("World");
            var factory = Make<NPCFactory>("NPCFactory", root);
            factory.NPCObject = StaffFigure(prefabs);
            var staffTag = NameTag("NameTag", prefabs, out var nameView, out var paramView).AddComponent<UIFollowTarget>();
            staffTag.NameView = nameView;
            staffTag.ParamView = paramView;
            factory.NPCInfoObject = staffTag.gameObject;
            factory.InfoDeployTo.gameObject.AddComponent<Canvas>();
            Button("EasySwitch", root, factory, nameof(NPCFactory.EasySwitch));

            var clerk = factory.Cleak.gameObject;
            clerk.tag = "Clerk";
            clerk.AddComponent<NavMeshAgent>();
            clerk.AddComponent<BoxCollider>();
            var clerkTag = NameTag("ClerkTag", factory.InfoDeployTo, out nameView, out paramView).AddComponent<UIFollowClerkTarget>();
            clerkTag.NameView = nameView;
            clerkTag.ParamView = paramView;
            clerkTag.targetinfo = factory.Cleak;
        }
    }
}
