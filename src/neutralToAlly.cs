/*
 * Controls the ally prompt's trigger. While timer is positive, the sphere trigger is switched off;
 * it is switched back on when the countdown ends. A neutral, ally or misGiver object leaving the
 * trigger clears the stored references and hides btnGetAlly.
 */
using UnityEngine;
using UnityEngine.UI;

public class neutralToAlly : MonoBehaviour {

    public Sprite herd_sprite;
    public Sprite baby_sprite;
	public GameObject btnGetAlly;
	GameObject ally;
	GameObject allyLover;
	float timer = 0;
	GameObject misObj;
	public GameObject plGm;
    public GameObject hChild;
    public GameObject textLvl;
    public Transform parent;
    public StatisticBox box;
	void Start () {
	}
	
	void Update () {
		if (timer > 0) {
			timer -= Time.deltaTime;
			GetComponent<SphereCollider>().enabled = false;
		}
		else if (GetComponent<SphereCollider>().enabled == false) {
			GetComponent<SphereCollider>().enabled = true; 
		}
	}
	void OnTriggerEnter(Collider coll){
	
	}
	void OnTriggerExit(Collider coll){
		if(coll.CompareTag("neutral")){
			ally = null;
			misObj = null;
			allyLover = null;
			btnGetAlly.SetActive (false);
		}
		if(coll.CompareTag("ally")){
			ally = null;
			misObj = null;
			allyLover = null;
			btnGetAlly.SetActive (false);
		}
		if(coll.CompareTag("misGiver")){
			ally = null;
			misObj = null;
			allyLover = null;
			btnGetAlly.SetActive (false);
		}
	}
	public void GetOverHere(){
	}
}
