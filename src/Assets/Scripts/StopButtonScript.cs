/*
 * Toggles pause on click: pausing hides the ad banner when an ad manager exists, shows a play
 * icon, pauses the BGM and sets timeScale to 0, and resuming undoes each step.
 */
using UnityEngine;

public class StopButtonScript : MonoBehaviour {
	private bool stopFlg=false;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	public void OnClick ()
	{
		if (!stopFlg) {
			//再生中の場合
			if (AdMobManagerScript.Instance != null) {
				AdMobManagerScript.Instance.HideBanner();
			}
			Texture2D texturePlayIcon = Resources.Load ("Texture/play_icon") as Texture2D;
			this.GetComponent<UnityEngine.UI.Image> ().sprite = Sprite.Create (texturePlayIcon, new Rect (0, 0, texturePlayIcon.width, texturePlayIcon.height), Vector2.zero);
			BGMManagerScript.Instance.PauseBGM();
			// A timeScale of zero halts time-scaled updates, and SpearRotateScript also checks for
			// it and stops rotating.
			Time.timeScale = 0;
		} else {
			if (AdMobManagerScript.Instance != null) {
				AdMobManagerScript.Instance.ShowBanner();
			}
			Time.timeScale = 1;
			BGMManagerScript.Instance.ResumeBGM();
			Texture2D textureStopIcon = Resources.Load ("Texture/stop_icon") as Texture2D;
			this.GetComponent<UnityEngine.UI.Image> ().sprite = Sprite.Create (textureStopIcon, new Rect (0, 0, textureStopIcon.width, textureStopIcon.height), Vector2.zero);
		}
		// stopFlg is true while paused, and it starts false, so the first click pauses.
		stopFlg = !stopFlg;
		
	}
}
