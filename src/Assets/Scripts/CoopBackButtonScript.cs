/*
 * Closes the coop dialog by destroying CoopBox(Clone). It then loads the FirstPlayBox prefab from
 * Resources and parents it under Canvas/MainPanel. The new box is scaled to 1.5 and centred on its
 * anchors.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CoopBackButtonScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnClick()
	{
		Destroy (GameObject.Find ("CoopBox(Clone)"));

		var obj = Instantiate (Resources.Load ("Prefabs/Menu/FirstPlayBox") as GameObject);

		var mainPanel = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
		obj.transform.SetParent(mainPanel.transform);
		obj.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);

		RectTransform rectTransform = obj.GetComponent<RectTransform>();
		rectTransform.anchoredPosition = new Vector2(0, 0);
	}
}
