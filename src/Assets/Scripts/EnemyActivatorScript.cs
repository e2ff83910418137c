/*
 * Turns on the Character model of any object tagged EnemyParent when it enters this trigger, and
 * turns it off when that object leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using TextFx;

public class EnemyActivatorScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	protected virtual void OnTriggerEnter(Collider c){
		if (c.gameObject.tag == "EnemyParent") {
			c.gameObject.GetComponent<Character> ().SetModelActivate (true);
		}
	}

	protected virtual void OnTriggerExit(Collider c){
		if (c.gameObject.tag == "EnemyParent") {
			c.gameObject.GetComponent<Character> ().SetModelActivate (false);
		}
	}
}
