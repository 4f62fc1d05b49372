// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform (hierarchy, positions; rotation does not move children).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform par;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.identity;

        // The parent setter keeps the local values (the scenes here are laid out in local terms).
        public Transform parent { get => par; set => SetParent(value, false); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var pos = position;
            if (p != par) Attach(p, -1);
            if (worldPositionStays) position = pos;
            Engine.RefreshTree(go);
        }
        internal void Attach(Transform p, int index)
        {
            par?.children.Remove(this);
            par = p;
            if (p != null) p.children.Insert(index < 0 ? p.children.Count : index, this);
        }

        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // The child of that name (a path "a/b" too); made when missing, standing in for the scene file's content.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                t = t.children.Find(c => c.go.name == part) ?? Make(t, part);
            return t;
        }
        /// <summary>
        /// Where Unity's Find gives null for a missing child, a new empty child is made and
        /// attached last.
        /// </summary>
        static Transform Make(Transform p, string n) { var t = new GameObject(n).transform; t.Attach(p, -1); return t; }

        public void SetSiblingIndex(int index) { if (par != null) Attach(par, Math.Clamp(index, 0, par.children.Count - 1)); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 lossyScale => par == null ? localScale : Mul(par.lossyScale, localScale);
        public Vector3 position
        {
            get => par == null ? localPosition : par.TransformPoint(localPosition);
            set => localPosition = par == null ? value : par.InverseTransformPoint(value);
        }
        /// <summary>
        /// Unlike Unity, the parent's rotation is not applied here, only its position and scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Mul(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public Quaternion rotation
        {
            get => par == null ? localRotation : QMul(par.rotation, localRotation);
            set { var p = par == null ? Quaternion.identity : par.rotation; localRotation = QMul(new Quaternion(-p.x, -p.y, -p.z, p.w), value); }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        static Quaternion QMul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// The pivot is taken as the centre and sizeDelta as the full size, where Unity's rect also
        /// depends on pivot and anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
