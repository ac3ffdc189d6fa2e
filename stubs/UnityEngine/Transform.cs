// Stand-in for Unity's Transform: local position, rotation and scale, and world values through
// the parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World position, rotation and scale are rebuilt through the parent chain on every read, and
	/// setting one converts it back into local values.
	/// </summary>
	public class Transform : Component
	{
		[NonSerialized] Transform parent_transform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parent_transform; } set { SetParent(value); } }
		public Transform root { get { return parent_transform == null ? this : parent_transform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		internal void Attach(Transform new_parent)
		{
			if (!(parent_transform is null)) parent_transform.children.Remove(this);
			parent_transform = new_parent;
			if (new_parent != null) new_parent.children.Add(this);
		}

		public void SetParent(Transform new_parent) { SetParent(new_parent, true); }

		public void SetParent(Transform new_parent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Attach(new_parent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = Divide(scale, new_parent == null ? Vector3.one : new_parent.lossyScale);
			}
			gameObject.Refresh();
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public Vector3 lossyScale { get { return parent_transform == null ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parent_transform == null ? localPosition : parent_transform.TransformPoint(localPosition); }
			set { localPosition = parent_transform == null ? value : parent_transform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_transform == null ? localRotation : parent_transform.rotation * localRotation; }
			set { localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }
		public Vector3 InverseTransformPoint(Vector3 point) { return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale); }

		// Moves along the transform's own axes, or along relativeTo's axes when one is given.
		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		/// <summary>
		/// Unity treats a null relativeTo as world space; here it throws.
		/// </summary>
		public void Translate(float x, float y, float z, Transform relativeTo) { position += relativeTo.rotation * new Vector3(x, y, z); }

		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 point)
		{
			if (point != position) rotation = Quaternion.LookRotation(point - position);
		}
	}

	/// <summary>
	/// Has none of Unity's anchor or size members.
	/// </summary>
	public class RectTransform : Transform { }
}
