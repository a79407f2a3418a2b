/*
 * Edits the company's recruiting settings: Start copies the shared Recruit object into the
 * toggles, and ExecuteRecruitChange writes any differing toggle back into that same object and
 * then loads the World scene. Nothing here saves the changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using GameCore.Data;
using GameCore.Define;
using Util.Sounds;
using Util.Singleton;

namespace Scenes.CompanyInfo
{
	public class RecruitDetail : MonoBehaviour
	{
		[SerializeField]
		public Toggle MyHomepageToggle;
		[SerializeField]
		public Toggle OtherSiteToggle;
		[SerializeField]
		public Toggle EngineerCharengeToggle;
		[SerializeField]
		public Toggle WelcomeToggle;
		[SerializeField]
		public Toggle PermitToggle;
		[SerializeField]
		public Toggle CannotToggle;
		[SerializeField]
		public Toggle PrefferedToggle;
		[SerializeField]
		public Toggle ExtendToggle;

		// Use this for initialization
		void Start()
		{
			Recruit myRecruit = Company.Instance.MyRecruit;

			MyHomepageToggle.isOn = myRecruit.MyHomepage;
			OtherSiteToggle.isOn = myRecruit.OtherSite;
			EngineerCharengeToggle.isOn = myRecruit.EngineerCharenge;
			// The three elementary toggles show one choice; a value outside the three cases leaves
			// them as set in the scene.
			switch (myRecruit.Elementary)
			{
				case ElementaryType.Welcome:
					WelcomeToggle.isOn = true;
					PermitToggle.isOn = false;
					CannotToggle.isOn = false;
					break;
				case ElementaryType.Permit:
					WelcomeToggle.isOn = false;
					PermitToggle.isOn = true;
					CannotToggle.isOn = false;
					break;
				case ElementaryType.Cannot:
					WelcomeToggle.isOn = false;
					PermitToggle.isOn = false;
					CannotToggle.isOn = true;
					break;
			}
			PrefferedToggle.isOn = myRecruit.ExperiencePreferred;
			ExtendToggle.isOn = myRecruit.MemberExtend;

			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}
		}

		public void MenuClose()
		{
			// Loads World in single mode and replaces this scene, so leaving without
			// ExecuteRecruitChange drops the toggle edits.
			SceneManager.LoadScene("World");
		}

		public void ExecuteRecruitChange()
		{
			Recruit myRecruit = Company.Instance.MyRecruit;

			// Each field is written only when the toggle differs from the stored value.
			if (MyHomepageToggle.isOn != myRecruit.MyHomepage)
			{
				myRecruit.MyHomepage = MyHomepageToggle.isOn;
			}
			if (OtherSiteToggle.isOn != myRecruit.OtherSite)
			{
				myRecruit.OtherSite = OtherSiteToggle.isOn;
			}
			if (EngineerCharengeToggle.isOn != myRecruit.EngineerCharenge)
			{
				myRecruit.EngineerCharenge = EngineerCharengeToggle.isOn;
			}

			// Read back with Welcome first, then Permit, and Cannot when neither is on; if both
			// Welcome and Permit were on, Welcome wins.
			ElementaryType elemType = ElementaryType.Cannot;
			if (WelcomeToggle.isOn)
			{
				elemType = ElementaryType.Welcome;
			}
			else if (PermitToggle.isOn)
			{
				elemType = ElementaryType.Permit;
			}

			if (elemType != myRecruit.Elementary)
			{
				myRecruit.Elementary = elemType;
			}

			if (PrefferedToggle.isOn != myRecruit.ExperiencePreferred)
			{
				myRecruit.ExperiencePreferred = PrefferedToggle.isOn;
			}
			if (ExtendToggle.isOn != myRecruit.MemberExtend)
			{
				myRecruit.MemberExtend = ExtendToggle.isOn;
			}

			MenuClose();
		}
	}
}
