using UnityEngine;

public class EntranceObjTutorialScript : MonoBehaviour {
	bool showFlg = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	protected virtual void OnTriggerExit(Collider c){
		if (c.gameObject.tag == "PlayerParent" && !showFlg) {
			showFlg = true;
			// Activates each direct child once. Deeper children keep their own active state.
			foreach (Transform tut in this.transform) {
				tut.gameObject.SetActive (true);
			}
		}
	}
}
