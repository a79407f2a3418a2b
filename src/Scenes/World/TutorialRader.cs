/*
 * On touching an NPC, passes its data to EventParser, starts the talk scene and records where it
 * happened and which NPC it was, for Talk to read.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Builds.Event.Script;

namespace Scenes.World
{
    public class TutorialRader : MonoBehaviour
    {
        private string TargetTag = "NPC";

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag(TargetTag))
            {
                var npc = other.GetComponent<TutorialNpc>().Npc;
                EventParser.TutorialSet(npc);
                SceneManager.LoadScene("talk");
                
                // SceneManager.LoadScene completes in a later frame, so these statics are set
                // before the new scene's Talk.Start runs.
                Talk.EventPosition = other.gameObject.GetComponent<Transform>().position;
                Talk.TalkedIndex.Add( other.gameObject.GetComponent<TutorialNpc>().NpcIndex );
            }
        }
    }
}
