/*
 * Drives a boss that chases the player or the companion at a fixed speed of 7.5 and swings two
 * child attack colliders chosen by animator state. It also has three special moves run through
 * animator flags and timed coroutines: falling meteors, lines of spikes, and summoning two more of
 * itself. Update picks the target each second, turns toward it with a push ten times stronger than
 * the other enemies here, and stands still while a special-move flag is set. Once a move's sp flag
 * is false and the body is back in Idle, Update clears the matching animator bool. The coroutines
 * spawn the hazards, fire animator triggers and clear the sp flags; none of them is started within
 * this class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ElimShadowScript : Human
{
    // ターゲットプレイヤー
    public GameObject target;
 
    // アニメーション制御
    float xAngle, yAngle, zAngle, xAngleSp1, zAngleSp1;
    int colorCount;
    float startTime;
    /// <summary>
    /// Held while a special move runs; a coroutine clears each one, and then Update clears the
    /// matching animator bool in Idle.
    /// </summary>
    bool sp1Flg, sp2Flg, sp3Flg;
    [System.NonSerialized()]
    public bool sp1SuccessFlg; 

    [System.NonSerialized()]
    public GameObject sp1TargetObject;
    GameObject cameraObject;
    GameObject playerObj;

    GameObject cmpObj;
    int targetKbn;

    Collider atkCollider1;
    Collider atkCollider2;

    /// <summary>
    /// Progress of SP1: 0 before the SP1-2 state, 1 once it has played, and 2 after the return to
    /// Idle, when the body may move again though SP1Flg is still set; Sp1Trigger3 resets it to 0.
    /// </summary>
    int SP1EndKbn;

    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    private Vector3 moveDirection = Vector3.zero;
    public float hpRate = 1.0f;
    private float timeleft = 1.0f;

    // ゲーム開始時処理
    protected override void Start() {
        speed = 6.0f;
        base.Start();

        chrParam.SetParam(
            DataManagerScript.Instance.masterData.enemyMaster.Where(m=>m.seq == 16).SingleOrDefault()
        );

        atkKbn = 0;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        // Scales maxHp by hpRate with the int cast dropping any fraction, then fills hp to it.
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;

        cameraObject = GameObject.Find("ParentCameraObject");

        // The first collider copies this object's scale and the second keeps its prefab scale;
        // both become children that hit only PlayerParent objects and start disabled.
        GameObject HitColliderObject = GameObject.Instantiate(Resources.Load("Prefabs/Collider/MaouAtkCollider1") as GameObject) as GameObject;
        HitColliderObject.transform.position =transform.position;
        HitColliderObject.transform.rotation =  transform.rotation;
        HitColliderObject.transform.localScale =  transform.localScale;
        HitColliderObject.transform.SetParent(transform);
        HitColliderObject.GetComponent<Hit>().parentObject =  this;
        HitColliderObject.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider1 = HitColliderObject.GetComponent<Collider>();
        atkCollider1.enabled = false;

        GameObject HitColliderObject2 = GameObject.Instantiate(Resources.Load("Prefabs/Collider/MaouAtkCollider2") as GameObject) as GameObject;
        HitColliderObject2.transform.position =transform.position;
        HitColliderObject2.transform.rotation =  transform.rotation;
        HitColliderObject2.transform.SetParent(transform);
        HitColliderObject2.GetComponent<Hit>().parentObject =  this;
        HitColliderObject2.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider2 = HitColliderObject2.GetComponent<Collider>();
        atkCollider2.enabled = false;

    }
 
    // ターゲットプレイヤー取得
    public GameObject getTarget()
    {
        return target;
    }
 
    // 更新（フレーム毎処理）
    protected override void Update() {
		// While timeScale is 0 nothing here runs, not even base.Update.
		if ( Time.timeScale == 0 ) {
			return ;
		}
        base.Update();

        string currJud = "Attack1";
        if( !anim.GetCurrentAnimatorStateInfo(0).IsName(currJud) && chrParam.hp > 0 )
        {
            // The target timer runs whenever the boss is alive and outside Attack1; this enemy has
            // no return home.
            timeleft -= Time.deltaTime;

            if (timeleft <= 0)
            {
                timeleft = 1.0f;
                // Random.Range with ints returns 0 to 99, so the check always passes and the
                // choice is made every second.
                if (Random.Range(0, 100) < 100)
                {
                    // The player is chosen unless a living companion is at least as close.
                    if (cmpObj == null)
                    {
                        targetKbn = 0;
                    }
                    else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                    {
                        targetKbn = 0;
                    }
                    else if (Vector3.Distance(cmpObj.transform.position, transform.position) > Vector3.Distance(playerObj.transform.position, transform.position))
                    {
                        targetKbn = 0;
                    }
                    else
                    {
                        targetKbn = 1;
                    }
                }
            }

            if (targetKbn == 0)
            {
                float tmpAngle = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                // Without a 0.1 factor each frame adds up to 1, so the heading levels off near 15
                // and takes about 89 frames to fall under 0.05 once the pushes stop.
                xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180);
                zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180);
            }
            else
            {
                float tmpAngle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180);
                zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180);
            }
        }

        if( anim.speed == 0.0f )
        {
            xAngle = yAngle = zAngle = 0.0f;
        }

        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            // Yaw is atan2(-zAngle, xAngle) in degrees, which turns the body toward the chosen
            // target.
            float tmpAngle = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0.0f, tmpAngle, 0.0f);
        }

        Rigidbody rigidbody = this.GetComponent<Rigidbody>();
        moveDirection = new Vector3(0.0f, 0.0f, (System.Math.Abs(xAngle) + System.Math.Abs(zAngle)) / 2 * 0.5f);
        // ローカル座標から、ワールド座標に変換する
        moveDirection = transform.TransformDirection(moveDirection);
        // 移動速度分乗算
        moveDirection *= speed;

        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            if (moveFlg)
            {
                anim.SetBool("Walk", true);
                // The body stands still while SP2Flg or SP3Flg is set, or while SP1Flg is set and
                // SP1EndKbn has not reached 2; Walk is set true either way.
                if( (anim.GetBool("SP1Flg") && SP1EndKbn != 2) || anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg"))
                {
                    rigidbody.velocity = Vector3.zero;
                }
                else
                {
                    rigidbody.velocity = this.transform.forward * 7.5f;
                }
            }
            else
            {
                anim.SetBool("Walk", false);
            }
        }
        else
        {
            anim.SetBool("Walk", false);
        }

        // Entering Attack1 resets atkKbn to 0.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
        {
            atkKbn = 0;
        }
        // Records that the SP1-2 phase has begun.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-2") && SP1EndKbn == 0)
        {
            SP1EndKbn = 1;
        }
        // Idle is where SP1 advances to its last step and where the special-move bools are
        // cleared.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if(anim.GetBool("SP1Flg") && SP1EndKbn == 1)
            {
                SP1EndKbn = 2;
            }
            // The bool is cleared only after a coroutine has set sp1Flg to false, so SP1Flg stays
            // on through Idle until Sp1Trigger3 runs.
            if(anim.GetBool("SP1Flg") && !sp1Flg )
            {
                anim.SetBool("SP1Flg",false);
            }
            if(anim.GetBool("SP2Flg") && !sp2Flg )
            {
                anim.SetBool("SP2Flg",false);
            }
            if (anim.GetBool("SP3Flg") && !sp3Flg)
            {
                anim.SetBool("SP3Flg", false);
            }
        }

        AnimatorStateInfo currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
        // Attack1 enables the first collider, Attack2 disables it and enables the second, and
        // every other state disables both.
        if (currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
        {
            atkCollider1.enabled = true;
        }
        else if (currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack2"))
        {
            atkCollider1.enabled = false;
            atkCollider2.enabled = true;
        }
        else
        {
            atkCollider1.enabled = false;
            atkCollider2.enabled = false;
        }


        // 減速
        xAngle *= 0.9375f;
        yAngle *= 0.9375f;
        zAngle *= 0.9375f;
        // Decay by 0.9375 per frame, with values under 0.05 snapped to 0 so the boss stops instead
        // of drifting.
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

    //ランダムに流星が落下
    IEnumerator Sp1Trigger(float waitTime)
    {
        // One meteor per call: after the wait it appears 10 to 20 units above the target chosen by
        // targetKbn at that moment, up to 20 units off on x and z, and is removed after 3 seconds.
        yield return new WaitForSeconds(waitTime);
        GameObject fallObj = GameObject.Instantiate (Resources.Load ("Prefabs/Effect/Meteor") as GameObject) as GameObject;
        //ターゲットによって座標決定
        if( targetKbn == 0)
        {
            fallObj.transform.position = new Vector3(playerObj.transform.position.x + Random.Range(-20.0f,20.0f)
                                                     ,playerObj.transform.position.y + Random.Range(10.0f,20.0f)
                                                     ,playerObj.transform.position.z + Random.Range(-20.0f,20.0f)
            );
        }
        else
        {
            fallObj.transform.position = new Vector3(cmpObj.transform.position.x + Random.Range(-20.0f,20.0f)
                                                     ,cmpObj.transform.position.y + Random.Range(10.0f,20.0f)
                                                     ,cmpObj.transform.position.z + Random.Range(-20.0f,20.0f)
            );
        }
        // The meteor's hit script gets this boss as owner and hits only PlayerParent objects.
        fallObj.GetComponent<MeteoHitScript>().parentObject =  gameObject;
        fallObj.GetComponent<MeteoHitScript>().targetTag = "PlayerParent";

        Destroy(fallObj,3.0f);
    }
    IEnumerator Sp1Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Moves the animator into the SP1-2 phase that Update watches to advance SP1EndKbn.
        anim.SetTrigger("SP1-2");
    }

    IEnumerator Sp1Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Ends SP1: with sp1Flg false the next Idle frame clears SP1Flg, and SP1EndKbn 0 readies
        // the next use.
        sp1Flg = false;
        SP1EndKbn = 0;
    }
    //地面から針が下から上
    IEnumerator Sp2Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Starts the spike animation.
        anim.SetTrigger("SP2-1");
    }
    /// <summary>
    /// 5つ飛び出るタイミングごと　indexで間隔調整
    /// </summary>
    IEnumerator Sp2Trigger2(float waitTime, int index, int angle)
    {
        yield return new WaitForSeconds(waitTime);
        GameObject spikeObj = GameObject.Instantiate (Resources.Load ("Prefabs/Effect/Spike") as GameObject) as GameObject;
        // The spike's yaw is the boss's yaw plus angle, so index and angle together lay out each
        // line of spikes.
        spikeObj.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y + angle,transform.rotation.eulerAngles.z);
        spikeObj.transform.position = new Vector3(transform.position.x,transform.position.y + 1,transform.position.z) + transform.forward * 2 + spikeObj.transform.forward * index * 3 ;
        spikeObj.GetComponent<SpikeHitScript>().parentObject =  gameObject;
        spikeObj.GetComponent<SpikeHitScript>().targetTag = "PlayerParent";

        // Each spike is removed after 1 second.
        Destroy(spikeObj,1.0f);
    }

    IEnumerator Sp2Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Clears the SP2 flag so the next Idle frame clears SP2Flg.
        sp2Flg = false;
    }

    //ランダムにザコをうｐ
    IEnumerator Sp3Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Two summons land between -25 and -15 on x and between -5 and 5 on z, in world space,
        // each with a blast effect at the same spot and recoverDropFlg set.
        float x1 = Random.Range (-5.0f, 5.0f) - 20;
        float x2 = Random.Range (-5.0f, 5.0f) - 20;
        float y1 = Random.Range (-5.0f, 5.0f);
        float y2 = Random.Range (-5.0f, 5.0f);
        //-----------------------------------
        GameObject obj = GameObject.Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
        obj.transform.position = new Vector3 (x1, 1, y1);
        GameObject obj2 = GameObject.Instantiate (Resources.Load ("Prefabs/Monster/elimShadow") as GameObject);
        obj2.GetComponent<Human> ().recoverDropFlg = true;
        obj2.transform.position = new Vector3 (x1, 1, y1);
        //-----------------------------------
        GameObject obj3 = GameObject.Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
        obj3.transform.position = new Vector3 (x2, 1, y2);
        GameObject obj4 = GameObject.Instantiate (Resources.Load ("Prefabs/Monster/elimShadow") as GameObject);
        obj4.GetComponent<Human> ().recoverDropFlg = true;
        obj4.transform.position = new Vector3 (x2, 1, y2);

        // After spawning, fires SP3-2 and clears sp3Flg so Idle can clear SP3Flg.
        anim.SetTrigger("SP3-2");
        sp3Flg = false;
    }

    IEnumerator Fire()
    {
        // Ends SP2 half a second later by clearing sp2Flg and firing the SP2End trigger.
        yield return new WaitForSeconds(0.5f);
        sp2Flg = false;
        anim.SetTrigger("SP2End");
    }

    // ターゲットプレイヤーの方向を取得
    public float GetAim(Vector2 p1, Vector2 p2) {
        // Degrees from p1 to p2, counterclockwise from +x; Update passes the target first, so the
        // result points from the target back to the boss.
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }
}
