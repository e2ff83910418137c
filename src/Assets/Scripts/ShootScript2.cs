/*
 * A piercing projectile launched at Start like ShootScript but aimed at EnemyParent objects and
 * removed after 2 seconds. Each enemy is damaged at most once, tracked by instance ID in hitList,
 * and knocked back 20 units along the shooter-to-target direction, using the same yaw conversion.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShootScript2 : MonoBehaviour
{
    Rigidbody rb;
    [System.NonSerialized]
    public GameObject parentObject;
    public float throwSpeed = 30f;
    [System.NonSerialized]
    public float dmgRate = 0.25f;
    [System.NonSerialized]
    public List<int> hitList = new List<int>();

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.velocity = new Vector3(0, -1.5f, 0) + transform.forward * throwSpeed;

        // Lifetime cap, since contacts do not destroy this projectile.
        Destroy(gameObject, 2.0f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    //衝突時 
    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.gameObject.tag == "EnemyParent") {
            if (!isAlreadyHit(c.gameObject.GetInstanceID())) {
                //ダメージ処理
                Vector3 hitCenter = c.ClosestPointOnBounds(this.transform.position);
                // Recorded before damage, so later OnTriggerStay calls for the same enemy skip it.
                hitList.Add(c.gameObject.GetInstanceID());

                int dmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(this.parentObject.GetComponent<Character>().chrParam, this.dmgRate);

                float moveX2   = c.gameObject.transform.position.x - parentObject.gameObject.transform.position.x;
                float moveZ2   = c.gameObject.transform.position.z - parentObject.gameObject.transform.position.z;
                float rad = Mathf.Atan2(moveZ2, moveX2);
                Quaternion hitRot;
                hitRot = new Quaternion();
                hitRot.eulerAngles = new Vector3(0, -rad * Mathf.Rad2Deg + 90f, 0);
                c.GetComponent<Character>().Damage(dmg, hitRot * Vector3.forward * 20f, hitCenter, 0);
            }
        }
    }

    private bool isAlreadyHit(int id)
    {
        return hitList.Contains(id);
    }
}
