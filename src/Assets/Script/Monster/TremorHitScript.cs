/*
 * Moves a shockwave along its own forward axis at 15 units per second and destroys it after 3
 * seconds. Each opposing target it touches is hit once, with damage from the owner's stats and a
 * push forward and upward.
 */
using UnityEngine;
using System.Collections.Generic;

// 地を這う衝撃波（ルシルフルのSP2）。向いている方向へ進み、触れた相手を打ち上げる
public class TremorHitScript : MonoBehaviour
{
	public GameObject parentObject;
	public string targetTag = "EnemyParent";

	// 進む速さ
	float moveSpeed = 15f;

	List<int> hitList = new List<int>();

	void Start ()
	{
		// 3秒で消える
		Destroy(gameObject, 3f);
	}

	void Update ()
	{
		if (Time.timeScale == 0) return;

		transform.position += transform.forward * moveSpeed * Time.deltaTime;
	}

	protected virtual void OnTriggerStay(Collider c)
	{
		if (parentObject == null) return;

		if (c.gameObject.tag == targetTag || (targetTag == "PlayerParent" && c.gameObject.tag == "CompanionParent")) {
			if (!isAlreadyHit (c.gameObject.GetInstanceID ()) && c.gameObject.GetComponent<Character>().chrParam.hp > 0) {
				Vector3 hitPos = c.ClosestPointOnBounds (transform.position);
				hitList.Add (c.gameObject.GetInstanceID ());

				int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, 1.0f);
				// The force adds forward 20 and up 10, so targets are thrown along the wave's path
				// and lifted.
				c.gameObject.GetComponent<Character> ().Damage (damage, transform.forward * 20 + Vector3.up * 10, hitPos, 0, parentObject);
			}
		}
	}

	private bool isAlreadyHit(int id)
	{
		return hitList.Contains (id);
	}
}
