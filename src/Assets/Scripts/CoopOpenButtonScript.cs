/*
 * Swaps the first-play box for the account link box. OnClick destroys the FirstPlayBox clone,
 * loads CoopBox, puts it under Canvas/MainPanel at 1.5 scale, and centres it on its anchors.
 */
using UnityEngine;

/// <summary>
/// 初回起動ボックス（FirstPlayBox）の「引き継ぎ」ボタン
/// アカウント連携ボックス（CoopBox）を開く（戻るは CoopBackButtonScript）
/// </summary>
public class CoopOpenButtonScript : MonoBehaviour {

	public void OnClick()
	{
		Destroy (GameObject.Find ("FirstPlayBox(Clone)"));

		var obj = Instantiate (Resources.Load ("Prefabs/Menu/CoopBox") as GameObject);

		var mainPanel = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
		obj.transform.SetParent(mainPanel.transform);
		obj.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);

		RectTransform rectTransform = obj.GetComponent<RectTransform>();
		rectTransform.anchoredPosition = new Vector2(0, 0);
	}
}
