using UnityEngine;

public class KessyouScript : MonoBehaviour {
	[HideInInspector]	public int screwKbn;//裏かどうか

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.timeScale == 0) return;
		// Turns 3 degrees about Z every unpaused frame, so spin speed follows frame rate; screwKbn
		// 0 spins one way, any other value the other.
		if(screwKbn == 0)
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y,transform.rotation.eulerAngles.z + 3);
		else				
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y,transform.rotation.eulerAngles.z - 3);
	}
}
