/*
 * Drives an enemy that walks toward every object tagged PlayerParent and runs a timed attack cycle
 * that can damage each of them once per cycle. Update adds direction pushes into the xAngle and
 * zAngle pair, turns the body to face that heading, moves forward while moveFlg holds, and decays
 * the pair each frame so it stops soon after the pushes end. Straying more than 40 units from
 * initPos sends it home with full hp. The _Attack coroutines step atkKbn through 2, 3, 4 and then
 * 0, and OnTriggerStay deals damage only while atkKbn is 3.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class CyclopsScript : Human
{
    // ターゲットプレイヤー
    public GameObject target;
 
    // アニメーション制御
    float xAngle, yAngle, zAngle;
    int colorCount;
    /// <summary>
    /// Level time at which the return home began; Update teleports the body to initPos once more
    /// than 15 seconds have passed since then.
    /// </summary>
    float startTime;

    /// <summary>
    /// Filled once in Start, so PlayerParent objects created later are not chased.
    /// </summary>
    GameObject[] playerobjs;
    /// <summary>
    /// Switched off for the whole attack cycle and switched back on by _Attack3.
    /// </summary>
    public GameObject searchObj;

    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    private Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Multiplies maxHp in Start; for example maxHp 200 with hpRate 1.5 gives 300, and the int cast
    /// drops any fraction.
    /// </summary>
    public float hpRate = 1.0f;
    /// <summary>
    /// Instance IDs of players already damaged in the current cycle; _Attack3 clears it, so each
    /// player is hit at most once per cycle.
    /// </summary>
    List<int> hitList = new List<int>();
 
    // ゲーム開始時処理
    protected override void Start() {
        speed = 6.0f;
        base.Start();

        // SingleOrDefault passes null when no enemyMaster row has seq 1 and throws when more than
        // one does.
        chrParam.SetParam(
            DataManagerScript.Instance.masterData.enemyMaster.Where(m=>m.seq==1).SingleOrDefault()
        );

        // Arms the first attack cycle; Update starts it on its next run.
        atkKbn = 1;

        playerobjs = GameObject.FindGameObjectsWithTag("PlayerParent");
        // Scaled after SetParam so the master value is the base, then hp is filled to the new
        // maximum.
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;
    }
 
    // ターゲットプレイヤー取得
    public GameObject getTarget()
    {
        return target;
    }
 
    // 更新（フレーム毎処理）
    protected override void Update() {
        base.Update();

        string currJud = "Attack1";
        // Movement choices are skipped during the Attack1 state and once hp reaches 0, so the body
        // keeps its last heading while the pair decays.
        if( !anim.GetCurrentAnimatorStateInfo(0).IsName(currJud) && chrParam.hp > 0 )
        {
            // Leaving a 40-unit radius around initPos starts the return home and restores full hp.
            if( (initPos - transform.position).magnitude > 40.0f )
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
            if( chrParam.backFlg || !modelObject.activeSelf )
            {
                // A return that lasts longer than 15 seconds ends with a teleport to initPos.
                if (Time.timeSinceLevelLoad - startTime > 15.0f)
                {
                    transform.position = initPos;
                }

                // GetAim gives the angle from initPos to this object; subtracting its sine from
                // xAngle and adding its cosine to zAngle steers the heading back toward initPos.
                float tmpAngle = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180) * 0.1f;
                zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180) * 0.1f;
                // Within 2 units the return ends and the heading is cleared at once.
                if( (initPos - transform.position).magnitude < 2.0f )
                {
                    chrParam.backFlg = false;
                    xAngle = yAngle = zAngle = 0.0f;
                }
            }
            else
            {
                // Every player adds an equal push of 0.1, so with several players the body heads
                // along the sum of their directions.
                foreach (GameObject tmpObj in playerobjs)
                {
                    float tmpAngle = GetAim(new Vector2(tmpObj.transform.position.x, tmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180) * 0.1f;
                    zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180) * 0.1f;
                }
            }
        }

        // A stopped animator (speed 0) also clears the heading.
        if( anim.speed == 0.0f )
        {
            xAngle = yAngle = zAngle = 0.0f;
        }

        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            // Yaw is atan2(-zAngle, xAngle) in degrees. Example: a player straight along +x gives
            // an angle of 180 from player to self, so zAngle gains -0.1 and xAngle nothing;
            // atan2(0.1, 0) is 90, which faces +x.
            float tmpAngle = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0.0f, tmpAngle, 0.0f);
        }

        Rigidbody rigidbody = this.GetComponent<Rigidbody>();
        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            // With a heading but moveFlg false it only turns, without setting velocity.
            if (moveFlg)
            {
                anim.SetBool("Run", true);
                rigidbody.velocity = this.transform.forward * 4;
            }
            else
            {
                anim.SetBool("Run", false);
            }
        }
        else
        {
            anim.SetBool("Run", false);
        }

        // Starts the chain once per arming; moving atkKbn to 2 keeps later frames from starting it
        // again.
        if (atkKbn == 1)
        {
            searchObj.SetActive(false);
            StartCoroutine(_Attack1(0.5f));
            atkKbn = 2;
        }

        // 減速
        xAngle *= 0.9375f;
        yAngle *= 0.9375f;
        zAngle *= 0.9375f;
        // Decay by 0.9375 per frame with a 0.05 cutoff: a steady 0.1 push settles near 1.5, and
        // from 1.5 the value drops under 0.05 after about 53 frames, snaps to 0 and lets Run
        // clear.
        if (System.Math.Abs(xAngle) < 0.05f)
        {
            xAngle = 0.0f;
        }
        if (System.Math.Abs(yAngle) < 0.05f)
        {
            yAngle = 0.0f;
        }
        if (System.Math.Abs(zAngle) < 0.05f)
        {
            zAngle = 0.0f;
        }


    }



    // ターゲットプレイヤーの方向を取得
    public float GetAim(Vector2 p1, Vector2 p2) {
        // Returns the direction from p1 to p2 in degrees, counterclockwise from the +x axis,
        // between -180 and 180; p1 (0,0) and p2 (0,1) give 90.
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Called from Update with 0.5, so the damage window of atkKbn 3 opens half a second after the
    /// cycle starts.
    /// </summary>
    public IEnumerator _Attack1(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 3;
        StartCoroutine(_Attack2(0.25f));
    }

    /// <summary>
    /// Called with 0.25, so the damage window lasts a quarter second before atkKbn moves to 4.
    /// </summary>
    public IEnumerator _Attack2(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 4;
        StartCoroutine(_Attack3(1.0f));
    }

    public IEnumerator _Attack3(float time)
    {
        yield return new WaitForSeconds(time);
        // Clearing before searchObj returns lets the next cycle hit the same players again; atkKbn
        // 0 leaves the chain idle until it is set to 1 again.
        hitList.Clear();
        searchObj.SetActive(true);
        atkKbn = 0;
    }

    protected virtual void OnTriggerStay(Collider c) {
        // Damage needs a PlayerParent collider not yet hit this cycle, during atkKbn 3.
        if (c.gameObject.tag == "PlayerParent" && !hitList.Contains(c.gameObject.GetInstanceID()) && atkKbn == 3)
        {
            // Point on the player's bounds closest to this object's centre, used for both the
            // impact effect and the hit position.
            Vector3 tmpVec = c.ClosestPointOnBounds(transform.position);
            GameObject hitObj = GameObject.Instantiate(Resources.Load("Prefabs/SPMV/Projectiles/Lightning/LightningImpactSmall") as GameObject) as GameObject;
            hitObj.transform.position = tmpVec;
            Destroy(hitObj, 1.0f);
            hitList.Add(c.gameObject.GetInstanceID());

            float x1 = c.gameObject.transform.position.x - gameObject.transform.position.x;
            float y1 = c.gameObject.transform.position.z - gameObject.transform.position.z;
            // The yaw of -angle + 90 turns this math angle, measured counterclockwise from +x,
            // into a yaw measured clockwise from +z, so knockback points from this object to the
            // player: a player straight along +x gives 0, yaw 90, force along +x.
            float tmpAngle = Mathf.Atan2(y1, x1);
            Quaternion rotation;
            rotation = new Quaternion();
            rotation.eulerAngles = new Vector3(0.0f, -tmpAngle * Mathf.Rad2Deg + 90, 0.0f);

            // The victim's parameters compute the damage from this enemy's parameters at a rate of
            // 1.0; Damage then receives it with a knockback of 20 units.
            int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(chrParam,1.0f);
            c.gameObject.GetComponent<Character>().Damage(damage,rotation * Vector3.forward * 20, tmpVec,0,null);
        }
    }

}
