/*
 * Builds the main UI's bottom bar and keeps its two sub-menus in step with an animator value. The
 * builder puts the menu controller, an Animator, a scene opener and SubMenuStates on one object,
 * then adds two hidden sub-menus of buttons. Every frame, SubMenuStates reads the Animator's
 * SubMenuStatus and shows or hides the sub-menus to match. Most buttons load a scene by passing
 * its name to SceneOpener.Open.
 */
using Scenes.MainUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player.Builders
{
    /// <summary>The menu animator controller's part: SubMenuStatus 1 shows the company menu, 2 the
    /// action menu, 0 neither.</summary>
    public class SubMenuStates : MonoBehaviour
    {
        public Animator Animator;
        public GameObject CompanyMenu, ActionMenu;

        void Update()
        {
            int status = Animator.GetInteger("SubMenuStatus");
            // SetActive runs only when the state differs, so steady frames make no activation
            // calls. A status of 2 turns CompanyMenu off and ActionMenu on, and any value other
            // than 1 or 2 hides both.
            if (CompanyMenu.activeSelf != (status == 1)) CompanyMenu.SetActive(status == 1);
            if (ActionMenu.activeSelf != (status == 2)) ActionMenu.SetActive(status == 2);
        }
    }

    /// <summary>A scene button's plain action: load a scene.</summary>
    public class SceneOpener : MonoBehaviour
    {
        public void Open(string scene) => SceneManager.LoadScene(scene);
    }

    static class MainUIScene
    {
        [SceneBuilder("MainUI")]
        static void Build()
        {
            var header = Make<HeaderController>("Header");
            header.Header.color = new Color(0.2f, 0.4f, 0.6f); // the header bar's own colour, past days fade into it
            var bottom = Obj("BottomBar");
            bottom.AddComponent<Canvas>();
            bottom.AddComponent<UIStoper>().UIType = UIType.Bottom;
            var menu = bottom.AddComponent<MenuController>();
            var animator = bottom.AddComponent<Animator>();
            var opener = bottom.AddComponent<SceneOpener>();
            Button("CompanyMenu", bottom.transform, menu, nameof(MenuController.CompanyMenuClick));
            Button("ActionMenu", bottom.transform, menu, nameof(MenuController.ActionMenuClick));
            // The trailing string is the argument handed to Open, here the name of the scene
            // loaded on click.
            Button("WorldButton", bottom.transform, opener, nameof(SceneOpener.Open), "World");

            // The sub-menus start inactive, and SubMenuStates turns them on from the animator
            // state.
            var company = Obj("CompanySubMenu", bottom.transform, false);
            company.AddComponent<SubMenuAnimationHelper>();
            Button("CompanyDetailButton", company.transform, opener, nameof(SceneOpener.Open), "CompanyDetail");
            Button("OrgTreeButton", company.transform, opener, nameof(SceneOpener.Open), "OrgTree");
            Button("RecruitButton", company.transform, opener, nameof(SceneOpener.Open), "RecruitDetail");
            Button("OptionsButton", company.transform, opener, nameof(SceneOpener.Open), "Options");

            var action = Obj("ActionSubMenu", bottom.transform, false);
            action.AddComponent<SubMenuAnimationHelper>();
            Button("MemberButton", action.transform, opener, nameof(SceneOpener.Open), "Member");
            Button("ApplicantButton", action.transform, opener, nameof(SceneOpener.Open), "Applicant");
            Button("TelListButton", action.transform, opener, nameof(SceneOpener.Open), "TelList");
            // Unlike its siblings, this button calls the menu controller directly and loads no
            // scene.
            Button("RestWorkButton", action.transform, menu, nameof(MenuController.RestWork));

            // This component is added last, once the animator and both sub-menus exist, because
            // its Update reads all three.
            var states = bottom.AddComponent<SubMenuStates>();
            states.Animator = animator;
            states.CompanyMenu = company;
            states.ActionMenu = action;
        }
    }
}
