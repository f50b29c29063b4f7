// Stand-in for Unity's Transform and RectTransform: hierarchy, local and world placement.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Position, rotation and scale of a GameObject, composed through its parents.</summary>
	public class Transform : Component, IEnumerable {
		Vector3 _localPosition, _localScale = Vector3.one;
		Quaternion _localRotation = Quaternion.identity;
		Transform _parent;
		List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
		/// <summary>
		/// This is read-only and internal here, whereas Unity's localRotation is a public property
		/// that can also be set.
		/// </summary>
		internal Quaternion localRotation => _localRotation;
		public Vector3 localScale { get => _localScale; set => _localScale = value; }

		public Vector3 position {
			get => _parent ? _parent.TransformPoint(_localPosition) : _localPosition;
			set => _localPosition = _parent ? _parent.InverseTransformPoint(value) : value;
		}
		public Quaternion rotation {
			get => _parent ? _parent.rotation * _localRotation : _localRotation;
			set => _localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
		}
		/// <summary>
		/// This multiplies the scales axis by axis and ignores rotation. Unity's lossyScale also
		/// accounts for rotated parents with non-uniform scale, so the two differ in that case.
		/// </summary>
		public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;

		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p) {
			p = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent ? _parent.TransformPoint(p) : p;
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (_parent) p = _parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root => _parent ? _parent.root : this;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == _parent) return;
			Vector3 pos = position, scale = lossyScale;
			var rot = rotation;
			SetParentRaw(p);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				var ps = p ? p.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			gameObject.RefreshTree();
		}
		internal void SetParentRaw(Transform p) {
			_parent?._children.Remove(this);
			_parent = p;
			p?._children.Add(this);
		}
		internal void SetLocal(Vector3 pos, Quaternion rot, Vector3 scale) {
			_localPosition = pos;
			_localRotation = rot;
			_localScale = scale;
		}
		/// <summary>Hands hierarchy and placement over to a new transform (AddComponent of a RectTransform).</summary>
		internal void ReplaceWith(Transform t) {
			t.SetLocal(_localPosition, _localRotation, _localScale);
			t._parent = _parent;
			if (_parent) _parent._children[_parent._children.IndexOf(this)] = t;
			t._children = _children;
			foreach (var c in _children) c._parent = t;
		}

		/// <summary>Finds a descendant by a '/'-separated path of names.</summary>
		public Transform Find(string path) {
			var t = this;
			foreach (var part in path.Split('/')) {
				t = t._children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);
	}

	/// <summary>The transform of UI objects (text meshes).</summary>
	public class RectTransform : Transform { }
}
