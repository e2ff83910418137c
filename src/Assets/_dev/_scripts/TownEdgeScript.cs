using UnityEngine;
using UnityEngine.SceneManagement;

public class TownEdgeScript : MonoBehaviour
{
	[HideInInspectorAttribute]
	Fade fade;

	// Use this for initialization
	void Start ()
	{
		fade = Fade.Instance;

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Only an object named Player triggers this; the scene loads after the one-second fade.
	/// </summary>
	protected virtual void OnTriggerEnter (Collider c) {
		if (c.gameObject.name == "Player") {

			fade.FadeIn (1.0f, () => {
				SceneManager.LoadScene ("StageSelectScene");
			});
		}
	}
}
