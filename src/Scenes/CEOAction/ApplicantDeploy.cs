/*
 * Adds one ApplicantView card under this transform for each free NPC whose role is Applicant and
 * whose favor level is above 4, in FreeNpcs order. The card's Npc is set right after Instantiate,
 * before its Start runs. A short rising sound then plays if it is registered.
 */
namespace Scenes.CEOAction
{
    using System.Linq;
    using UnityEngine;

    public class ApplicantDeploy : MonoBehaviour {

        public GameObject CharacterInfoObject;

        private void Start()
        {
            foreach (var e in GameCore.Data.Company.Instance.FreeNpcs.Where(e => e.Value.Favor.Lv > 4 && e.Value.Roll == GameCore.Define.RollType.Applicant).Select(e => e.Value))
            {
                var p = Instantiate(CharacterInfoObject, this.transform);
                p.GetComponent<ApplicantView>().Npc = e;
            }

            if (Util.Sounds.SoundManager.Instance.IsContainsSE(Util.Sounds.SE.ふわ_浮上_短))
            {
                Util.Sounds.SoundManager.Instance.PlaySE(Util.Sounds.SE.ふわ_浮上_短);
            }
        }
    }
}
