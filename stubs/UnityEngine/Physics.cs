// Stand-in for the Unity engine's 3D physics: colliders, rigidbodies that move their transform when
// told to, joints that keep their anchors, and Physics.OverlapBox over the live colliders. No
// simulation runs: each collider covers a unit box scaled by its transform, and boxes are tested
// axis-aligned.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
    }

    public sealed class Rigidbody : Component
    {
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    public class Joint : Component
    {
        [SerializeField] Vector3 m_ConnectedAnchor;

        public Vector3 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
    }

    public static class Physics
    {
        /// <summary>The enabled colliders on active objects whose box meets the given box (tested axis-aligned).</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            Vector3 min = center - Abs(halfExtents), max = center + Abs(halfExtents);
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.m_Enabled) continue;
                Bounds b = new Bounds(c.transform.position, Abs(c.transform.lossyScale));
                if (b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y && b.min.z <= max.z && b.max.z >= min.z)
                    hits.Add(c);
            }
            return hits.ToArray();
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }
}
