/*
 * When an object with a PlayerController enters the trigger, fills the area with max_objects
 * pooled items from MonoPull, placed on the ground at random points. When it leaves, each item
 * still listed goes back to the pool. An eaten item is removed from the list and returned at once,
 * so Clear only returns what is left.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnZone : MonoBehaviour {

	public int max_objects;
	public float respawn_cd;
	public float activate_radius;
	public float spawn_radius;
	public LayerMask layer_mask;
	public string[] allowed_objects_keys;

	MonoPull pull;
	List<GameObject> objects_spawned;

	const float _aux_height = 100;

	void Start(){
		objects_spawned = new List<GameObject>();
		pull = MonoPull.Instance;
	}

	void OnTriggerEnter( Collider trigger ){
		if(trigger.GetComponent<PlayerController>() == null)
			return;
		for(int i = 0; i < max_objects ; i++){
			Spawn ();
		}
	}

	void OnTriggerExit( Collider trigger ){
		if(trigger.GetComponent<PlayerController>() == null)
			return;
		Clear ();
	}

	void Spawn(){
		var position = GetRndSpawnPosition();
		var item = pull.Pop(GetRndObject());
		item.transform.position = position;
		objects_spawned.Add(item);
		// Pooled items come back, so the handler is added once per item.
		var food = item.GetComponent<Food>();
		food.OnEat -= Eated;
		food.OnEat += Eated;
	}

	// Only single food raises OnEat; it is used up.
	void Eated(Food food){
		// Remove fails for an item this zone no longer lists, such as one already cleared, so such
		// an item is not returned a second time.
		if(objects_spawned.Remove(food.gameObject))
			pull.Return(food.gameObject);
	}

	void Clear(){
		for(int i = 0 ; i < objects_spawned.Count ; i++){
			pull.Return(objects_spawned[i]);
		}
		objects_spawned.Clear();
	}

	Vector3 GetRndSpawnPosition(){
		var inCircle = Random.insideUnitCircle * spawn_radius;
		// The ray starts 100 units above the zone's height and reaches 500 units down, so the
		// ground under a random point within spawn_radius must lie in that range on layer_mask.
		var pos1 = new Vector3(inCircle.x, _aux_height, inCircle.y) + transform.position;
		RaycastHit hit;
		Physics.Raycast(new Ray(pos1, -Vector3.up), out hit, 500, layer_mask);
		return hit.point;
	}

	string GetRndObject(){
		return allowed_objects_keys[Random.Range(0, allowed_objects_keys.Length)];
	}

	[ContextMenu("AttachToGround")]
	public void AttachToGround(){
		RaycastHit hit;
		if(Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 3000, layer_mask))
		{
			transform.position = hit.point;
		}
		else if(Physics.Raycast(new Ray(transform.position, Vector3.up), out hit, 3000, layer_mask))
		{
			transform.position = hit.point;
		}
	}

}
