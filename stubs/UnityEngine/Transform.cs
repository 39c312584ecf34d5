// Stand-in for the Unity engine: Transform, the hierarchy. Find of a child path that does not exist yet makes it
// (shared/DESIGN.md, "Scenes without scene files").
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored: localPosition is kept, so the world position moves
            // with the new parent, unlike Unity, which adjusts the local values when the flag is
            // true.
            bool was = gameObject.activeInHierarchy;
            SetParentQuiet(p);
            bool now = gameObject.activeInHierarchy;
            if (was && !now) EngineLoop.Deactivate(gameObject);
            else if (!was && now) EngineLoop.Activate(gameObject);
        }
        internal void SetParentQuiet(Transform p)
        {
            if (parentTransform == p) return;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else EngineLoop.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.destroyed) EngineLoop.roots.Add(gameObject);
        }

        public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void DetachChildren() { foreach (Transform child in children.ToArray()) child.SetParent(null, true); }

        /// <summary>The child at a path; a path that the scene lacks is made (a blank child, active).</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.children.FirstOrDefault(c => c.name == part);
                // Unity's Find gives null for a missing child; this stub creates and attaches a
                // new active child instead.
                if (next == null) next = GameObject.Made(part, t, true).transform;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 position
        {
            // World position here combines only the parents' positions and scales; parent rotation
            // is left out, unlike Unity.
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }
        Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
    }
}
