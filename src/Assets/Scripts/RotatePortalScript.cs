using UnityEngine;

public class RotatePortalScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Does not turn while the game is paused with timeScale 0.
        if (Time.timeScale == 0) {
            return;
        }

        this.transform.LookAt(Camera.main.transform.position);
	}
}
