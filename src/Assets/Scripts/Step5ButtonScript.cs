/*
 * On click, finds the MenuController-tagged object and passes this button's idx to its step6.
 */
using UnityEngine;

public class Step5ButtonScript : MonoBehaviour {
	[HideInInspector]public int idx;
	public void OnClick ()
	{
		GameObject controller;
		controller = GameObject.FindGameObjectWithTag("MenuController");
		controller.GetComponent<MenuControllerScript> ().step6 (idx);
	}
}
