/*
 * Drives a boss enemy built on Human. Once a second it picks a target: the player, or the
 * companion when that one is alive and no farther away. It steers toward the target with direction
 * values that fade over time, keeps a gap of 6 to 6.5 units, and turns three melee hit colliders
 * on and off by animator state. Each frame it also has a small chance to start one of three
 * special moves, each guarded by the animator bools SP1Flg, SP2Flg, SP3Flg and StunFlg and
 * finished later by coroutines. The coroutines clear the script's sp flags, and Update clears the
 * matching animator bools once back in Idle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class KurokisiScript : Human
{
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    public GameObject target;
    public GameObject rightWeapon;
    public GameObject leftWeapon;

    [System.NonSerialized]
    public bool sp1Flg;
    [System.NonSerialized]
    public bool sp1SuccessFlg;
    [System.NonSerialized]
    public bool sp2Flg;
    [System.NonSerialized]
    public bool sp3Flg;
    [System.NonSerialized]
    public GameObject sp1TargetObject;
    /// <summary>
    /// Set once the animator reaches Stun2, so that the StunFlg bool is cleared only after the stun
    /// has really played, on the next return to Idle.
    /// </summary>
    private bool stunFlg;
    private GameObject inhaleEffect;
    private GameObject grab;
    GameObject playerObj;
    GameObject cmpObj;
    /// <summary>
    /// 0 chases the player and 1 chases the companion; it is rechosen only when timeleft runs out.
    /// </summary>
    int targetKbn;
    Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// Direction values that build up each frame toward the target and shrink by 0.9375 every
    /// frame. With a steady push of s per frame they settle near 15·s, since x = (x + s)·0.9375
    /// gives x = 15s.
    /// </summary>
    private float xAngle;
    private float yAngle;
    private float zAngle;
    private float xAngleSp1;
    private float zAngleSp1;
    public float hpRate = 1.0f;

    int colorCount;
    float startTime;
    GameObject[] playerobjs;

    private Collider atkCollider1;
    private Collider atkCollider2;
    private Collider atkCollider3;

    /// <summary>
    /// Seconds left until the next target choice; it is reset to 1 each time it runs out.
    /// </summary>
    float timeleft = 1.0f;
    // Use this for initialization
    protected override void Start()
    {
        // Set before base.Start so the base setup already sees this movement speed.
        speed = 6;
        base.Start();
        //チャートマスタ適用
        chrParam.SetBossParam(DataManagerScript.Instance.masterData.enemyMaster
            .Where(m => m.seq == 38).SingleOrDefault());
        atkKbn = 0;

        // プレイヤーオブジェクト探す
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        // The companion may be absent; every later use of cmpObj checks for null or only runs when
        // targetKbn is 1.
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        //吸い込みエフェクト
        inhaleEffect = transform.FindChild("inhaleEffect").gameObject;
        //非活性化
        inhaleEffect.SetActive(false);


        //武器の非活性
        leftWeapon.SetActive(false);



        //攻撃コライダー
        var atkC1 = (GameObject)Resources.Load("Prefabs/Collider/LeoAtkCollider1");
        // Each of the three attack colliders is made the same way: created at the boss's own
        // position and rotation, parented to the boss so it follows, given this boss as owner and
        // the player tag as what it hits, then disabled until the matching attack state turns it
        // on.
        var enemyC1 = Instantiate(atkC1) as GameObject;
        enemyC1.transform.position = transform.position;
        enemyC1.transform.rotation = transform.rotation;
        enemyC1.transform.SetParent(this.transform);
        enemyC1.GetComponent<Hit>().parentObject = this;
        enemyC1.GetComponent<Hit>().targetTag = "PlayerParent";
        this.atkCollider1 = enemyC1.GetComponent<Collider>();
        this.atkCollider1.enabled = false;

        //攻撃コライダー
        var atkC2 = (GameObject)Resources.Load("Prefabs/Collider/LeoAtkCollider2");
        var enemyC2 = Instantiate(atkC2) as GameObject;
        enemyC2.transform.position = transform.position;
        enemyC2.transform.rotation = transform.rotation;
        enemyC2.transform.SetParent(this.transform);
        enemyC2.GetComponent<Hit>().parentObject = this;
        enemyC2.GetComponent<Hit>().targetTag = "PlayerParent";
        this.atkCollider2 = enemyC2.GetComponent<Collider>();
        this.atkCollider2.enabled = false;

        //攻撃コライダー
        var atkC3 = (GameObject)Resources.Load("Prefabs/Collider/LeoAtkCollider3");
        var enemyC3 = Instantiate(atkC3) as GameObject;
        enemyC3.transform.position = transform.position;
        enemyC3.transform.rotation = transform.rotation;
        enemyC3.transform.SetParent(this.transform);
        enemyC3.GetComponent<Hit>().parentObject = this;
        enemyC3.GetComponent<Hit>().targetTag = "PlayerParent";
        this.atkCollider3 = enemyC3.GetComponent<Collider>();
        this.atkCollider3.enabled = false;
    }



    /// <summary>
    /// Returns the inspector-assigned target object, not the player or companion chosen in Update.
    /// </summary>
    public GameObject getTarget()
    {
        return target;
    }

    // Update is called once per frame
    protected override void Update()
    {
        if(Time.timeScale == 0) return;
        base.Update();
        // Target choice and steering pause during Attack1 and once hp has reached zero.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0)
        {
            timeleft -= Time.deltaTime;
            if (timeleft <= 0.0)
            {
                timeleft = 1.0f;
                if (Random.Range(0,100) < 100)
                {
                    // Falls back to the player when there is no companion, it is dead, or it is
                    // strictly farther away. At equal distance the companion wins, because the
                    // test uses a strict greater-than.
                    if (cmpObj == null)
                    {
                        targetKbn = 0;
                    }
                    else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                    {
                        targetKbn = 0;
                    }
                    else if (Vector3.Distance(cmpObj.transform.position, transform.position) >
                    Vector3.Distance(playerObj.transform.position, transform.position))
                    {
                        targetKbn = 0;
                    }
                    else
                    {
                        targetKbn = 1;
                    }
                }
            }
            // While stunned, no new push is added, so the values only fade.
            if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun"))
            {
                if (targetKbn == 0)
                {
                    float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad);
                    zAngle += Mathf.Cos(aim * Mathf.Deg2Rad);
                }
                else
                {
                    float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad);
                    zAngle += Mathf.Cos(aim * Mathf.Deg2Rad);
                }
            }
        }
        // A paused animator (speed 0) wipes the built-up direction so the boss neither turns nor
        // drifts.
        if (anim.speed == 0)
        {
            xAngle = 0;
            yAngle = 0;
            zAngle = 0;
        }

        // Turns to face the heading given by the values; when both are exactly zero the last
        // facing is kept, because the decay step below snaps small values to 0.
        if (-zAngle != 0 || xAngle != 0)
        {
            float aim = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0, aim, 0);
        }

        Rigidbody body = GetComponent<Rigidbody>();
        // Forward size is the mean of the two absolute values times 0.5, then turned into world
        // space and scaled by speed. For example, x 4 and z 2 give 1.5, times speed 6 gives 9.
        moveDirection = new Vector3(0, 0, (System.Math.Abs(xAngle) + System.Math.Abs(zAngle)) / 2 * 0.5f);


        moveDirection = transform.TransformDirection(moveDirection);
        moveDirection *= speed;

        if (zAngle != 0 || xAngle != 0)
        {
            if (moveFlg)
            {
                anim.SetBool("Walk", true);

                // Any special move or stun holds the body still even though Walk stays on.
                if (anim.GetBool("SP1Flg") || anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg") || anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun"))
                {
                    // 停止
                    body.velocity = Vector3.zero;
                }
                else
                {
                    Vector3 targetPosition;
                    if (targetKbn == 0)
                    {
                        targetPosition = playerObj.transform.position;
                    }
                    else
                    {
                        targetPosition = cmpObj.transform.position;
                    }

                    // Keeps a distance band: closer than 6 moves at 7.5 along the reverse of
                    // transform.forward, farther than 6.5 moves at 10 along transform.forward, and
                    // in between it stops and ends the walk.
                    if ((targetPosition - transform.position).magnitude < 6)
                    {
                        body.velocity = transform.forward * -7.5f;
                    }
                    else if ((targetPosition - transform.position).magnitude > 6.5)
                    {
                        body.velocity = transform.forward * 10;
                    }
                    else
                    {
                        body.velocity = Vector3.zero;
                        anim.SetBool("Walk", false);
                    }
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

        // Every frame spent in AttackL1 sets atkKbn to 2 and starts a fresh 4-second coroutine
        // that resets it to 0.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("AttackL1"))
        {
            atkKbn = 2;
            StartCoroutine(DelayAttack());
        }

        if(anim.GetCurrentAnimatorStateInfo(0).IsName("Stun2")) stunFlg = true;

        // During SP1-1 the player, and the companion if present, are moved 0.15 units per frame
        // along the reverse of the boss's facing.
        if(anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-1"))
        {
            playerObj.transform.position = playerObj.transform.position + transform.forward * -0.15f;
            if(cmpObj != null)
            {
                cmpObj.transform.position = cmpObj.transform.position + transform.forward * -0.15f;
            }
        }


        // Animator bools are cleared only in Idle, and an SP bool is cleared only after its
        // coroutine has reset the script flag. This stops a new special from starting while the
        // old one is still running.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if (anim.GetBool("StunFlg") && stunFlg)
            {
                anim.SetBool("StunFlg", false);
                stunFlg = false;
            }
            // すいこみOFF
            if (anim.GetBool("SP1Flg") && !sp1Flg)
            {
                anim.SetBool("SP1Flg", false);
            }
            if (anim.GetBool("SP2Flg") && !sp2Flg)
            {
                anim.SetBool("SP2Flg", false);
            }
            if (anim.GetBool("SP3Flg") && !sp3Flg)
            {
                anim.SetBool("SP3Flg", false);
            }
        }

        // Chance per frame, out of 1000, for each special move. The float cast avoids integer
        // division: hp 400 of 1000 gives 0.4, so the chance doubles to 2, where integer maths
        // would give 0 regardless of hp.
        int per1 = 1;
        if((float)chrParam.hp / chrParam.maxHp < 0.5f)
        {
            per1 = 2;
        }

        //すい込み攻撃
        if (Random.Range(0, 1000) < per1 &&
            !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg") && !anim.GetBool("StunFlg") &&
            GameObject.FindGameObjectsWithTag("Golem").Count() == 0)
        {
            // SP1 is checked first and sets SP1Flg at once, so the later SP2 and SP3 checks in the
            // same frame fail. SP1 also needs that no Golem-tagged object exists.
            anim.SetBool("SP1Flg", true);
            var telop = (GameObject)Resources.Load("Prefabs/UI/Hukidasi");
            var textObj = Instantiate(telop) as GameObject;
            var parentObject = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            textObj.transform.SetParent(parentObject.transform);
            textObj.transform.position = transform.position;
            textObj.GetComponent<HukidasiScript>().target = transform;
            textObj.GetComponent<Text>().text = "逃げても無駄だ！";
            textObj.transform.localScale = new Vector3(1,1,1); 
            Destroy(textObj,3);
            // Swaps weapons and shows the inhale effect for the whole move; Sp1Trigger swaps them
            // back.
            leftWeapon.SetActive(true);
            inhaleEffect.SetActive(true);
            rightWeapon.SetActive(false);
            // Two timers: at 3 s the move ends with SP1-2, and at 3.75 s the inhale effect is
            // hidden and a damaging pillar appears.
            StartCoroutine(Sp1Trigger(3));
            StartCoroutine(Sp1Trigger2(3.75f));
            anim.SetTrigger("SP1");
            sp1Flg = true;

        }

        //吸収攻撃
        if (Random.Range(0, 1000) < per1 &&
            !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg") && !anim.GetBool("StunFlg"))
        {
            // SP2 hides the boss's model and shadow, bursts a sphere where it stands, and sends
            // three shadow copies at the player.
            anim.SetBool("SP2Flg", true);
            anim.SetTrigger("SP2");
            modelObject.SetActive(false);
            shadowObject.SetActive(false);
            var sphere = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
            var sphereObj = Instantiate(sphere) as GameObject;
            sphereObj.transform.position =
                new Vector3(transform.position.x, 1, transform.position.z);
            Destroy(sphereObj, 2);

            var shadow = (GameObject)Resources.Load("Prefabs/Effect/kurokisiShadow");
            var player = GameObject.Find("Player");
            var shadowObj = Instantiate(shadow) as GameObject;
            shadowObj.transform.position =
                new Vector3(player.transform.position.x,player.transform.position.y,player.transform.position.z);
            // The shadows are placed on the object named Player at yaw 60, 180 and 300. Each one
            // steps 20 units along its facing in its own Start, so they surround the player 120
            // degrees apart.
            shadowObj.transform.rotation = Quaternion.Euler(0,60,0);
            //プレイヤーの座標受け取り
            shadowObj.GetComponent<KurokisiShadowScript>().playerObj = player;
            shadowObj.GetComponent<KurokisiShadowScript>().parentObject = gameObject;

            var shadow2 = (GameObject)Resources.Load("Prefabs/Effect/kurokisiShadow");
            var shadowObj2 = Instantiate(shadow2) as GameObject;
            shadowObj2.transform.position =
                new Vector3(player.transform.position.x,player.transform.position.y,player.transform.position.z);
            shadowObj2.transform.rotation = Quaternion.Euler(0,180,0);
            //プレイヤーの座標受け取り
            shadowObj2.GetComponent<KurokisiShadowScript>().playerObj = player;
            shadowObj2.GetComponent<KurokisiShadowScript>().parentObject = gameObject;

            var shadow3 = (GameObject)Resources.Load("Prefabs/Effect/kurokisiShadow");
            var shadowObj3 = Instantiate(shadow3) as GameObject;
            shadowObj3.transform.position =
                new Vector3(player.transform.position.x,player.transform.position.y,player.transform.position.z);
            shadowObj3.transform.rotation = Quaternion.Euler(0,300,0);
            //プレイヤーの座標受け取り
            shadowObj3.GetComponent<KurokisiShadowScript>().playerObj = player;
            shadowObj3.GetComponent<KurokisiShadowScript>().parentObject = gameObject;
            // The model returns after 2 s, and the move ends 3 s after that, so SP2 lasts about 5
            // s in all.
            StartCoroutine(Sp2Trigger(2));
            sp2Flg = true;
        }


        //テレポート攻撃
        if (Random.Range(0, 1000) < per1 &&
            !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg") && !anim.GetBool("StunFlg") &&
            GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
        {
            // SP3 summons monsters only while fewer than 3 EnemyParent-tagged objects exist, and
            // the summons arrive 4.1 s after the trigger.
            anim.SetBool("SP3Flg", true);
            var telop = (GameObject)Resources.Load("Prefabs/UI/Hukidasi");
            var textObj = Instantiate(telop) as GameObject;
            var parentObject = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            textObj.transform.SetParent(parentObject.transform);
            textObj.transform.position = transform.position;
            textObj.GetComponent<HukidasiScript>().target = transform;
            textObj.GetComponent<Text>().text = "しもべ達よ、来い！";
            textObj.transform.localScale = new Vector3(1,1,1); 
            Destroy(textObj,3);
            StartCoroutine(Sp3Trigger(4.1f));
            anim.SetTrigger("SP3");
            sp3Flg = true;
        }

        // The three colliders follow the combo: AttackL2 hands over from collider 1 to 2 and
        // AttackL3 from 2 to 3, while any other state turns all of them off.
        var currentState3 = anim.GetCurrentAnimatorStateInfo(0);

        if (currentState3.fullPathHash == Animator.StringToHash("Base Layer.AttackL1"))
        {
            this.atkCollider1.enabled = true;
        }
        else if (currentState3.fullPathHash == Animator.StringToHash("Base Layer.AttackL2"))
        {
            this.atkCollider1.enabled = false;
            this.atkCollider2.enabled = true;
        }
        else if (currentState3.fullPathHash == Animator.StringToHash("Base Layer.AttackL3"))
        {
            this.atkCollider2.enabled = false;
            this.atkCollider3.enabled = true;
        }
        else
        {
            this.atkCollider1.enabled = false;
            this.atkCollider2.enabled = false;
            this.atkCollider3.enabled = false;
        }


        // Fading every frame makes the boss coast to a stop. Values under 0.05 are snapped to 0,
        // so they reach exact zero and the facing and walk checks above can see it.
        xAngle *= 0.9375f;
        yAngle *= 0.9375f;
        zAngle *= 0.9375f;

        if (System.Math.Abs(xAngle) < 0.05f)
        {
            xAngle = 0;
        }
        if (System.Math.Abs(yAngle) < 0.05f)
        {
            yAngle = 0;
        }
        if (System.Math.Abs(zAngle) < 0.05f)
        {
            zAngle = 0;
        }
    }

    /// <summary>
    /// Ends SP1 only if sp1Flg is still set, restoring the right-hand weapon and firing SP1-2.
    /// Clearing the flag lets Idle later drop SP1Flg.
    /// </summary>
    IEnumerator Sp1Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if(sp1Flg)
        {
            leftWeapon.SetActive(false);
            rightWeapon.SetActive(true);
            anim.SetTrigger("SP1-2");
            sp1Flg = false;
        }
    }

    /// <summary>
    /// Runs whether or not SP1 was cut short. The pillar follows the boss as a child, carries
    /// damage rate 1.5 and knock 30, and is removed after 0.75 s.
    /// </summary>
    IEnumerator Sp1Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        inhaleEffect.SetActive(false);

        var pillar = (GameObject)Resources.Load("Prefabs/Effect/pillarEffect");
        var pillarObj = Instantiate(pillar) as GameObject;
        pillarObj.transform.position =
            new Vector3(transform.position.x, transform.position.y + 3, transform.position.z);
        pillarObj.transform.rotation = transform.rotation;
        pillarObj.transform.SetParent(gameObject.transform);
        pillarObj.transform.FindChild("pillarEffect").GetComponent<pillarDamageScript>().parentObject = gameObject;
        pillarObj.transform.FindChild("pillarEffect").GetComponent<pillarDamageScript>().rate = 1.5f;
        pillarObj.transform.FindChild("pillarEffect").GetComponent<pillarDamageScript>().knockRate = 30;
        Destroy(pillarObj, 0.75f);
    }

    /// <summary>
    /// Shows the boss again with a burst and a speech bubble, then chains the final step instead of
    /// ending the move here.
    /// </summary>
    IEnumerator Sp2Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        modelObject.SetActive(true);
        shadowObject.SetActive(true);
        var sphere = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
        var sphereObj = Instantiate(sphere) as GameObject;
        sphereObj.transform.position =
            new Vector3(transform.position.x, 1, transform.position.z);
        Destroy(sphereObj, 2);

        var telop = (GameObject)Resources.Load("Prefabs/UI/Hukidasi");
        var textObj = Instantiate(telop) as GameObject;
        var parentObject = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        textObj.transform.SetParent(parentObject.transform);
        textObj.transform.position = transform.position;
        textObj.GetComponent<HukidasiScript>().target = transform;
        textObj.GetComponent<Text>().text = "貴様に勝ち目はない！";
        textObj.transform.localScale = new Vector3(1,1,1); 
        Destroy(textObj,3);

        StartCoroutine(Sp2Trigger2(3));
    }

    /// <summary>
    /// Fires SP2-2 and clears sp2Flg, which lets Idle drop the SP2Flg bool.
    /// </summary>
    IEnumerator Sp2Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.SetTrigger("SP2-2");
        sp2Flg = false;
    }

    IEnumerator Sp3Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Spawn points are random with x in -30 to -10 and z in -10 to 10. They are drawn before
        // the flag check, so they are thrown away if SP3 is no longer active.
        float x1 = Random.Range(-10.0f,10.0f) - 20;
        float x2 = Random.Range(-10.0f,10.0f) - 20;
        float x3 = Random.Range(-10.0f,10.0f) - 20;
        float y1 = Random.Range(-10.0f,10.0f);
        float y2 = Random.Range(-10.0f,10.0f);
        float y3 = Random.Range(-10.0f,10.0f);
        if (sp3Flg)
        {
            var sphere1 = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
            var sphereObj1 = Instantiate(sphere1) as GameObject;
            sphereObj1.transform.position =
                new Vector3(x1, 1, y1);
            Destroy(sphereObj1, 2);

            var golem1 = (GameObject)Resources.Load("Prefabs/Monster/LeoCmp");
            var golem2 = Instantiate(golem1) as GameObject;
            // Each summoned monster appears with its own sphere burst at the same point, and
            // recoverDropFlg is set on it.
            golem2.GetComponent<Human>().recoverDropFlg = true;
            golem2.transform.position =
                new Vector3(x1, 1, y1);

            var sphere2 = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
            var sphereObj2 = Instantiate(sphere2) as GameObject;
            sphereObj2.transform.position =
                new Vector3(x2, 1, y2);
            Destroy(sphereObj2, 2);

            var golem3 = (GameObject)Resources.Load("Prefabs/Monster/LeoCmp");
            var golem4 = Instantiate(golem3) as GameObject;
            golem4.GetComponent<Human>().recoverDropFlg = true;
            golem4.transform.position =
                new Vector3(x2, 1, y2);

            var sphere3 = (GameObject)Resources.Load("Prefabs/Event/StormSphereBlast");
            var sphereObj3 = Instantiate(sphere3) as GameObject;
            sphereObj3.transform.position =
                new Vector3(x3, 1, y3);
            Destroy(sphereObj3, 2);

            var golem5 = (GameObject)Resources.Load("Prefabs/Monster/LeoCmp");
            var golem6 = Instantiate(golem5) as GameObject;
            golem6.GetComponent<Human>().recoverDropFlg = true;
            golem6.transform.position =
                new Vector3(x3, 1, y3);

            sp3Flg = false;
        }
    }

    //攻撃時の移動と回転を無効化
    IEnumerator DelayAttack()
    {
        //指定時間待つ
        yield return new WaitForSeconds(4f);
        //無効化
        atkKbn = 0;
    }

    IEnumerator Fire()
    {
        //指定時間待つ
        yield return new WaitForSeconds(0.5f);
        sp2Flg = false;
        anim.SetTrigger("SP2End");
    }

    /// <summary>
    /// Angle in degrees of the vector from p1 to p2, from Atan2(dy, dx) with x before y. For p1
    /// (0,0) and p2 (1,1) it gives 45, and for p2 (-1,0) it gives 180.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        //２点間の差分を取る
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        //xとｙの2点から角度を求める
        float rad = Mathf.Atan2(dy, dx);
        //rad単位である角度をdeg単位に変せする
        return rad * Mathf.Rad2Deg;
    }


}
