/*
 * Drives an enemy whose stats come from the current escape layer, which steers toward the player
 * or a companion, returns to its spawn point when it strays, and runs a timed poison attack.
 * Steering builds up in xAngle and zAngle each frame; together they set the facing and the
 * rigidbody speed, and then they decay. The attack is a small state machine in atkKbn, advanced by
 * Update and two coroutines. While flagged as a boss, it sometimes summons three more of itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AlrauneScript : Human {

    public GameObject target;

	/// <summary>
	/// Steering accumulators. Update pushes them by 0.1 per frame from the goal bearing, turns the
	/// pair into a yaw, uses |x|+|z| for speed, and decays both.
	/// </summary>
	float xAngle;
	float yAngle;
	float zAngle;
	private int colorCount = 0;
	/// <summary>
	/// Time.timeSinceLevelLoad at the moment the leash fired; 15 seconds after that, the body is
	/// snapped home.
	/// </summary>
	private float startTime;
    public GameObject searchObj;
    public GameObject shotPos;
    /// <summary>
    /// Chase target: 0 is the player and 1 is the companion. It is re-evaluated once per second.
    /// </summary>
    private int targetKbn = 0;
    private GameObject playerObj;
    private GameObject cmpObj;

	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;

    /// <summary>
    /// Multiplier on the master max HP, applied once in Start.
    /// </summary>
    public float hpRate = 1;
    private List<int> hitList = new List<int>();
    /// <summary>
    /// Seconds until the next target re-evaluation; it resets to 1 each time it runs out.
    /// </summary>
    private float timeleft = 1;

    // Use this for initialization
    protected override void Start()
    {
        speed = 6;
        base.Start();
        // Escape layers map to enemy master rows in bands of five: 5 or less gives 26, 6 to 10
        // gives 27, and so on up to 36 to 40, which gives 33. A layer above 40 leaves seq at 0.
        int seq = 0;
        if (DataManagerScript.Instance.userData.escapeLayer <= 5)
        {
            seq = 26;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 5 && DataManagerScript.Instance.userData.escapeLayer <= 10)
        {
            seq = 27;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 10 && DataManagerScript.Instance.userData.escapeLayer <= 15)
        {
            seq = 28;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 15 && DataManagerScript.Instance.userData.escapeLayer <= 20)
        {
            seq = 29;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 20 && DataManagerScript.Instance.userData.escapeLayer <= 25)
        {
            seq = 30;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 25 && DataManagerScript.Instance.userData.escapeLayer <= 30)
        {
            seq = 31;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 30 && DataManagerScript.Instance.userData.escapeLayer <= 35)
        {
            seq = 32;
        }
        else if (DataManagerScript.Instance.userData.escapeLayer > 35 && DataManagerScript.Instance.userData.escapeLayer <= 40)
        {
            seq = 33;
        }

        // SingleOrDefault takes the one master row whose seq matches.
        chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == seq).SingleOrDefault());
        atkKbn = 0;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        // The cast truncates: maxHp 200 with hpRate 1.25 gives 250. Current HP then starts full.
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;
    }

    public GameObject getTarget()
    {
        return target;
    }

	// Update is called once per frame
	protected override void Update () {
        // While paused, nothing advances, neither steering nor attack states.
        if (Time.timeScale == 0) return;

        base.Update();
		// Leashing, steering and summoning run only while alive and not in Attack1.
		if (!(anim.GetCurrentAnimatorStateInfo (0).IsName ("Attack1"))&& chrParam.hp>0){
            // Outside boss fights only: straying more than 40 units from initPos makes it head
            // home fully healed.
            if ((initPos - this.transform.position).magnitude > 40f && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
			if (chrParam.backFlg||!modelObject.activeSelf){
				// Whether or not it has walked all the way back, 15 seconds after the leash it is
				// teleported to initPos.
				if (Time.timeSinceLevelLoad - startTime > 15f){
					this.transform.position = initPos;
				}
                // 4つの数値からベクトルを求めると、リスポーン位置にベクトルを増やしているので、コッチが正しい
				float homing = GetAim (new Vector2(initPos.x, initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));
				// Example: standing 10 units along +x from home gives homing 0, so zAngle gains
				// 0.1. The yaw from GetAim of (xAngle, -zAngle) is then -90°, which faces -x,
				// toward home.
				xAngle -= Mathf.Sin (homing * Mathf.PI / 180) * 0.1f;
				zAngle += Mathf.Cos (homing * Mathf.PI / 180) * 0.1f;
				// Within 2 units of home the return ends and steering is cleared.
				if ((initPos - this.transform.position).magnitude < 2f){
					chrParam.backFlg = false;
					xAngle = 0;
					yAngle = 0;
					zAngle = 0;
				}
			}else{
                timeleft -= Time.deltaTime;
                // The companion is chased only if it exists, is alive and is no farther than the
                // player; equal distances pick the companion.
                if (timeleft <= 0)
                {
                    timeleft = 1;
                    if (Random.Range(0, 100) < 100)
                    {
                        if (cmpObj == null)
                        {
                            targetKbn = 0;
                        }
                        else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                        {
                            targetKbn = 0;
                        }
                        else if (Vector3.Distance(cmpObj.transform.position, 
                            this.transform.position) > Vector3.Distance(playerObj.transform.position,
                            this.transform.position))
                        {
                            targetKbn = 0;
                        }
                        else {
                            targetKbn = 1;
                        }
                    }
                }
                // The same push as the return above, aimed at the chosen target's xz position.
                if (targetKbn == 0)
                {
                    float homing = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    xAngle -= Mathf.Sin(homing * Mathf.PI / 180) * 0.1f;
                    zAngle += Mathf.Cos(homing * Mathf.PI / 180) * 0.1f;
                }
                else {
                    float homing = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    xAngle -= Mathf.Sin(homing * Mathf.PI / 180) * 0.1f;
                    zAngle += Mathf.Cos(homing * Mathf.PI / 180) * 0.1f;
                }
			}
            // Boss summons happen on about 2 in 1000 frames, and only while fewer than 3
            // EnemyParent objects exist. The count is checked before spawning, so the three new
            // ones can push the total past that.
            if (bossFlg && Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
            {
                float xpos,xpos2,xpos3;
                float zpos,zpos2,zpos3;
                // Each spawn is placed at x in -30..-10, z in -10..10 and y 1, with a blast effect
                // removed after 2 seconds.
                xpos = UnityEngine.Random.Range(-10f, 10f) - 20f;
                xpos2 = UnityEngine.Random.Range(-10f, 10f) - 20f;
                xpos3 = UnityEngine.Random.Range(-10f, 10f) - 20f;
                zpos = UnityEngine.Random.Range(-10f, 10f);
                zpos2 = UnityEngine.Random.Range(-10f, 10f);
                zpos3 = UnityEngine.Random.Range(-10f, 10f);
                
                GameObject elementObj = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                elementObj.transform.position = new Vector3(xpos, 1.0f, zpos);
                Destroy(elementObj, 2.0f);

                GameObject enemyParent = Instantiate(Resources.Load("Prefabs/Monster/Alraune") as GameObject);
                enemyParent.GetComponent<Human>().recoverDropFlg = true;
                enemyParent.transform.position = new Vector3(xpos, 1.0f, zpos);

                elementObj = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                elementObj.transform.position = new Vector3(xpos2, 1.0f, zpos2);
                Destroy(elementObj, 2.0f);

                enemyParent = Instantiate(Resources.Load("Prefabs/Monster/Alraune") as GameObject);
                enemyParent.GetComponent<Human>().recoverDropFlg = true;
                enemyParent.transform.position = new Vector3(xpos2, 1.0f, zpos2);

                elementObj = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                elementObj.transform.position = new Vector3(xpos3, 1.0f, zpos3);
                Destroy(elementObj, 2.0f);

                enemyParent = Instantiate(Resources.Load("Prefabs/Monster/Alraune") as GameObject);
                enemyParent.GetComponent<Human>().recoverDropFlg = true;
                enemyParent.transform.position = new Vector3(xpos3, 1.0f, zpos3);
            }
        }

		// With the animator stopped, steering is cleared, so it neither turns nor moves this
		// frame.
		if (anim.speed == 0) {
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}
		// Yaw is the atan2 angle of (xAngle, -zAngle). With the pushes above, this points the body
		// at its goal, as in the homing example.
		if (-zAngle!=0 || xAngle!=0){
			float angleRad = GetAim (new Vector2(0, 0), new Vector2(xAngle, -zAngle));
			this.transform.eulerAngles = new Vector3(0, angleRad, 0);
		}

		Rigidbody r = this.GetComponent<Rigidbody>();
		moveDirection = new Vector3 (0, 0, ((System.Math.Abs (xAngle) + System.Math.Abs (zAngle)) / 2) * 0.5f);
		moveDirection = transform.TransformDirection (moveDirection);
		moveDirection *= speed;

		//移動中
		if ((zAngle != 0 || xAngle != 0) && atkKbn == 0 && moveFlg)
        {
            anim.SetBool("Run", true);
            // Speed is |xAngle|+|zAngle| times 3 times the x scale. With a steady axis-aligned
            // push, the component settles at 0.1×0.9375/0.0625 = 1.5, which gives 4.5 units per
            // second at scale 1.
            r.velocity = this.transform.TransformDirection(Vector3.forward) *
                                (System.Math.Abs(xAngle) + System.Math.Abs(zAngle)) * 3f * this.transform.localScale.x;
        }
		//停止中
		else{
			anim.SetBool ("Run", false);
		}

		// Attack sequence: state 1 hides searchObj and waits 0.75 s as state 2. State 3 spawns the
		// poison effect and waits 3 s as state 4, and then _Attack2 restores searchObj and returns
		// to 0.
		if (atkKbn == 1) {
            searchObj.SetActive(false);
			atkKbn = 2;
			StartCoroutine(_Attack1(.75F));
		}

        if (atkKbn == 3)
        {
            GameObject eff = Instantiate(Resources.Load("Prefabs/Effect/poison") as GameObject);
            // The effect sits 2.5 units above shotPos, copies this body's rotation and scale, and
            // lasts 0.7 s.
            eff.transform.position = new Vector3(shotPos.transform.position.x, shotPos.transform.position.y + 2.5f, shotPos.transform.position.z);
            eff.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            eff.transform.localScale = transform.localScale;
            Destroy(eff, 0.7f);

            atkKbn = 4;
            StartCoroutine(_Attack2(3f));
        }

		//更新
		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;

		if (System.Math.Abs (xAngle) < 0.05f) {
			xAngle = 0;
		}
		if (System.Math.Abs (yAngle) < 0.05f) {
			yAngle = 0;
		}
		if (System.Math.Abs (zAngle) < 0.05f) {
			zAngle = 0;
		}
	}

    /// <summary>
    /// Returns the bearing of p2 as seen from p1, in degrees from +x toward +y, within -180..180.
    /// Equal points give 0.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

	/// <summary>
	/// Ends the wind-up stage: after the delay it moves atkKbn from 2 to 3, so the next Update
	/// fires the poison effect.
	/// </summary>
	public IEnumerator _Attack1(float time){
		yield return new WaitForSeconds(time);
		atkKbn = 3;
	}

    /// <summary>
    /// Ends the recovery stage: it re-enables searchObj and returns atkKbn to 0, which lets the
    /// body run again.
    /// </summary>
    public IEnumerator _Attack2(float time)
    {
        yield return new WaitForSeconds(time);
        searchObj.SetActive(true);
        atkKbn = 0;
    }
}
