/*
 * Lowers this Text's alpha by 0.75 per second of scaled time, so it goes from 1 to 0 in about 1.33
 * s. While paused the alpha is held, and it is not clamped at zero.
 */
using UnityEngine;
using UnityEngine.UI ;

public class FadeOutText : MonoBehaviour {

	private Text         fadeOutText;
	private float        alpha;
	
	// Use this for initialization
	void Start () {
		fadeOutText= GetComponent<Text> ();
		alpha = 1.0f;
	}
	
	// Update is called once per frame
	void Update () {
		//停止中の処理
		if (Time.timeScale == 0)
		{
			return;
		}

		alpha -= 0.75f * Time.deltaTime;
		fadeOutText.color = new Color (fadeOutText.color.r, 
		                              fadeOutText.color.g, 
		                              fadeOutText.color.b, 
		                              alpha); 
	}
}
