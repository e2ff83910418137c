/*
 * On click, finds the MenuController-tagged object and passes this button's idx to its step2.
 */
using UnityEngine;

public class Step1ButtonScript : MonoBehaviour {
	[HideInInspector]public int idx;
	public void OnClick ()
	{
		GameObject controller;
		controller = GameObject.FindGameObjectWithTag("MenuController");
		controller.GetComponent<MenuControllerScript> ().step2 (idx);
	}
}
