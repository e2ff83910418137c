/*
 * Drives a harpie enemy that steers by nudging two decaying values, xAngle and zAngle, toward a
 * chosen target each frame, then turns and sets its velocity from them. It picks the player or the
 * companion once per second, and heads back to initPos after wandering more than 40 units away.
 * atkKbn runs an attack chain: once it is 1, Update fires a leap, then a double slash, then two
 * tornadoes, with coroutines advancing the state after fixed waits. As a boss it may also summon
 * three more harpies.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class HarpieScript : Human {

    public GameObject target;
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    private Vector3 moveDirection = Vector3.zero;

    //移動用
    private float xAngle;
    private float yAngle;
    private float zAngle;
    private int colorCount;

    private float startTime;
    private int targetKbn;
    private GameObject playerObj;
    private GameObject cmpObj;
    public GameObject searchObj;
    public GameObject shotPos;

    float timeleft = 1.0f;

    //体力(初期体力に対しての割合)
    public float hpRate = 1.0f;

    // 当たった敵リスト
    private List<int> hitList = new List<int>();

    /// <summary>
    /// speed is set before base.Start; then stats come from the enemyMaster row with seq 9, and
    /// maxHp is scaled by hpRate and truncated, e.g. 250 * 0.5 = 125, with hp refilled to match.
    /// </summary>
    protected override void Start () {
        speed = 6.0f;

        //キャラクターのステータスをセット
        base.Start();
        chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 9).SingleOrDefault());
        atkKbn = 0;
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        //体力を%で設定
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;

	}

    public GameObject getTarget()
    {
        return this.target;
    }

	protected override void Update () {

        // A timeScale of 0 means the game is paused, so all steering, spawning and attack steps
        // stop.
        if (Time.timeScale == 0) return;

        base.Update();

        // Steering and summoning are skipped while the Attack1 animation plays or once hp reaches
        // 0.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0)
        {
            //初期位置との距離が指定した距離より離れていたら、初期位置に戻す
            if ((initPos - transform.position).magnitude > 40f && !CommonManagerScript.Instance.bossFlg)
            {
                // This branch runs every frame while more than 40 units away, so startTime keeps
                // restarting and the 15-second teleport counts from the last such frame.
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }

            //初期位置へ戻る
            if ((chrParam.backFlg == true || modelObject.activeSelf == false))
            {
                //一定時間経過したら初期位置へ移動
                if (Time.timeSinceLevelLoad - startTime > 15)
                {
                    transform.position = initPos;
                }

                // ax,zの角度からｙ軸回りの回転量を求める
                var a1 = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));

                // GetAim(target, self) is the angle from the target to this harpie; subtracting
                // its sine and adding its cosine makes the later heading point back at the target.
                // Example: self at +10 x from the target gives 0°, so zAngle += 0.1, and the
                // heading atan2(-0.1, 0) = -90° faces -x, toward the target.
                xAngle -= Mathf.Sin(a1 * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(a1 * Mathf.Deg2Rad) * 0.1f;

                //初期位置に一定の距離まで近づいたら、移動を中止
                if ((initPos - transform.position).magnitude < 2f)
                {
                    // Within 2 units the return ends and the steering values are zeroed so no
                    // leftover drift carries on.
                    chrParam.backFlg = false;
                    xAngle = 0f;
                    yAngle = 0f;
                    zAngle = 0f;
                }
            }
            else
            {
                //ターゲット切り替えまでの時間
                timeleft -= Time.deltaTime;
                if (timeleft <= 0)
                {
                    // 1秒毎にタイマーリセット
                    timeleft = 1.0f;

                    // Retargeting is rechecked once per second: the player (0) is chosen unless
                    // the companion exists, is alive, and is no farther away than the player.
                    if (UnityEngine.Random.Range(0, 100) < 100)
                    {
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

                //プレイヤーを基準に方向転換
                if (targetKbn == 0)
                {

                    // ax,zの角度からｙ軸回りの回転量を求める
                    var a1 = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

                    // The same steering step as the return-home step, here aimed at the player.
                    xAngle -= Mathf.Sin(a1 * Mathf.Deg2Rad) * 0.1f;
                    zAngle += Mathf.Cos(a1 * Mathf.Deg2Rad) * 0.1f;
                }
                else
                {
                    // ax,zの角度からｙ軸回りの回転量を求める
                    var a1 = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

                    xAngle -= Mathf.Sin(a1 * Mathf.Deg2Rad) * 0.1f;
                    zAngle += Mathf.Cos(a1 * Mathf.Deg2Rad) * 0.1f;
                }
            }

            //ボスの場合ランダムでハーピー召喚
            if (bossFlg && UnityEngine.Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
            {
                // Each summoned harpie lands at x in [-30, -10] and z in [-10, 10]. The check runs
                // at a 2-in-1000 chance per frame, and only while fewer than 3 EnemyParent objects
                // exist.
                float a = UnityEngine.Random.Range(-10f, 10f) - 20;
                float b = UnityEngine.Random.Range(-10f, 10f) - 20;
                float c = UnityEngine.Random.Range(-10f, 10f) - 20;
                float d = UnityEngine.Random.Range(-10f, 10f);
                float e = UnityEngine.Random.Range(-10f, 10f);
                float f = UnityEngine.Random.Range(-10f, 10f);


                //1匹目
                var eff1 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                eff1.transform.position = new Vector3(a, 1, d);
                Destroy(eff1, 2.0f);
                var obj1 = Instantiate(Resources.Load("Prefabs/Monster/Harpie") as GameObject);
                // Summoned harpies get recoverDropFlg set before placement; the blast effect at
                // the same spot is removed after 2 seconds.
                obj1.GetComponent<Human>().recoverDropFlg = true;
                obj1.transform.position = new Vector3(a, 1, d);

                //2匹目
                var eff2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                eff2.transform.position = new Vector3(b, 1, e);
                Destroy(eff2, 2.0f);
                var obj2 = Instantiate(Resources.Load("Prefabs/Monster/Harpie") as GameObject);
                obj2.GetComponent<Human>().recoverDropFlg = true;
                obj2.transform.position = new Vector3(b, 1, e);

                //3匹目
                var eff3 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                eff3.transform.position = new Vector3(c, 1, f);
                Destroy(eff3, 2.0f);
                var obj3 = Instantiate(Resources.Load("Prefabs/Monster/Harpie") as GameObject);
                obj3.GetComponent<Human>().recoverDropFlg = true;
                obj3.transform.position = new Vector3(c, 1, f);
            }
        }

        //攻撃モーション中は停止
        if (anim.speed == 0)
        {
            // While the animator is frozen, steering is cleared so the harpie does not drift or
            // turn.
            xAngle = 0f;
            yAngle = 0f;
            zAngle = 0f;
        }

        // The heading is only rewritten when there is steering input, so a stopped harpie keeps
        // its last facing.
        if (-zAngle != 0f || xAngle != 0f)
        {
            // ax,zの角度からｙ軸回りの回転量を求める
            var degree = GetAim(new Vector2(0f, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0, degree, 0);
        }

        var rb = GetComponent<Rigidbody>();
        moveDirection = new Vector3(0, 0, (Math.Abs(xAngle) + Math.Abs(zAngle)) / 2f * 0.5f);
        moveDirection = transform.TransformDirection(moveDirection);
        moveDirection *= speed;

        //モーション設定
        if ((zAngle != 0f || xAngle != 0f) && atkKbn == 0 && moveFlg == true)
        {
            anim.SetBool("Run", true);
            // Speed grows with |xAngle| + |zAngle|. With a steady 0.1 push per frame on one axis
            // and the 0.9375 decay, the value settles at 1.5, giving 4.5 * localScale.x units per
            // second forward.
            rb.velocity = (transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 3f) * transform.localScale.x;
        }
        else
        {
            anim.SetBool("Run", false);
        }

        //単体攻撃
        if (atkKbn == 1)
        {
            searchObj.SetActive(false);
            // The leap pushes backward and upward, and searchObj is disabled until _Attack3
            // finishes.
            rb.velocity = (-transform.forward * 14 * transform.localScale.x) + new Vector3(0f, 13f + transform.localScale.x, 0f);

            // Moving atkKbn to an in-between value (2, 4, 6) keeps each attack step from firing
            // again on later frames while its coroutine waits.
            atkKbn = 2;
            StartCoroutine(_Attack1(0.75f));
        }

        //2連攻撃
        if (atkKbn == 3)
        {
            anim.SetTrigger("Slash2");
            atkKbn = 4;
            StartCoroutine(_Attack2(0.25f));
        }

        //竜巻横攻撃
        if (atkKbn == 5)
        {
            //竜巻攻撃
            var obj1 = Instantiate(Resources.Load("Prefabs/Effect/tornado") as GameObject);

            // The two tornadoes differ only in dir, mirrored around zero; with localScale.x = 1
            // they get -5 and +5.
            obj1.transform.localScale = this.transform.localScale;
            obj1.GetComponent<ShotScript>().targetTag = "PlayerParent";
            obj1.GetComponent<ShotScript>().parentObject = this.gameObject;
            obj1.GetComponent<ShotScript>().parentObject2 = shotPos;
            obj1.GetComponent<ShotScript>().y = -5;
            obj1.GetComponent<ShotScript>().dir = -1 - transform.localScale.x * 4;
            obj1.GetComponent<ShotScript>().fireTime = 0.2f;
            obj1.GetComponent<ShotScript>().knockbackValue = 40f;

            // With y set to -5, the spawn point ends up 2.5 below shotPos, plus whatever x and z
            // offsets ShotScript carries.
            obj1.transform.position = new Vector3(shotPos.transform.position.x + obj1.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + obj1.GetComponent<ShotScript>().y, shotPos.transform.position.z + obj1.GetComponent<ShotScript>().z);
            obj1.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);

            Destroy(obj1, 3);

            var obj2 = Instantiate(Resources.Load("Prefabs/Effect/tornado") as GameObject);

            obj2.transform.localScale = this.transform.localScale;
            obj2.GetComponent<ShotScript>().targetTag = "PlayerParent";
            obj2.GetComponent<ShotScript>().parentObject = this.gameObject;
            obj2.GetComponent<ShotScript>().parentObject2 = shotPos;
            obj2.GetComponent<ShotScript>().y = -5;
            obj2.GetComponent<ShotScript>().dir = 1 + transform.localScale.x * 4;
            obj2.GetComponent<ShotScript>().fireTime = 0.2f;
            obj2.GetComponent<ShotScript>().knockbackValue = 40f;

            obj2.transform.position = new Vector3(shotPos.transform.position.x + obj2.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + obj2.GetComponent<ShotScript>().y, shotPos.transform.position.z + obj2.GetComponent<ShotScript>().z);
            obj2.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);

            Destroy(obj2, 3);

            atkKbn = 6;
            StartCoroutine(_Attack3(2f));
        }

        //だんだん動きを遅くする
        xAngle = xAngle * 0.9375f;
        yAngle = yAngle * 0.9375f;
        zAngle = zAngle * 0.9375f;

        if (Math.Abs(xAngle) < 0.05f)
        {
            xAngle = 0f;
        }

        if (Math.Abs(yAngle) < 0.05f)
        {
            yAngle = 0f;
        }

        if (Math.Abs(zAngle) < 0.05f)
        {
            zAngle = 0f;
        }
    }


    /// <summary>
    /// Returns, in degrees from -180 to 180, the angle of the vector p2 - p1 measured from the +x
    /// axis.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }


    public IEnumerator _Attack1(float time)
    {
        //指定秒数待つ
        yield return new WaitForSeconds(time);
        // After the leap wait, this moves the chain to the double slash; _Attack2 then moves it to
        // the tornadoes.
        atkKbn = 3;
    }

    public IEnumerator _Attack2(float time)
    {
        //指定秒数待つ
        yield return new WaitForSeconds(time);
        atkKbn = 5;
    }

    public IEnumerator _Attack3(float time)
    {
        //指定秒数待つ
        yield return new WaitForSeconds(time);
        // Ends the chain: atkKbn 0 re-enables the Run animation and searchObj is switched back on.
        atkKbn = 0;
        searchObj.SetActive(true);
    }
}
