/*
 * Damages living objects tagged PlayerParent or CompanionParent that touch the pillar, and pushes
 * them away from its centre. hitList is never cleared, so each instance is hit only once while
 * this component exists. Subclasses change rate, knockRate and dmgType.
 */
using UnityEngine;
using System.Collections.Generic;

// 黒騎士の光の柱（pillarEffect の子 "pillarEffect" に付く）。触れた主人公たちを柱の外へ弾き飛ばす
public class pillarDamageScript : MonoBehaviour
{
    public GameObject parentObject;
    // ダメージ倍率
    public float rate = 1.0f;
    // ノックバックの強さ
    public float knockRate = 10f;
    // ダメージの種類（Character.Damage の type）
    protected int dmgType = 0;

    private List<int> hitList = new List<int>();

    protected virtual void OnTriggerStay(Collider c)
    {
        if (parentObject == null) return;

        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
            if (!hitList.Contains(c.gameObject.GetInstanceID()) && c.gameObject.GetComponent<Character>().chrParam.hp > 0)
            {
                Vector3 hitPos = c.ClosestPointOnBounds(transform.position);
                hitList.Add(c.gameObject.GetInstanceID());

                // 柱の中心から外へ
                float x = c.gameObject.transform.position.x - transform.position.x;
                float z = c.gameObject.transform.position.z - transform.position.z;
                Quaternion rot = new Quaternion();
                // Unity yaw is measured from +z, while Atan2(z, x) is measured from +x, hence the
                // negation plus 90. For example, a target at x=1, z=0 gets yaw 90, so the push
                // points along +x.
                rot.eulerAngles = new Vector3(0, -Mathf.Atan2(z, x) * Mathf.Rad2Deg + 90, 0);

                int dmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, rate);
                c.gameObject.GetComponent<Character>().Damage(dmg, rot * Vector3.forward * knockRate, hitPos, dmgType, parentObject);
            }
        }
    }
}
