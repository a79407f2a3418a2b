/*
 * Sets an NPC's look and movement. At start it tints the child sprite named Tanuki according to
 * the NPC's Trouble text. A coroutine then keeps switching the NavMeshAgent's destination between
 * a random point near Npc.SeatPos and the seat itself.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using GameCore.Data;

public class NPCInfo : MonoBehaviour 
{
    private NavMeshAgent nav;
    private bool isSolid = true;

    public NpcData Npc;

    // Start is called when the script starts
    void Start()
    {
        this.nav = this.GetComponent<NavMeshAgent>();
        SpriteRenderer target = null;
        foreach (var sr in this.GetComponentsInChildren<SpriteRenderer>())
        {
            if (sr.gameObject.name == "Tanuki")
            {
                target = sr;
                break;
            }
        }

        if( Npc.Trouble != string.Empty && target != null)
        {
            if(Npc.Trouble.StartsWith("Advice"))
            {
                target.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                target.color = new Color(1f, 0.5f, 0f, 1.0f);
            }
        }
        StartCoroutine(RandomMove());
    }

    private void ChangeWaypoint()
    {
        if (isSolid)
        {
            // Integer Random.Range gives a distance of 1..19. onUnitSphere is a 3D direction, so
            // the point also moves up or down. isSolid flips so that the next call goes back to
            // the seat.
            nav.destination = Npc.SeatPos + Random.onUnitSphere * Random.Range(1, 20);
            isSolid = false;
        }
        else
        {
            nav.destination = Npc.SeatPos;
            isSolid = true;
        }
    }

    IEnumerator RandomMove()
    {
        while (true)
        {
            ChangeWaypoint();
            // Integer Random.Range gives a whole 3 to 9 seconds between changes.
            yield return new WaitForSeconds(Random.Range(3, 10));
        }
    }
}
