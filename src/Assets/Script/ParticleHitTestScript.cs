/*
 * While this trigger overlaps characters of the side opposite the owner, hits each one once with
 * the owner's stats times dmgRate. Each target is pushed directly away from the owner by
 * knockbackValue.
 */
using UnityEngine;
using System.Collections.Generic;

// パーティクル型の攻撃判定（DelayHitScript が出すスキルの弾、リフレクトの跳ね返し）。
// 親（使用者）と逆の陣営に触れたら、親の能力でダメージを与えて外へ吹き飛ばす
public class ParticleHitTestScript : MonoBehaviour
{
    public GameObject parentObject;
    /// <summary>
    /// The default 0 gives a zero push vector, so the hit deals damage without moving the target.
    /// </summary>
    public float knockbackValue = 0;
    public float dmgRate = 1;

    private List<int> hitList = new List<int>();

    protected virtual void OnTriggerStay(Collider c)
    {
        if (parentObject == null) return;

        // 親が主人公側なら敵、敵側なら主人公と仲間が対象
        bool playerSide = parentObject.tag == "PlayerParent" || parentObject.tag == "CompanionParent";
        bool target = playerSide ? c.gameObject.tag == "EnemyParent"
                                 : (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent");
        if (!target || hitList.Contains(c.gameObject.GetInstanceID())) return;

        Character chr = c.gameObject.GetComponent<Character>();
        Character parent = parentObject.GetComponent<Character>();
        if (chr.chrParam.hp <= 0 || parent.chrParam.hp <= 0) return;

        hitList.Add(c.gameObject.GetInstanceID());

        Vector3 hitPos = c.ClosestPointOnBounds(transform.position);
        // The direction is measured from the owner, not from this particle, so a reflected shot
        // still pushes targets away from whoever owns it.
        float x = c.gameObject.transform.position.x - parentObject.transform.position.x;
        float z = c.gameObject.transform.position.z - parentObject.transform.position.z;
        Quaternion rot = new Quaternion();
        rot.eulerAngles = new Vector3(0, -Mathf.Atan2(z, x) * Mathf.Rad2Deg + 90, 0);

        int dmg = chr.chrParam.SetDamage(parent.chrParam, dmgRate);
        chr.Damage(dmg, rot * Vector3.forward * knockbackValue, hitPos, 0, parentObject);
    }
}
