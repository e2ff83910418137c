/*
 * Aligns a slash effect with the main camera plus a random tilt fixed at Start, and destroys the
 * object once its base-layer animation is nearly done; nothing happens while time is paused.
 */
using UnityEngine;

public class RotateSlashEffect : MonoBehaviour {
    private float angle;
    private Animator anim;
	// Use this for initialization
	void Start () {
        angle = Random.Range(-0.4f, 0.4f);
        anim = this.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

        if (Time.timeScale == 0) {
            return;
        }

        // normalizedTime above 0.99 means the first play of the clip has almost completed.
        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.99f) {
            Destroy(this.gameObject);
        }
        this.transform.rotation = new Quaternion(Camera.main.transform.rotation.x,
                                                 Camera.main.transform.rotation.y + angle,
                                                 Camera.main.transform.rotation.z,
                                                 Camera.main.transform.rotation.w);
	}
}
