using UnityEngine;
using UnityEngine.UI;

public class MainteOkButtonScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick () {
		//ボタンは操作不能にして処理時間を稼ぐ
		GameObject.Find("OkButton").GetComponent<Button> ().interactable = false;
		// Application.Quit does nothing when running inside the Unity Editor.
		Application.Quit();
	}



}
