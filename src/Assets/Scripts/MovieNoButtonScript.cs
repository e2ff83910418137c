/*
 * Handles declining a movie prompt. The click locks both prompt buttons, restores time and
 * background music, brings back the game UI and main camera, and hides the TV camera and movie
 * box. OnEnable enables the No button again each time this object is enabled, because the click
 * left it disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieNoButtonScript : MonoBehaviour {

	public GameObject tvCameraObject;
	public GameObject uiObject;
	public GameObject twObject;
	public GameObject hpObject;
	public GameObject mvObject;
	public GameObject cmpHpObject;
	public GameObject movieBoxObj;
	public GameObject mainCameraObject;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	private void OnEnable(){
		GameObject.Find ("NoButton").GetComponent<Button> ().interactable = true;
	}

	public void OnClick () {
		//ボタンは操作不能にして処理時間を稼ぐ
		GameObject.Find ("NoButton").GetComponent<Button> ().interactable = false;
		GameObject.Find ("YesButton").GetComponent<Button> ().interactable = false;

		Time.timeScale = 1;
		BGMManagerScript.Instance.ResumeBGM();
		uiObject.SetActive (true);
		twObject.SetActive (true);
		hpObject.SetActive (true);
		// cmpHpObject is optional and is skipped when unassigned.
		if(cmpHpObject!=null){
			cmpHpObject.SetActive (true);
		}


		mainCameraObject.SetActive (true);
		tvCameraObject.SetActive (false);
		movieBoxObj.SetActive (false);
	}
}
