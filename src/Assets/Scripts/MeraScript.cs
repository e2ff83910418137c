/*
 * Drives a boss character that steers toward the player or a companion, swings melee attacks and
 * randomly starts one of three special moves. Start loads stats from enemy master entry 35 and
 * builds two disabled attack colliders. Each frame, Update picks a target once a second and builds
 * up a decaying steering vector (xAngle, zAngle) that sets both facing and velocity. It also
 * switches colliders by animator state and rolls for specials. Each special sets an animator bool
 * and a private flag together; a coroutine clears the flag later, and the bool is cleared only
 * once the animator is back in Idle with the flag off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
 
public class MeraScript : Human {

	public GameObject target;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;

	/// <summary>
	/// Steering accumulators: Update adds a push of the current gain toward its heading each frame,
	/// then multiplies by 0.9375 and snaps values below 0.05 to zero; the sum of their absolute
	/// values sets walk speed.
	/// </summary>
	private float xAngle;
	private float yAngle;
	private float zAngle;
	private float xAngleSp1;
	private float zAngleSp1;
	private int colorCount = 0;

	private float startTime;

	/// <summary>
	/// sp1Flg, sp2Flg and sp3Flg stay true while a special runs on the script side; the matching
	/// animator bools stay set until Idle is reached with the flag already false.
	/// </summary>
	private bool sp1Flg;
	[System.NonSerialized]
	public bool sp1SuccessFlg;
	private bool sp2Flg;
	private bool sp3Flg;

	[System.NonSerialized]
	public GameObject sp1TargetObject;

	private GameObject grab;

	private Collider atkCollider1;
	private Collider atkCollider2;

	private GameObject playerObj;
	private GameObject cmpObj;

	/// <summary>
	/// 0 steers at the player, 1 at the companion.
	/// </summary>
	private int targetKbn = 0;

	public float hpRate = 1;
	private float timeleft = 1.0f; // Left time for current interval

	protected override void Start () {
		speed = 6f;
		base.Start();
		
		// Loads boss stats from the master enemy row with seq 35; SingleOrDefault passes null if
		// no row matches and throws if several do.
		chrParam.SetBossParam( DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 35).SingleOrDefault());

		atkKbn = 0;

		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

		// Hand bone the grabbed target is parented to during SP1-2.
		grab = transform.FindChild("ModelObject/mera/metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R/craw/grab").gameObject;

		// Both attack colliders are parented to the boss so they move with it, report hits through
		// Hit with this boss as owner and player-tagged objects as targets, and start disabled;
		// Update enables them only in attack states.
		GameObject atkColliderObj1 = Instantiate(Resources.Load("Prefabs/Collider/MeraAtkCollider1") as GameObject ) as GameObject;
		atkColliderObj1.transform.position = transform.position;
		atkColliderObj1.transform.rotation = transform.rotation;
		atkColliderObj1.transform.SetParent(transform);
		atkColliderObj1.GetComponent<Hit>().parentObject = this;
		atkColliderObj1.GetComponent<Hit>().targetTag = "PlayerParent";
		atkCollider1 = atkColliderObj1.GetComponent<Collider>();
		atkCollider1.enabled = false;

		GameObject atkColliderObj2 = Instantiate(Resources.Load("Prefabs/Collider/MeraAtkCollider2") as GameObject ) as GameObject;
		atkColliderObj2.transform.position = transform.position;
		atkColliderObj2.transform.rotation = transform.rotation;
		atkColliderObj2.transform.SetParent(transform);
		atkColliderObj2.GetComponent<Hit>().parentObject = this;
		atkColliderObj2.GetComponent<Hit>().targetTag = "PlayerParent";
		atkCollider2 = atkColliderObj2.GetComponent<Collider>();
		atkCollider2.enabled = false;

	}

	public GameObject getTarget()
	{
		return target;
	}

	protected override void Update ()
	{
		// While paused, everything is skipped, including coroutine starts and the random rolls.
		if(Time.timeScale == 0)
		{
			return;
		}
		base.Update();

		Vector3 p1;
		Vector3 p2;
		float angle;

		// No retargeting or steering happens during Attack1 or after death, so the steering vector
		// just decays.
		if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("Attack1")
			&& chrParam.hp > 0) {

			timeleft -= Time.deltaTime;
			// Target choice is redone once a second: the companion is chosen only if it exists, is
			// alive and is no farther than the player, so ties go to the companion.
			if( timeleft <= 0.0 ) {
				timeleft = 1.0f; // Rearm the Countdown
				if (UnityEngine.Random.Range (0, 100) < 100) {
					if (cmpObj == null) {
						targetKbn = 0;
					} else if (cmpObj.GetComponent<Character> ().chrParam.hp <= 0) {
						targetKbn = 0;
					} else if (Vector3.Distance (cmpObj.transform.position, transform.position) > Vector3.Distance (playerObj.transform.position, transform.position)) {
						targetKbn = 0;
					} else {
						targetKbn = 1;
					}
				}
			}

			if(!anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun"))
			{
				if (targetKbn == 0) {

					// GetAim gives the angle from the target to the boss; subtracting its sine
					// from x and adding its cosine to z pushes by the gain each frame: 0.5 in SP2,
					// 1 in SP1 outside the listed states, 0.1 otherwise. At gain 0.1 with the
					// 0.9375 decay, the vector settles at 1.5 times the unit push, since v =
					// 0.9375 (v + 0.1) gives v = 1.5.
					angle = GetAim (new Vector2 (playerObj.transform.position.x, playerObj.transform.position.z), new Vector2 (transform.position.x, transform.position.z));

					if (sp2Flg) {
						xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad) * 0.5f;
						zAngle += Mathf.Cos (angle * Mathf.Deg2Rad) * 0.5f;
					} else if (anim.GetBool ("SP1Flg")) {
						if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-4")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-5")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-6")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-7")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-8")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP1-1")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP1-2")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("Idle"))
						{
							xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad);
							zAngle += Mathf.Cos (angle * Mathf.Deg2Rad);
							// During the SP1 dash, the current heading is copied into xAngleSp1
							// and zAngleSp1 every frame.
							xAngleSp1 = xAngle;
							zAngleSp1 = zAngle;
						}
					} else {
						xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad) * 0.1f;
						zAngle += Mathf.Cos (angle * Mathf.Deg2Rad) * 0.1f;
					}
				} else {

					// Same steering as the player branch, aimed at the companion; targetKbn 1 was
					// only set while cmpObj existed.
					angle = GetAim (new Vector2 (cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2 (transform.position.x, transform.position.z));

					if (sp2Flg) {
						xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad) * 0.5f;
						zAngle += Mathf.Cos (angle * Mathf.Deg2Rad) * 0.5f;
					} else if (anim.GetBool ("SP1Flg")) {
						if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-4")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-5")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-6")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-7")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-8")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP1-1")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("SP1-2")
							&& !anim.GetCurrentAnimatorStateInfo (0).IsName ("Idle"))
						{
							xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad);
							zAngle += Mathf.Cos (angle * Mathf.Deg2Rad);
							xAngleSp1 = xAngle;
							zAngleSp1 = zAngle;
						}
					} else {
						xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad) * 0.1f;
						zAngle += Mathf.Cos (angle * Mathf.Deg2Rad) * 0.1f;
					}
				}
			}
		}

		// A frozen animator (speed 0) drops all steering, so the boss neither turns nor walks.
		if (anim.speed == 0) {
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}

		// Facing comes from the steering vector through GetAim((0,0), (x, -z)); with no steering
		// the last facing is kept.
		if (-zAngle != 0 || xAngle != 0) {
			p1 = new Vector2 (0, 0);
			p2 = new Vector2 (xAngle, -zAngle);

			angle = GetAim (p1, p2);
			transform.eulerAngles = new Vector3 (0, angle, 0);
		}
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		
		moveDirection = new Vector3 (0, 0, (Math.Abs (xAngle) + Math.Abs (zAngle)) / 2.0f * 0.5f);
		moveDirection = transform.TransformDirection (moveDirection);
		moveDirection *= speed;
		
		// Walking needs both a non-zero steering vector and moveFlg.
		if ((zAngle != 0 || xAngle != 0) && moveFlg) {
			anim.SetBool ("Walk", true);

			if(anim.GetBool("SP1Flg"))
			{
				// This condition gives a forward dash at 50 only while the state is SP0-4; any
				// other state during SP1, including SP0-5 to SP0-8, stops the body.
				if(!anim.GetCurrentAnimatorStateInfo(0).IsName("SP0-4")
					|| anim.GetCurrentAnimatorStateInfo(0).IsName("SP0-5")
					|| anim.GetCurrentAnimatorStateInfo(0).IsName("SP0-6")
					|| anim.GetCurrentAnimatorStateInfo(0).IsName("SP0-7")
					|| anim.GetCurrentAnimatorStateInfo(0).IsName("SP0-8"))
				{
					rigidbody.velocity = Vector3.zero;
				}else{
					rigidbody.velocity = transform.forward * 50;
				}
				
			}else if (anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg")){
				rigidbody.velocity = Vector3.zero;
			}else{
				// Normal walk speed is 5 times (|x| + |z|); for example x = 0.3 and z = 0.4 give
				// 3.5 along the facing.
				rigidbody.velocity = transform.TransformDirection (Vector3.forward) * (Math.Abs (xAngle) + Math.Abs (zAngle)) * 5f;
			}
		} else {
			anim.SetBool ("Walk", false);
		}

		// Every frame spent in AttackL1 or AttackR1 sets atkKbn to 2 and starts another
		// DelayAttack, each of which resets it to 0 four seconds after its own start.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("AttackL1")
			|| anim.GetCurrentAnimatorStateInfo(0).IsName("AttackR1"))
		{
			atkKbn = 2;

			StartCoroutine (DelayAttack ());
		}

		// SP1-2 is the grab: for the first 40% of the clip the target is pinned to the hand bone
		// and frozen while the camera shakes, and the cameras follow the boss if the target is the
		// player.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-2"))
		{
			if(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.4f)
			{
				sp1TargetObject.transform.position = grab.transform.position;

				sp1TargetObject.transform.SetParent (grab.transform);
				sp1TargetObject.GetComponent<Character> ().moveFlg = false;

				if (sp1TargetObject.tag == "PlayerParent") {
				
					cameraObj.transform.FindChild ("MainCamera").GetComponent<MainCamera> ().objTarget = gameObject;
					cameraObj.transform.FindChild ("ChrCamera").GetComponent<MainCamera> ().objTarget = gameObject;
			
				}

				iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));

			}else if (sp1SuccessFlg) {
				sp1SuccessFlg = false;
				sp1Flg = false;
				sp1TargetObject.transform.SetParent (null);
				sp1TargetObject.GetComponent<Character> ().GetAnim ().SetTrigger ("Down");
				sp1TargetObject.GetComponent<Rigidbody> ().velocity = -new Vector3 (transform.forward.x, transform.forward.y + 0.1f, transform.forward.z) * 50f;

				if (sp1TargetObject.tag == "PlayerParent") {

					cameraObj.transform.FindChild ("MainCamera").GetComponent<MainCamera> ().objTarget = sp1TargetObject;
					cameraObj.transform.FindChild ("ChrCamera").GetComponent<MainCamera> ().objTarget = sp1TargetObject;
				}
				int damage = sp1TargetObject.GetComponent<Character>().chrParam.SetDamage(chrParam, 1.5f);
				sp1TargetObject.GetComponent<Character> ().Damage (damage, Vector3.zero, sp1TargetObject.transform.position,0,null);

			}else if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.7f){
				sp1TargetObject.GetComponent<Character>().moveFlg = true;
			}
		}

		// Animator bools are cleared only in Idle and only for specials whose flag the coroutine
		// has already cleared, so a special cannot restart mid-animation.
		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
			if (anim.GetBool ("SP1Flg") && !sp1Flg) {
				anim.SetBool ("SP1Flg", false);
			}
			if (anim.GetBool ("SP2Flg") && !sp2Flg) {
				anim.SetBool ("SP2Flg", false);
			}
			if (anim.GetBool ("SP3Flg") && !sp3Flg) {
				anim.SetBool ("SP3Flg", false);
			}
		}

		// Each special is rolled every frame at sp in 1000, so the odds per second rise with frame
		// rate; below half HP they double, e.g. hp 400 of 1000 gives 0.4 and sp 2.
		int sp = 1;
		if( ((float)chrParam.hp / (float)chrParam.maxHp) < 0.5f) {
			sp = 2;
		}

		// The three rolls run in order; once one sets its bool, the later ones in the same frame
		// fail their checks.
		if( UnityEngine.Random.Range(0, 1000) < sp && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg"))
		{
			anim.SetBool ("SP1Flg", true);

			// Speech bubble placed under Canvas/MainPanel with the boss as its target and
			// destroyed after two seconds.
			GameObject hukidasi = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject) as GameObject;
			GameObject panel = GameObject.Find("Canvas").transform.FindChild ("MainPanel").gameObject;
			hukidasi.transform.SetParent(panel.transform);
			hukidasi.transform.position = transform.position;
			hukidasi.GetComponent<HukidasiScript>().target = transform;
			hukidasi.GetComponent<UnityEngine.UI.Text>().text = "この速さについてこれるか！";
			hukidasi.transform.localScale =   new Vector3(1f, 1f, 1f);
			Destroy(hukidasi, 2f);

			// After 2.5 s Sp1Trigger may cut the dash short into SP1-2.
			StartCoroutine(Sp1Trigger(2.5f));

			anim.SetTrigger ("SP1");
			sp1Flg = true;
		}

		if( UnityEngine.Random.Range(0, 1000) < sp && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg"))
		{
			anim.SetBool ("SP2Flg", true);

			GameObject hukidasi = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject) as GameObject;
			GameObject panel = GameObject.Find("Canvas").transform.FindChild ("MainPanel").gameObject;
			hukidasi.transform.SetParent(panel.transform);
			hukidasi.transform.position = transform.position;
			hukidasi.GetComponent<HukidasiScript>().target = transform;
			hukidasi.GetComponent<UnityEngine.UI.Text>().text = "血塗られた魔爪に切り裂かれよ！！";
			hukidasi.transform.localScale =   new Vector3(1f, 1f, 1f);
			Destroy(hukidasi, 3f);

			StartCoroutine(Sp2Trigger(2f));

			anim.SetTrigger ("SP2");
			sp2Flg = true;
		}

		// The summon roll also needs fewer than three EnemyParent-tagged objects in the scene.
		if( UnityEngine.Random.Range(0, 1000) < sp && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg") && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
		{
			anim.SetBool ("SP3Flg", true);

			GameObject hukidasi = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject) as GameObject;
			GameObject panel = GameObject.Find("Canvas").transform.FindChild ("MainPanel").gameObject;
			hukidasi.transform.SetParent(panel.transform);
			hukidasi.transform.position = transform.position;
			hukidasi.GetComponent<HukidasiScript>().target = transform;
			hukidasi.GetComponent<UnityEngine.UI.Text>().text = "お前ら、やっちまえ！！";
			hukidasi.transform.localScale =   new Vector3(1f, 1f, 1f);
			Destroy(hukidasi, 3f);

			StartCoroutine(Sp3Trigger(2f));

			anim.SetTrigger ("SP3");
			sp3Flg = true;
		}

		// Collider 1 is live in L1/R1, collider 2 in L2/R2 with collider 1 off, and every other
		// state disables both; in L1/R1 collider 2 keeps its previous state.
		AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo( 0 );
		if(state.fullPathHash == Animator.StringToHash("Base Layer.AttackL1") || state.fullPathHash == Animator.StringToHash("Base Layer.AttackR1")) {
			atkCollider1.enabled = true; 

		}
		else if(state.fullPathHash == Animator.StringToHash("Base Layer.AttackL2") || state.fullPathHash == Animator.StringToHash("Base Layer.AttackR2")) {
			atkCollider1.enabled = false;
			atkCollider2.enabled = true;
		}else{
			atkCollider1.enabled = false;
			atkCollider2.enabled = false;
		}

		// Decay runs after movement, so this frame's push is used in full; from 1.0 it takes 47
		// frames to fall under 0.05 and snap to zero (0.9375^47 ≈ 0.048).
		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;

		if (Math.Abs (xAngle) < 0.05f) {
			xAngle = 0;
		}
		if (Math.Abs (yAngle) < 0.05f) {
			yAngle = 0;
		}
		if (Math.Abs (zAngle) < 0.05f) {
			zAngle = 0;
		}

	}



	/// <summary>
	/// After the wait, SP1-2 fires only if the boss is still in SP0-4, the special is active and no
	/// success was reported; clearing sp1Flg lets the Idle check reset SP1Flg later.
	/// </summary>
	IEnumerator Sp1Trigger(float waitTime){
		
		yield return new WaitForSeconds(waitTime);
		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("SP0-4")&& sp1Flg && !sp1SuccessFlg) {
			sp1Flg = false;
			anim.SetTrigger ("SP1-2");
		}

	}

	/// <summary>
	/// The SP2 chain waits 2 s here plus 0.5 s in Fire before the projectiles appear, and the
	/// steering gain stays 0.5 the whole time.
	/// </summary>
	IEnumerator Sp2Trigger(float waitTime){
		
		yield return new WaitForSeconds(waitTime);
		StartCoroutine(Fire());
	}

	IEnumerator Sp3Trigger(float waitTime){

		yield return new WaitForSeconds(waitTime);

		// Spawn points lie in a fixed world area, x from -25 to -15 and z from -5 to 5, not
		// relative to the boss.
		float setX1 = UnityEngine.Random.Range (-5f, 5f) - 20f;
		float setX2 = UnityEngine.Random.Range (-5f, 5f) - 20f;
		float setZ1 = UnityEngine.Random.Range (-5f, 5f);
		float setZ2 = UnityEngine.Random.Range (-5f, 5f);

		GameObject stormObj1 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
		stormObj1.transform.position = new Vector3 (setX1, 1f, setZ1);
		Destroy(stormObj1, 2f);

		// Each summoned monster appears at its blast point with recoverDropFlg on.
		GameObject enemyObj1 = Instantiate(Resources.Load("Prefabs/Monster/China") as GameObject) as GameObject;
		enemyObj1.GetComponent<Human>().recoverDropFlg = true;
		enemyObj1.transform.position = new Vector3 (setX1, 1f, setZ1);

		GameObject stormObj2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
		stormObj2.transform.position = new Vector3 (setX2, 1, setZ2);
		Destroy(stormObj2, 2f);

		GameObject enemyObj2 = Instantiate(Resources.Load("Prefabs/Monster/China") as GameObject) as GameObject;
		enemyObj2.GetComponent<Human>().recoverDropFlg = true;
		enemyObj2.transform.position = new Vector3 (setX2, 1, setZ2);

		// Clearing the flag lets the Idle check reset SP3Flg.
		sp3Flg = false;
	}

	IEnumerator Fire(){

		yield return new WaitForSeconds(0.5f);

		// Five BloodyFang projectiles spawn 2 above the boss in a fan at yaw offsets 0, -20, +20,
		// -40 and +40; each is owned by this boss for hit handling and destroyed after 4 s.
		GameObject bloodyFang1 = Instantiate(Resources.Load("Prefabs/Effect/BloodyFang") as GameObject) as GameObject;
		bloodyFang1.transform.position = new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z);
		bloodyFang1.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z );
		bloodyFang1.GetComponent<BloodyFangHit>().parent = this;
		Destroy(bloodyFang1, 4f);

		GameObject bloodyFang2 = Instantiate(Resources.Load("Prefabs/Effect/BloodyFang") as GameObject) as GameObject;
		bloodyFang2.transform.position = new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z);
		bloodyFang2.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - 20, transform.rotation.eulerAngles.z );
		bloodyFang2.GetComponent<BloodyFangHit>().parent = this;
		Destroy(bloodyFang2, 4f);

		GameObject bloodyFang3 = Instantiate(Resources.Load("Prefabs/Effect/BloodyFang") as GameObject) as GameObject;
		bloodyFang3.transform.position = new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z);
		bloodyFang3.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 20, transform.rotation.eulerAngles.z );
		bloodyFang3.GetComponent<BloodyFangHit>().parent = this;
		Destroy(bloodyFang3, 4f);

		GameObject bloodyFang4 = Instantiate(Resources.Load("Prefabs/Effect/BloodyFang") as GameObject) as GameObject;
		bloodyFang4.transform.position = new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z);
		bloodyFang4.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - 40, transform.rotation.eulerAngles.z );
		bloodyFang4.GetComponent<BloodyFangHit>().parent = this;
		Destroy(bloodyFang4, 4f);

		GameObject bloodyFang5 = Instantiate(Resources.Load("Prefabs/Effect/BloodyFang") as GameObject) as GameObject;
		bloodyFang5.transform.position = new Vector3 (transform.position.x, transform.position.y + 2, transform.position.z);
		bloodyFang5.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 40, transform.rotation.eulerAngles.z );
		bloodyFang5.GetComponent<BloodyFangHit>().parent = this;
		Destroy(bloodyFang5, 4f);

		// Ending SP2 clears the flag and fires SP2End so the animator can leave the special.
		sp2Flg = false;
		anim.SetTrigger ("SP2End");

	}


	IEnumerator DelayAttack(){
			
		yield return new WaitForSeconds(4f);

		atkKbn = 0;
		
	}


	/// <summary>
	/// Returns the angle in degrees of the vector from p1 to p2, between -180 and 180; for example
	/// (0,0) to (1,1) gives 45. Update passes the target first, so it gets the direction from the
	/// target to the boss.
	/// </summary>
	public float GetAim(Vector2 p1, Vector2 p2)
	{
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2 (dy, dx);
		float degree = rad * Mathf.Rad2Deg;

		return degree;
	}


}
