using UnityEngine;
using System.Collections.Generic;

// イヴァンのSP2：召喚した骸骨の自爆。爆風に触れた主人公たちにダメージを与えて吹き飛ばす
public class SummonExplosionScript : MonoBehaviour
{
	public GameObject parentObject;

	private List<int> hitList = new List<int>();

	void Start ()
	{
		iTween.ShakePosition(GameObject.Find("ParentCameraObject"), iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
	}

	protected virtual void OnTriggerStay(Collider c)
	{
		if (parentObject == null) return;

		if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
		{
			if (!hitList.Contains(c.gameObject.GetInstanceID()) && c.gameObject.GetComponent<Character>().chrParam.hp > 0)
			{
				Vector3 hitPos = c.ClosestPointOnBounds(transform.position);
				hitList.Add(c.gameObject.GetInstanceID());

				// 爆心から外へ
				float x = c.gameObject.transform.position.x - transform.position.x;
				float z = c.gameObject.transform.position.z - transform.position.z;
				Quaternion rot = new Quaternion();
				rot.eulerAngles = new Vector3(0, -Mathf.Atan2(z, x) * Mathf.Rad2Deg + 90, 0);

				int dmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, 1.5f);
				c.gameObject.GetComponent<Character>().Damage(dmg, rot * Vector3.forward * 30, hitPos, 2, parentObject);
			}
		}
	}
}
