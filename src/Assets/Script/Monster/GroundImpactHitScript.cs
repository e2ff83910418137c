/*
 * Deals one hit to each target that overlaps this trigger in the first half second after Start.
 * Damage comes from the owner's stats, and each target is knocked outward from the impact point.
 * Against the player side it also shakes the camera found at Start.
 */
using UnityEngine;
using System.Collections.Generic;

// 地面への衝撃（ルシルフルのSP1）。発生直後だけ当たり、爆心から外へ吹き飛ばす
public class GroundImpactHitScript : MonoBehaviour
{
	public GameObject parentObject;
	public string targetTag = "EnemyParent";

	GameObject cameraObject;
	float startTime;
	// 当たり判定の続く時間
	float hitTime = 0.5f;

	/// <summary>
	/// Instance IDs already hit; OnTriggerStay fires every physics step, so without this a target
	/// would be hit on every step of the window.
	/// </summary>
	List<int> hitList = new List<int>();

	void Start ()
	{
		cameraObject = GameObject.Find("ParentCameraObject");
		startTime = Time.timeSinceLevelLoad;
	}

	protected virtual void OnTriggerStay(Collider c)
	{
		if (parentObject == null || Time.timeSinceLevelLoad - startTime > hitTime) return;

		if (c.gameObject.tag == targetTag || (targetTag == "PlayerParent" && c.gameObject.tag == "CompanionParent")) {
			if (!isAlreadyHit (c.gameObject.GetInstanceID ()) && c.gameObject.GetComponent<Character>().chrParam.hp > 0) {

				Vector3 top = c.ClosestPointOnBounds (transform.position);

				float difX = c.gameObject.transform.position.x - gameObject.transform.position.x;
				float difZ = c.gameObject.transform.position.z - gameObject.transform.position.z;
				float rad = Mathf.Atan2 (difZ, difX);
				Quaternion rot = new Quaternion ();
				// Turns the X-Z offset into a yaw pointing from the impact to the target: a target
				// on +X gives rad 0 and yaw 90, so forward becomes +X; a target on +Z gives yaw 0.
				rot.eulerAngles = new Vector3 (0, -rad * Mathf.Rad2Deg + 90, 0);

				hitList.Add (c.gameObject.GetInstanceID ());

				int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, 1.5f);
				c.gameObject.GetComponent<Character> ().Damage (damage, rot * Vector3.forward * 40, top, 0, parentObject);

				if (targetTag == "PlayerParent")
				{
					iTween.ShakePosition(cameraObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
				}
			}
		}
	}

	private bool isAlreadyHit(int id)
	{
		return hitList.Contains (id);
	}
}
