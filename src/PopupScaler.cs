/*
 * Scales this object linearly with its squared distance to target: min_scale at zero distance, and
 * max_scale at max_range_sqr (100 units with the defaults) and beyond.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupScaler : MonoBehaviour
{
	public Transform target;
	public float max_scale = 5, min_scale = 1, max_range_sqr = 10000;
	Vector3 one = Vector3.one;

	void Update()
	{
		float distance = Vector3.SqrMagnitude(target.position - transform.position);
		distance = Mathf.Clamp(distance, 0, max_range_sqr);

		float norm = distance / max_range_sqr;

		transform.localScale = one * (min_scale + (max_scale - min_scale) * norm);
	}
}
