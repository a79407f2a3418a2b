/*
 * Sends a NavMeshAgent to the world point the player clicks or taps, and holds it in place while
 * the IsControll object is active. Each frame, Update gets a screen point from TryTapPoint and
 * skips it if IsUGUIHit finds UI there. Otherwise it raycasts from the main camera, up to 100
 * units, and sets the point it hits as the destination.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.AI;
using System.Collections.Generic;

public class MoveToClickPoint : MonoBehaviour
{
    private NavMeshAgent agent;

    public GameObject IsControll;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// タップされた画面上の座標を取得します
    /// </summary>
    bool TryTapPoint(out Vector2 vec)
    {
        // A mouse button counts on every frame it is held, but a touch counts only on its first
        // frame, so dragging the mouse keeps redirecting the agent.
        if (Input.GetMouseButton(0))
        {
            vec = Input.mousePosition;
            return true;
        }
        else if (Input.touchCount != 0)
        {
            var touch = Input.touches.First();
            if (touch.phase == TouchPhase.Began)
            {
                vec = Input.touches.First().position;
                return true;
            }
        }

        vec = Vector2.zero;
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsControll.activeSelf)
        {
            if (TryTapPoint(out var point))
            {
                if (IsUGUIHit(point))
                    return;
                
                RaycastHit hit;

                // Main Cameraから見て、クリックされた画面上の座標から放射線上に伸びるrayを考える。
                // その時rayに当たったオブジェクトの情報をhitに代入する。
                // max distanceはここでは100（100m）
                if (Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit, 100))
                {
                    // rayがhitしたposition = クリックされた場所にagentを移動
                    agent.destination = hit.point;
                }
            }
        }
        else
        { 
            // Setting the destination to the agent's own position stops it on each frame the
            // controls are active.
            agent.destination = transform.position;
        }

    }

    /// <summary>
    /// Any result from the EventSystem's raycasters counts as a UI hit; the Vector2 tap point
    /// arrives here with z set to 0.
    /// </summary>
    public static bool IsUGUIHit(Vector3 screenPos)
    {
        // マウスで、UIオブジェクトをクリックしているか判定
        var eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPos;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);

        // クリック対象のオブジェクトが存在するかどうか
        return results.Count > 0;
    }
}
