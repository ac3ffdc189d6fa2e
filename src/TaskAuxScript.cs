/*
 * Marks the current mission's target area with a sphere trigger and points an arrow at it.
 * SetMission picks the mission's position and radius; a radius of 0 means there is no area, so the
 * mission counts as in the zone at once. While the player is inside, correct_zone is true, and
 * entering raises OnZoneReached.
 */
using UnityEngine;

public class TaskAuxScript : MonoBehaviour {

    public Transform arrow;
    public bool correct_zone;
    public Transform[] positions;
    public float[] radiuses;
    public string[] special_names;

    int ID;

    public event System.Action OnZoneReached;

    public void SetMission(int id ) {
        ID = id;
        if (radiuses[id] == 0) {
            GetComponent<SphereCollider>().enabled = false;
            correct_zone = true;
            arrow.gameObject.SetActive(false);
        } else {
            GetComponent<SphereCollider>().enabled = true;
            transform.position = positions[id].position;
            GetComponent<SphereCollider>().radius = radiuses[id];
            correct_zone = false;
            arrow.gameObject.SetActive(true);
        }
    }

    void OnTriggerEnter( Collider col ) {
        // Only colliders tagged Player count; other objects entering or leaving do not change
        // correct_zone.
        if (col.tag != "Player")
            return;
        correct_zone = true;
        if (OnZoneReached != null) {
            OnZoneReached();
        }
    }

    void OnTriggerExit( Collider col ) {
        if (col.tag != "Player")
            return;
        correct_zone = false;
    }

    Vector3 tmpVect3 = new Vector3();
    /// <summary>
    /// Until SetMission runs, ID is 0, so mission 0's radius decides whether the arrow turns.
    /// </summary>
    void Update() {
        if (radiuses[ID] == 0)
            return;
        arrow.LookAt(transform);
        tmpVect3 = arrow.eulerAngles;
        // Keeps the yaw from LookAt but fixes the pitch at 60 degrees, whatever the height
        // difference to the zone.
        tmpVect3.x = 60;
        arrow.eulerAngles = tmpVect3;
    }

    
	/// <summary>
	/// Unlike SetMission, this leaves ID and the arrow unchanged and enables the trigger even when
	/// the radius is 0; a mission without a position leaves the trigger where it is.
	/// </summary>
	public void DebugActivateTask(int id ){
		print(string.Format("ID: {0}, Position: {1}, Radius: {2}, Special: {3}",
		                    id, radiuses[id] == 0?"-":positions[id].position.ToString(), 
		                    radiuses[id] == 0?"-":radiuses[id].ToString(), special_names[id]));
        GetComponent<SphereCollider>().enabled = true;
        if (positions[id] != null)
            transform.position = positions[id].position;
        GetComponent<SphereCollider>().radius = radiuses[id];
        correct_zone = false;
    }

}
