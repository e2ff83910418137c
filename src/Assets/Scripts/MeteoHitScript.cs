/*
 * Deals one hit of damage with knockback to each target-tagged object staying in this trigger,
 * using the parent object's stats at a 1.25 multiplier.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeteoHitScript : MonoBehaviour
{

	public GameObject parentObject;
	GameObject cameraObject;

	bool hitFlg = false;

	public string targetTag = "EnemyParent";

	/// <summary>
	/// Instance IDs already damaged, so each object is hit at most once by this instance.
	/// </summary>
	List<int> hitList = new List<int>();

	// Use this for initialization
	void Start ()
	{
		cameraObject = GameObject.Find("ParentCameraObject");

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	protected virtual void OnTriggerStay(Collider c)
	{
		// Hits aimed at the player also reach companions.
		if (c.gameObject.tag == targetTag || (targetTag == "PlayerParent" && c.gameObject.tag == "CompanionParent")) {
			if (!hitFlg && !isAlreadyHit (c.gameObject.GetInstanceID ())) {
			
				Vector3 top = c.ClosestPointOnBounds (transform.position);


				float difX = c.gameObject.transform.position.x - gameObject.transform.position.x;
				float difZ = c.gameObject.transform.position.z - gameObject.transform.position.z;
				float rad = Mathf.Atan2 (difZ, difX);
				// Yaw pointing from this object to the victim: a victim straight along +z gives
				// atan2 of 90°, so -90 + 90 = 0, the forward direction; knockback is 40 along it.
				float degree = -rad * Mathf.Rad2Deg + 90;
				
				Quaternion rot;
				rot = new Quaternion ();
				rot.eulerAngles = new Vector3 (0, degree, 0);


				hitList.Add (c.gameObject.GetInstanceID ());

				int damage =  c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, 1.25f);
				c.gameObject.GetComponent<Character> ().Damage (damage, rot * Vector3.forward * 40, top,0,null);
				
			}
		}
	}

	private bool isAlreadyHit(int id)
	{
		return hitList.Contains (id);
	}
}
