/*
 * Toggles pause during battle: one click freezes time, pauses the BGM, shows the camera button and
 * swaps in a play icon, and the next click reverses each step.
 */
using UnityEngine;

public class StopBattleButtonScript : MonoBehaviour {
	private bool stopFlg=false;
	GameObject cameraButtonObject;
	// Use this for initialization
	void Start () {
		// The button is looked up before it is hidden because GameObject.Find returns only active
		// objects, so it stays hidden until a pause.
		cameraButtonObject = GameObject.Find ("CameraButton");
		cameraButtonObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	}
	public void OnClick ()
	{

		if (!stopFlg) {
			//再生中の場合
			Texture2D texturePlayIcon = Resources.Load ("Texture/play_icon") as Texture2D;
			this.GetComponent<UnityEngine.UI.Image> ().sprite = Sprite.Create (texturePlayIcon, new Rect (0, 0, texturePlayIcon.width, texturePlayIcon.height), Vector2.zero);
			cameraButtonObject.SetActive (true);
			BGMManagerScript.Instance.PauseBGM();
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
			BGMManagerScript.Instance.ResumeBGM();
			cameraButtonObject.SetActive (false);
			Texture2D textureStopIcon = Resources.Load ("Texture/stop_icon") as Texture2D;
			this.GetComponent<UnityEngine.UI.Image> ().sprite = Sprite.Create (textureStopIcon, new Rect (0, 0, textureStopIcon.width, textureStopIcon.height), Vector2.zero);
		}
		// The flag flips after the branch, so the branch acts on the state from before this click.
		stopFlg = !stopFlg;
	}
}
