/*
 * Drives a melee enemy that chases the player or companion, walks home when pulled too far away,
 * and, with its boss flag set, sometimes summons three more Lamia prefabs. Start loads stats and
 * scales HP. Update turns steering into the xAngle/zAngle pair, which sets facing and Rigidbody
 * velocity and decays every frame. When atkKbn is 1, a chain of three coroutines moves it through
 * 2, 3 and 4 and back to 0. OnTriggerStay deals hits only while atkKbn is 3, at most once per
 * target per chain.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class LamiaScript : Human
{
	public GameObject target;

    public float jumpSpeed = 8.0f;
    public  float gravity = 20.0f;
    Vector3 moveDirection = Vector3.zero;

    /// <summary>
    /// Steering accumulator: each steering frame adds 0.1 times a unit vector, and every frame
    /// scales it by 0.9375. Under steady steering its length settles at 1.5, because (L+0.1)*0.9375
    /// = L. yAngle is only decayed and zeroed.
    /// </summary>
    float xAngle;
    float yAngle;
    float zAngle;

    int colorCount;
    float startTime;

    float timeleft = 1.0f;

    /// <summary>
    /// 0 chases the player and 1 the companion. It starts at 0, so the first second always chases
    /// the player.
    /// </summary>
    int targetKbn;

    GameObject playerObj;
    GameObject cmpObj;

    public float hpRate = 1.0f;

    public GameObject searchObj;

    /// <summary>
    /// Instance IDs already hit in the current attack chain. _Attack3 clears them at the end of the
    /// chain.
    /// </summary>
    List<int> hitList = new List<int>();
    // Use this for initialization
    protected override void Start() {
        speed = 6f;
        base.Start();

        // SingleOrDefault throws if more than one master row has seq 10. The HP scaling below must
        // come after this call, because SetParam supplies the base maxHp.
        chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 10).SingleOrDefault());
        atkKbn = 1;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        // The cast truncates: 100 * 0.33 gives 33.
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;

    }

    public GameObject getTarget ()
    {
        return target;
    }
	
	protected override void Update () {
        if (Time.timeScale == 0)
        {
            return;
        }
        base.Update();


        //体力が0以上なら動く
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0)
        {
            // Leash: more than 40 units from initPos, outside boss mode, it heals fully and starts
            // returning. startTime feeds the 15-second teleport fallback.
            if ((initPos - this.transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
            //もし遠すぎたら元の位置に戻る
            if (chrParam.backFlg || modelObject.activeSelf == false)
            {
                if (Time.timeSinceLevelLoad - startTime > 15)
                {
                    this.transform.position = initPos;
                }
                // aim is the angle from home to the enemy. Adding (-sin, cos) of it makes the yaw
                // step face home. Example: 10 units east of home gives aim 0 and zAngle +0.1, so
                // yaw is -90 and forward is (-1,0,0).
                float aim = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));
                xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;

                if ((initPos - this.transform.position).magnitude < 2)
                {
                    chrParam.backFlg = false;
                    xAngle = 0f;
                    yAngle = 0f;
                    zAngle = 0f;
                }
            }
            else
            {
                timeleft -= Time.deltaTime;
                if (timeleft <= 0.0)
                {
                    // 新しく１秒を設定して
                    timeleft = 1.0f;
                    if (UnityEngine.Random.Range(0, 100) < 100)
                    {
                        // The player wins if there is no companion, the companion is dead or the
                        // companion is strictly farther away. An exact tie picks the companion.
                        if (cmpObj == null)
                        {
                            targetKbn = 0;
                        }
                        else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                        {
                            targetKbn = 0;
                        }
                        else if (Vector3.Distance(cmpObj.transform.position, this.transform.position) > Vector3.Distance(playerObj.transform.position, this.transform.position))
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
                    float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                    zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;
                }
                else
                {
                    float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                    zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;

                }
            }

            // Each frame has a 2-in-1000 chance. The count is checked before three are spawned, so
            // two existing enemies can become five.
            if (bossFlg)
            {
                if (UnityEngine.Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
                {
                    // Spawn points lie in x -30 to -10 and z -10 to 10, at height 1. Each gets a
                    // blast effect that is destroyed after 2 seconds.
                    float x1 = UnityEngine.Random.Range(-10f, 10f) - 20.0f;
                    float x2 = UnityEngine.Random.Range(-10f, 10f) - 20.0f;
                    float x3 = UnityEngine.Random.Range(-10f, 10f) - 20.0f;

                    float z1 = UnityEngine.Random.Range(-10f, 10f);
                    float z2 = UnityEngine.Random.Range(-10f, 10f);
                    float z3 = UnityEngine.Random.Range(-10f, 10f);




                    GameObject nObj = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
                    nObj.transform.position = new Vector3(x1, 1.0f, z1);
                    GameObject.Destroy(nObj, 2.0f);

                    GameObject enemyCamp = GameObject.Instantiate(Resources.Load("Prefabs/Monster/Lamia")) as GameObject;
                    enemyCamp.GetComponent<Human>().recoverDropFlg = true;
                    enemyCamp.transform.position = new Vector3(x1, 1.0f, z1);

                    GameObject nObj2 = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
                    nObj2.transform.position = new Vector3(x2, 1.0f, z2);
                    GameObject.Destroy(nObj2, 2.0f);

                    GameObject enemyCamp2 = GameObject.Instantiate(Resources.Load("Prefabs/Monster/Lamia")) as GameObject;
                    enemyCamp2.GetComponent<Human>().recoverDropFlg = true;
                    enemyCamp2.transform.position = new Vector3(x2, 1.0f, z2);

                    GameObject nObj3 = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
                    nObj3.transform.position = new Vector3(x3, 1.0f, z3);
                    GameObject.Destroy(nObj3, 2.0f);

                    GameObject enemyCamp3 = GameObject.Instantiate(Resources.Load("Prefabs/Monster/Lamia")) as GameObject;
                    enemyCamp3.GetComponent<Human>().recoverDropFlg = true;
                    enemyCamp3.transform.position = new Vector3(x3, 1.0f, z3);


                }
            }



        }

        if (anim.speed == 0.0f)
        {
            xAngle = 0f;
            yAngle = 0f;
            zAngle = 0f;
        }

        //回転
        if (-zAngle != 0 || xAngle != 0)
        {
            // Yaw atan2(-zAngle, xAngle) makes forward (-zAngle, xAngle) normalised, which undoes
            // the quarter turn built into the steering. Only the ratio of the two values matters.
            float aim = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            this.transform.eulerAngles = new Vector3(0.0f, aim, 0.0f);
        }

        //移動
        Rigidbody rb = this.GetComponent<Rigidbody>();
        if ((zAngle != 0 || xAngle != 0) && moveFlg)
        {
            anim.SetBool("Run", true);
            // Speed is 4 times localScale.x, so a copy scaled 1.5 moves at 6. The else branch
            // leaves velocity unset.
            rb.velocity = this.transform.forward * 4 * this.transform.localScale.x;
        }
        else
        {
            anim.SetBool("Run", false);
        }

        // atkKbn becomes 2 at once, so later frames don't restart the chain. It becomes 3 after
        // 0.5 s, 4 after another 0.25 s, and 0 after 1 s more, when searchObj is switched back on.
        if (atkKbn == 1)
        {
            searchObj.SetActive(false);
            StartCoroutine(_Attack1(0.5f));
            atkKbn = 2;
          
        }
       
        // From 1.5, a component drops below 0.05 after about 53 frames (1.5*0.9375^53 ≈ 0.049).
        // The snap to zero is what ends turning and running.
        xAngle *= 0.9375f;
        yAngle *= 0.9375f;
        zAngle *= 0.9375f;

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

    

    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x, dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    public IEnumerator _Attack1(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 3;
        StartCoroutine(_Attack2(0.25f));
    }

    public IEnumerator _Attack2(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 4;
        StartCoroutine(_Attack3(1.0f));
    }

    public IEnumerator _Attack3(float time)
    {
        yield return new WaitForSeconds(time);
        hitList.Clear();
        searchObj.SetActive(true);
        atkKbn = 0;
    }

    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
            // The hit window lasts 0.25 s. hitList stops a target that stays inside the trigger
            // from being hit twice.
            if (!hitList.Contains(c.gameObject.GetInstanceID()) && this.atkKbn == 3)
            {
                Vector3 knockBackPoint = c.ClosestPointOnBounds(transform.position);
                hitList.Add(c.gameObject.GetInstanceID());
                // rad is the direction to the target. Yaw 90 - rad turns forward into (cos rad, 0,
                // sin rad), a push of 20 straight away. Example: a target due +x gives (20,0,0).
                float rad = Mathf.Atan2((c.gameObject.transform.position.z - gameObject.transform.position.z), (c.gameObject.transform.position.x - gameObject.transform.position.x));
                Quaternion quaternion;
                quaternion = new Quaternion();
                quaternion.eulerAngles = new Vector3(0, -rad * Mathf.Rad2Deg + 90, 0);

                int newDamage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(this.chrParam, 1.0f);

                c.gameObject.GetComponent<Character>().Damage(newDamage, (quaternion) * Vector3.forward * 20, knockBackPoint, 0);

            }
        }
    }
}
