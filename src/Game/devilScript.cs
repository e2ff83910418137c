/*
 * Drives a melee enemy that chases either the PlayerParent object or the CompanionParent object
 * and swings a child sword collider during its Attack1 animation state. When bossFlg is set, it
 * occasionally summons three more of itself. Update picks the target again each second, adds a
 * push toward it into xAngle and zAngle, turns to face that heading, moves forward and then decays
 * the heading. Straying more than 40 units from initPos sends it home with full hp unless the
 * shared boss flag in CommonManagerScript is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DevilScript : Human
{
    // ターゲットプレイヤー
    public GameObject target;
 
    // アニメーション制御
    float xAngle, yAngle, zAngle;
    int colorCount;
    float startTime;

    /// <summary>
    /// Single objects found once in Start; if several carry a tag, only one of them is used.
    /// </summary>
    GameObject playerObj;

    GameObject cmpObj;
    /// <summary>
    /// 0 means chase playerObj and 1 means chase cmpObj; chosen again each second.
    /// </summary>
    int targetKbn;

    /// <summary>
    /// Enabled only while the base layer is in Attack1, so the sword can hit only during that
    /// swing.
    /// </summary>
    Collider atkCollider1;

    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    private Vector3 moveDirection = Vector3.zero;
    public float hpRate = 1.0f;
    /// <summary>
    /// Countdown to the next target choice, reset to 1 second whenever it runs out.
    /// </summary>
    private float timeleft = 1.0f;


    // ゲーム開始時処理
    protected override void Start() {
        speed = 6.0f;
        base.Start();
        // パラメータ取得
        chrParam.SetParam(
            DataManagerScript.Instance.masterData.enemyMaster.Where(m=>m.seq == 14).SingleOrDefault()
        );
        // Set after SetParam, so it replaces any guardRate taken from the master row.
        chrParam.guardRate = 20;

        atkKbn = 1;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;


        // Placed on this object with its rotation and scale, then parented so it follows the body;
        // Hit receives this enemy as owner and PlayerParent as its target tag.
        GameObject HitColliderObject = GameObject.Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider1") as GameObject) as GameObject;
        HitColliderObject.transform.position =transform.position;
        HitColliderObject.transform.rotation =  transform.rotation;
        HitColliderObject.transform.localScale =  transform.localScale;
        HitColliderObject.transform.SetParent(transform);
        HitColliderObject.GetComponent<Hit>().parentObject =  this;
        HitColliderObject.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider1 = HitColliderObject.GetComponent<Collider>();
        // Starts disabled; Update switches it from the animator state.
        atkCollider1.enabled = false;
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
            // The shared boss flag disables the return home, so during a boss fight it follows its
            // target any distance.
            if( (initPos - transform.position).magnitude > 40.0f && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
            if( chrParam.backFlg || !modelObject.activeSelf )
            {
                if (Time.timeSinceLevelLoad - startTime > 15.0f)
                {
                    transform.position = initPos;
                }

                float tmpAngle = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180) * 0.1f;
                zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180) * 0.1f;
                if( (initPos - transform.position).magnitude < 2.0f )
                {
                    chrParam.backFlg = false;
                    xAngle = yAngle = zAngle = 0.0f;
                }
            }
            else
            {
                // Counted only while chasing, so the timer stands still during a return home.
                timeleft -= Time.deltaTime;

                if (timeleft <= 0)
                {
                    timeleft = 1.0f;
                    // Random.Range with ints returns 0 to 99, so this check always passes and the
                    // target is chosen every second.
                    if (Random.Range(0, 100) < 100)
                    {
                        // The player is chosen when there is no companion, when the companion's hp
                        // is 0 or less, or when the companion is farther; equal distances go to
                        // the companion.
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
                    // Same 0.1 push as the return home, aimed at the chosen target.
                    float tmpAngle = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180) * 0.1f;
                    zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180) * 0.1f;
                }
                else
                {
                    float tmpAngle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(tmpAngle * Mathf.PI / 180) * 0.1f;
                    zAngle += Mathf.Cos(tmpAngle * Mathf.PI / 180) * 0.1f;
                }
            }

			// Summoning sits inside the alive and not-attacking check and is rolled once per
			// frame.
			if (bossFlg) {
				// A 2 in 1000 chance per frame, about once every 8 seconds at 60 frames per
				// second, and only while fewer than 3 EnemyParent objects exist; the count is
				// taken before three more are spawned.
				if (Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag ("EnemyParent").Count() < 3) {
					// x falls between -30 and -10 and z between -10 and 10, in world space and not
					// relative to this enemy.
					float x1 = Random.Range (-10.0f, 10.0f) - 20;
					float x2 = Random.Range (-10.0f, 10.0f) - 20;
					float x3 = Random.Range (-10.0f, 10.0f) - 20;
					float y1 = Random.Range (-10.0f, 10.0f);
					float y2 = Random.Range (-10.0f, 10.0f);
					float y3 = Random.Range (-10.0f, 10.0f);

					//-----------------------------------
					GameObject obj = GameObject.Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					obj.transform.position = new Vector3 (x1, 1, y1);
					Destroy (obj, 2.0f);
					// Each summon shares its spot with a blast effect that is removed after 2
					// seconds; the summon stays and has recoverDropFlg set.
					GameObject obj2 = GameObject.Instantiate (Resources.Load ("Prefabs/Monster/Devil") as GameObject);
					obj2.GetComponent<Human> ().recoverDropFlg = true;
					obj2.transform.position = new Vector3 (x1, 1, y1);
					//-----------------------------------
					GameObject obj3 = GameObject.Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					obj3.transform.position = new Vector3 (x2, 1, y2);
					Destroy (obj3, 2.0f);
					GameObject obj4 = GameObject.Instantiate (Resources.Load ("Prefabs/Monster/Devil") as GameObject);
					obj4.GetComponent<Human> ().recoverDropFlg = true;
					obj4.transform.position = new Vector3 (x2, 1, y2);
					//-----------------------------------
					GameObject obj5 = GameObject.Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					obj5.transform.position = new Vector3 (x3, 1, y3);
					Destroy (obj5, 2.0f);
					GameObject obj6 = GameObject.Instantiate (Resources.Load ("Prefabs/Monster/Devil") as GameObject);
					obj6.GetComponent<Human> ().recoverDropFlg = true;
					obj6.transform.position = new Vector3 (x3, 1, y3);
				}
			}
        }


        AnimatorStateInfo currentBaseState = anim.GetCurrentAnimatorStateInfo(0);
        // Compared by full path hash, so only the Attack1 state on the base layer counts.
        if (currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
        {
            atkCollider1.enabled = true;
        }
        else
        {
            atkCollider1.enabled = false;
        }

        if( anim.speed == 0.0f )
        {
            xAngle = yAngle = zAngle = 0.0f;
        }

        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            float tmpAngle = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0.0f, tmpAngle, 0.0f);
        }

        Rigidbody rigidbody = this.GetComponent<Rigidbody>();
        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            if (moveFlg)
            {
                anim.SetBool("Run", true);
                // Speed scales with localScale.x, so a body at scale 2 moves at 10.
                rigidbody.velocity = this.transform.forward * 5.0f * transform.localScale.x;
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

        if (atkKbn == 1)
        {
            // After 3 seconds atkKbn becomes 0; moving it to 2 now keeps the timer from being
            // started again each frame.
            StartCoroutine(_Attack1(3.0f));
            atkKbn = 2;
        }

        // 減速
        xAngle *= 0.9375f;
        yAngle *= 0.9375f;
        zAngle *= 0.9375f;
        // Same decay as the other enemies: a 0.1 push per frame levels off near 1.5, and values
        // under 0.05 snap to 0.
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
        // Degrees from p1 to p2, counterclockwise from +x; Update passes the target first, so the
        // result points from the target back to this enemy.
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    public IEnumerator _Attack1(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 0;
    }
}
