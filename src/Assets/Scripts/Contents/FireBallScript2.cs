/*
 * Deals fire damage to enemies the ball touches. OnTriggerStay takes only living objects tagged
 * EnemyParent while the owner is alive, and records each hit enemy's instance ID. Update empties
 * that list after each full second of unpaused time, so each enemy is hit at most once per window.
 */
using UnityEngine;
using System.Collections.Generic;

// 火球の当たり判定（FireBall の子 FireMeshGlow）。触れた敵に持ち主の能力 × dmgRate の炎ダメージ。同じ敵には1秒に1回
public class FireBallScript2 : MonoBehaviour
{
    public GameObject parentObject;
    public float dmgRate = 1.0f;

    private List<int> hitList = new List<int>();
    private float clearTime;

    void Update()
    {
        if (Time.timeScale == 0) return;

        clearTime += Time.deltaTime;
        if (clearTime >= 1.0f)
        {
            clearTime = 0;
            hitList.Clear();
        }
    }

    protected virtual void OnTriggerStay(Collider c)
    {
        if (parentObject == null || c.gameObject.tag != "EnemyParent") return;
        // The ID list is the only limit on hits, so a repeated touch within the current window
        // returns here.
        if (hitList.Contains(c.gameObject.GetInstanceID())) return;

        Character chr = c.gameObject.GetComponent<Character>();
        Character parent = parentObject.GetComponent<Character>();
        if (chr.chrParam.hp <= 0 || parent.chrParam.hp <= 0) return;

        hitList.Add(c.gameObject.GetInstanceID());

        Vector3 hitPos = c.ClosestPointOnBounds(transform.position);
        // The amount comes from the enemy's SetDamage with the owner's parameters and dmgRate, and
        // Damage gets zero knockback and type 0.
        int dmg = chr.chrParam.SetDamage(parent.chrParam, dmgRate);
        chr.Damage(dmg, Vector3.zero, hitPos, 0, parentObject);

        GameObject eff = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_fire") as GameObject);
        eff.transform.position = c.gameObject.transform.position;
        Destroy(eff, 2.0f);
    }
}
