/*
 * A projectile launched at Start along its forward direction at throwSpeed with a slight downward
 * drift. On touching a player or companion it deals damage based on parentObject's stats, knocks
 * the target back horizontally away from the shooter and destroys itself.
 */
using UnityEngine;

public class ShootScript : MonoBehaviour {
    Rigidbody rb;
    [System.NonSerialized]
    public GameObject parentObject;       
    public float throwSpeed = 30f;
    [System.NonSerialized]
    public float dmgRate = 1.0f;

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.velocity = new Vector3(0, -1.5f, 0) + transform.forward * throwSpeed;

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //衝突時 
    protected virtual void OnTriggerStay(Collider c) {
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent") {
            //ダメージ処理
            Vector3 hitCenter = c.ClosestPointOnBounds(this.transform.position);
            // parentObject must be assigned by the spawner before the first contact; its Character
            // stats and dmgRate feed SetDamage.
            int dmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(this.parentObject.GetComponent<Character>().chrParam, this.dmgRate);
            float moveX2   = c.gameObject.transform.position.x - parentObject.gameObject.transform.position.x;
            float moveZ2   = c.gameObject.transform.position.z - parentObject.gameObject.transform.position.z;
            float rad = Mathf.Atan2(moveZ2, moveX2);
            Quaternion hitRot;
            hitRot = new Quaternion();
            // Atan2(z, x) is the angle from +x; negating it and adding 90 gives a Unity yaw from
            // +z, e.g. a target straight along +x gives rad 0 and yaw 90, facing +x.
            hitRot.eulerAngles = new Vector3(0, -rad * Mathf.Rad2Deg + 90f, 0);
            c.GetComponent<Character>().Damage(dmg, hitRot * Vector3.forward * 1.5f, hitCenter, 0);

            // Destroyed on the first qualifying contact, so it hits at most once.
            Destroy(gameObject);
        }
    }
}
