using UnityEngine;
using System.Collections;

public class BossDropScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Destroy (gameObject,2f);
		// Five drops start 0.2 seconds apart, at 0 to 0.8 seconds, before the object is destroyed
		// at 2 seconds.
		for (int i = 0; i < 5; i++) {
			StartCoroutine(this.Drop(0.2f*i));
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public IEnumerator Drop(float delay){
		yield return new WaitForSeconds (delay);
		CommonManagerScript.Instance.GetBossItem (gameObject);
	}
}
