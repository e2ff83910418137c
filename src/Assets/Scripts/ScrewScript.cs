/*
 * Spins the object on every unpaused frame by adding 10 degrees to its z Euler angle when screwKbn
 * is 0 and to its y angle otherwise; the rate is per frame, so spin speed follows the frame rate.
 */
using UnityEngine;

public class ScrewScript : MonoBehaviour {

    
    public int screwKbn;	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Time.timeScale == 0) {
            return;
        }

        if (screwKbn == 0) {
            this.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z+10f);
        } else {
            this.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y+10f, this.transform.rotation.eulerAngles.z);
        }
	}
}
