using UnityEngine;

public class RescueTombScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Virtual so subclasses can react to entry; this class itself does nothing.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider c) {
	}
}
