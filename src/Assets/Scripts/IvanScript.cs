/*
 * Drives a boss enemy each frame: it picks the player or the companion as its target, turns and
 * moves to hold a set distance from it, arms its weapon collider only in its attack states, and at
 * random starts one of three special moves. Target direction is summed into the xAngle and zAngle
 * accumulators, which set the facing and decay every frame. Each special move sets an animator
 * bool and a script flag, shows a speech bubble and starts a coroutine that spawns after a delay.
 * Update clears the animator bool once Idle is reached with the script flag false. Golem-tagged
 * objects switch the terror effect and the defence rate.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IvanScript : Human
{
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	
	Vector3 moveDirection = Vector3.zero;
	
	 // 狙いたい目標
	public GameObject target;
		
	//カーソルの位置
	private float xAngle = 0;
	/// <summary>
	/// With xAngle above and zAngle below, these are steering accumulators. Each frame adds a unit
	/// step toward the target to xAngle and zAngle, and their values set the yaw and the move
	/// animation. At the end of Update all three are scaled by 0.9375 and snapped to zero below
	/// 0.05.
	/// </summary>
	private float yAngle = 0;
	private float zAngle = 0;
	private float xAngleSp1 = 0;
	private float zAngleSp1 = 0;
	private int colorCount = 0;
	
	private float startTime = 0;
	/// <summary>
	/// True from the start of SP1 until Sp1Trigger spawns the golem; the Idle check in Update
	/// clears the animator's SP1Flg only once this is false.
	/// </summary>
	[NonSerialized]
	public bool sp1Flg = false;
	[NonSerialized]
	public bool sp1SuccessFlg = false;
	[NonSerialized]
	public bool sp2Flg = false;
	/// <summary>
	/// True from the start of SP2 until the first Sp2Trigger coroutine finishes, whether or not its
	/// summon still exists.
	/// </summary>
	[NonSerialized]
	public bool sp3Flg = false;
	/// <summary>
	/// Set when the Stun2 state is seen, so the animator's StunFlg is cleared only on the first
	/// Idle after a Stun2 pass.
	/// </summary>
	private bool stunFlg = false;
	
	[NonSerialized]
	public GameObject sp1TargetObject;
	
	GameObject grab;
	GameObject terrorObject;
	GameObject playerObj;
	GameObject cmpObj;
	/// <summary>
	/// 0 aims at the player, 1 at the companion; chosen once a second in Update.
	/// </summary>
	int targetKbn = 0;
	
	Collider atkCollider1;
	public float hpRate = 1.0f;
	
	/// <summary>
	/// Seconds until the next target choice; counts down only while the steering block runs and is
	/// reset to 1 when it runs out.
	/// </summary>
	private float timeleft = 1.0f;
	
	//初期化
    protected override void Start ()
	{
		// Set before the base initialization runs.
		speed = 6.0f;
		
		//親クラスの初期化
		base.Start ();
		
		// SingleOrDefault gives null when no enemy master record has seq 36 and throws if more
		// than one has it.
		chrParam.SetBossParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => 
            m.seq == 36).SingleOrDefault());
		atkKbn = (int)AtkKbn.AtkKbnType.NoAtk;
		
		// Both parents are looked up once; cmpObj may be null, which the target choice in Update
		// allows for.
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
		
		terrorObject = transform.FindChild("SCFX_Terror").gameObject;
		
		//武器コライダー作成
		GameObject atkCollider = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Collider/IvanAtkCollider") as GameObject) as GameObject;
		// Placed on the boss and then parented, so the collider follows its movement and facing
		// from here on.
		atkCollider.transform.position = this.transform.position;
		atkCollider.transform.rotation = this.transform.rotation;
		atkCollider.transform.SetParent(this.transform);
		
		// The hit component gets this boss as its owner and PlayerParent as its target tag.
		atkCollider.GetComponent<Hit>().parentObject = this;
		atkCollider.GetComponent<Hit>().targetTag = "PlayerParent";
		
		atkCollider1 = atkCollider.GetComponent<Collider>();
		// Kept off until Update sees AttackL1 or AttackR1.
		atkCollider1.enabled = false;
	}
	
	public GameObject getTarget()
	{
		return (target);
	}
	
	// Update is called once per frame
    protected override void Update ()
	{
		// With the game paused nothing runs, including the base update, so the accumulators
		// neither grow nor decay.
		if(Time.timeScale == 0) return;
		
		base.Update();
		
		// Targeting and steering run only outside Attack1 and while hp is above zero; otherwise
		// the accumulators just decay.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") != true && chrParam.hp > 0)
		{
			timeleft -= Time.deltaTime;
	        if(timeleft <= 0.0)
			{
				timeleft = 1.0f;
				if(UnityEngine.Random.Range(0, 100) < 100)
				{
					// The companion is picked only if it exists, is alive and is no farther than
					// the player; at equal distance the companion wins because the check is a
					// strict greater-than.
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
			
			// In Stun-tagged states no step is added, so the boss stops turning as the
			// accumulators decay.
			if(anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun") == false)
			{
				if(targetKbn == 0)
				{
					// GetAim gives the bearing from target to boss. Example: target at x 0, z 0
					// and boss at x 10, z 0 give 0 degrees, so zAngle grows by 1. The yaw step
					// below then gives atan2(-1, 0) = -90 degrees, which turns forward toward -x,
					// onto the target.
					float angle = this.GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
					
					xAngle -= Mathf.Sin(angle * (Mathf.PI / 180.0f));
					zAngle += Mathf.Cos(angle * (Mathf.PI / 180.0f));
				}
				else
				{
					float angle = this.GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
					
					xAngle -= Mathf.Sin(angle * (Mathf.PI / 180.0f));
					zAngle += Mathf.Cos(angle * (Mathf.PI / 180.0f));
				}
			}
		}
		
		// A frozen animator drops all steering, so the boss neither turns nor walks.
		if(anim.speed == 0)
		{
			xAngle = 0;	
			yAngle = 0;
			zAngle = 0;
		}
		
		if(-zAngle != 0 || xAngle != 0)
		{
			// The yaw is atan2(-zAngle, xAngle) in degrees; it is only rewritten while some
			// steering is left, so the last facing holds once both reach zero.
			float angle = this.GetAim(new Vector2(0.0f, 0.0f), new Vector2(xAngle, -zAngle));
		    transform.eulerAngles = new Vector3(0.0f, angle, 0.0f);
		}
		
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		
		moveDirection = new Vector3(0, 0, ((Math.Abs(xAngle)) + (Math.Abs(zAngle))) / 2 * 0.5f);
		
		moveDirection = transform.TransformDirection(moveDirection);
		
		moveDirection *= speed;
		
		// moveFlg comes from the base class and must be true for any movement here.
		if((zAngle != 0 || xAngle != 0) && moveFlg == true)
		{
			anim.SetBool("Walk", true);
			
			// During any special move or a Stun-tagged state the boss stands still but keeps the
			// Walk animation.
			if(anim.GetBool("SP1Flg") == true || anim.GetBool("SP2Flg") == true|| anim.GetBool("SP3Flg") == true || anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun") == true)
			{
				rigidbody.velocity = Vector3.zero;
			}
			else
			{
				if(targetKbn == 0)
				{
					// The boss keeps 14 to 16 units from its target. Closer than 14 it backs off
					// at speed 3, farther than 16 it advances at 5, and in between it stops and
					// drops Walk. Example: at 10 units the velocity is forward times -3.
					if(((playerObj.transform.position - transform.position)).magnitude < 14)
					{
						rigidbody.velocity = transform.forward * -3;
					}
					else if(((playerObj.transform.position - transform.position)).magnitude > 16)
					{
						rigidbody.velocity = transform.forward * 5;
					}
					else
					{
						rigidbody.velocity = Vector3.zero;
						anim.SetBool("Walk", false);
					}
				}
				else
				{
					if(((cmpObj.transform.position - transform.position)).magnitude < 14)
					{
						rigidbody.velocity = transform.forward * -3;
					}
					else if(((cmpObj.transform.position - transform.position)).magnitude > 16)
					{
						rigidbody.velocity = transform.forward * 5;
					}
					else
					{
						rigidbody.velocity = Vector3.zero;
						anim.SetBool("Walk", false);
					}
				}
				
			}
		}
		else
		{
			anim.SetBool("Walk", false);
		}
		
		// Each frame in AttackL1 or AttackR1 sets atkKbn to 2 and starts another DelayAttack.
		// atkKbn therefore returns to NoAtk 4 seconds after the first such frame, and again after
		// every later one.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("AttackL1") || anim.GetCurrentAnimatorStateInfo(0).IsName("AttackR1"))
		{
			atkKbn = 2;
			StartCoroutine(DelayAttack());
		}
		
		// stunFlg records that Stun2 was passed, so the StunFlg bool is released only on the Idle
		// that follows it.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Stun2"))
		{
			stunFlg = true;
		}
		
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			if(anim.GetBool("StunFlg") == true && stunFlg == true)
			{
				anim.SetBool("StunFlg", false);
				stunFlg = false;
			}
			// An SP bool is released only in Idle and only after its coroutine has cleared the
			// matching script flag; until then it also blocks every new special move below.
			if(anim.GetBool("SP1Flg") == true && sp1Flg == false)
			{
				anim.SetBool("SP1Flg", false);
			}
			
			if(anim.GetBool("SP2Flg") == true && sp2Flg == false)
			{
				anim.SetBool("SP2Flg", false);
			}
			
			if(anim.GetBool("SP3Flg") == true && sp3Flg == false)
			{
				anim.SetBool("SP3Flg", false);
			}
		}
		
		// While any Golem-tagged object exists and the boss is not stunned, the terror effect
		// shows and defRate is 100; otherwise the effect is hidden and defRate is 1.
		if(GameObject.FindGameObjectsWithTag("Golem").Count() > 0 && anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun") == false)
		{
			terrorObject.SetActive(true);
			chrParam.defRate = 100;
		}
		else
		{
			terrorObject.SetActive(false);
			chrParam.defRate = 1;
		}
		
		// Below half hp the per-frame chance of each special move rises: SP1 and SP2 go from 1 to
		// 2 in 1000, SP3 from 2 to 3 in 1000. The float casts avoid integer division, so 40 / 100
		// gives 0.4, not 0.
		int Sp1Rate = 1;
		if((float)chrParam.hp / (float)chrParam.maxHp < 0.5f)
		{
			Sp1Rate = 2;
		}
		// SP1 needs no running special move, no stun and no Golem-tagged object. Setting SP1Flg
		// here also makes the SP2 and SP3 checks below fail in the same frame, since they read the
		// animator bools.
		if(UnityEngine.Random.Range(0, 1000) < Sp1Rate && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("StunFlg") == false && GameObject.FindGameObjectsWithTag("Golem").Count() == 0)
		{
			anim.SetBool("SP1Flg", true);
			
			GameObject hukiObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject) as GameObject;
			
			// The bubble is parented under Canvas/MainPanel, follows this boss through
			// HukidasiScript and is destroyed after 3 seconds.
			GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			hukiObj.transform.SetParent(mainPanel.transform);
			hukiObj.transform.position = transform.position;
			hukiObj.GetComponent<HukidasiScript>().target = transform;
			hukiObj.GetComponent<UnityEngine.UI.Text>().text = "魔神よ、敵を葬れ！！";
			hukiObj.transform.localScale = new Vector3(1, 1, 1);
			UnityEngine.Object.Destroy(hukiObj, 3);
			
			// The golem appears 4.1 seconds later, after the bubble is gone.
			StartCoroutine(Sp1Trigger(4.1f));
			anim.SetTrigger("SP1");
			sp1Flg = true;
		}
		
		// SP2 needs at least one Summon-tagged object and, like SP1, no other special move and no
		// stun.
		if(UnityEngine.Random.Range(0, 1000) < Sp1Rate && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("StunFlg") == false && GameObject.FindGameObjectsWithTag("Summon").Count() > 0 )
		{
			anim.SetBool("SP2Flg", true);
			
			GameObject hukiObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject) as GameObject;
			
			GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			hukiObj.transform.SetParent(mainPanel.transform);
			hukiObj.transform.position = transform.position;
			hukiObj.GetComponent<HukidasiScript>().target = transform;
			hukiObj.GetComponent<UnityEngine.UI.Text>().text = "爆ぜろ、そして滅せよ！！";
			hukiObj.transform.localScale = new Vector3(1, 1, 1);
			UnityEngine.Object.Destroy(hukiObj, 3);
			
			GameObject[] skeletonObjs = GameObject.FindGameObjectsWithTag("Summon");
			
			// Each summon gets a charge effect 3 units above it for 4 seconds, and its
			// SummonSkelton two parents up is put into panic. Its explosion is scheduled at 2 +
			// 0.4 i seconds; with three summons that is 2.0, 2.4 and 2.8 seconds.
			for(int i=0; i<skeletonObjs.Count(); i++)
			{
				GameObject effObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effect/SummonCharge") as GameObject) as GameObject;
				
				effObj.transform.SetParent(skeletonObjs[i].transform);
				effObj.transform.position = (new Vector3(skeletonObjs[i].transform.position.x, skeletonObjs[i].transform.position.y + 3, skeletonObjs[i].transform.position.z));
				UnityEngine.Object.Destroy(effObj, 4);
				
				skeletonObjs[i].transform.parent.parent.gameObject.GetComponent<SummonSkelton>().anim.SetBool("PanicFlg", true);
				skeletonObjs[i].transform.parent.parent.gameObject.GetComponent<SummonSkelton>().anim.SetTrigger("Panic");
				
				StartCoroutine(Sp2Trigger(2 + i * 0.4f, skeletonObjs[i]));
			}
			
			anim.SetTrigger("SP2");
			sp2Flg = true;
		}
		
		// SP3 needs fewer than three Summon-tagged objects; its chance is one higher than that of
		// the other two moves.
		if(UnityEngine.Random.Range(0, 1000) < Sp1Rate + 1 && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("StunFlg") == false && GameObject.FindGameObjectsWithTag("Summon").Count() < 3)
		{
			anim.SetBool("SP3Flg", true);
			
			GameObject hukiObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject) as GameObject;
			
			GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			hukiObj.transform.SetParent(mainPanel.transform);
			hukiObj.transform.position = transform.position;
			hukiObj.GetComponent<HukidasiScript>().target = transform;
			hukiObj.GetComponent<UnityEngine.UI.Text>().text = "闇の住人よ、今こそ姿を現せ！！";
			hukiObj.transform.localScale = new Vector3(1, 1, 1);
			UnityEngine.Object.Destroy(hukiObj, 3);
			
			StartCoroutine(Sp3Trigger(4.1f));
			anim.SetTrigger("SP3");
			sp3Flg = true;
		}

		AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(0);
		
		// The weapon collider is live only while the base layer is in AttackL1 or AttackR1,
		// compared by full-path hash.
		if(currentState.fullPathHash == Animator.StringToHash("Base Layer.AttackL1") || currentState.fullPathHash == Animator.StringToHash("Base Layer.AttackR1"))
		{
			atkCollider1.enabled = true;
		}
		else
		{
			atkCollider1.enabled = false;
		}
		
		// With a steady unit step along one axis the value settles where x = 0.9375 (x + 1), which
		// is 15. With no step, 15 falls below 0.05 and is zeroed after about 90 frames.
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
	/// Spawns the golem after waitTime, unless sp1Flg was cleared meanwhile. The spawn point is
	/// fixed in world space, not relative to the boss: x from -30 to -10, z from -10 to 10, y 1,
	/// with a blast effect there for 2 seconds.
	/// </summary>
	private IEnumerator Sp1Trigger(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		float r1 = UnityEngine.Random.Range(-10f, 10f) - 20;
		float r2 = UnityEngine.Random.Range(-10f, 10f);
		
		if(sp1Flg == true)
		{
			GameObject eff = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
			eff.transform.position = new Vector3(r1, 1, r2);
			UnityEngine.Object.Destroy(eff,2);
			
			GameObject skeltonTmp = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/SummonGolem") as GameObject) as GameObject;
			skeltonTmp.transform.position = new Vector3(r1, 1, r2);
			
			sp1Flg = false;
		}
	}
	
	/// <summary>
	/// Waits, then checks whether the summon still exists; Unity's null check also catches
	/// destroyed objects. If it does, its grandparent is destroyed, with an explosion 3 units above
	/// that is given this boss as its parentObject. sp2Flg is cleared in either case.
	/// </summary>
	private IEnumerator Sp2Trigger(float waitTime, GameObject summonObj)
	{
		yield return new WaitForSeconds(waitTime);
		
		if(summonObj != null)
		{
			
			GameObject parentObject = summonObj.transform.parent.transform.parent.gameObject;
			
			GameObject explosionObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effect/SummonExplosion") as GameObject) as GameObject;
			explosionObj.transform.position = (new Vector3(parentObject.transform.position.x, parentObject.transform.position.y + 3, parentObject.transform.position.z));
			
			explosionObj.GetComponent<SummonExplosionScript>().parentObject = gameObject;
			
			UnityEngine.Object.Destroy(explosionObj, 2);
			
			UnityEngine.Object.Destroy(parentObject);
		}
		
		sp2Flg = false;
	}
	
	/// <summary>
	/// Works like Sp1Trigger, but spawns five SummonSkelton monsters with recoverDropFlg set. Each
	/// gets its own random point in the same x -30 to -10, z -10 to 10 area and a 2-second blast
	/// effect.
	/// </summary>
	private IEnumerator Sp3Trigger(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		float r1 = UnityEngine.Random.Range(-10f, 10f) - 20;
		float r2 = UnityEngine.Random.Range(-10f, 10f) - 20;
		float r3 = UnityEngine.Random.Range(-10f, 10f) - 20;
		float r4 = UnityEngine.Random.Range(-10f, 10f) - 20;
		float r5 = UnityEngine.Random.Range(-10f, 10f) - 20;
		
		float r6 = UnityEngine.Random.Range(-10f, 10f);
		float r7 = UnityEngine.Random.Range(-10f, 10f);
		float r8 = UnityEngine.Random.Range(-10f, 10f);
		float r9 = UnityEngine.Random.Range(-10f, 10f);
		float r10 = UnityEngine.Random.Range(-10f, 10f);
		
		if(sp3Flg == true)
		{
			GameObject eff = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
			eff.transform.position = new Vector3(r1, 1, r6);
			UnityEngine.Object.Destroy(eff,2);
			
			GameObject skeltonTmp = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/SummonSkelton") as GameObject) as GameObject;
			skeltonTmp.GetComponent<Human>().recoverDropFlg = true;
			skeltonTmp.transform.position = new Vector3(r1, 1, r6);
			
			GameObject eff2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
			eff2.transform.position = new Vector3(r2, 1, r7);
			UnityEngine.Object.Destroy(eff2,2);
			
			GameObject skeltonTmp2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/SummonSkelton") as GameObject) as GameObject;
			skeltonTmp2.GetComponent<Human>().recoverDropFlg = true;
			skeltonTmp2.transform.position = new Vector3(r2, 1, r7);
			
			GameObject eff3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
			eff3.transform.position = new Vector3(r3, 1, r8);
			UnityEngine.Object.Destroy(eff3,2);
			
			GameObject skeltonTmp3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/SummonSkelton") as GameObject) as GameObject;
			skeltonTmp3.GetComponent<Human>().recoverDropFlg = true;
			skeltonTmp3.transform.position = new Vector3(r3, 1, r8);
			
			GameObject eff4 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
			eff4.transform.position = new Vector3(r4, 1, r9);
			UnityEngine.Object.Destroy(eff4,2);
			
			GameObject skeltonTmp4 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/SummonSkelton") as GameObject) as GameObject;
			skeltonTmp4.GetComponent<Human>().recoverDropFlg = true;
			skeltonTmp4.transform.position = new Vector3(r4, 1, r9);
			
			GameObject eff5 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
			eff5.transform.position = new Vector3(r5, 1, r10);
			UnityEngine.Object.Destroy(eff5,2);
			
			GameObject skeltonTmp5 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/SummonSkelton") as GameObject) as GameObject;
			skeltonTmp5.GetComponent<Human>().recoverDropFlg = true;
			skeltonTmp5.transform.position = new Vector3(r5, 1, r10);
			
			sp3Flg = false;
		}
	}
	
	private IEnumerator Fire()
	{
		yield return new WaitForSeconds(0.5f);
		sp2Flg = false;
		
		anim.SetTrigger("SP2End");
	}
	
	/// <summary>
	/// Returns the direction from p1 to p2 in degrees, from -180 to 180, measured from +x toward
	/// +y. For example, p1 (0, 0) and p2 (0, 1) give 90, and equal points give 0.
	/// </summary>
	public float GetAim(Vector2 p1, Vector2 p2){
        float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }
	
	/// <summary>
	/// Returns atkKbn to NoAtk four seconds after it is started.
	/// </summary>
	private IEnumerator DelayAttack()
	{
		yield return new WaitForSeconds(4);
		atkKbn = (int)AtkKbn.AtkKbnType.NoAtk;
	}
}
