/*
 * Drives an enemy that keeps turning toward the nearer living opponent, walks at a fixed speed and
 * switches its attack hitboxes to follow its animator states. Start loads its stats from
 * master-data row 16, scales HP by hpRate and builds three disabled attack colliders as children.
 * Each Update reselects the target once a second and pushes a steering vector (xAngle, zAngle)
 * toward it. It then turns and moves from that vector, reacts to the current animator state and
 * decays the vector. The coroutines run timed special-move steps, such as effects, a speech bubble
 * and summons, and clear the sp flags that the Idle check reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class RusiShadowScript : Human
{
	public GameObject	target;

	/// <summary>
	/// xAngle and zAngle form a steering vector on the ground plane. Each frame adds a push of
	/// length 1 toward the target and then multiplies by 0.9375, so a steady push settles near
	/// length 15 ((v + 1) * 0.9375 = v gives v = 15).
	/// </summary>
	private float		xAngle     = 0, yAngle     = 0, zAngle = 0;
	private float		xAngleSp1  = 0, zAngleSp1  = 0;

	private int			colorCount = 0;
	private float		startTime  = 0;

	private bool		sp1Flg     = false;
	/// <summary>
	/// Set from outside this class. When it is true as SP1-2 passes 40% of its clip, Update
	/// releases and damages sp1TargetObject once and then clears it.
	/// </summary>
	[NonSerialized]
	public bool			sp1SuccessFlg = false;
	private bool		sp2Flg     = false;
	private bool		sp3Flg     = false;
	/// <summary>
	/// Must be assigned before SP1-2 plays, because Update dereferences it on every frame of that
	/// state.
	/// </summary>
	[NonSerialized]
	public GameObject	sp1TargetObject = null;

	/// <summary>
	/// Created in Start and enabled only while the matching Attack1, Attack2 or Attack3 state
	/// plays.
	/// </summary>
	private Collider	atkCollider1;
	private Collider	atkCollider2;
	private Collider	atkCollider3;

	private GameObject playerObj;
	private GameObject cmpObj;
	/// <summary>
	/// 0 aims at the player and 1 at the companion. It is re-evaluated once per second in Update.
	/// </summary>
	private int        targetKbn = 0;

	public float		jumpSpeed     = 8.0f;
	public float		gravity       = 20.0f;
	private Vector3		moveDirection = Vector3.zero;
	/// <summary>
	/// Multiplies the master-data max HP once in Start. For example, 800 * 1.5 gives 1200, and the
	/// int cast drops any fraction.
	/// </summary>
	public float		hpRate        = 1.0f;
	/// <summary>
	/// Countdown in seconds to the next target reselection. It is reset to 1 each time it runs out.
	/// </summary>
	private float		timeleft      = 1.0f;

	// 初期化
	protected override void Start ()
	{
		speed = 6.0f;
		base.Start ();

		// Stats come from the enemy master row whose seq is 16. SingleOrDefault throws if several
		// rows share that seq.
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 16).SingleOrDefault());
		atkKbn = 0;

		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj    = GameObject.FindGameObjectWithTag("CompanionParent");

		chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
		chrParam.hp    = chrParam.maxHp;

		// Each collider prefab is placed on this transform and parented so it follows the enemy.
		// It is told its owner and that it hits PlayerParent objects, and it stays disabled until
		// an attack state enables it.
		GameObject colliderObject = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/RusiAtkCollider1") as GameObject);
		colliderObject.transform.position = transform.position;
		colliderObject.transform.rotation = transform.rotation;
		colliderObject.transform.SetParent(transform);
		colliderObject.GetComponent<Hit>().parentObject = this;
		colliderObject.GetComponent<Hit>().targetTag = "PlayerParent";
		atkCollider1 = colliderObject.GetComponent<Collider>();
		atkCollider1.enabled = false;

		colliderObject = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/RusiAtkCollider2") as GameObject);
		colliderObject.transform.position = transform.position;
		colliderObject.transform.rotation = transform.rotation;
		colliderObject.transform.SetParent(transform);
		colliderObject.GetComponent<Hit>().parentObject = this;
		colliderObject.GetComponent<Hit>().targetTag = "PlayerParent";
		atkCollider2 = colliderObject.GetComponent<Collider>();
		atkCollider2.enabled = false;

		colliderObject = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/RusiAtkCollider3") as GameObject);
		colliderObject.transform.position = transform.position;
		colliderObject.transform.rotation = transform.rotation;
		colliderObject.transform.SetParent(transform);
		colliderObject.GetComponent<Hit>().parentObject = this;
		colliderObject.GetComponent<Hit>().targetTag = "PlayerParent";
		atkCollider3 = colliderObject.GetComponent<Collider>();
		atkCollider3.enabled = false;
	}

	public GameObject getTarget() {
		return target;
	}

	// 更新
	protected override void Update ()
	{
		// While the game is paused, steering, movement and state handling are all skipped, so
		// nothing changes while timeScale is 0.
		if (Time.timeScale == 0) return;
		base.Update();

		// Target steering runs only while the enemy is alive and outside Attack1, so it keeps its
		// facing during that attack.
		if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0) {
			timeleft -= Time.deltaTime;
			if (timeleft <= 0.0f) {
				timeleft = 1.0f;
				if (UnityEngine.Random.Range(0, 100) < 100) {
					// The companion is chosen only when it exists, has HP left and is no farther
					// away than the player. Equal distances go to the companion.
					if (cmpObj == null) {
						targetKbn = 0;
					} else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0) {
						targetKbn = 0;
					} else {
						if (Vector3.Distance(cmpObj.transform.position, transform.position) > Vector3.Distance(playerObj.transform.position, transform.position)) {
							targetKbn = 0;
						} else {
							targetKbn = 1;
						}
					}
				}
			}

			if (targetKbn == 0) {
				// GetAim(target, self) gives the angle of the target-to-self vector. Subtracting
				// its sine from x and adding its cosine to z pushes toward the target. Example:
				// with the target straight along +z from self, the angle is -90, xAngle grows by
				// 1, and the yaw computed below is 0, facing +z.
				float addAngle = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

				xAngle -= Mathf.Sin(addAngle * Mathf.Deg2Rad);
				zAngle += Mathf.Cos(addAngle * Mathf.Deg2Rad);
			} else {
				float addAngle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

				xAngle -= Mathf.Sin(addAngle * Mathf.Deg2Rad);
				zAngle += Mathf.Cos(addAngle * Mathf.Deg2Rad);
			}
		}

		// A frozen animator (speed 0) wipes the steering vector, so the enemy neither turns nor
		// walks.
		if(anim.speed == 0) {
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}
		// Yaw is atan2(-zAngle, xAngle). For example, zAngle -1 and xAngle 0 give 90, facing +x. A
		// zero vector keeps the current facing.
		if(-zAngle != 0 || xAngle != 0) {
			float aim = GetAim(new Vector2(0,0), new Vector2(xAngle, -zAngle));
			transform.eulerAngles = new Vector3(0, aim, 0);
		}

		//旋回
		Rigidbody controller = GetComponent<Rigidbody>();
		moveDirection = new Vector3(0,0,(Math.Abs(xAngle) + Math.Abs(zAngle)) / 2 * 0.5f);
		moveDirection = transform.TransformDirection(moveDirection);
		moveDirection *= speed;

		//歩行
		if ((zAngle != 0 || xAngle != 0) && moveFlg) {
			// Moves forward at 10 units per second, but stands still while any SP animator bool is
			// set. When the vector is zero, the velocity is left as it was.
			anim.SetBool("Walk", true);
			if (anim.GetBool("SP1Flg") || anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg")) {
				controller.velocity = Vector3.zero;
			} else {
				controller.velocity = transform.forward * 10;
			}
		} else {
			anim.SetBool("Walk", false);
		}

		// 攻撃
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1")) {
			// While Attack1 plays, atkKbn is held at 2, and DelayAttack sets it back to 0 four
			// seconds after it starts.
			atkKbn = 2;
			StartCoroutine(DelayAttack());
		}

		// SP1-2 has two phases by clip progress. Before 40%, the grabbed target cannot move and
		// both cameras centre on this enemy with a shake. From 40% on, a pending success releases
		// the target once.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-2")) {
			if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.4f) {
				if (sp1SuccessFlg) {
					sp1SuccessFlg = false;
					sp1Flg = false;
					sp1TargetObject.transform.SetParent(null);
					sp1TargetObject.GetComponent<Character>().GetAnim().SetTrigger("Down");
					// The target is flung against this enemy's facing: with forward (0, 0, 1) the
					// velocity is (0, -5, -50). The cameras then follow the target, and damage is
					// computed by SetDamage with argument 3.
					sp1TargetObject.GetComponent<Rigidbody>().velocity = -((new Vector3(transform.forward.x, transform.forward.y + 0.1f, transform.forward.z)) * 50);
					cameraObj.transform.FindChild("MainCamera").GetComponent<MainCamera>().objTarget = sp1TargetObject;
					cameraObj.transform.FindChild("ChrCamera").GetComponent<MainCamera>().objTarget = sp1TargetObject;

					int damage = sp1TargetObject.GetComponent<Character>().chrParam.SetDamage(chrParam, 3);
					sp1TargetObject.GetComponent<Character>().Damage(damage, Vector3.zero, sp1TargetObject.transform.position, 0, null);
				} else if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.7f) {
					sp1TargetObject.GetComponent<Character>().moveFlg = true;
				}
			} else {
				sp1TargetObject.GetComponent<Character>().moveFlg = false;
				cameraObj.transform.FindChild("MainCamera").GetComponent<MainCamera>().objTarget = this.gameObject;
				cameraObj.transform.FindChild("ChrCamera").GetComponent<MainCamera>().objTarget = this.gameObject;
				iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
			}
		}

		// Back in Idle, any SP animator bool whose own sp flag is already false is cleared, so the
		// animator matches the script's flags.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
			if (anim.GetBool("SP1Flg") && !sp1Flg) {
				anim.SetBool("SP1Flg", false);
			}
			if (anim.GetBool("SP2Flg") && !sp2Flg) {
				anim.SetBool("SP2Flg", false);
			}
			if (anim.GetBool("SP3Flg") && !sp3Flg) {
				anim.SetBool("SP3Flg", false);
			}
		}

		AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
		// Hitboxes track the full state path. Attack2 and Attack3 each switch off the previous
		// collider as they enable their own, and any other state disables all three.
		if (stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.Attack1")) {
			atkCollider1.enabled = true;
		} else if (stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.Attack2")) {
			atkCollider1.enabled = false;
			atkCollider2.enabled = true;
		} else if (stateInfo.fullPathHash == Animator.StringToHash ("Base Layer.Attack3")) {
			atkCollider2.enabled = false;
			atkCollider3.enabled = true;
		} else {
			atkCollider1.enabled = false;
			atkCollider2.enabled = false;
			atkCollider3.enabled = false;
		}

		// The decay is applied per frame. A single push of 1 falls below the 0.05 snap after 47
		// frames (0.9375^47 ≈ 0.048).
		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;

		if (Math.Abs(xAngle) < 0.05f) xAngle = 0;
		if (Math.Abs(yAngle) < 0.05f) yAngle = 0;
		if (Math.Abs(zAngle) < 0.05f) zAngle = 0;
	}

	/// <summary>
	/// After waitTime, this starts SP1-2 and places a GroundImpact 2 units up and 7.5 ahead, owned
	/// by this enemy and hitting PlayerParent, and removes it after 3 seconds. It then clears
	/// sp1Flg so the Idle check can reset the animator bool.
	/// </summary>
	private IEnumerator Sp1Trigger (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP1-2");
		GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/GroundImpact") as GameObject);
		g.transform.position = new Vector3(transform.position.x, transform.position.y + 2.0f, transform.position.z) + transform.forward * 7.5f;
		g.transform.rotation = transform.rotation;
		g.GetComponent<GroundImpactHitScript>().parentObject = this.gameObject;
		g.GetComponent<GroundImpactHitScript>().targetTag = "PlayerParent";
		Destroy(g, 3);
		sp1Flg = false;
	}

	private IEnumerator Sp1Trigger2 (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// The bubble goes under Canvas/MainPanel at this enemy's position, follows this transform
		// and is removed after 2 seconds. Its scale is reset to 1 after reparenting because
		// SetParent keeps the world scale.
		GameObject hukidasiObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
		GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
		hukidasiObj.transform.SetParent(canvasObj.transform);
		hukidasiObj.transform.position = transform.position;
		hukidasiObj.GetComponent<HukidasiScript>().target = transform;
		hukidasiObj.GetComponent<UnityEngine.UI.Text>().text = "力とはこのように使うのだ！";
		hukidasiObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		Destroy(hukidasiObj, 2);
	}

	private IEnumerator Sp2Trigger (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP2-1");
	}

	private IEnumerator Sp2Trigger2 (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// Three Tremor effects start 1 unit up and 2 ahead, fanned at the current yaw and 30
		// degrees to either side. Each is owned by this enemy and aimed at PlayerParent.
		GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Tremor") as GameObject);
		g.transform.position = new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z) + transform.forward * 2;
		g.transform.rotation = transform.rotation;
		g.GetComponent<TremorHitScript>().parentObject = this.gameObject;
		g.GetComponent<TremorHitScript>().targetTag = "PlayerParent";

		GameObject g2 = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Tremor") as GameObject);
		g2.transform.position = new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z) + transform.forward * 2;
		g2.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + 30, transform.rotation.eulerAngles.z);
		g2.GetComponent<TremorHitScript>().parentObject = this.gameObject;
		g2.GetComponent<TremorHitScript>().targetTag = "PlayerParent";

		GameObject g3 = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Tremor") as GameObject);
		g3.transform.position = new Vector3(transform.position.x, transform.position.y + 1.0f, transform.position.z) + transform.forward * 2;
		g3.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - 30, transform.rotation.eulerAngles.z);
		g3.GetComponent<TremorHitScript>().parentObject = this.gameObject;
		g3.GetComponent<TremorHitScript>().targetTag = "PlayerParent";

		Destroy(g, 3);
	}

	private IEnumerator Sp2Trigger3 (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		sp2Flg = false;
	}

	private IEnumerator Sp3Trigger (float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		// Two Lizardman summons appear, each with a blast effect, at world positions around x =
		// -20, z = 0, jittered by up to 5 units. y1 and y2 serve as z coordinates, and
		// recoverDropFlg is set on each summon.
		float x1 = UnityEngine.Random.Range(-5.0f, 5.0f) - 20;
		float x2 = UnityEngine.Random.Range(-5.0f, 5.0f) - 20;
		float y1 = UnityEngine.Random.Range(-5.0f, 5.0f);
		float y2 = UnityEngine.Random.Range(-5.0f, 5.0f);

		GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
		g.transform.position = new Vector3(x1, 1, y1);

		GameObject enemy = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/Lizardman") as GameObject);
		enemy.GetComponent<Human>().recoverDropFlg = true;
		enemy.transform.position = new Vector3(x1, 1, y1);

		GameObject g2 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
		g2.transform.position = new Vector3(x2, 1, y2);

		GameObject enemy2 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/Lizardman") as GameObject);
		enemy2.GetComponent<Human>().recoverDropFlg = true;
		enemy2.transform.position = new Vector3(x2, 1, y2);

		anim.SetTrigger("SP3-2");
		sp3Flg = false;
	}

	/// <summary>
	/// Ends SP2 after half a second by clearing sp2Flg and firing SP2End.
	/// </summary>
	private IEnumerator Fire () {
		yield return new WaitForSeconds(0.5f);
		sp2Flg = false;
		anim.SetTrigger("SP2End");
	}

	// 角度取得
	public float GetAim (Vector2 p1, Vector2 p2)
	{
		// Returns the angle in degrees of the vector from p1 to p2, measured from +x toward +y,
		// between -180 and 180. For example, (0,0) to (0,1) gives 90.
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;

		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}

	private IEnumerator DelayAttack () {
		yield return new WaitForSeconds(4);
		atkKbn = 0;
	}
}
