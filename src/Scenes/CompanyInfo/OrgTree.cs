/*
 * Builds a collapsible organization chart in a scroll view. Start derives one tint per depth from
 * the bar prefab's color. recursiveOrgTree then walks the company hierarchy and creates one bar
 * per entry. An entry with participants also gets a hidden container holding its children's bars,
 * and that entry's SubTree toggles the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using GameCore.Define;
using GameCore.Data;
using Util.Sounds;
using Util.Singleton;

namespace Scenes.CompanyInfo
{
	public class OrgTree : MonoBehaviour
	{
		[SerializeField]
		public Transform ScrollContent;
		[SerializeField]
		public GameObject NpcBar;
		[SerializeField]
		public GameObject Container;

		/// <summary>
		/// Tints for depths 0 to 3: depth 0 keeps the prefab color and each deeper one adds (0.16,
		/// 0.12, 0.04), so depth 2 is the base plus (0.32, 0.24, 0.08).
		/// </summary>
		private Color[] levelColors = new Color[4];
		const string Spaces = "　　　　　　　　";

		// Use this for initialization
		void Start()
		{
			levelColors[0] = NpcBar.GetComponent<Image>().color;
			var backLevelColors = new Color(0.16f, 0.12f, 0.04f);
			for (var i = 1; i < levelColors.Length; i++)
			{
				levelColors[i] = levelColors[i - 1] + backLevelColors;
			}

			recursiveOrgTree(0, Company.Instance.Hierarchy.ToList(), ScrollContent);

			if (SoundManager.Instance.IsContainsSE(SE.menu_push))
			{
				SoundManager.Instance.PlaySE(SE.menu_push, false, 0.0f, false);
			}
		}

		void recursiveOrgTree(int level, List<HierarchyIndex> hierarchies, Transform transform)
		{
			foreach (var hierarchyIndex in hierarchies)
			{
				GameObject mydata = Instantiate(NpcBar, transform);
				mydata.SetActive(true);

				SubTree subTree = mydata.GetComponent<SubTree>();

				// Relies on the prefab's Text order: 0 open/close arrow, 1 name, 2 member count, 3
				// relation mark.
				var texts = mydata.GetComponentsInChildren<Text>();
				subTree.OpenClose = texts[0];

				var myButton = mydata.GetComponentInChildren<Button>().gameObject;

				var myNpc = hierarchyIndex.Npc;
				if (hierarchyIndex.Participant == null)
				{
					texts[0].text = string.Empty;
					myButton.SetActive(false);
				}
				else
				{
					texts[0].text = "↓";
					// Created right after its parent's bar under the same transform, so the
					// children list sits directly below that bar.
					GameObject childContainer = Instantiate(Container, transform);
					recursiveOrgTree(level + 1, hierarchyIndex.Participant, childContainer.transform);
					childContainer.SetActive(false);
					subTree.Container = childContainer;
					subTree.ParentContainer = transform as RectTransform;
				}

				string nameStr = string.Empty;
				if (0 < level)
				{
					// Two full-width spaces per depth; depth 2 indents by 4 of the 8 characters.
					nameStr = Spaces.Substring(0, level * 2);
				}
				nameStr += myNpc.Name;
				if (2 == myNpc.Name.Length)
				{
					nameStr += " ";
				}

				if (RollType.Member != myNpc.Roll)
				{
					nameStr += "　" + RollName.getName(myNpc.Roll);
				}

				texts[1].text = nameStr;

				if (RollType.Member != myNpc.Roll)
				{
					if (hierarchyIndex.Participant == null)
					{
						texts[2].text = "0人";
					}
					else
					{
						texts[2].text = hierarchyIndex.Participant.Count().ToString() + "人";
					}
				}
				else
				{
					texts[2].text = string.Empty;
				}

				if (Guid.Empty == myNpc.ParrentID)
				{
					texts[3].text = string.Empty;
				}
				else
				{
					var parentNpc = Company.Instance.Npcs[myNpc.ParrentID];
					// A null RelationalID compares as not true, so it shows no mark.
					if (parentNpc.RelationalID?.Contains(myNpc.ID) == true)
					{
						texts[3].text = "*";
					}
					else
					{
						texts[3].text = string.Empty;
					}
				}

				if (0 < level)
				{
					var mygimg = mydata.GetComponent<Image>();
					mygimg.color = levelColors[level];
				}

			}
		}

		public void OpenButton()
		{
			Debug.Log("SubTree");
		}
	}
}
