// Stand-in for Unity's UnityEngine.Transform: position, rotation and scale in a parent/child hierarchy,
// enumerable over its children, with lookups by name and path.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform _parent;

		[SerializeField]
		private Vector3 m_LocalPosition = Vector3.zero;
		[SerializeField]
		private Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField]
		private Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get { return _parent == null ? m_LocalPosition : _parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { m_LocalPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// This multiplies the scales along the parent chain one axis at a time and ignores
			// rotation. Unity's lossyScale takes the rotations into account, so the results can
			// differ under a parent that is rotated and scaled unevenly.
			get { return _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t._parent != null)
				{
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == _parent)
			{
				return;
			}
			var go = gameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;

			if (_parent != null)
			{
				_parent.children.Remove(this);
			}
			_parent = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
			}

			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				var parentScale = _parent == null ? Vector3.one : _parent.lossyScale;
				m_LocalScale = new Vector3(
					parentScale.x != 0 ? worldScale.x / parentScale.x : worldScale.x,
					parentScale.y != 0 ? worldScale.y / parentScale.y : worldScale.y,
					parentScale.z != 0 ? worldScale.z / parentScale.z : worldScale.z);
			}

			// Only a change in activation reaches the lifecycle here. Unity also sends
			// OnTransformParentChanged on a reparent, and this stub sends no such message.
			bool isActive = go.activeInHierarchy;
			if (!wasActive && isActive)
			{
				Lifecycle.Activate(go);
			}
			else if (wasActive && !isActive)
			{
				Lifecycle.Deactivate(go);
			}
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException, where Unity
			// throws a UnityException.
			return children[index];
		}

		// Finds a child by name, or a descendant by a path of names separated by '/'.
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				if (part == "..")
				{
					current = current._parent;
				}
				else
				{
					current = current.children.FirstOrDefault(c => !c.destroyed && c.gameObject.name == part);
				}
				if (current == null)
				{
					return null;
				}
			}
			return current;
		}

		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(point);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}

		// Takes over the place of another transform (AddComponent<RectTransform> replaces Transform).
		internal void TakeOver(Transform other)
		{
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
			_parent = other._parent;
			if (_parent != null)
			{
				_parent.children[_parent.children.IndexOf(other)] = this;
			}
			children.AddRange(other.children);
			foreach (var child in children)
			{
				child._parent = this;
			}
			other.children.Clear();
			other._parent = null;
		}

		internal void DetachFromParent()
		{
			if (_parent != null)
			{
				_parent.children.Remove(this);
				_parent = null;
			}
		}
	}
}
