/*
 * Plays the OK sound effect when it is registered, then toggles which sub-menu is open and passes
 * that state to the Animator's "SubMenuStatus" integer. RestWork loads the "RestWork01" text asset
 * into EventParser's static fields and switches to the "talk" scene.
 */
namespace Scenes.MainUI
{
    using UnityEngine;

    public class MenuController : MonoBehaviour
    {
        Animator MenuAnimator;

        /// <summary>
        /// 0 means no sub-menu is open. CompanyMenuClick sets 1 and ActionMenuClick sets 2.
        /// </summary>
        int SubMenuStatus;

        void Start()
        {
            MenuAnimator = this.GetComponent<Animator>();
        }

        //会社メニューをクリック
        public void CompanyMenuClick()
        {
            if (Util.Sounds.SoundManager.Instance.IsContainsSE(Util.Sounds.SE.OK))
            {
                Util.Sounds.SoundManager.Instance.PlaySE(Util.Sounds.SE.OK, false, 0f, false);
            }

            // Clicking the open menu again closes it. For example, status 1 plus a company click
            // gives 0, while status 2 plus a company click switches straight to 1.
            if (SubMenuStatus == 1)
            {
                SubMenuStatus = 0;
            }
            else
            {
                SubMenuStatus = 1;
            }

            MenuAnimator.SetInteger("SubMenuStatus", SubMenuStatus);
        }

        //行動メニューをクリック
        public void ActionMenuClick()
        {
            if (Util.Sounds.SoundManager.Instance.IsContainsSE(Util.Sounds.SE.OK))
            {
                Util.Sounds.SoundManager.Instance.PlaySE(Util.Sounds.SE.OK, false, 0f, false);
            }

            if (SubMenuStatus == 2)
            {
                SubMenuStatus = 0;
            }
            else
            {
                SubMenuStatus = 2;
            }

            MenuAnimator.SetInteger("SubMenuStatus", SubMenuStatus);
        }

        public void RestWork()
        {
            string scriptName = "RestWork01";

            // Static fields outlive LoadScene, so these values are still set when the talk scene
            // starts.
            Builds.Event.Script.EventParser.EventDefined = Resources.Load(scriptName) as TextAsset;
            Builds.Event.Script.EventParser.Npc = null;
            Builds.Event.Script.EventParser.ThirdPartyName = "ビル管理人";
            Builds.Event.Script.EventParser.Applicant = null;
            
            UnityEngine.SceneManagement.SceneManager.LoadScene("talk");
        }
    }
}
