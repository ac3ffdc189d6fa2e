/*
 * Shows the listed sprites while this component is enabled, hides them when it is disabled, and
 * turns each one to face target every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteToTarget : MonoBehaviour {

	public Transform target;
	public List<Transform> sprites;

	void Start () {
		
	}

	void OnEnable(){
		foreach (var item in sprites) {
			item.gameObject.SetActive(true);
		}
	}

	void OnDisable(){
		foreach (var item in sprites) {
			item.gameObject.SetActive(false);
		}
	}
	void Update () {
		foreach (var item in sprites) {
			item.LookAt(target);
		}	
	}
}
