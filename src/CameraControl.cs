/*
 * Makes the camera follow the Player-tagged object at the offset measured between the two at
 * start.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    private GameObject player;
    private Vector3 offset = Vector3.zero;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        offset = transform.position - player.transform.position;
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the player's movement for this frame is already
    /// applied.
    /// </summary>
    private void LateUpdate()
    {
        Vector3 pos = this.transform.position;
        pos.x = player.transform.position.x + offset.x;
        pos.y = player.transform.position.y + offset.y;
        pos.z = player.transform.position.z + offset.z;
        this.transform.position = pos;
    }
}
