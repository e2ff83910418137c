/*
 * Deals contact damage from a hitbox tied to parentObject, using the parent's stats and no
 * knockback. It hits characters with the target tag, or companions too when the target is the
 * player, and each instance only once.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class SpikeHitScript : MonoBehaviour
{
	public GameObject parentObject;
	public string targetTag  = "EnemyParent";
	
	private GameObject cameraObject;
	private bool hitFlg;
	private List<int> hitList = new List<int>();


	void Start ()
	{
		//メンバの場所
		cameraObject = GameObject.Find("ParentCameraObject");
	}
	
	
	void Update ()
	{
	}

	// triggger
	protected virtual void OnTriggerStay(Collider c)
	{
		if(c.gameObject.tag == targetTag || (targetTag == "PlayerParent" && c.gameObject.tag == "CompanionParent"))
		{
			if(!hitFlg && !isAlreadyHit(c.gameObject.GetInstanceID()))
			{
				Vector3 hitPosition = c.ClosestPointOnBounds(transform.position);
				// IDs are kept for this object's whole lifetime, so a given target is never hit
				// twice.
				hitList.Add(c.gameObject.GetInstanceID());
				int aimDmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam,1);
				c.gameObject.GetComponent<Character>().Damage(aimDmg, Vector3.zero,hitPosition, (int)0 ,null);
			}
		}
	}

	private bool isAlreadyHit(int id)
	{
		return hitList.Contains(id);
	}
}
