/*
 * Fills one NPC row from Npc in Start and, from View, builds a chat-and-quiz event for that NPC
 * and then switches to the talk scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Builds.Event.Script;
using GameCore.Data;

namespace Scenes.CEOAction
{
	public class TelListView : MonoBehaviour
	{
		[SerializeField]
		public Text CharismaText;
		[SerializeField]
		public Text LeadershipText;
		[SerializeField]
		public Text TechnologyText;
		[SerializeField]
		public Text SalesText;
		[SerializeField]
		public Text NameText;

		/// <summary>
		/// Must be assigned before Start runs, because Start reads it without a null check.
		/// </summary>
		public NpcData Npc;

		// Use this for initialization
		void Start()
		{
			// This field shows the NPC's Price, not a level.
			CharismaText.text = Npc.Price.ToString();
			LeadershipText.text = Npc.Leadership.Lv.ToString();
			TechnologyText.text = Npc.Technology.Lv.ToString();
			SalesText.text = Npc.Sales.Lv.ToString();
			NameText.text = Npc.Name;
		}

		/// <summary>
		/// 選択したNpcのチャットをするためのイベントを作り、シーン遷移する
		/// </summary>
		public void View()
		{
			EventParser.ChatAndQuiz(Npc);

			SceneManager.LoadScene("talk");
		}
	}
}
