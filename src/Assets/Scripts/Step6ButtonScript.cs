/*
 * On click, finds the MenuController-tagged object and passes this button's idx to its step7.
 */
using UnityEngine;

public class Step6ButtonScript : MonoBehaviour {
	[HideInInspector]public int idx;
	public void OnClick ()
	{
		GameObject controller;
		controller = GameObject.FindGameObjectWithTag("MenuController");
		controller.GetComponent<MenuControllerScript> ().step7 (idx);
	}
}
