using UnityEngine;

public class CompanionCreaterScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Start runs once per enabled instance, calling CreateCompanion exactly once.
		CommonManagerScript.Instance.CreateCompanion ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
