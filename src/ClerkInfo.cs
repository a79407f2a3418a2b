/*
 * Moves an NPC back and forth between its seat and random nearby points. A coroutine flips the
 * destination every 3 to 9 seconds, and isSolid tracks which leg comes next.
 */
using System.Collections;
using GameCore.Data;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class ClerkInfo : MonoBehaviour
{
    private NavMeshAgent nav;
    public NpcData Npc;
    private bool isSolid = true;

    private void Start()
    {
        nav = GetComponent<NavMeshAgent>();
        StartCoroutine(RandomMove());
    }

    private void ChangeWaypoint()
    {
        if (isSolid)
        {
            // The integer Range gives 1 to 19, so the target lies that many units from the seat in
            // a random direction.
            nav.destination = Npc.SeatPos + Random.onUnitSphere * Random.Range(1, 20);
            isSolid = false;
        }
        else
        {
            nav.destination = Npc.SeatPos;
            isSolid = true;
        }
    }

    private IEnumerator RandomMove()
    {
        while (true)
        {
            ChangeWaypoint();
            yield return new WaitForSeconds(Random.Range(3, 10));
        }
    }
}
