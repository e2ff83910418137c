/*
 * On click, finds the MenuController-tagged object and passes this button's idx to its step3.
 */
using UnityEngine;

public class Step2ButtonScript : MonoBehaviour {
	[HideInInspector]public int idx;
	public void OnClick ()
	{
		GameObject controller;
		controller = GameObject.FindGameObjectWithTag("MenuController");
		controller.GetComponent<MenuControllerScript> ().step3 (idx);
	}
}
