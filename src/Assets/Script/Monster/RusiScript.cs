/*
 * Drives a boss enemy that steers toward the player or a companion, attacks with three child hit
 * colliders, and randomly launches three special attacks. Start loads its parameters and builds
 * the colliders; Update re-picks a target once per second, accumulates a decaying steering vector
 * that sets facing and velocity, and rolls for specials. Each special sets an animator bool and a
 * private flag, then chains timed coroutines that fire animator triggers, spawn effects or
 * minions, and clear the flag. The animator bool is cleared only in Idle once the coroutine has
 * cleared its flag.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class RusiScript : Human {
	public GameObject target;
	/// <summary>
	/// Steering accumulators: each frame adds a unit vector to xAngle and zAngle, then all three
	/// decay by 0.9375. With a steady target the sum settles near 15, since s = (s + 1) * 0.9375
	/// gives s = 15.
	/// </summary>
	private float xAngle = 0;
	private float yAngle = 0;
	private float zAngle = 0;
	private float xAngleSp1 = 0;	
	private float zAngleSp1 = 0;
	/// <summary>
	/// Per-special flags: true from launch until that special's coroutine has finished its key
	/// step; while true, the matching animator bool is kept on.
	/// </summary>
	private int colorCount;
	private float startTime;
	private bool sp1Flg = false;
	[System.NonSerialized]
	public bool sp1SuccessFlg = false;
	private bool sp2Flg = false;
	private bool sp3Flg = false;
	[System.NonSerialized]
	public GameObject sp1TargetObject;
	private GameObject playerObj;
	private GameObject cmpObj;
	/// <summary>
	/// 0 steers toward playerObj, 1 toward cmpObj. The value is kept between the once-per-second
	/// re-evaluations.
	/// </summary>
	private int targetKbn;
    private Collider atkCollider1;
    private Collider atkCollider2;
    private Collider atkCollider3;
	public float jumpSpeed = 8f;
	public float gravity = 20f;
	private Vector3 moveDirection = Vector3.zero;
	public float hpRate = 1f;
	/// <summary>
	/// Countdown in seconds to the next target re-evaluation.
	/// </summary>
	private float timeleft = 1f;
	// Use this for initialization
	protected override void Start () {
		speed = 6;
		base.Start ();
		// Boss stats come from the master entry whose seq is 39. SingleOrDefault yields null when
		// there is no such entry and throws when there is more than one.
		chrParam.SetBossParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 39).SingleOrDefault());
		atkKbn = 0;
		// Both lookups run once, so objects tagged later are never picked up. cmpObj may be null,
		// and Update checks for that.
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        // Each of the three attack colliders is built the same way: it is made a child so it
        // follows the boss, pointed at PlayerParent, and disabled until Update sees the matching
        // Attack state.
        GameObject atkColider1Obj = GameObject.Instantiate( Resources.Load("Prefabs/Collider/RusiAtkCollider1") as GameObject );
        atkColider1Obj.transform.position = transform.position;
        atkColider1Obj.transform.rotation = transform.rotation;
        atkColider1Obj.transform.SetParent(transform);
        atkColider1Obj.GetComponent<Hit>().parentObject = this;
        atkColider1Obj.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider1 = atkColider1Obj.GetComponent<Collider>();
        atkCollider1.enabled = false;

        GameObject atkColider2Obj = GameObject.Instantiate( Resources.Load("Prefabs/Collider/RusiAtkCollider2") as GameObject );
        atkColider2Obj.transform.position = transform.position;
        atkColider2Obj.transform.rotation = transform.rotation;
        atkColider2Obj.transform.SetParent(transform);
        atkColider2Obj.GetComponent<Hit>().parentObject = this;
        atkColider2Obj.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider2 = atkColider2Obj.GetComponent<Collider>();
        atkCollider2.enabled = false;

        GameObject atkColider3Obj = GameObject.Instantiate( Resources.Load("Prefabs/Collider/RusiAtkCollider3") as GameObject );
        atkColider3Obj.transform.position = transform.position;
        atkColider3Obj.transform.rotation = transform.rotation;
        atkColider3Obj.transform.SetParent(transform);
        atkColider3Obj.GetComponent<Hit>().parentObject = this;
        atkColider3Obj.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider3 = atkColider3Obj.GetComponent<Collider>();
        atkCollider3.enabled = false;

    }

	/// <summary>
	/// Returns the public target field, which nothing in this class assigns.
	/// </summary>
	public GameObject getTarget(){
		return target;
	}

	// Update is called once per frame
	protected override void Update () {
		//スロー時は処理しない
		if( Time.timeScale == 0){
			// Returning before base.Update leaves every timer and coroutine roll untouched while
			// time is stopped.
			return;
		}
		
		base.Update();
		// Steering is frozen during Attack1 and after death, so the accumulators only decay.
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0){
			timeleft -= Time.deltaTime;
			if (timeleft <= 0.0)
			{
				// Re-picks a target at most once per second. The companion wins only if it exists,
				// has hp above 0 and is no farther than the player; at equal distance it is chosen
				// because the comparison is strict.
				timeleft = 1.0f;
				if (Random.Range(0,100) < 100)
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
			if (targetKbn == 0)
			{
				// GetAim(target, self) gives the direction from the target to the boss.
				// Subtracting its sine from xAngle and adding its cosine to zAngle adds one unit
				// of pull per frame.
				float tempAngle = GetAim(new Vector2(playerObj.transform.position.x,playerObj.transform.position.z), new Vector2(transform.position.x,transform.position.z));
				xAngle -= Mathf.Sin(tempAngle * Mathf.PI / 180);
				zAngle += Mathf.Cos(tempAngle * Mathf.PI / 180);
			}
			else
			{
				float tempAngle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
				xAngle -= Mathf.Sin(tempAngle * Mathf.PI / 180);
				zAngle += Mathf.Cos(tempAngle * Mathf.PI / 180);
			}
		}
		// A paused animator wipes the steering, so the boss neither turns nor walks.
		if(anim.speed == 0){
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}

		if(-zAngle != 0 || xAngle != 0){
			// The heading is atan2(-zAngle, xAngle) in degrees, used directly as the y rotation.
			// The guard skips the zero vector so the last facing is kept once steering dies out.
			var a = GetAim( new Vector2(0,0), new Vector2(xAngle, -zAngle) );
		 	transform.eulerAngles = new Vector3(0, a ,0);
		}

		Rigidbody rb = GetComponent<Rigidbody>();
		moveDirection = new Vector3(0, 0, (System.Math.Abs(xAngle) + System.Math.Abs(zAngle)) /2*0.5f);
		moveDirection = transform.TransformDirection(moveDirection);
		moveDirection *= speed;

		// Movement ignores the accumulator magnitude: the boss walks at a fixed 10 units/s along
		// its facing, or stands still while any special's animator bool is set.
		if((zAngle != 0 || xAngle != 0) && moveFlg){
			anim.SetBool("Walk" , true);
			if(anim.GetBool("SP1Flg") || anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg")){
				rb.velocity = Vector3.zero;
			} else {
				rb.velocity = transform.forward * 10;
			}
		} else {
			anim.SetBool("Walk", false);
		}

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
        {
            // While Attack1 is current, this runs every frame. atkKbn goes to 2 and a DelayAttack
            // coroutine is queued to set it back to 0 four seconds later.
            atkKbn = 2;
            StartCoroutine("DelayAttack");
        }

		// Animator bools are released only from Idle and only once the coroutine has cleared the
		// private flag. This keeps a special from being re-rolled while its sequence is still
		// running.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle")){
			if(anim.GetBool("SP1Flg") && !sp1Flg) {
				anim.SetBool("SP1Flg" , false);
			}
			if(anim.GetBool("SP2Flg") && !sp2Flg) {
				anim.SetBool("SP2Flg" , false);
			}
			if(anim.GetBool("SP3Flg") && !sp3Flg) {
				anim.SetBool("SP3Flg" , false);
			}
		}

		// Each of the three rolls succeeds when Random.Range(0,1000) is below sp_num: 1 in 1000
		// per frame, or 2 in 1000 once hp/maxHp drops below 0.5 (for example 40/100). The casts to
		// float avoid integer division, which would give 0.
		int sp_num = 1;

		if((float)chrParam.hp / (float)chrParam.maxHp < 0.5f )
		{
			sp_num = 2;
		}	

		// The rolls run in order SP1, SP2, SP3 and each checks all three bools. Once one fires,
		// the later rolls in the same frame fail.
		if(Random.Range(0,1000) < sp_num && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg")  && !anim.GetBool("SP3Flg") ){
			anim.SetBool("SP1Flg",true);
			StartCoroutine( Sp1Trigger(1.15f) );
			StartCoroutine( Sp1Trigger2(2.0f) );
			anim.SetTrigger("SP1");
			sp1Flg = true;
		}
		if(Random.Range(0,1000) < sp_num && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg")  && !anim.GetBool("SP3Flg")) {
			// SP2 timeline from launch: triggers SP2-1 to SP2-5 at 3.0 to 5.4 s in 0.6 s steps,
			// tremor bursts at 3.5, 4.1, 4.7, 5.3 and 5.9 s, and sp2Flg cleared at 5.0 s.
			anim.SetBool("SP2Flg" , true);

			GameObject hukidasiObj = GameObject.Instantiate( Resources.Load("Prefabs/UI/Hukidasi") as GameObject );
			GameObject canvasObj = GameObject.Find("Canvas").transform.Find("MainPanel").gameObject;
			hukidasiObj.transform.SetParent(canvasObj.transform);
			hukidasiObj.transform.position = transform.position;
            hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
			hukidasiObj.GetComponent<UnityEngine.UI.Text>().text = "叩き潰してやる！";
			hukidasiObj.transform.localScale = new Vector3(1, 1, 1);
			Destroy( hukidasiObj, 3f );

			anim.SetTrigger("SP2");
			StartCoroutine( Sp21Trigger(3.0f) );
			StartCoroutine( Sp22Trigger(3.6f) );
			StartCoroutine( Sp23Trigger(4.2f) );
			StartCoroutine( Sp24Trigger(4.8f) );
			StartCoroutine( Sp25Trigger(5.4f) );
			for(int i=0; i<5; i++){
				StartCoroutine( Sp2Trigger2(3.5f + i*0.6f) );
			}
			StartCoroutine( Sp2Trigger3(5.0f) );
			sp2Flg = true;
		}
		// SP3 also needs fewer than three objects tagged EnemyParent, which caps how many extra
		// enemies its summons can add.
		if(Random.Range(0,1000) < sp_num && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg")  && !anim.GetBool("SP3Flg") && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3 ){
			anim.SetBool("SP3Flg",true);

			GameObject hukidasiObj = GameObject.Instantiate( Resources.Load("Prefabs/UI/Hukidasi") as GameObject );
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			hukidasiObj.transform.SetParent(canvasObj.transform);
			hukidasiObj.transform.position = transform.position;
			hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
			hukidasiObj.GetComponent<UnityEngine.UI.Text>().text = "闇の絶技を見せてやる！";
			hukidasiObj.transform.localScale = new Vector3(1, 1, 1);
			Destroy( hukidasiObj, 2f );

			StartCoroutine( Sp3Trigger(2.0f) );
			anim.SetTrigger("SP3");
			sp3Flg = true;
		}

		// Hit colliders follow the animator state: Attack1 enables only collider 1, Attack2
		// switches from 1 to 2, and Attack3 from 2 to 3. Collider 3 is not disabled on the way
		// into Attack1 or Attack2, and any other state turns all three off.
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		if(info.fullPathHash == Animator.StringToHash("Base Layer.Attack1")){
			atkCollider1.enabled = true;
		} else if(info.fullPathHash == Animator.StringToHash("Base Layer.Attack2")) {
			atkCollider1.enabled = false;
			atkCollider2.enabled = true;
		} else if(info.fullPathHash == Animator.StringToHash("Base Layer.Attack3")) {
			atkCollider2.enabled = false;
			atkCollider3.enabled = true;
		} else {
			atkCollider1.enabled = false;
			atkCollider2.enabled = false;
			atkCollider3.enabled = false;
		}	
	
	// The decay runs after movement has been applied, so this frame's pull takes effect first.
	// From 15, a value takes about 88 frames to fall below 0.05 and snap to 0.
	xAngle *= 0.9375f;

	yAngle *= 0.9375f;

	zAngle *= 0.9375f;

	if(System.Math.Abs(xAngle)  < 0.05f) 
		xAngle = 0;

	if(System.Math.Abs(yAngle)  < 0.05f) 
		yAngle = 0;
		
	if(System.Math.Abs(zAngle)  < 0.05f) 
		zAngle = 0;

	}

	/// <summary>
	/// SP1 step at 1.15 s: fires SP1-2 and drops a GroundImpact hit effect 7.5 units ahead and 2
	/// up. The effect is destroyed after 3 s, and clearing sp1Flg lets Idle release SP1Flg.
	/// </summary>
	private IEnumerator Sp1Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP1-2");
		GameObject obj = GameObject.Instantiate( Resources.Load("Prefabs/Effect/GroundImpact") as GameObject );
		obj.transform.position = new Vector3( transform.position.x, transform.position.y+2.0f, transform.position.z) + transform.forward*7.5f;
		obj.transform.rotation = transform.rotation;
		obj.GetComponent<GroundImpactHitScript>().parentObject = this.gameObject;
		obj.GetComponent<GroundImpactHitScript>().targetTag = "PlayerParent";
		Destroy(obj,3);
		sp1Flg = false;
	}

	/// <summary>
	/// A second SP1 step at 2.0 s only shows a Hukidasi text bubble over the boss, removed after 2
	/// s.
	/// </summary>
	private IEnumerator Sp1Trigger2(float waitTime) {
		yield return new WaitForSeconds(waitTime);

		GameObject hukidasiObj = GameObject.Instantiate( Resources.Load("Prefabs/UI/Hukidasi") as GameObject );
		GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
		hukidasiObj.transform.SetParent(canvasObj.transform);
		hukidasiObj.transform.position = transform.position;
		hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
		hukidasiObj.GetComponent<UnityEngine.UI.Text>().text = "力とはこのように使うのだ！";
		hukidasiObj.transform.localScale = new Vector3(1, 1, 1);
		Destroy( hukidasiObj, 2f );
	}

	private IEnumerator Sp21Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP2-1");
	}
	private IEnumerator Sp22Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP2-2");
	}
	private IEnumerator Sp23Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP2-3");
	}
	private IEnumerator Sp24Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP2-4");
	}
	private IEnumerator Sp25Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP2-5");
	}

	/// <summary>
	/// Each burst spawns three Tremor hits 2 units ahead and 1 up, facing straight ahead, +30 and
	/// -30 degrees of yaw. All three are destroyed after 3 s.
	/// </summary>
	private IEnumerator Sp2Trigger2(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		GameObject obj = GameObject.Instantiate( Resources.Load("Prefabs/Effect/Tremor") as GameObject );
		obj.transform.position = new Vector3( transform.position.x, transform.position.y+1.0f, transform.position.z) + transform.forward*2.0f;
		obj.transform.rotation = transform.rotation;
		obj.GetComponent<TremorHitScript>().parentObject = this.gameObject;
		obj.GetComponent<TremorHitScript>().targetTag = "PlayerParent";
		Destroy(obj,3);
		GameObject obj2 = GameObject.Instantiate( Resources.Load("Prefabs/Effect/Tremor") as GameObject );
		obj2.transform.position = new Vector3( transform.position.x, transform.position.y+1.0f, transform.position.z) + transform.forward*2.0f;
		obj2.transform.rotation = Quaternion.Euler( transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y+30, transform.rotation.eulerAngles.z);
		obj2.GetComponent<TremorHitScript>().parentObject = this.gameObject;
		obj2.GetComponent<TremorHitScript>().targetTag = "PlayerParent";
		Destroy(obj2,3);
		GameObject obj3 = GameObject.Instantiate( Resources.Load("Prefabs/Effect/Tremor") as GameObject );
		obj3.transform.position = new Vector3( transform.position.x, transform.position.y+1.0f, transform.position.z) + transform.forward*2.0f;
		obj3.transform.rotation = Quaternion.Euler( transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y-30, transform.rotation.eulerAngles.z);
		obj3.GetComponent<TremorHitScript>().parentObject = this.gameObject;
		obj3.GetComponent<TremorHitScript>().targetTag = "PlayerParent";
		Destroy(obj3,3);
	}

	/// <summary>
	/// Clears sp2Flg at 5.0 s, before the last trigger at 5.4 s and the last burst at 5.9 s, so
	/// Idle can release SP2Flg once the animator returns there.
	/// </summary>
	private IEnumerator Sp2Trigger3(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		sp2Flg = false;
	}

	/// <summary>
	/// SP3 step at 2.0 s: a blast at the old spot, a move to a fixed position, and a blast there.
	/// Two rusiShadow monsters are then spawned, each at a random point with x in [-25, -15] and z
	/// in [-5, 5], each with its own blast. The shadows are not destroyed here.
	/// </summary>
	private IEnumerator Sp3Trigger(float waitTime) {
		yield return new WaitForSeconds(waitTime);

		float rx1 = Random.Range(-5f, 5f)-20f;
		float rx2 = Random.Range(-5f, 5f)-20f;

		float ry1 = Random.Range(-5f, 5f);
		float ry2 = Random.Range(-5f, 5f);

		GameObject obj5 = GameObject.Instantiate( Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject );
		obj5.transform.position = new Vector3( transform.position.x, 1.0f, transform.position.z);
		Destroy(obj5,2.0f);

		transform.position = new Vector3( -26.4f, 0, 0);

		GameObject obj6 = GameObject.Instantiate( Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject );
		obj6.transform.position = new Vector3( transform.position.x, 1.0f, transform.position.z);
		Destroy(obj6,2.0f);		

		GameObject obj = GameObject.Instantiate( Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject );
		obj.transform.position = new Vector3( rx1, 1.0f, ry1);
		Destroy(obj,2.0f);		

		GameObject obj2 = GameObject.Instantiate( Resources.Load("Prefabs/Monster/rusiShadow") as GameObject );
		obj2.GetComponent<Human>().recoverDropFlg = true;
		obj2.transform.position = new Vector3( rx1, 1.0f, ry1);
		
		GameObject obj3 = GameObject.Instantiate( Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject );
		obj3.transform.position = new Vector3( rx2, 1.0f, ry2);
		Destroy(obj3,2.0f);
		
		GameObject obj4 = GameObject.Instantiate( Resources.Load("Prefabs/Monster/rusiShadow") as GameObject );
		obj4.GetComponent<Human>().recoverDropFlg = true;
		obj4.transform.position = new Vector3( rx2, 1.0f, ry2);
		
		anim.SetTrigger("SP3-2");
		sp3Flg = false;
	}	

	/// <summary>
	/// Returns the angle of the vector from p1 to p2 in degrees, in the range (-180, 180]. For
	/// example, p1 (0,0) and p2 (0,1) give 90.
	/// </summary>
	public float GetAim( Vector2 p1,  Vector2 p2 ){
		var dx = p2.x - p1.x;
		var dy = p2.y - p1.y;
		var rad = Mathf.Atan2( dy, dx );
		return rad * Mathf.Rad2Deg; 
	}

    /// <summary>
    /// Returns atkKbn to 0 four seconds after Attack1 set it to 2.
    /// </summary>
    private IEnumerator DelayAttack()
    {
        yield return new WaitForSeconds(4.0f);
        atkKbn = 0; 
    }
}
