using UnityEngine;

public class SpearRotateScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Rotation is per frame, not scaled by deltaTime, so pause needs this explicit check.
		if (Time.timeScale==0) {
			return;

		} 
		transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z - 15f);
	}
}
