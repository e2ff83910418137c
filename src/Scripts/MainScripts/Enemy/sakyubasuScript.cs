/*
 * Drives a ranged enemy that steers toward the nearer living opponent, heads home when pulled too
 * far away, and runs a timed leap, slash and three-shot volley. Start loads master-data row 7 and
 * scales HP by hpRate. Update handles leashing or target steering, optional summoning, then
 * turning and running from the xAngle/zAngle vector, and finally the attack chain. The chain is
 * the counter atkKbn: Update acts on an odd value, moves it to the next even value and starts a
 * coroutine that sets the next step after a delay, running 1 → 3 → 5 → 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class SakyubasuScript : Human
{
	public GameObject	target;
	/// <summary>
	/// Hidden for the whole attack chain and shown again when the chain ends.
	/// </summary>
	public GameObject		searchObj;
	/// <summary>
	/// Anchor for the volley's spawn position, also passed to each projectile as parentObject2.
	/// </summary>
	public GameObject		shotPos;

	private float			xAngle      = 0, yAngle        = 0, zAngle = 0;

	private int				colorCount  = 0;
	/// <summary>
	/// Time the leash last fired. Fifteen seconds after it, a returning enemy is teleported home.
	/// </summary>
	private float			startTime   = 0;
	private int        targetKbn = 0;

	private GameObject playerObj;
	private GameObject cmpObj;

	public float			jumpSpeed     = 8.0f;
	public float			gravity       = 20.0f;
	private Vector3			moveDirection = Vector3.zero;
	private float			timeleft      = 1.0f;
	public float			hpRate        = 1.0f;
	private List<int>		hitList       = new List<int>();

	// 初期化
	protected override void Start ()
	{
		speed = 6.0f;
		base.Start ();

		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 7).SingleOrDefault());
		atkKbn = 0;

		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj    = GameObject.FindGameObjectWithTag("CompanionParent");

		// HP is scaled once. For example, 600 * 2 gives 1200, and the int cast drops any fraction.
		chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
		chrParam.hp    = chrParam.maxHp;
	}

	public GameObject getTarget() {
		return target;
	}

	// 更新
	protected override void Update ()
	{
		// While the game is paused, nothing in this Update runs.
		if (Time.timeScale == 0) return;

		base.Update ();
		if (!anim.GetCurrentAnimatorStateInfo (0).IsName("Attack1") && chrParam.hp > 0) {
			// 戻り
			if ((initPos - transform.position).magnitude > 40) {
				// Straying more than 40 units from initPos while the global bossFlg is off sets
				// backFlg, refills HP and restarts the return timer. This runs on every frame
				// beyond 40 units, so the timer counts from the last such frame.
				if (!CommonManagerScript.Instance.bossFlg) {
					chrParam.backFlg = true;
					chrParam.hp = chrParam.maxHp;
					startTime = Time.timeSinceLevelLoad;
				}
			}
			// While returning, or while the model is hidden, the enemy steers toward initPos. It
			// snaps home once the timer passes 15 seconds and stops returning within 2 units,
			// where the steering vector is cleared.
			if (chrParam.backFlg || !modelObject.activeSelf) {
				if (Time.timeSinceLevelLoad - startTime > 15) {
					transform.position = initPos;
				}
				float addAngle = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));
				xAngle -= Mathf.Sin(addAngle * Mathf.Deg2Rad) * 0.1f;
				zAngle += Mathf.Cos(addAngle * Mathf.Deg2Rad) * 0.1f;
				if ((initPos - transform.position).magnitude < 2) {
					chrParam.backFlg = false;
					xAngle = 0;
					yAngle = 0;
					zAngle = 0;
				}
			} else {
				timeleft -= Time.deltaTime;
				if (timeleft <= 0.0f) {
					timeleft = 1.0f;
					if (UnityEngine.Random.Range(0, 100) < 100) {
						// The companion is chosen only when it exists, has HP left and is no
						// farther away than the player.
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
					float addAngle = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

					// Pushes are scaled by 0.1, so a steady push settles at length 1.5 ((v + 0.1)
					// * 0.9375 = v).
					xAngle -= Mathf.Sin(addAngle * Mathf.Deg2Rad) * 0.1f;
					zAngle += Mathf.Cos(addAngle * Mathf.Deg2Rad) * 0.1f;
				} else {
					float addAngle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

					xAngle -= Mathf.Sin(addAngle * Mathf.Deg2Rad) * 0.1f;
					zAngle += Mathf.Cos(addAngle * Mathf.Deg2Rad) * 0.1f;
				}
			}

			// 召喚
			if (bossFlg && UnityEngine.Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3) {
				// Only an enemy with its own bossFlg summons. There is a 2-in-1000 chance per
				// frame while fewer than 3 EnemyParent objects exist. Three more of this enemy
				// appear at x in [-30, -10] and z in [-10, 10], each with a blast effect removed
				// after 2 seconds.
				float x1 = UnityEngine.Random.Range(-10.0f, 10.0f) - 20;
				float x2 = UnityEngine.Random.Range(-10.0f, 10.0f) - 20;
				float x3 = UnityEngine.Random.Range(-10.0f, 10.0f) - 20;
				float z1 = UnityEngine.Random.Range(-10.0f, 10.0f);
				float z2 = UnityEngine.Random.Range(-10.0f, 10.0f);
				float z3 = UnityEngine.Random.Range(-10.0f, 10.0f);

				GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
				g.transform.position = new Vector3(x1, 1, z1);
				Destroy(g, 2);

				GameObject enemy = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/sakyubasu") as GameObject);
				enemy.GetComponent<Human>().recoverDropFlg = true;
				enemy.transform.position = new Vector3(x1, 1, z1);

				GameObject g2 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
				g2.transform.position = new Vector3(x2, 1, z2);
				Destroy(g2, 2);

				GameObject enemy2 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/sakyubasu") as GameObject);
				enemy2.GetComponent<Human>().recoverDropFlg = true;
				enemy2.transform.position = new Vector3(x2, 1, z2);

				GameObject g3 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
				g3.transform.position = new Vector3(x3, 1, z3);
				Destroy(g3, 2);

				GameObject enemy3 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/sakyubasu") as GameObject);
				enemy3.GetComponent<Human>().recoverDropFlg = true;
				enemy3.transform.position = new Vector3(x3, 1, z3);
			}
		}

		if (anim.speed == 0) {
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}
		if(-zAngle != 0 || xAngle != 0) {
			// Yaw is atan2(-zAngle, xAngle), and a zero vector keeps the current facing.
			float aim = GetAim(new Vector2(0,0), new Vector2(xAngle, -zAngle));
			transform.eulerAngles = new Vector3(0, aim, 0);
		}

		//旋回
		Rigidbody controller = GetComponent<Rigidbody>();
		moveDirection = new Vector3(0,0,(Math.Abs(xAngle) + Math.Abs(zAngle)) / 2 * 0.5f);
		moveDirection = transform.TransformDirection(moveDirection);
		moveDirection *= speed;

		//歩行
		if ((zAngle != 0 || xAngle != 0) && atkKbn == 0 && moveFlg) {
			// Runs only when no attack is in progress, so the leap velocity is not overwritten.
			// Speed is (|xAngle| + |zAngle|) * 2 * scale along the facing. An axis-aligned steady
			// push of 1.5 at scale 1 gives 3 units per second.
			anim.SetBool("Run", true);
			controller.velocity = transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 2 * transform.localScale.x;
		} else {
			anim.SetBool("Run", false);
		}

		// 攻撃
		if (atkKbn == 1) {
			// Leap back and up: at scale 1 this is 14 backward and 14 upward. The slash follows
			// 0.75 seconds later.
			searchObj.SetActive(false);
			controller.velocity = -transform.forward * 14 * transform.localScale.x + new Vector3(0, 13 + transform.localScale.x, 0);
			atkKbn = 2;
			StartCoroutine(_Attack1(0.75f));
		}
		if (atkKbn == 3) {
			// Slash2 fires, and the volley follows 0.25 seconds later.
			anim.SetTrigger("Slash2");
			atkKbn = 4;
			StartCoroutine(_Attack2(0.25f));
		}
		if (atkKbn == 5) {
			// The Mega projectile is used when this enemy's bossFlg is set. Each shot targets
			// PlayerParent and is removed after 3 seconds. dir spreads the shots as -3 - 2s, 0 and
			// 3 + 2s for scale s, which is -5, 0 and 5 at scale 1.
			string resorcePath = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileNormal";
			if (bossFlg) resorcePath = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileMega";

			GameObject obj = (GameObject)Instantiate(Resources.Load(resorcePath) as GameObject);
			obj.GetComponent<ShotScript>().targetTag = "PlayerParent";
			obj.GetComponent<ShotScript>().parentObject = this.gameObject;
			obj.GetComponent<ShotScript>().parentObject2 = shotPos;
			// y is set to -2.5 and 2.5 is added back in the position, so the vertical terms cancel
			// and the shot starts at shotPos height.
			obj.GetComponent<ShotScript>().y = -2.5f;
			obj.GetComponent<ShotScript>().dir = -3f - transform.localScale.x * 2;
			obj.GetComponent<ShotScript>().fireTime = 0.25f;
			obj.transform.position = new Vector3(shotPos.transform.position.x + obj.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + obj.GetComponent<ShotScript>().y, shotPos.transform.position.z + obj.GetComponent<ShotScript>().z);
			obj.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
			Destroy (obj, 3);

			GameObject obj2 = (GameObject)Instantiate(Resources.Load(resorcePath) as GameObject);
			obj2.GetComponent<ShotScript>().targetTag = "PlayerParent";
			obj2.GetComponent<ShotScript>().parentObject = this.gameObject;
			obj2.GetComponent<ShotScript>().parentObject2 = shotPos;
			obj2.GetComponent<ShotScript>().y = -2.5f;
			obj2.GetComponent<ShotScript>().dir = 0;
			obj2.GetComponent<ShotScript>().fireTime = 0.25f;
			obj2.transform.position = new Vector3(shotPos.transform.position.x + obj.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + obj.GetComponent<ShotScript>().y, shotPos.transform.position.z + obj.GetComponent<ShotScript>().z);
			obj2.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
			Destroy (obj2, 3);

			GameObject obj3 = (GameObject)Instantiate(Resources.Load(resorcePath) as GameObject);
			obj3.GetComponent<ShotScript>().targetTag = "PlayerParent";
			obj3.GetComponent<ShotScript>().parentObject = this.gameObject;
			obj3.GetComponent<ShotScript>().parentObject2 = shotPos;
			obj3.GetComponent<ShotScript>().y = -2.5f;
			obj3.GetComponent<ShotScript>().dir = 3f + transform.localScale.x * 2;
			obj3.GetComponent<ShotScript>().fireTime = 0.25f;
			obj3.transform.position = new Vector3(shotPos.transform.position.x + obj.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + obj.GetComponent<ShotScript>().y, shotPos.transform.position.z + obj.GetComponent<ShotScript>().z);
			obj3.transform.rotation = Quaternion.Euler (transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
			Destroy (obj3, 3);

			// Two seconds later, _Attack3 returns atkKbn to 0 and shows searchObj again, which
			// re-enables running.
			atkKbn = 6;
			StartCoroutine(_Attack3(2f));
		}

		// Per-frame decay with a snap to 0 below 0.05. A lone push of 0.1 lasts only a few frames.
		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;

		if (Math.Abs(xAngle) < 0.05f) xAngle = 0;
		if (Math.Abs(yAngle) < 0.05f) yAngle = 0;
		if (Math.Abs(zAngle) < 0.05f) zAngle = 0;
	}

	// 角度取得
	public float GetAim (Vector2 p1, Vector2 p2)
	{
		// Angle in degrees of the vector from p1 to p2, between -180 and 180.
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;

		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Each _Attack coroutine only advances atkKbn after its delay. The next step happens when
	/// Update sees the new odd value.
	/// </summary>
	public IEnumerator _Attack1 (float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = 3;
	}

	public IEnumerator _Attack2 (float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = 5;
	}

	public IEnumerator _Attack3 (float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = 0;
		searchObj.SetActive(true);
	}
}
