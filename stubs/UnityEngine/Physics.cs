// Stand-in for Unity's physics: colliders as spheres of their radius around their object; a trigger
// message fires on the frame two colliders (one a trigger) start to overlap; Raycast hits the ground plane.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public float radius { get; set; } = 1f;
    }
    public class BoxCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Hits the ground plane y = 0 within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.MaxValue)
        {
            hit = default;
            if (ray.direction.y >= 0 || ray.origin.y < 0) return false;
            float t = -ray.origin.y / ray.direction.y;
            if (t > maxDistance) return false;
            // Hits no colliders and leaves hit.collider null, unlike Unity, whose Raycast reports
            // the collider struck.
            hit = new RaycastHit { point = ray.origin + ray.direction * t };
            return true;
        }

        internal static void CheckTriggers()
        {
            var all = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = 0; j < all.Length; j++)
                {
                    var a = all[i]; var b = all[j];
                    if (i == j || a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    var d = a.transform.position - b.transform.position;
                    // Overlap ignores height and treats each collider as a circle of its radius;
                    // unlike Unity, only OnTriggerEnter is sent, never OnTriggerStay or
                    // OnTriggerExit.
                    if (new Vector3(d.x, 0, d.z).magnitude > a.radius + b.radius) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                        foreach (var mb in a.gameObject.GetComponents<MonoBehaviour>()) if (mb.enabled) Engine.Message(mb, "OnTriggerEnter", b);
                }
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight to its destination at its speed each frame.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3? target;
        public float speed { get; set; } = 3.5f;
        public Vector3 destination { get => target ?? transform.position; set => target = value; }
        public void Warp(Vector3 p) { transform.position = p; target = null; }
        void Update()
        {
            if (target.HasValue)
                transform.position = Vector3.MoveTowards(transform.position, target.Value, speed * Time.deltaTime);
        }
    }
}
