/*
 * Handles the quest confirmation button. When confirmType is no, it shows a message in the menu's
 * DetailText and swaps the current menu buttons for the main menu's four buttons. It then sets the
 * menu state back to Main. When confirmType is yes, it locks the menu buttons and fades into
 * BattleScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConfirmQuestButtonScript : MonoBehaviour {
	[SerializeField]
	private GameObject captureButton;
	[SerializeField]
	private GameObject subButton;
	[SerializeField]
	private GameObject spButton;
	[SerializeField]
	private GameObject multiButton;
	/// <summary>
	/// Hidden from the Inspector, so whatever creates this button must set it; the default, no,
	/// takes the return-to-main-menu path.
	/// </summary>
	[HideInInspector] public ConfirmType confirmType = ConfirmType.no;

	private static System.Action aio;

	public enum ConfirmType
	{
		no,
		yes
	}

	public void OnClick()
	{
		var obj = GameObject.FindGameObjectWithTag ("Menu");
		if ( confirmType == ConfirmType.no )
		{
			GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = "「今は特に急ぎの依頼は来て\n　いないわね。急ぎのクエスト\n　が来た場合は優先して受けて\n　くれると助かるわ。」";
			// The old MenuButton-tagged objects are destroyed before the four replacements are
			// instantiated under Content.
			var menus = GameObject.FindGameObjectsWithTag ("MenuButton");
			foreach (var menu in menus) {
				Destroy (menu);
			}

			var content = GameObject.Find ("Content");
			var CaptureClone = Instantiate (captureButton) as GameObject;
			// Passing false keeps each prefab's local layout values instead of its world position
			// once parented under Content.
			CaptureClone.transform.SetParent (content.transform, false);
			var SubClone = Instantiate (subButton) as GameObject;
			SubClone.transform.SetParent (content.transform, false);
			var SpClone = Instantiate (spButton) as GameObject;
			SpClone.transform.SetParent (content.transform, false);
			var MultiClone = Instantiate (multiButton) as GameObject;
			MultiClone.transform.SetParent (content.transform, false);

			obj.GetComponent<MenuScript> ().state = MenuScript.StateType.Main;
		}
		else
		{
			GameObject[] MenuButtons = GameObject.FindGameObjectsWithTag ("MenuButton");
			foreach (GameObject MenuButton in MenuButtons)
			{
				// Disabling every menu button stops further clicks while the one-second fade runs
				// before the scene load.
				MenuButton.GetComponent<Button>().interactable = false;
			}
			Fade.Instance.FadeIn(1.0f,()=>
				{
					SceneManager.LoadScene("BattleScene");
				}
			);

		}
	}
}
