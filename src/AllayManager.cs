/*
 * Holds an array of ally objects; its death coroutine waits 1.3 seconds, then moves each one to
 * StartPos.
 */
using UnityEngine;
using System.Collections;

public class AllayManager : MonoBehaviour {

	GameObject[] allys;
	public Transform StartPos;
	public GameObject hChild;
	void Start () {
	}

	void Update () {
	}
	IEnumerator death(){
		yield return new WaitForSeconds (1.3f);
		foreach(GameObject a in allys){
			a.transform.position = StartPos.position;
		}
	}
}
