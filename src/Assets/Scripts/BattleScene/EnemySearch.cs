using UnityEngine;

public class EnemySearch : MonoBehaviour {
	
	public Player pc;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Slash triggers only when target2 goes from hidden to shown, so not again while it stays
	/// active.
	/// </summary>
	protected virtual void OnTriggerStay(Collider c){
		if (TagUtility.getParentTagName(c.gameObject) == "Enemy") {
			if(!pc.getTarget().activeSelf){
				pc.getTarget().SetActive(true);
			}
			if(!pc.getTarget2().activeSelf){
				pc.getTarget2().SetActive(true);
				pc.GetAnim().SetTrigger("Slash");
			}
		}
	}
}
