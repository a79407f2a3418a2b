/*
 * Shows one applicant's stats on a card, and through View starts the talk scene for that
 * applicant. Npc must be assigned before Start runs, as ApplicantDeploy does right after
 * instantiating. View sets the EventParser statics and then loads "talk", so the new parser's
 * Start sees them.
 */
namespace Scenes.CEOAction
{
    using System.Linq;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using GameCore.Data;
    using Builds.Event.Script;

    public class ApplicantView : MonoBehaviour
    {

        public Text CharismaLabel = null;
        public Text LeadershipLabel = null;
        public Text TechnologyLabel = null;
        public Text SalesLabel = null;
        public Text CharismaText = null;
        public Text LeadershipText = null;
        public Text TechnologyText = null;
        public Text SalesText = null;
        public Text NameText = null;
        public NpcData Npc = null;

        // Use this for initialization

        private void Start()
        {
            // In normal mode the charisma slot shows money, not charisma. In IsbnMode the labels
            // hold the current values, with money and favor level together in the first slot, and
            // the texts show each stat's NextLvReq.
            if (!Company.Instance.IsbnMode)
            {
                CharismaText.text = Npc.Money.ToString();
                LeadershipText.text = Npc.Leadership.Lv.ToString();
                TechnologyText.text = Npc.Technology.Lv.ToString();
                SalesText.text = Npc.Sales.Lv.ToString();

            }
            else
            {
                CharismaLabel.text = Npc.Money.ToString() + "-" + Npc.Favor.Lv.ToString() + "-";
                LeadershipLabel.text = Npc.Leadership.Lv.ToString() + "-";
                TechnologyLabel.text = Npc.Technology.Lv.ToString() + "-";
                SalesLabel.text = Npc.Sales.Lv.ToString() + "-";

                CharismaText.text = Npc.Favor.NextLvReq.ToString();
                LeadershipText.text = Npc.Leadership.NextLvReq.ToString();
                TechnologyText.text = Npc.Technology.NextLvReq.ToString();
                SalesText.text = Npc.Sales.NextLvReq.ToString();
            }
            NameText.text = Npc.Name;
        }

        public void View()
        {
            NpcData referrer = null;
            string eventName = "Applicant05";

            // An employee whose RelationalID contains this applicant's ID becomes the referrer,
            // taking the first match in Npcs order, and Applicant01 runs. Otherwise Applicant05
            // runs with Npc set to null.
            if (Company.Instance.Npcs.Any(e => e.Value.RelationalID.Contains(Npc.ID)))
            {
                referrer = Company.Instance.Npcs.Where(e => e.Value.RelationalID.Contains(Npc.ID)).Select(e => e.Value).First();
                eventName = "Applicant01";
            }

            // 次のイベント用のリソースを読み込む
            EventParser.EventDefined = Resources.Load(eventName) as TextAsset;
            EventParser.Npc = referrer;
            EventParser.ThirdPartyName = string.Empty;
            EventParser.Applicant = Npc;
            SceneManager.LoadScene("talk");
        }
    }
}
