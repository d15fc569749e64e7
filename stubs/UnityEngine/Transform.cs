// Stand-in for the Unity engine: the transform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }

		// Reparenting keeps the world position and rotation, as Unity does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (ReferenceEquals(value, parentTransform)) return;
				Vector3 worldPos = position;
				Quaternion worldRot = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				// Only the world position and rotation are put back here. The local scale is kept,
				// so the world scale changes under a scaled parent, whereas Unity also keeps the
				// world scale when the parent is set.
				position = worldPos;
				rotation = worldRot;
				if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject);
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		// This object and every descendant, depth first.
		internal IEnumerable<GameObject> Tree()
		{
			yield return gameObject;
			foreach (Transform child in new List<Transform>(children))
				foreach (GameObject go in child.Tree()) yield return go;
		}
	}
}
