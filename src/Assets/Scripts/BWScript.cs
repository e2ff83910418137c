/*
 * Deals repeated damage and knockback to whatever stays inside its trigger, using parentObject's
 * stats. It hits objects tagged targetTag, and also companions when targetTag is PlayerParent.
 */
using UnityEngine;

public class BWScript : MonoBehaviour {

    public GameObject parentObject;
    public string targetTag = "EnemyParent";

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.gameObject.tag == targetTag || targetTag == "PlayerParent" && c.gameObject.tag == "CompanionParent")
        {
            // Hits land only on frames divisible by 5, about 12 per second at 60 fps.
            if (Time.frameCount % 5 == 0)
            {
                Vector3 hitPoint = c.ClosestPointOnBounds(this.transform.position);

                //角度の計算
                var dx = c.gameObject.transform.position.x - gameObject.transform.position.x;
                var dz = c.gameObject.transform.position.z - gameObject.transform.position.z;
                var rad = Mathf.Atan2(dz, dx);
                Quaternion p;
                p = new Quaternion();
                // A yaw of -atan2 + 90 points from this object toward the collider. A target on +x
                // gives 90°, so the 40-unit push drives it away from the source.
                p.eulerAngles = new Vector3(0f, -rad * Mathf.Rad2Deg + 90f, 0f);
                int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(parentObject.GetComponent<Character>().chrParam, 0.4f);
                c.gameObject.GetComponent<Character>().Damage(
                    damage
                    , p * Vector3.forward * 40
                    , hitPoint
                    , 0
                );
            }
        }
    }
}
