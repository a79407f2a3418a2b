/*
 * Opens and closes one org bar's child container and asks Unity's layout system to rebuild the
 * parent list afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Util.Sounds;
using Util.Singleton;

namespace Scenes.CompanyInfo
{
	public class SubTree : MonoBehaviour
	{
		[SerializeField]
		public Text OpenClose;

		[SerializeField]
		public GameObject Container;

		[SerializeField]
		public RectTransform ParentContainer;

		// Update is called once per frame
		void Update()
		{
			if (null != ParentContainer)
			{
				// Runs every frame for any bar with a ParentContainer, starting a new rebuild
				// coroutine each time.
				StartCoroutine(recursiveLayoutEvent());
			}
		}

		public void OnClick()
		{
			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}

			if (Container.activeInHierarchy)
			{
				OpenClose.text = "↓";
				Container.SetActive(false);
			}
			else
			{
				OpenClose.text = "↑";
				Container.SetActive(true);
			}
			StartCoroutine(recursiveLayoutEvent());
		}

		IEnumerator recursiveLayoutEvent()
		{
			// Waits for the end of the frame so the rebuild sees the activation change.
			yield return new WaitForEndOfFrame();
			LayoutRebuilder.MarkLayoutForRebuild(ParentContainer);
		}
	}
}
