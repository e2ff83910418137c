using UnityEngine;

public class MarkerScript : MonoBehaviour {

	private int angle;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Skipped while paused. Otherwise turns 5 degrees per frame, wrapped below 360.
		if(Time.timeScale == 0){
			return;
		}
		angle+=5;
		angle=angle%360;
		this.transform.rotation = Quaternion.Euler(new Vector3(0,angle,0));
	}
}
