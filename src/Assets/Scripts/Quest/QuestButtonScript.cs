/*
 * Click handler for one quest entry. It removes the current MenuButton-tagged entries and sets a
 * confirmation prompt. It adds two boxes from one prefab, differing only in label and ConfirmType,
 * then puts the menu in GrandDetail so the back button rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestButtonScript : MonoBehaviour {
	[HideInInspector]
	public QuestMenuButtonScript.QuestType questType;
	[HideInInspector]
	public int questNo;

	[SerializeField]
	public GameObject prefab;

	public void OnClick() {
		GameObject[] menuButtons = GameObject.FindGameObjectsWithTag ("MenuButton");
		foreach (GameObject menuButton in menuButtons) {
			Destroy (menuButton);
		}

		GameObject contents = GameObject.Find ("Content");
		GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = "「<第一層の攻略>\n　に出撃するのね？」";

		GameObject noBox = Instantiate (this.prefab);
		(noBox.transform.FindChild ("Text")).gameObject.GetComponent<Text> ().text = "いいえ";
		noBox.GetComponent<ConfirmQuestButtonScript> ().confirmType = ConfirmQuestButtonScript.ConfirmType.no;
		// No is parented before yes, so it comes first in Content's child order.
		noBox.transform.SetParent (contents.transform, false);

		GameObject yesBox = Instantiate (this.prefab);
		(yesBox.transform.FindChild ("Text")).gameObject.GetComponent<Text> ().text = "はい";
		yesBox.GetComponent<ConfirmQuestButtonScript> ().confirmType = ConfirmQuestButtonScript.ConfirmType.yes;
		yesBox.transform.SetParent (contents.transform, false);


		GameObject menu = GameObject.FindGameObjectWithTag ("Menu");
		menu.GetComponent<MenuScript> ().state = MenuScript.StateType.GrandDetail;
	}
}
