/*
 * On entering a trigger, passes the touched NPC or the clerk to EventParser and then switches to
 * the talk scene. Colliders with other tags are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Builds.Event.Script;

public class NPCRader : MonoBehaviour
{
    public List<GameObject> Detectors = new List<GameObject>();
	public TextAsset[] Scenarios;

    private string TargetTag = "NPC";
    private string ClerkTag = "Clerk";

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(TargetTag))
        {
            // An NPC-tagged object needs an NPCInfo component, or GetComponent returns null and
            // this line throws.
            var npc = other.GetComponent<NPCInfo>().Npc;
            EventParser.ChatAndQuiz(npc);
            SceneManager.LoadScene("talk");
        }
        else if (other.CompareTag(ClerkTag))
        {
            EventParser.ClerkSet(GameCore.Data.Company.Instance.Clerk); 
            SceneManager.LoadScene("talk");
        }
    }

    private void OnTriggerExit(Collider other)
    {

    }

    private void OnCollisionEnter(Collision collision)
    {
       
    }
}
