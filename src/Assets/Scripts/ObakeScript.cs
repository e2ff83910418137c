/*
 * Drives an enemy built on Human with fixed stats: enemyMaster seq 12, with maxHp scaled by
 * hpRate. Each frame it either returns to initPos or chases the nearer living target out of player
 * and companion, using decaying xAngle and zAngle inputs. It faces along those inputs, runs with
 * the Run animation, and as a boss may summon three copies of itself. Once atkKbn is 1 it hops
 * backward and fires two mirrored pairs of projectiles, each stage timed by a coroutine that
 * advances atkKbn for Update to act on. Chasing pauses while the Attack1 animator state plays, but
 * facing, movement and the attack stages keep running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ObakeScript : Human {

    /// <summary>
    /// Returned by getTarget; this class only reads it.
    /// </summary>
    public GameObject target;

    //入力値
    private float xAngle;
    /// <summary>
    /// Same steering inputs as the mimic: a push of 0.1 per frame toward the goal and a decay of
    /// 0.9375 per frame. yAngle is only ever zeroed or shrunk.
    /// </summary>
    private float yAngle;
    private float zAngle;
    private int colorCount;
    private Vector3 moveDirection = Vector3.zero;

    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;

    /// <summary>
    /// Applied once in Start. For example, a master maxHp of 200 with hpRate 1.5 becomes 300.
    /// </summary>
    public float hpRate = 1.0f;
    private float startTime;

    private List<int> hitList = new List<int>();

    /// <summary>
    /// 0 chases playerObj, 1 chases cmpObj.
    /// </summary>
    private int targetKbn;
    private GameObject playerObj;
    private GameObject cmpObj;
    public GameObject searchObj;
    /// <summary>
    /// shotPos is the spawn point for both volleys. shotPos2 is only passed to the second volley as
    /// parentObject2.
    /// </summary>
    public GameObject shotPos;
    public GameObject shotPos2;
    private float timeleft = 1.0f;//経過時間

    protected override void Start() {

        speed = 6.0F;
        base.Start();
        // Always seq 12. SingleOrDefault yields null when no row has it.
        chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m=>m.seq==12).SingleOrDefault());
        // Starting at 0 lets it chase and run from the first frame.
        atkKbn = 0;
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        // The cast truncates, and hp is refilled so the enemy starts at the scaled maximum.
        this.chrParam.maxHp = (int)(this.chrParam.maxHp * hpRate);
        this.chrParam.hp = chrParam.maxHp;
    }

    public GameObject getTarget()
    {
        return target;
    }

    protected override void Update() {

        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();

        // Leash, chase and boss summoning are skipped while layer 0 plays Attack1.
        if (!this.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && this.chrParam.hp > 0)
        {
            // Leaving 40 units of initPos outside a boss fight restores hp and starts the trip
            // home. startTime keeps moving forward while the enemy is still beyond 40.
            if ((this.initPos - this.transform.position).magnitude > 40.0f && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }

            if (this.chrParam.backFlg || !this.modelObject.activeSelf)
            {
                // If it is not home 15 seconds after startTime, it is placed at initPos directly.
                if (Time.timeSinceLevelLoad - startTime > 15.0f)
                {
                    this.transform.position = this.initPos;
                }

                // The home point is passed as p1 and the enemy as p2, matching the chase steering
                // below.
                float angR = GetAim(new Vector2(this.initPos.x, this.initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));
                xAngle -= Mathf.Sin(angR * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(angR * Mathf.Deg2Rad) * 0.1f;
                if ((this.initPos - this.transform.position).magnitude < 2.0f)
                {
                    chrParam.backFlg = false;
                    xAngle = 0.0f;
                    yAngle = 0.0f;
                    zAngle = 0.0f;
                }
            }
            else
            {
                timeleft -= Time.deltaTime;
                if (timeleft <= 0.0f)
                {
                    timeleft = 1.0f;
                    // Range(0, 100) returns 0 to 99, so this always passes.
                    if (UnityEngine.Random.Range(0, 100) < 100)
                    {
                        // The player is chosen unless a companion exists, is alive, and is no
                        // farther away than the player.
                        if (this.cmpObj == null)
                        {
                            targetKbn = 0;
                        }
                        else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                        {
                            targetKbn = 0;
                        }
                        else if (Vector3.Distance(this.cmpObj.transform.position, this.transform.position) > Vector3.Distance(this.playerObj.transform.position, this.transform.position))
                        {
                            targetKbn = 0;
                        }
                        else
                        {
                            targetKbn = 1;
                        }
                    }
                }

                //プレイヤーの方へ回転
                if (targetKbn == 0)
                {
                    // A 0.1 push per frame toward the target, worn down by the decay at the end of
                    // Update.
                    float angR = GetAim(new Vector2(this.playerObj.transform.position.x, this.playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    this.xAngle -= Mathf.Sin(angR * Mathf.Deg2Rad) * 0.1f;
                    this.zAngle += Mathf.Cos(angR * Mathf.Deg2Rad) * 0.1f;

                }
                else
                {
                    float angR = GetAim(new Vector2(this.cmpObj.transform.position.x, this.cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    this.xAngle -= Mathf.Sin(angR * Mathf.Deg2Rad) * 0.1f;
                    this.zAngle += Mathf.Cos(angR * Mathf.Deg2Rad) * 0.1f;
                }
            }

            //エクストリームオブゼション
            if (bossFlg)
            {
                //ボスの加護
                if (UnityEngine.Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
                {
                    // Boss only: a 2 in 1000 chance per frame, checked against fewer than 3
                    // EnemyParent objects once before all three copies spawn. x lies between -30
                    // and -10 and z between -10 and 10.
                    float eX;
                    float eZ;
                    float eX2;
                    float eZ2;
                    float eX3;
                    float eZ3;

                    eX = UnityEngine.Random.Range(-10.0f, 10f) - 20;
                    eX2 = UnityEngine.Random.Range(-10.0f, 10f) - 20;
                    eX3 = UnityEngine.Random.Range(-10.0f, 10f) - 20;
                    eZ = UnityEngine.Random.Range(-10.0f, 10f);
                    eZ2 = UnityEngine.Random.Range(-10.0f, 10f);
                    eZ3 = UnityEngine.Random.Range(-10.0f, 10f);


                    GameObject pre = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    pre.transform.position = new Vector3(eX, 1, eZ);
                    Destroy(pre, 2);
                    GameObject init = Instantiate(Resources.Load("Prefabs/Monster/obake") as GameObject);
                    // Copies are reached through Human to set recoverDropFlg.
                    init.GetComponent<Human>().recoverDropFlg = true;
                    init.transform.position = new Vector3(eX, 1, eZ);

                    GameObject pre2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    pre2.transform.position = new Vector3(eX2, 1, eZ2);
                    Destroy(pre2, 2);
                    GameObject init2 = Instantiate(Resources.Load("Prefabs/Monster/obake") as GameObject);
                    init2.GetComponent<Human>().recoverDropFlg = true;
                    init2.transform.position = new Vector3(eX2, 1, eZ2);

                    GameObject pre3 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    pre3.transform.position = new Vector3(eX3, 1, eZ3);
                    Destroy(pre3, 2);
                    GameObject init3 = Instantiate(Resources.Load("Prefabs/Monster/obake") as GameObject);
                    init3.GetComponent<Human>().recoverDropFlg = true;
                    init3.transform.position = new Vector3(eX3, 1, eZ3);
                }
            }
        }

        // A stopped animator (speed 0) clears the inputs, so the body neither turns nor moves.
        if (this.anim.speed == 0)
        {
            this.xAngle = 0;
            this.yAngle = 0;
            this.zAngle = 0;
        }

        //プレイヤーの方へ回転
        if (-zAngle != 0 || xAngle != 0)
        {
            // Unlike the mimic, facing follows any nonzero input in every attack state. For
            // example, xAngle 0 with zAngle -0.1 gives yaw 90, which faces +x.
            float a = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            this.transform.eulerAngles = new Vector3(0, a, 0);
        }

        Rigidbody rb = this.GetComponent<Rigidbody>();

        this.moveDirection = new Vector3(0, 0, (Math.Abs(this.xAngle) + Math.Abs(this.zAngle)) / 2.0f * 0.5f);
        moveDirection = this.transform.TransformDirection(moveDirection);
        moveDirection *= speed;

        //プレイヤーの方へ移動
        if (zAngle != 0 || xAngle != 0)
        {
            // Run is on only while moving in idle state 0 with moveFlg; otherwise it is off.
            if (atkKbn == 0 && moveFlg)
            {
                this.anim.SetBool("Run", true);
                // An input settled at 1.5 gives 1.5 * 3 = 4.5 units per second at scale 1.
                rb.velocity = this.transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 3f * this.transform.localScale.x;
            }
            else
            {
                this.anim.SetBool("Run", false);
            }
        }else{
            this.anim.SetBool("Run", false);
        }

        string shotPath = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileNormal";
        if(bossFlg){
            // A boss fires the Mega projectile in both volleys.
            shotPath = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileMega";
        }

        //攻撃開始
        if (atkKbn == 1)
        {
            searchObj.SetActive(false);
            // At scale 1 the hop is 14 units per second backward and 14 upward (13 + scale).
            // searchObj stays off until _Attack5.
            rb.velocity = (-this.transform.forward * 14f * this.transform.localScale.x) + new Vector3(0, 13 + (this.transform.localScale.x), 0);
            atkKbn = 2;
            StartCoroutine(_Attack1(0.75f));
        }
        if (atkKbn == 3)
        {
            // Stage 3 triggers Slash2 and waits 0.25 s. Then stage 5 fires the first pair and
            // waits 0.5 s, stage 7 triggers Slash3 and waits 0.25 s, and stage 9 fires the second
            // pair.
            anim.SetTrigger("Slash2");
            atkKbn = 4;
            StartCoroutine(_Attack2(0.25f));
        }
        if (atkKbn == 5)
        {
            GameObject arrow = Instantiate(Resources.Load(shotPath) as GameObject);
            arrow.GetComponent<ShotScript>().targetTag = "PlayerParent";
            arrow.GetComponent<ShotScript>().parentObject = this.gameObject;
            arrow.GetComponent<ShotScript>().parentObject2 = shotPos;
            arrow.GetComponent<ShotScript>().y = -2.5f;
            // The two dir values mirror each other. At scale 1 they are -5 and +5, matching the
            // second volley.
            arrow.GetComponent<ShotScript>().dir = -3.0f - this.transform.localScale.x * 2.0f;
            arrow.GetComponent<ShotScript>().fireTime = 0.25f;
            // The +2.5 cancels the y offset of -2.5, so the shot starts at the height of shotPos
            // plus the prefab's x and z offsets.
            arrow.transform.position = new Vector3(shotPos.transform.position.x + arrow.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + arrow.GetComponent<ShotScript>().y, shotPos.transform.position.z + arrow.GetComponent<ShotScript>().z);
            arrow.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
            // Each projectile is scheduled for destruction 3 seconds after it spawns.
            Destroy(arrow, 3.0f);

            GameObject arrow2 = Instantiate(Resources.Load(shotPath) as GameObject);
            arrow2.GetComponent<ShotScript>().targetTag = "PlayerParent";
            arrow2.GetComponent<ShotScript>().parentObject = this.gameObject;
            arrow2.GetComponent<ShotScript>().parentObject2 = shotPos;
            arrow2.GetComponent<ShotScript>().y = -2.5f;
            arrow2.GetComponent<ShotScript>().dir = 3.0f + this.transform.localScale.x * 2.0f;
            arrow2.GetComponent<ShotScript>().fireTime = 0.25f;
            arrow2.transform.position = new Vector3(shotPos.transform.position.x + arrow.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + arrow.GetComponent<ShotScript>().y, shotPos.transform.position.z + arrow.GetComponent<ShotScript>().z);
            arrow2.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
            Destroy(arrow2, 3.0f);

            atkKbn = 6;
            StartCoroutine(_Attack3(0.5f));
        }
        if (atkKbn == 7)
        {
            anim.SetTrigger("Slash3");
            atkKbn = 8;
            StartCoroutine(_Attack4(0.25f));
        }
        if (atkKbn == 9)
        {
            GameObject arrow = Instantiate(Resources.Load(shotPath) as GameObject);
            arrow.GetComponent<ShotScript>().targetTag = "PlayerParent";
            arrow.GetComponent<ShotScript>().parentObject = this.gameObject;
            // The second pair anchors to shotPos2 but is positioned from shotPos, and its dir is
            // fixed at ±5 regardless of scale.
            arrow.GetComponent<ShotScript>().parentObject2 = shotPos2;
            arrow.GetComponent<ShotScript>().y = -2.5f;
            arrow.GetComponent<ShotScript>().dir = -5.0f;
            arrow.GetComponent<ShotScript>().fireTime = 0.25f;
            arrow.transform.position = new Vector3(shotPos.transform.position.x + arrow.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + arrow.GetComponent<ShotScript>().y, shotPos.transform.position.z + arrow.GetComponent<ShotScript>().z);
            arrow.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
            Destroy(arrow, 3.0f);

            GameObject arrow2 = Instantiate(Resources.Load(shotPath) as GameObject);
            arrow2.GetComponent<ShotScript>().targetTag = "PlayerParent";
            arrow2.GetComponent<ShotScript>().parentObject = this.gameObject;
            arrow2.GetComponent<ShotScript>().parentObject2 = shotPos2;
            arrow2.GetComponent<ShotScript>().y = -2.5f;
            arrow2.GetComponent<ShotScript>().dir = 5.0f;
            arrow2.GetComponent<ShotScript>().fireTime = 0.25f;
            arrow2.transform.position = new Vector3(shotPos.transform.position.x + arrow.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + arrow.GetComponent<ShotScript>().y, shotPos.transform.position.z + arrow.GetComponent<ShotScript>().z);
            arrow2.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
            Destroy(arrow2, 3.0f);

            atkKbn = 10;
            // The 2 second wait in _Attack5 is the pause before the enemy resumes chasing.
            StartCoroutine(_Attack5(2f));
        }

        // Inputs decay by 1/16 per frame and snap to zero below 0.05. A steady push settles at
        // 1.5.
        this.xAngle *= 0.9375f;
        this.yAngle *= 0.9375f;
        this.zAngle *= 0.9375f;
        if (Math.Abs(this.xAngle) < 0.05f)
        {
            this.xAngle = 0;
        }
        if (Math.Abs(this.yAngle) < 0.05f)
        {
            this.yAngle = 0;
        }
        if (Math.Abs(this.zAngle) < 0.05f)
        {
            this.zAngle = 0;
        }
    }

    /// <summary>
    /// 2点間の角度を求める
    /// </summary>
    /// <param name="p1">始点</param>
    /// <param name="p2">終点</param>
    /// <returns>角度</returns>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        // Returns the direction of p2 - p1 in degrees, from +x toward +y, between -180 and 180.
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Each of the five coroutines waits and then sets atkKbn to the next stage for Update to act
    /// on.
    /// </summary>
    public IEnumerator _Attack1(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 3;
    }

    public IEnumerator _Attack2(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 5;
    }

    public IEnumerator _Attack3(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 7;
    }

    public IEnumerator _Attack4(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 9;
    }

    public IEnumerator _Attack5(float time)
    {
        yield return new WaitForSeconds(time);
        // Setting atkKbn to 0 and re-enabling searchObj end the attack and return the enemy to
        // chasing.
        atkKbn = 0;
        searchObj.SetActive(true);
    }
}
