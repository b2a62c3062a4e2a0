// Stand-in for UnityEngine's Transform and RectTransform (engine not present): hierarchy and plain TRS math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Coordinate space for Translate/Rotate.</summary>
    public enum Space { World, Self }

    /// <summary>Position, rotation, scale and place in the hierarchy of a GameObject.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> _children = new List<Transform>();
        [NonSerialized] internal Vector3 _lp, _ls = Vector3.one;
        [NonSerialized] internal Quaternion _lr = Quaternion.identity;

        internal Transform() { }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
        public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : Siblings()?.IndexOf(go) ?? 0;
        public void SetSiblingIndex(int index)
        {
            if (_parent != null) Move(_parent._children, this, index);
            else if (Siblings() != null) Move(Siblings(), go, index);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        List<GameObject> Siblings() => go.sceneData?.roots;
        static void Move<T>(List<T> list, T item, int index) { list.Remove(item); list.Insert(Math.Max(0, Math.Min(index, list.Count)), item); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        /// <summary>Finds a descendant by name or by a '/' separated path (inactive ones included).</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part == "") continue;
                if (part == "..") { t = t._parent; if (t == null) return null; continue; }
                t = t._children.Find(c => c.go._name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is Object o && o.destroyed) p = null;
            if (ReferenceEquals(p, _parent)) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform cannot be parented to its own descendant"); return; }
            var wp = position; var wr = rotation; var ws = lossyScale;
            var scene = root.go.sceneData;
            if (_parent != null) _parent._children.Remove(this); else SceneManagement.SceneManager.MoveRoot(go, null);
            _parent = p;
            if (p != null) p._children.Add(this); else SceneManagement.SceneManager.MoveRoot(go, scene);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p != null ? p.lossyScale : Vector3.one;
                _ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Lifecycle.SyncTree(go);
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        internal virtual void CopyFrom(Transform s) { _lp = s._lp; _lr = s._lr; _ls = s._ls; }

        /// <summary>Swaps this Transform for a RectTransform keeping parent, children and local TRS.</summary>
        internal RectTransform ReplaceWithRect()
        {
            var rt = new RectTransform { go = go };
            rt.CopyFrom(this);
            rt._parent = _parent; rt._children = _children;
            if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rt;
            foreach (var c in _children) c._parent = rt;
            go.components[0] = rt; go._transform = rt;
            _children = new List<Transform>(); _parent = null; destroyed = true;
            return rt;
        }

        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Quaternion localRotation { get => _lr; set => _lr = value.normalized; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Vector3 localEulerAngles { get => _lr.eulerAngles; set => _lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => _parent != null ? _parent.localToWorldMatrix.MultiplyPoint3x4(_lp) : _lp;
            set => _lp = _parent != null ? _parent.worldToLocalMatrix.MultiplyPoint3x4(value) : value;
        }
        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * _lr : _lr;
            set => _lr = (_parent != null ? Quaternion.Inverse(_parent.rotation) * value : value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _ls) : _ls;
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Matrix4x4 localToWorldMatrix => _parent != null ? _parent.localToWorldMatrix * Matrix4x4.TRS(_lp, _lr, _ls) : Matrix4x4.TRS(_lp, _lr, _ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
        public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);
        public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? t : TransformDirection(t);
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = _lr * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Rotate(Quaternion.AngleAxis(angle, axis).eulerAngles, relativeTo);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void DetachChildren() { foreach (var c in _children.ToArray()) c.SetParent(null); }
    }

    /// <summary>UI transform: anchors, pivot and size; anchoredPosition is the local x/y.</summary>
    public class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 pivot { get => _pivot; set => _pivot = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 anchoredPosition { get => _lp; set => _lp = new Vector3(value.x, value.y, _lp.z); }
        public Vector3 anchoredPosition3D { get => _lp; set => _lp = value; }
        Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : Vector2.zero;
        public Rect rect
        {
            get
            {
                var s = Vector2.Scale(ParentSize, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(_sizeDelta, _pivot);
            set { var d = value - offsetMin; _sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot);
            set { var d = value - offsetMax; _sizeDelta += d; anchoredPosition += Vector2.Scale(d, _pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var p = ParentSize; var a = _anchorMax - _anchorMin;
            if (axis == Axis.Horizontal) _sizeDelta.x = size - p.x * a.x; else _sizeDelta.y = size - p.y * a.y;
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect; var m = localToWorldMatrix;
            corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin)); corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax));
            corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax)); corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin));
        }
        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r) { _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _pivot = r._pivot; _sizeDelta = r._sizeDelta; }
        }
    }
}
