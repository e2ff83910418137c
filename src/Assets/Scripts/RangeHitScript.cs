/*
 * Damages objects tagged with targetTag while they stay inside this trigger, at most once per
 * target in each 30-frame window. A hit records the target's instance ID, and Update clears those
 * IDs on frames divisible by 30 unless time is paused. Damage uses parentObject's Character stats
 * with a factor of 0.25.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RangeHitScript : MonoBehaviour {
	public GameObject parentObject;
	GameObject cameraObject;
	public string targetTag = "EnemyParent";
	private List<int> hitList = new List<int>();
    void Start() {
		cameraObject = GameObject.Find("ParentCameraObject");
	}

	void Update() {
        if (Time.timeScale == 0) return;
        if (Time.frameCount%30 == 0)
            hitList.Clear();
	}

	protected virtual void OnTriggerStay(Collider c) {
		if (c.gameObject.tag == targetTag) {
            if(!isAlreadyHit(c.gameObject.GetInstanceID())){
				Vector3 hitPos = c.ClosestPointOnBounds(transform.position);
				hitList.Add(c.gameObject.GetInstanceID());
				int damege = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam,0.25f);
				c.gameObject.GetComponent<Character>().Damage(damege, Vector3.zero,hitPos, 0, null);
			}
		}
	}

	private bool isAlreadyHit(int id) {
		return hitList.Contains(id);
	}
}
