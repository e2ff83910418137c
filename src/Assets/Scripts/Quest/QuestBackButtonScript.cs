/*
 * Back button of the quest menu. In the Main state it destroys the menu and its zoom camera, then
 * clears the player's menuFlg. In any other state it resets the detail text, replaces all
 * MenuButton-tagged objects with new copies of the four serialized buttons, and sets the state
 * back to Main.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestBackButtonScript : MonoBehaviour {
	[SerializeField]
	private GameObject captureButton;
	[SerializeField]
	private GameObject subButton;
	[SerializeField]
	private GameObject spButton;
	[SerializeField]
	private GameObject multiButton;

	public void OnClick() {
		GameObject menu = GameObject.FindGameObjectWithTag ("Menu");
		if (menu.GetComponent<MenuScript> ().state == MenuScript.StateType.Main) {
			GameObject camera = GameObject.Find ("ZoomCamera(Clone)");
			Destroy (menu);
			Destroy (camera);

			GameObject playerObj = GameObject.Find ("Player");
			playerObj.GetComponent<TownPlayer> ().menuFlg = false;
		} else {
			menu.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「今は特に急ぎの依頼は来て\n　いないわね。急ぎのクエスト\n　が来た場合は優先して受けて\n　くれると助かるわ。」";

			// This search runs before the new buttons are made, so only the old list is destroyed.
			GameObject[] menuButtons = GameObject.FindGameObjectsWithTag ("MenuButton");
			foreach (GameObject menuButton in menuButtons) {
				Destroy (menuButton);
			}

			GameObject contents = GameObject.Find ("Content");

			(Instantiate (this.captureButton)).transform.SetParent (contents.transform, false);
			(Instantiate (this.subButton)).transform.SetParent (contents.transform, false);
			(Instantiate (this.spButton)).transform.SetParent (contents.transform, false);
			(Instantiate (this.multiButton)).transform.SetParent (contents.transform, false);

			menu.GetComponent<MenuScript> ().state = MenuScript.StateType.Main;
		}
	}
}
