using UnityEngine;

public class dmgEffect : MonoBehaviour {

	private ParticleSystem myParticleSystem;

	// Use this for initialization
	void Start () {
		myParticleSystem = this.GetComponent<ParticleSystem> ();
	}
	
	// Update is called once per frame
	void Update () {
		// While paused the check is skipped, so effects remain until play resumes.
		if (Time.timeScale == 0) {
			return;
		}
		if(myParticleSystem && !myParticleSystem.IsAlive()){
			Destroy(this.gameObject);
		}
	}
}
