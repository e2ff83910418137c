/*
 * Deals one hit to the first living player or companion entering this trigger; hitFlg is never
 * cleared, so later entries do nothing. Damage is 5% of the target's maxHp passed through
 * SetForceDamage, with a 1.5 push away from the trap.
 */
using UnityEngine;

public class TrapExplosionScript : MonoBehaviour
{
	bool hitFlg;

	void Start ()
	{
	}

	void Update ()
	{
	}

	protected virtual void OnTriggerEnter (Collider c)
	{	
		//プレイヤーへの攻撃
		if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent") {
			//生存しているか
			if (c.gameObject.GetComponent<Character>().chrParam.hp > 0) {
				if (!hitFlg) {
					Vector3 attackPosition = c.ClosestPointOnBounds (this.transform.position);

					hitFlg = true;

					//回転値を求める
					float dx = c.gameObject.transform.position.x - this.transform.position.x;
					float dz = c.gameObject.transform.position.z - this.transform.position.z;
					float rad = Mathf.Atan2 (dz, dx);
					Quaternion q = new Quaternion ();
					// Negating the atan2 angle and adding 90 turns it into a y rotation, so q *
					// forward points from trap to target; a target on +x gives 90°, on +z gives
					// 0°.
					q.eulerAngles = new Vector3 (0.0f, -rad * Mathf.Rad2Deg + 90.0f, 0.0f);
					Character characterParam = c.gameObject.GetComponent<Character>();
					//ダメージを与える
					int damage = characterParam.chrParam.SetForceDamage((int)(characterParam.chrParam.maxHp * 0.05f));
					c.GetComponent<Character> ().Damage ((int)damage, q * Vector3.forward * 1.5f, attackPosition, 0, null);
				}
			}
		}
	}
}
