   /*
    * Per-creature ally settings. At start it stores the player object and spawn position, flips a
    * coin for changeStand, and sets iFuckedWithYou and a unit scale on children. Allies that
    * collide are pushed back, and an ally keeps the first Animal in its trigger as enemy.
    */
   using UnityEngine;

public class allyScript : MonoBehaviour {
	public bool isAlly;
	public bool needFight;
	public int lvlNeed;
	public float turnSpeed;
	bool changeRot = false;
	bool changeStand = false;
	bool changeWalkRot = false;
	public Animation anim;
	GameObject pl;
	GameObject enemy = null;
	public float damage;
	Vector3 startPos;
    public Texture[] horseTexture;
    public SkinnedMeshRenderer mat;
    public string[] stayAnims;
    public bool iFuckedWithYou = false; 
    public bool iAmYourChild = false;
    public GameObject plane;
	void Start () {
	    pl = GameObject.Find("Player");
		startPos = transform.position;
		// The integer upper bound is exclusive, so rnd is 0 or 1.
		int rnd = Random.Range (0, 2);
		if (rnd == 0)
			changeStand = false;
		if (rnd == 1)
			changeStand = true;
        if (iAmYourChild == true)
        {
            iFuckedWithYou = true;
            gameObject.transform.localScale = new Vector3(1,1,1);
        }
	}
	
	void Update () {
	}
	void OnCollisionEnter(Collision coll){
		if (coll.gameObject.CompareTag ("ally")) {
			// Applying the negated collision impulse as a force pushes the two allies apart.
			GetComponent<Rigidbody>().AddForce (coll.impulse * -1f);
		}
	}
	void OnTriggerStay(Collider coll){
		if(isAlly == true && coll.CompareTag("Animal") && enemy == null){
			enemy = coll.gameObject;
		}
	}
	void OnTriggerExit(Collider coll){
		// Any Animal leaving clears enemy, not only the one stored.
		if(isAlly == true && coll.CompareTag("Animal")){
			enemy = null;
		}
	}
}
