/*
 * Adds one TelListView card under this transform for each NPC in Company.Instance.NpcTels, in that
 * collection's order, then plays a short rising sound effect when the sound manager has it.
 */
namespace Scenes.CEOAction
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using GameCore.Data;

    public class TelListDeploy : MonoBehaviour
    {
        public GameObject CharacterInfoObject;

        // Use this for initialization
        void Start()
        {
            foreach (var n in Company.Instance.NpcTels)
            {
                GameObject v = Instantiate(CharacterInfoObject, this.transform);
                v.GetComponent<TelListView>().Npc = n;
            }

            if (Util.Sounds.SoundManager.Instance.IsContainsSE(Util.Sounds.SE.ふわ_浮上_短))
            {
                Util.Sounds.SoundManager.Instance.PlaySE(Util.Sounds.SE.ふわ_浮上_短);
            }
        }
    }
}
