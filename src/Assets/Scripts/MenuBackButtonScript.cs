/*
 * Passes the click to back() on the MenuControllerScript of the object tagged MenuController.
 */
using UnityEngine;

public class MenuBackButtonScript : MonoBehaviour {
	public void OnClick () {
		GameObject obj = GameObject.FindGameObjectWithTag ("MenuController");
		(obj.GetComponent ("MenuControllerScript")  as MenuControllerScript).back ();
	}
}
