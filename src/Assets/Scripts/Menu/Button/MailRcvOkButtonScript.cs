/*
 * Closes the receive result box and puts a fresh MailBox prefab instance in its place on
 * Canvas/MainPanel, sized and centered the same way MailButtonScript does.
 */
using UnityEngine;

public class MailRcvOkButtonScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnClick()
    {
        Destroy(GameObject.Find("MailRcvBox(Clone)"));
        GameObject mailBoxObj = Instantiate(Resources.Load("Prefabs/Menu/MailBox") as GameObject);
        GameObject canvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        mailBoxObj.transform.SetParent(canvas.transform);
        mailBoxObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        RectTransform rect_transform = mailBoxObj.GetComponent<RectTransform>();
        rect_transform.anchoredPosition = new Vector2(0.0f, 0.0f);
    }
}
