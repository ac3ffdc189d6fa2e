/*
 * Steers a body straight toward target at speed units per second each physics step. Its yaw eases
 * toward the target at rotation_speed, and pitch and roll are removed.
 */
using UnityEngine;

public class NPCDance : MonoBehaviour
{
	public float speed;
	public float rotation_speed;
    public string Key;
	
	Quaternion target_rotation;
	public Transform target;
	
	Transform myTransform;
	public Transform MyTransform
	{
	    get
	    {
	        if (myTransform == null) myTransform = GetComponent<Transform>();
	        return myTransform;
	    }
	}
	
	void Start () 
	{
	}

	void FixedUpdate()
	{
		target_rotation = Quaternion.LookRotation(target.position - MyTransform.position);
		target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);

		MyTransform.rotation = Quaternion.Slerp (MyTransform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
		
		// Flattening again after Slerp keeps the body upright even if its earlier rotation was
		// tilted.
		MyTransform.rotation = Quaternion.Euler(0, MyTransform.eulerAngles.y, 0);
		
		var step = speed * Time.fixedDeltaTime;

		Vector3 direction = (target.position - MyTransform.position).normalized;

		MyTransform.position += direction * step;
	}
}
