using UnityEngine;
using UnityEngine.UI ;

public class FadeInText : MonoBehaviour {
	
	private Text         fadeInText;
	private float        alpha;
	
	// Use this for initialization
	void Start () {
		fadeInText = GetComponent<Text> ();
		alpha = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		//停止中の処理
		if (Time.timeScale == 0)
		{
			return;
		}

		// Alpha rises 0.5 per second, reaching 1 after 2 s, and keeps growing after that. Paused
		// frames freeze it.
		alpha += 0.5f * Time.deltaTime;
		fadeInText.color = new Color (fadeInText.color.r, 
		                              fadeInText.color.g, 
		                              fadeInText.color.b, 
		                              alpha); 
	}
}
