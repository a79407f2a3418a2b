/*
 * Binds a tutorial object to NPC data and makes it walk after Target. NpcIndex picks the entry at
 * that position among the Company.Instance.Npcs values, and an index past the end picks the clerk.
 */
using UnityEngine;
using GameCore.Data;
using System.Linq;
using UnityEngine.AI;

namespace Scenes.World
{
    public class TutorialNpc : MonoBehaviour
    {
        [SerializeField] public int NpcIndex;
        [SerializeField] public NpcData Npc;
        [SerializeField] public Transform Target;

        private NavMeshAgent agent;

        private void Start()
        {
            if (NpcIndex < Company.Instance.Npcs.Count)
            {
                Npc = Company.Instance.Npcs.Select(e => e.Value).ToArray()[NpcIndex];
            }
            else
            {
                Npc = Company.Instance.Clerk;
            }
            agent = GetComponent<NavMeshAgent>();
        }

        private void Update()
        {
            if (Target != null)
            {
                // Setting the destination on every frame lets the agent track a moving target.
                agent.destination = Target.position;
            }
        }
    }
}
