using UnityEngine;

public class StageSelectStartScript : MonoBehaviour {
	// フェード
	[HideInInspector] private Fade fade;
	// Use this for initialization
	void Start () {
		fade = Fade.Instance;
		// Relies on the Fade singleton already existing when this scene starts.
		fade.FadeOut(1);
	}
	
	// Update is called once per frame
	void Update () {
	}	
}
