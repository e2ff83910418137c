/*
 * On click, opens a prefilled bug-report mail, closes the options box, saves the options, and
 * gives control back to the town player.
 */
using UnityEngine;
using System;

public class BugReportButtonScript : MonoBehaviour {
	
	private TownPlayer player;

	// Use this for initialization
	void Start () {
		player = GameObject.Find ("Player").GetComponent<TownPlayer> ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	//ボタンが押された
	public void OnClick() {
		sendMail ();

		Destroy (GameObject.Find ("OptionBox(Clone)"));
		CommonManagerScript.Instance.SaveOption ();

		if (player != null) {
			player.controlFlg = true;
		}
	}
		
	private void sendMail(){
		string account = "support@mail.example";
		string subject = "魔王と迷宮の不具合について";
		string body = string.Empty;

		// Percent-escaping keeps spaces and non-ASCII text valid inside the mailto URL.
		body = Uri.EscapeDataString (body);
		subject = Uri.EscapeDataString (subject);
		Application.OpenURL("mailto:" + account + "?subject="+subject+"&amp;body=" + body);
	}
}
