using UnityEngine;
using System.Collections;

public class LoginOkButtonScript : MonoBehaviour {

    private GameObject canvasObj;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void OnClick()
    {
    }

    private IEnumerator UpdateLogin()
    {
        yield return null;
    }
}
