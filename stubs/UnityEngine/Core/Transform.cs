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
		public Transform root => _parent != null ? _parent.root : this;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
		public int GetSiblingIndex() => _parent != null ? _parent._children.IndexOf(this) : go.sceneData?.roots.IndexOf(go) ?? 0;
		public void SetSiblingIndex(int index)
		{
			if (_parent != null) Move(_parent._children, this, index);
			else if (go.sceneData != null) Move(go.sceneData.roots, go, index);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		static void Move<T>(List<T> list, T item, int index) { list.Remove(item); list.Insert(Math.Max(0, Math.Min(index, list.Count)), item); }
		public bool IsChildOf(Transform p) => ReferenceEquals(this, p) || _parent != null && _parent.IsChildOf(p);

		/// <summary>Finds a descendant by name or '/' separated path (inactive ones too).</summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
				if (part != "" && (t = t._children.Find(c => c.go._name == part)) == null) return null;
			return t;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (!p) p = null;
			if (ReferenceEquals(p, _parent)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: cannot parent a transform to its own descendant"); return; }
			var wp = position; var wr = rotation; var ws = lossyScale; var scene = root.go.sceneData;
			if (_parent != null) _parent._children.Remove(this); else SceneManagement.SceneManager.MoveRoot(go, null, false);
			_parent = p;
			if (p != null) p._children.Add(this); else SceneManagement.SceneManager.MoveRoot(go, scene, false);
			if (worldPositionStays) { position = wp; rotation = wr; _ls = Div(ws, p != null ? p.lossyScale : Vector3.one); }
			Lifecycle.SyncTree(go);
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		internal virtual void CopyFrom(Transform s) { _lp = s._lp; _lr = s._lr; _ls = s._ls; }

		/// <summary>Swaps this Transform for a RectTransform keeping parent, children and local TRS.</summary>
		internal RectTransform ReplaceWithRect()
		{
			var rt = new RectTransform { go = go, _parent = _parent, _children = _children };
			rt.CopyFrom(this);
			if (_parent != null) _parent._children[_parent._children.IndexOf(this)] = rt;
			foreach (var c in _children) c._parent = rt;
			go.components[0] = go._transform = rt;
			_children = new List<Transform>(); _parent = null; destroyed = true;
			return rt;
		}

		public Vector3 localPosition { get => _lp; set => _lp = value; }
		public Quaternion localRotation { get => _lr; set => _lr = value; }
		public Vector3 localScale { get => _ls; set => _ls = value; }
		public Vector3 localEulerAngles { get => _lr.eulerAngles; set => _lr = Quaternion.Euler(value); }
		public Vector3 position { get => _parent != null ? _parent.TransformPoint(_lp) : _lp; set => _lp = _parent != null ? _parent.InverseTransformPoint(value) : value; }
		public Quaternion rotation { get => _parent != null ? _parent.rotation * _lr : _lr; set => _lr = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _ls) : _ls;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;
		public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		public Vector3 TransformPoint(Vector3 p) { var q = _lr * Vector3.Scale(_ls, p) + _lp; return _parent != null ? _parent.TransformPoint(q) : q; }
		public Vector3 InverseTransformPoint(Vector3 w) => Div(Quaternion.Inverse(_lr) * ((_parent != null ? _parent.InverseTransformPoint(w) : w) - _lp), _ls);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? t : TransformDirection(t);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 euler, Space relativeTo = Space.Self) { var q = Quaternion.Euler(euler); if (relativeTo == Space.Self) _lr *= q; else rotation = q * rotation; }
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
	}

	/// <summary>UI transform: anchors, pivot and size; anchoredPosition is the local x/y.</summary>
	public class RectTransform : Transform
	{
		[NonSerialized] internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);

		internal RectTransform() { }
		public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
		public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
		public Vector2 pivot { get => _pivot; set => _pivot = value; }
		public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
		public Vector2 anchoredPosition { get => _lp; set => _lp = new Vector3(value.x, value.y, _lp.z); }
		/// <summary>Local rect: size is the parent's size over the anchors plus sizeDelta, placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				var s = Vector2.Scale(_parent is RectTransform p ? p.rect.size : Vector2.zero, _anchorMax - _anchorMin) + _sizeDelta;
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
		internal override void CopyFrom(Transform s)
		{
			base.CopyFrom(s);
			if (s is RectTransform r) { _anchorMin = r._anchorMin; _anchorMax = r._anchorMax; _pivot = r._pivot; _sizeDelta = r._sizeDelta; }
		}
	}
}
