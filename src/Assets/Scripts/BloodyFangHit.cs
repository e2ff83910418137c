/*
 * A one-shot hit volume. The first player or companion it enters is stunned, knocked back and
 * damaged using parent's stats, and then the volume destroys itself.
 */
using UnityEngine;

public class BloodyFangHit : MonoBehaviour {

    /// <summary>
    /// Not serialized, so parent must be set in code before any hit. Both the knockback and the
    /// damage read it.
    /// </summary>
    [System.NonSerialized]
    public MeraScript parent;

    GameObject cameraObject = null;

	// Use this for initialization
	void Start ()
    {
        cameraObject = GameObject.Find("ParentCameraObject");
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    protected virtual void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
            if (c.gameObject.GetComponent<Character>().GetAnim() != null)
            {
                c.gameObject.GetComponent<Character>().GetAnim().SetTrigger("Dmg");
            }

            //角度の計算
            var dx = c.gameObject.transform.position.x - parent.gameObject.transform.position.x;
            var dz = c.gameObject.transform.position.z - parent.gameObject.transform.position.z;
            var rad = Mathf.Atan2(dz, dx);
            Quaternion p;
            p = new Quaternion();
            p.eulerAngles = new Vector3(0f, -rad * Mathf.Rad2Deg + 90f, 0f);
            //移動量
            c.gameObject.GetComponent<Rigidbody>().velocity = p * Vector3.forward * 30;
            // The target is held with DontMove for 0.5 s while the camera shakes by 0.3 for 0.5 s.
            c.gameObject.GetComponent<Character>().SetStatusAilment(Character.StatusAilment.DontMove, 0.5f);
            iTween.ShakePosition(cameraObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));

            //ダメージ
            int damage = c.GetComponent<Character>().chrParam.SetDamage(parent.chrParam, 1.25f);

            Vector3 hitPoint = c.ClosestPointOnBounds(transform.position);
            c.GetComponent<Character>().Damage(
                damage
                , Vector3.zero
                , hitPoint
                , 2//ステータス変化ビーム
            );

            Destroy(gameObject);
        }
    }
}
