/*
 * Shows the mail badge each frame, with the count text while userData.mailCount is above zero, and
 * hides the badge at zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailCounterScript : MonoBehaviour {

    private GameObject mailCounterObj;

	// Use this for initialization
	void Start () {
        // Cached once, since GameObject.Find does not return inactive objects and the badge is
        // deactivated below.
        mailCounterObj = GameObject.Find("MailCounter");
	}
	
	// Update is called once per frame
	void Update () {
        if (DataManagerScript.Instance.userData.mailCount > 0)
        {
            mailCounterObj.transform.FindChild("Text").GetComponent<Text>().text
                = DataManagerScript.Instance.userData.mailCount.ToString();
            mailCounterObj.SetActive(true);
        }
        else
        {
            mailCounterObj.SetActive(false);
        }
	}
}
