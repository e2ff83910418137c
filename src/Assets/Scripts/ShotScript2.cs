/*
 * A shot that hovers at an offset from its owner for fireTime seconds, then flies straight ahead
 * 0.5 units per unpaused frame. While held, Start and Update place it at parentObject2 when set,
 * else at parentObject, plus (x, 2.5 + y, z). They then push it 1 unit along parentObject's facing
 * turned by dir degrees and adopt that rotation, so the facing follows parentObject in both cases.
 * On trigger contact it damages each target once, at a rate chosen from the owner's soulSeq and
 * jaFlg.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotScript2 : MonoBehaviour {
    [HideInInspector]
    GameObject playerObj;
    [HideInInspector]
    float startTime;
    public float x;
    public float y;
    public float z;
    public float dir;
    public GameObject parentObject;
    public GameObject parentObject2;
    GameObject cameraObject;
    public float fireTime = 1.0f;
    private List<int> hitList = new List<int>();
    public string targetTag = "EnemyParent";
    public float rate = 1.0f;
    public float knockbackValue = 0f;

    // Use this for initialization
    void Start()
    {
        // Only the first object with targetTag is used, and it must have a ModelObject child; the
        // LookAt result is replaced by the rotation set at the end of Start.
        GameObject targetObj = GameObject.FindGameObjectWithTag(targetTag);
        if (targetObj != null) {
            this.playerObj = targetObj.transform.FindChild("ModelObject").gameObject;

            this.gameObject.transform.LookAt(this.playerObj.transform);
        }
        // Start of the fireTime hold; timeSinceLevelLoad restarts with each scene load.
        startTime = Time.timeSinceLevelLoad;

        cameraObject = GameObject.Find("ParentCameraObject");

        if (this.parentObject2 == null) {
            gameObject.transform.position = new Vector3(
                this.parentObject.transform.position.x + x,
                this.parentObject.transform.position.y + 2.5f + y,
                this.parentObject.transform.position.z + z
                );
        } else {
            gameObject.transform.position = new Vector3(
                this.parentObject2.transform.position.x + x,
                this.parentObject2.transform.position.y + 2.5f + y,
                this.parentObject2.transform.position.z + z
                );
        }
        // With owner yaw 0 and dir 90, this adds 1 unit along +x.
        gameObject.transform.position += Quaternion.Euler(
                this.parentObject.transform.rotation.eulerAngles.x,
                this.parentObject.transform.rotation.eulerAngles.y + this.dir,
                this.parentObject.transform.rotation.eulerAngles.z
           ) * Vector3.forward * 1f;
        gameObject.transform.rotation = Quaternion.Euler(
                this.parentObject.transform.rotation.eulerAngles.x,
                this.parentObject.transform.rotation.eulerAngles.y + this.dir,
                this.parentObject.transform.rotation.eulerAngles.z);

    }

    /// <summary>
    /// With targetTag PlayerParent, companions are hit as well; any other tag matches only itself.
    /// </summary>
    protected virtual void OnTriggerStay(Collider c) {
        // 対象が敵だった場合
        if (
            (this.targetTag == "PlayerParent" &&
            (c.gameObject.tag == "PlayerParent" ||
            c.gameObject.tag == "CompanionParent")) ||
            (this.targetTag != "PlayerParent" && c.gameObject.tag == this.targetTag)
            ) {
            //既に与ダメージ処理を行っている場合には処理を抜ける。
            if (this.hitList.Contains(c.gameObject.GetInstanceID())) {
                return;   
            }

            //ダメージ処理
            Vector3 hitCenter = c.ClosestPointOnBounds(this.transform.position);
            
            // 1.5 normally; at soulSeq 9 it is 1.875, or 1.125 with jaFlg. The result is
            // multiplied by rate, e.g. 1.875 × 2 gives 3.75.
            float dmgRate = 1.0f;
            //バフ状態の場合には爆心地の与ダメージ率を変更する。
            if (this.parentObject.GetComponent<Character>().chrParam.soulSeq == 9) {
                if (this.parentObject.GetComponent<Character>().chrParam.jaFlg) {
                    dmgRate = 1.125f;
                } else {
                    dmgRate = 1.875f;
                }
            } else {
                dmgRate = 1.5f;
            }

            int dmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(this.parentObject.GetComponent<Character>().chrParam, dmgRate * this.rate);
            // Knockback follows the shot's current facing scaled by knockbackValue, so the default
            // of 0 pushes nothing; the last argument is 3 here, against 0 in the shoot scripts.
            c.gameObject.GetComponent<Character>().Damage(dmg, gameObject.transform.rotation * Vector3.forward * this.knockbackValue, hitCenter, 3);

            // The shot is not destroyed on a hit, so it keeps flying and can still strike other
            // targets once each.
            this.hitList.Add(c.gameObject.GetInstanceID());
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (Time.timeScale == 0) {
            return;
        }

        // With fireTime 1, the shot is re-pinned to its owner every frame for the first second,
        // then moves 0.5 units per frame along its last rotation, so its speed follows the frame
        // rate.
        if (Time.timeSinceLevelLoad - startTime > this.fireTime) {
            gameObject.transform.position += gameObject.transform.rotation * Vector3.forward * 0.5f;
        } else {
            // Repeats the placement from Start, so the shot tracks its owner while held.
            if (this.parentObject2 == null) {
                gameObject.transform.position = new Vector3(
                    this.parentObject.transform.position.x + x,
                    this.parentObject.transform.position.y + 2.5f + y,
                    this.parentObject.transform.position.z + z
                    );
            } else {
                gameObject.transform.position = new Vector3(
                    this.parentObject2.transform.position.x + x,
                    this.parentObject2.transform.position.y + 2.5f + y,
                    this.parentObject2.transform.position.z + z
                    );
            }
            gameObject.transform.position += Quaternion.Euler(
                    this.parentObject.transform.rotation.eulerAngles.x,
                    this.parentObject.transform.rotation.eulerAngles.y + this.dir,
                    this.parentObject.transform.rotation.eulerAngles.z
               ) * Vector3.forward * 1f;
            gameObject.transform.rotation = Quaternion.Euler(
                    this.parentObject.transform.rotation.eulerAngles.x,
                    this.parentObject.transform.rotation.eulerAngles.y + this.dir,
                    this.parentObject.transform.rotation.eulerAngles.z);
        }
    }
}
