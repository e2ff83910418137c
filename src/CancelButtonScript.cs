using UnityEngine;

/// <summary>
/// Goes back one menu step by calling back() on the MenuControllerScript found on the object tagged
/// MenuController.
/// </summary>
public class CancelButtonScript : MonoBehaviour {
	[HideInInspector]
	public int type;

	//ボタンが押された
	public void OnClick() {
		var controllerObject = GameObject.FindGameObjectWithTag ("MenuController");
		var controller = controllerObject.GetComponent<MenuControllerScript> ();
		controller.back ();
	}
}
