/*
 * Opens the TV screen. OnClick finds the MovieNoButtonScript under any root object, including
 * inactive children, pauses time and BGM, and hides the UI objects that script references. It then
 * swaps the main camera for tvCameraObject, shows the movie box, and enables YesButton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// 町のロボットのテレビボタン（RobotScriptが出す）
/// テレビの画面（MovieBox）を開く。閉じるのは MovieNoButtonScript
/// </summary>
public class TvButtonScript : MonoBehaviour {

	[HideInInspector]
	public GameObject tvCameraObject;

	public void OnClick () {
		//閉じるボタンが、開く画面と隠すUIを持っている（画面は非表示なので非表示の子も含めて探す）
		MovieNoButtonScript noButton = FindObjectsOfType<GameObject> ()
			.Where (g => g.transform.parent == null)
			.Select (g => g.GetComponentInChildren<MovieNoButtonScript> (true))
			.First (s => s != null);

		Time.timeScale = 0;
		BGMManagerScript.Instance.PauseBGM ();
		noButton.uiObject.SetActive (false);
		noButton.twObject.SetActive (false);
		noButton.hpObject.SetActive (false);
		if (noButton.cmpHpObject != null) {
			noButton.cmpHpObject.SetActive (false);
		}

		noButton.mainCameraObject.SetActive (false);
		tvCameraObject.SetActive (true);
		noButton.movieBoxObj.SetActive (true);

		// GameObject.Find sees only active objects, so YesButton must be active once the movie box
		// is shown.
		GameObject.Find ("YesButton").GetComponent<Button> ().interactable = true;
	}
}
