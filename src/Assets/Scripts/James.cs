/*
 * Drives a regular enemy that chases the player or the companion and returns home when led too far
 * away. Update sums steering into xAngle and zAngle in steps of 0.1, turns the enemy toward their
 * result and sets its velocity from their size. When it strays far from initPos outside a boss
 * fight, it refills its hp and walks back, teleporting after 15 seconds. Its weapon collider is
 * live only in the Attack1 state, and with bossFlg set it can spawn three more copies of itself.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class James : Human
{
	
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	
	Vector3 moveDirection = Vector3.zero;
	
	 // 狙いたい目標
	public GameObject target;
		
	//カーソルの位置
	private float xAngle = 0;
	private float yAngle = 0;
	private float zAngle = 0;
	private int colorCount = 0;
	
	private float startTime = 0;
	
	int targetKbn = 0;
	
	GameObject playerObj;
	GameObject cmpObj;
	
	Collider atkCollider1;
	
	private float timeleft = 1.0f;
	
	public float hpRate = 1.0f;
	
	//初期化
    protected override void Start ()
	{
		speed = 6.0f;
		//親クラスの初期化
		base.Start ();
		
		// SingleOrDefault gives null when no enemy master record has seq 3. atkKbn starts at Long,
		// which makes the first Update start the attack timer.
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => 
            m.seq == 3).SingleOrDefault());
		atkKbn = (int)AtkKbn.AtkKbnType.Long;
		
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
		
		// Max hp is scaled by hpRate and truncated, then hp is filled; maxHp 300 with hpRate 1.5
		// gives 450.
		chrParam.maxHp = (int)((float)chrParam.maxHp * this.hpRate);
		chrParam.hp = chrParam.maxHp;
		
		//武器コライダー作成
		GameObject atkCollider = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider3") as GameObject) as GameObject;
		atkCollider.transform.position = this.transform.position;
		atkCollider.transform.rotation = this.transform.rotation;
		// The scale is copied too before parenting, along with position and rotation.
		atkCollider.transform.localScale = this.transform.localScale;
		atkCollider.transform.SetParent(this.transform);
		
		atkCollider.GetComponent<Hit>().targetTag = "PlayerParent";
		atkCollider.GetComponent<Hit>().parentObject = this;
		
		atkCollider1 = atkCollider.GetComponent<Collider>();
		atkCollider1.enabled = false;
	}
	
	public GameObject getTarget()
	{
		return (target);
	}
	
	// Update is called once per frame
    protected override void Update ()
	{
		if(Time.timeScale == 0) return;
		
		base.Update();
		
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") != true && chrParam.hp > 0)
		{
			
			// Outside a boss fight, straying more than 40 units from initPos refills hp and starts
			// the return. While the enemy is still beyond 40 this runs every frame, so startTime
			// keeps moving and the 15-second limit counts from the last such frame.
			if((initPos - transform.position).magnitude > 40 && CommonManagerScript.Instance.bossFlg == false)
			{
				chrParam.backFlg = true;
				chrParam.hp = chrParam.maxHp;
				this.startTime = Time.timeSinceLevelLoad;
			}
			
			if(chrParam.backFlg == true || this.modelObject.activeSelf == false)
			{
				// If the return takes more than 15 seconds the enemy is moved straight to initPos,
				// and the 2-unit check below then ends the return.
				if(Time.timeSinceLevelLoad - startTime > 15)
				{
					this.transform.position = initPos;
				}
				
				float angle = this.GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));
				
				// Steps of 0.1 per frame settle at 1.5 along one axis after the decay at the end
				// of Update, x = 0.9375 (x + 0.1), which gives a velocity of 3 there.
				xAngle -= Mathf.Sin(angle * (Mathf.PI / 180.0f)) * 0.1f;
				zAngle += Mathf.Cos(angle * (Mathf.PI / 180.0f)) * 0.1f;
				
				// Within 2 units of home the return ends and steering is cleared.
				if((initPos - transform.position).magnitude < 2)
				{
					chrParam.backFlg = false;
					
					xAngle = 0;	
					yAngle = 0;
					zAngle = 0;
				}
			}
			else
			{
				timeleft -= Time.deltaTime;
		        if(timeleft <= 0.0)
				{
					timeleft = 1.0f;
					// The companion is taken only if it exists, is alive and is no farther than
					// the player.
					if(UnityEngine.Random.Range(0, 100) < 100)
					{
						if(cmpObj == null)
						{
							targetKbn = 0;
						}
						else if(cmpObj.GetComponent<Character>().chrParam.hp <= 0)
						{
							targetKbn = 0;
						}
						else if(Vector3.Distance(cmpObj.transform.position, this.transform.position) > Vector3.Distance(playerObj.transform.position, this.transform.position))
						{
							targetKbn = 0;
						}
						else
						{
							targetKbn = 1;
						}	
					}
				}
				
				if(targetKbn == 0)
				{
					float angle = this.GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
					
					xAngle -= Mathf.Sin(angle * (Mathf.PI / 180.0f)) * 0.1f;
					zAngle += Mathf.Cos(angle * (Mathf.PI / 180.0f)) * 0.1f;
				}
				else
				{
					float angle = this.GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
					
					xAngle -= Mathf.Sin(angle * (Mathf.PI / 180.0f)) * 0.1f;
					zAngle += Mathf.Cos(angle * (Mathf.PI / 180.0f)) * 0.1f;
				}
			}
			
			// With bossFlg set, each frame has a 2 in 1000 chance while fewer than three
			// EnemyParent objects exist. On a hit it spawns three more James monsters with
			// recoverDropFlg set, at random points with x from -30 to -10 and z from -10 to 10,
			// each with a 2-second blast effect.
			if(bossFlg == true && UnityEngine.Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
			{
				float r1 = UnityEngine.Random.Range(-10f, 10f) - 20;
				float r2 = UnityEngine.Random.Range(-10f, 10f) - 20;
				float r3 = UnityEngine.Random.Range(-10f, 10f) - 20;
				
				float r4 = UnityEngine.Random.Range(-10f, 10f);
				float r5 = UnityEngine.Random.Range(-10f, 10f);
				float r6 = UnityEngine.Random.Range(-10f, 10f);
				
				GameObject eff = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
				eff.transform.position = new Vector3(r1, 1, r4);
				UnityEngine.Object.Destroy(eff,2);
				
				GameObject jamesTmp = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/James") as GameObject) as GameObject;
				jamesTmp.GetComponent<Human>().recoverDropFlg = true;
				jamesTmp.transform.position = new Vector3(r1, 1, r4);
				
				GameObject eff2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
				eff2.transform.position = new Vector3(r2, 1, r5);
				UnityEngine.Object.Destroy(eff2,2);
				
				GameObject jamesTmp2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/James") as GameObject) as GameObject;
				jamesTmp2.GetComponent<Human>().recoverDropFlg = true;
				jamesTmp2.transform.position = new Vector3(r2, 1, r5);
				
				GameObject eff3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
				eff3.transform.position = new Vector3(r3, 1, r6);
				UnityEngine.Object.Destroy(eff3,2);
				
				GameObject jamesTmp3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/James") as GameObject) as GameObject;
				jamesTmp3.GetComponent<Human>().recoverDropFlg = true;
				jamesTmp3.transform.position = new Vector3(r3, 1, r6);
			}
		}
		
		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
		
		// The weapon collider is live only in the base layer's Attack1 state.
		if(currentState.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
		{
			atkCollider1.enabled = true;
		}
		else
		{
			atkCollider1.enabled = false;
		}
		
		if(anim.speed == 0)
		{
			xAngle = 0;	
			yAngle = 0;
			zAngle = 0;
		}
		
		if(-zAngle != 0 || xAngle != 0)
		{
			float angle = this.GetAim(new Vector2(0.0f, 0.0f), new Vector2(xAngle, -zAngle));
		    transform.eulerAngles = new Vector3(0.0f, angle, 0.0f);
		}
		
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		
		moveDirection = new Vector3(0, 0, ((Math.Abs(xAngle)) + (Math.Abs(zAngle))) / 2 * 0.5f);
		
		moveDirection = transform.TransformDirection(moveDirection);
		
		moveDirection *= speed;
		
		if((zAngle != 0 || xAngle != 0) && moveFlg == true)
		{
			anim.SetBool("Run", true);
			// Velocity follows the accumulator size rather than a fixed speed, so the enemy slows
			// as steering decays.
			rigidbody.velocity = transform.TransformDirection(Vector3.forward) * (((Math.Abs(xAngle)) + (Math.Abs(zAngle)))) * 2;
		}
		else {
			anim.SetBool("Run", false);
		}
		
		// Whenever atkKbn is Long, a 2-second timer starts and atkKbn becomes MoveAtk, so the next
		// frame does not start another; the timer then sets NoAtk.
		if(atkKbn == (int)AtkKbn.AtkKbnType.Long)
		{
			StartCoroutine(_Attack1 (2));
			atkKbn = (int)AtkKbn.AtkKbnType.MoveAtk;
		}
		
		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;
		
		if(Math.Abs(xAngle) < 0.05f)
		{
			xAngle = 0;
		}
		if(Math.Abs(yAngle) < 0.05f)
		{
			yAngle = 0;
		}
		if(Math.Abs(zAngle) < 0.05f)
		{
			zAngle = 0;
		}
	}
	
	/// <summary>
	/// Direction from p1 to p2 in degrees, as atan2 of the differences; the steering passes the
	/// target first, so it yields the bearing from target to enemy.
	/// </summary>
	public float GetAim(Vector2 p1, Vector2 p2){
        float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }
	
	public IEnumerator _Attack1(float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = (int)AtkKbn.AtkKbnType.NoAtk;
	}
}
