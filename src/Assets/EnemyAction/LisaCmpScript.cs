/*
 * Drives a spear enemy that chases the player or companion and walks home when pulled over 40
 * units away. Start loads master row 14 and sets guard 20. It also attaches a disabled spear hit
 * collider aimed at the player tag. Update switches that collider on only while the animator is in
 * Base Layer.Attack1, then turns the steering pair into facing and velocity. The attack coroutine
 * only resets atkKbn after 2 seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class LisaCmpScript : Human
{
	public GameObject target;

    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    Vector3 moveDirection = Vector3.zero;

    float xAngle;
    float yAngle;
    float zAngle;

    int colorCount;
    float startTime;

    float timeleft = 1.0f;

    GameObject playerObj;
    GameObject cmpObj;

    int targetKbn;

    Collider atkCollider1;

    public float hpRate = 1.0f;
    // Use this for initialization
    protected override void Start() {
        speed = 6f;
        base.Start();

        // SingleOrDefault throws if several rows share seq 14. The HP scaling below relies on
        // SetParam having run first.
        chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 14).SingleOrDefault());
        chrParam.guardRate = 20;
        atkKbn = 1;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;


        // The collider is created at this enemy's pose and parented to it, so it follows movement
        // and turning. It is disabled at once, so it can't hit before Update turns it on.
        GameObject nObj = GameObject.Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider1")) as GameObject;
        nObj.transform.position = this.transform.position;
        nObj.transform.rotation = this.transform.rotation;
        nObj.transform.SetParent(this.transform);
        nObj.GetComponent<Hit>().parentObject = this;
        // Only the player tag is set as a hit target, even though movement may chase the
        // companion.
        nObj.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider1 = nObj.GetComponent<Collider>();
        atkCollider1.enabled = false;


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
            // Outside boss mode, straying over 40 units heals it fully and starts the return home.
            // The return teleports home after 15 seconds.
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
        }

        // This check runs even when hp is 0. The collider is live for exactly as long as the
        // animator stays in Attack1, and that same state freezes new steering above.
        AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
        if (currentState.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
        {
            atkCollider1.enabled = true;
        }
        else
        {
            atkCollider1.enabled = false;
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
            float aim = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            this.transform.eulerAngles = new Vector3(0.0f, aim, 0.0f);
        }

        //移動
        Rigidbody rb = this.GetComponent<Rigidbody>();
        if ((zAngle != 0 || xAngle != 0) && moveFlg)
        {
            anim.SetBool("Run", true);
            // Speed is a flat 4 and is not scaled by localScale. No velocity is set when it isn't
            // steering.
            rb.velocity = this.transform.forward * 4 ;
        }
        else
        {
            anim.SetBool("Run", false);
        }

        // atkKbn becomes 2 so later frames don't start more coroutines. It returns to 0 after 2
        // seconds.
        if(atkKbn == 1)
        {
            StartCoroutine(_Attack1(2.0f));
            atkKbn = 2;
        }

        // Under steady steering the length settles at 1.5. After steering stops, each value snaps
        // to 0 after about 53 frames, which ends turning and running.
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
        atkKbn = 0;

    }

    
}
