/*
 * Holds editor-set animation curves, one per axis, for position and rotation. GetPosition and
 * GetRotation sample them at time t into Vector3 values. Time and the Translate/Position choice
 * are exposed for other code to read, and nothing here moves the transform.
 */
using UnityEngine;

public class TransformCurves : MonoBehaviour
{
		public enum RelocationType
		{
				Translate,
				Position
		}
	
		public RelocationType position_changing_type;
	
		[SerializeField]
		private float time;
        public float Time {
            get { return time; }
        }
		[SerializeField, Header ("Position")]
		AnimationCurve position_x;
		[SerializeField]
		AnimationCurve position_y;
		[SerializeField]
		AnimationCurve position_z;

		[SerializeField, Header ("Rotation")]
		AnimationCurve rotation_x;
		[SerializeField]
		AnimationCurve rotation_y;
		[SerializeField]
		AnimationCurve rotation_z;

		public Vector3 GetPosition (float t)
		{
				return new Vector3 (position_x.Evaluate (t), position_y.Evaluate (t), position_z.Evaluate (t));
		}

		public Vector3 GetRotation (float t)
		{
			return new Vector3 (rotation_x.Evaluate (t), rotation_y.Evaluate (t), rotation_z.Evaluate (t));
		}

}
