/*
 * Drives an enemy that chases the player or a companion, leaps at them, and returns home when it
 * strays too far. Update builds up a steering vector (xAngle, zAngle) toward its goal and uses it
 * to set the facing, run speed and animation. atkKbn holds the attack state, which Update and a
 * chain of coroutines advance in order. OnTriggerStay deals damage while that state marks the
 * leap. When its own bossFlg is set, it also spawns extra zombies now and then.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class ZombieScript : Human
{
	public GameObject target;
	private float xAngle;
	private float yAngle;
	private float zAngle;
	private int colorCount;
	private float startTime;
	private int targetKbn;
	private GameObject playerObj;
	private GameObject cmpObj;
	public GameObject searchObj;

    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;
    private Vector3 moveDirection = Vector3.zero;

	/// <summary>
	/// If time is paused, it returns before base.Start, so none of the setup below runs. maxHp is
	/// scaled by hpRate only after SetParam has loaded the enemy master row whose seq is 4.
	/// </summary>
	protected override void Start()
	{
		if(Time.timeScale == 0f) return;
		speed = 6.0f;
		base.Start ();
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 4).SingleOrDefault());
		atkKbn = 0;
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag ("CompanionParent");
		chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
		chrParam.hp = chrParam.maxHp;
	}

	public GameObject getTarget()
	{
		return target;
	}

	private float timeleft = 1.0f;
	public float hpRate = 1f;
	protected override void Update()
	{
		base.Update();
		// All chasing, returning and spawning is skipped while the Attack1 animation plays or
		// after hp reaches zero. The turning, decay and attack-state steps after this block still
		// run.
		if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("Attack1") && chrParam.hp > 0) {
		// Straying more than 40 units from initPos outside boss mode starts a return trip with
		// full hp. The time is recorded so the 15-second teleport below can be measured.
		if ((initPos - transform.position).magnitude > 40f && !CommonManagerScript.Instance.bossFlg) {
			chrParam.backFlg = true;
			chrParam.hp = chrParam.maxHp;
			startTime = Time.timeSinceLevelLoad;
		}
		if (chrParam.backFlg || !modelObject.activeSelf) {
			if (Time.timeSinceLevelLoad - startTime > 15f) {
				transform.position = initPos;
			}
			// GetAim(target, self) gives the angle of the vector from the goal to this object.
			// Example: self at (10,0) and goal at the origin give 0°, so zAngle grows by 0.1. The
			// facing step then turns it to yaw -90°, which points toward -x, toward the goal.
			float angle = GetAim (new Vector2 (initPos.x, initPos.z), new Vector2 (transform.position.x, transform.position.z));
			xAngle -= Mathf.Sin (angle * Mathf.Deg2Rad) * 0.1f;
			zAngle += Mathf.Cos (angle * Mathf.Deg2Rad) * 0.1f;
			// Arriving within 2 units ends the return and clears the steering, so the chase takes
			// over on the next frame.
			if ((initPos - transform.position).magnitude < 2f) {
				chrParam.backFlg = false;
				xAngle = 0f;
				yAngle = 0f;
				zAngle = 0f;
			}
        } 
        else
        {
            // The target is chosen again only once per second, so targetKbn stays the same between
            // choices.
            timeleft -= Time.deltaTime;
            if (timeleft <= 0.0)
            {
                timeleft = 1.0f;
                int ran = Random.Range(0, 100);
                if (ran < 100)
                {
                    if (cmpObj == null)
                    {
                        targetKbn = 0;
                    }
                    else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                    {
                        targetKbn = 0;
                    }
                    else
                    {
                        float p = Vector3.Distance(cmpObj.transform.position, transform.position);
                        float p2 = Vector3.Distance(playerObj.transform.position, transform.position);
                        // The companion is chosen only if it is at least as close as the player;
                        // ties go to the companion.
                        if (p > p2)
                        {
                            targetKbn = 0;
                        }
                        else
                        {
                            targetKbn = 1;
                        }
                    }
                }
            }
            if (targetKbn == 0)
            {
                float angle = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(angle * Mathf.Deg2Rad) * 0.1f;
            }
            else
            {
                float angle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(angle * Mathf.Deg2Rad) * 0.1f;
            }
        }

		// About 2 frames in 1000 roll a spawn, and only while fewer than 3 EnemyParent objects
		// exist. The roll spawns three zombies at x in [-30,-10] and z in [-10,10]. Each has a
		// blast effect that lasts 2 seconds.
		if (bossFlg && Random.Range(0,1000) < 2 && GameObject.FindGameObjectsWithTag ("EnemyParent").Count() < 3) {
			float bbbx = Random.Range(-10f, 10f) - 20f;
			float cccx = Random.Range(-10f, 10f) - 20f;
			float dddx = Random.Range(-10f, 10f) - 20f;
			float bbbz = Random.Range(-10f, 10f);
			float cccz = Random.Range(-10f, 10f);
			float dddz = Random.Range(-10f, 10f);
			GameObject a = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
			a.transform.position = new Vector3(bbbx, 1, bbbz);
			Destroy(a.gameObject, 2);
			GameObject enemy = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/Zombie") as GameObject);
			enemy.GetComponent<Human>().recoverDropFlg = true;
			enemy.transform.position = new Vector3(bbbx, 1, bbbz);
			GameObject b = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
			b.transform.position = new Vector3(cccx, 1, cccz);
			Destroy(b.gameObject, 2);
			GameObject enemy2 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/Zombie") as GameObject);
			enemy2.GetComponent<Human>().recoverDropFlg = true;
			enemy2.transform.position = new Vector3(cccx, 1, cccz);
			GameObject c = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
			c.transform.position = new Vector3(dddx, 1, dddz);
			Destroy(c.gameObject, 2);
			GameObject enemy3 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/Zombie") as GameObject);
			enemy3.GetComponent<Human>().recoverDropFlg = true;
			enemy3.transform.position = new Vector3(dddx, 1, dddz);
		}
		}

		// A stopped animator clears the steering, so the object neither turns nor runs while
		// paused.
		if (anim.speed == 0f) {
			xAngle = 0f;
			yAngle = 0f;
			zAngle = 0f;
		}
		if(-zAngle != 0f || xAngle != 0f){
			float angle = GetAim(new Vector2(0f, 0f), new Vector2(xAngle, -zAngle));
			transform.eulerAngles = new Vector3(0, angle, 0);
		}

		Rigidbody rb = GetComponent<Rigidbody>();
        
		moveDirection = new Vector3(0, 0, (Mathf.Abs(xAngle) + Mathf.Abs(zAngle)) / 2f * 0.5f);
		moveDirection = transform.TransformDirection(moveDirection);
        moveDirection *= speed;

		if(!(zAngle == 0f && xAngle == 0f) && atkKbn == 0 && moveFlg){
			anim.SetBool("Run", true);
			// Speed is the sum of the steering magnitudes times 2. If 0.1 is added each frame and
			// then decayed by 0.9375, a steady state is reached at 1.5 along one axis, giving a
			// speed of 3.
			rb.velocity = transform.TransformDirection(Vector3.forward) * (Mathf.Abs(xAngle) + Mathf.Abs(zAngle)) * 2f;
		} else {
			anim.SetBool("Run", false);
		}
		// The attack states advance as 1→2→3→4→5→0. State 1 hides searchObj and waits 0.25
		// seconds. State 3 launches a leap scaled by localScale.x, which _Attack2 to _Attack4 then
		// time out.
		if(anim.speed != 0.1f){
			if(atkKbn == 1){
				searchObj.SetActive(false);
				atkKbn = 2;
				StartCoroutine(_Attack1(0.25f));
			}
			if(atkKbn == 3) {
				rb.velocity = transform.forward * 14f * transform.localScale.x + new Vector3(0,13 + transform.localScale.x,0);
				atkKbn = 4;
				StartCoroutine(_Attack2(0.75f));
			}
		}
		// The steering decays each frame and snaps to zero below 0.05. One 0.1 push lasts about 11
		// frames.
		xAngle = xAngle * 0.9375f;
		yAngle = yAngle * 0.9375f;
		zAngle = zAngle * 0.9375f;
		if (Mathf.Abs (xAngle) < 0.05f) 
			xAngle = 0f;
		if (Mathf.Abs (yAngle) < 0.05f) 
			yAngle = 0f;
		if (Mathf.Abs (zAngle) < 0.05f) 
			zAngle = 0f;
	}
	/// <summary>
	/// Returns atan2(p2 - p1) in degrees, in the range -180 to 180, with y taken as the world z.
	/// </summary>
	public float GetAim(Vector2 p1, Vector2 p2)
	{
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}

	public IEnumerator _Attack1(float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = 3;
	}

	public IEnumerator _Attack2(float time)
	{
		yield return new WaitForSeconds(time);
		// Clearing the hit list here lets a target that is still touching be hit once more in the
		// last 0.25 seconds of state 4.
		hitList.Clear ();
		StartCoroutine (_Attack3 (0.25f));
	}

	public IEnumerator _Attack3(float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = 5;
		StartCoroutine (_Attack4 (3f));
	}

	public IEnumerator _Attack4(float time)
	{
		yield return new WaitForSeconds(time);
		// Going back to state 0 allows running again and shows searchObj once more.
		atkKbn = 0;
		hitList.Clear ();
		searchObj.SetActive (true);
	}

	List<int> hitList = new List<int>();
	protected virtual void OnTriggerStay(Collider c){
		if(c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent"){
			// Damage applies only during states 3 and 4, and at most once per object instance ID
			// until hitList is cleared.
			if( !hitList.Contains(c.gameObject.GetInstanceID()) && atkKbn >= 3 && atkKbn <= 4){
				Vector3 hitPosition = c.ClosestPointOnBounds(transform.position);
				hitList.Add(c.gameObject.GetInstanceID());
				float dx = c.gameObject.transform.position.x - base.gameObject.transform.position.x;
				float dy = c.gameObject.transform.position.z - base.gameObject.transform.position.z;
				float rad = Mathf.Atan2(dy, dx);
				Quaternion quaternion = new Quaternion();
				// Yaw = 90 - atan2 degrees turns forward along the horizontal line from this
				// object to the victim. Example: a victim at +x gives yaw 90, so the knockback
				// points along +x.
				quaternion.eulerAngles = new Vector3(0f, -rad * Mathf.Rad2Deg + 90f, 0f);
				int hitDamage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(chrParam, 1f);
				c.gameObject.GetComponent<Character>().Damage(hitDamage, quaternion * Vector3.forward * 5f, hitPosition, 0, null);
			}
		}
	}
}
