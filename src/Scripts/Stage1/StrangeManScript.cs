/*
 * Drives a rolling enemy that chases the player or companion, leaps at them, and pays out rewards
 * when it dies. Every frame, Update does the following in order: it handles the leash back to
 * initPos, picks a target, and adds a steering step toward it into xAngle/zAngle. It then faces
 * and moves along that steering vector, decays the vector, and advances the attack chain held in
 * atkKbn. The coroutines _Attack1 to _Attack3 move atkKbn forward on timers. OnTriggerStay deals
 * damage only while atkKbn is 4 to 6, and hitList limits each target to one hit per attack. A
 * looping iTween spins the model the whole time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StrangeManScript : Character {
	
	/// <summary>
	/// xAngle and zAngle form a steering vector. Chase steps push it toward the target, Update
	/// turns the body to face it and moves while it is nonzero, and then shrinks it every frame.
	/// </summary>
	private float xAngle = 0f; //X軸回転量
	private float yAngle = 0f; //Y軸回転量
	private float zAngle = 0f; //Z軸回転量
	
	private int colorCount = 0; //ダメージ時の点滅用
	
	public GameObject searchObj = null; //攻撃判定用のオブジェクト

	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;

	/// <summary>
	/// Holds the instance IDs already damaged during the current lunge. _Attack3 clears it, so each
	/// target can be hit at most once per attack.
	/// </summary>
	private List<int> hitList = new List<int>();

	private int targetKbn = 0; //0:プレイヤー 1:コンパニオン
	private GameObject playerObj = null; //プレイヤーオブジェクト
	private GameObject cmpObj = null; //コンパニオンオブジェクト

	/// <summary>
	/// Holds the level time when the leash last triggered. The return branch uses it to teleport
	/// home after 15 seconds.
	/// </summary>
	private float startTime = 0f;

	/// <summary>
	/// Counts down to the next target re-check, which happens once per second.
	/// </summary>
	private float timeleft = 1f;	// 経過時間

	protected override void Start(){
		speed = 6.0f;

		base.Start();

		// Loads this enemy's stats from the master record with seq 8. SingleOrDefault throws if
		// more than one record matches.
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => (m.seq == 8)).SingleOrDefault());
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
		atkKbn = 0;

		// Starts the model spin. The handler re-queues itself, so the spin never stops.
		OnCompletionHalfRoundHandler ();
	}

	protected override void Update ()
	{
		//ゲームストップ中の時は処理しないのだ-------------------------------------
		if (Time.timeScale == 0)
		{
			return;
		}
		//--------------------------------------------------------------------------

		base.Update ();

		if(chrParam.hp > 0) {
			// This is the leash. Straying more than 40 units from initPos outside a boss fight
			// restores full hp and switches to returning home.
			if((initPos - transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg){
				chrParam.backFlg = true;
				chrParam.hp = chrParam.maxHp;
				startTime = Time.timeSinceLevelLoad;
			}
			if (chrParam.backFlg || modelObject.activeSelf == false) {
				// If the return home has taken over 15 seconds since the leash triggered, the code
				// snaps straight to initPos.
				if(Time.timeSinceLevelLoad - startTime > 15){
					transform.position = initPos;
				}
				//------目的地との角度を計算-------------------

				float aim = GetAim(new Vector2 (initPos.x, initPos.z), new Vector2 (transform.position.x, transform.position.z));

				//角度を計算して向かうべき方向にopponentObjectを回転させます------------

				xAngle -= Mathf.Sin((aim) * Mathf.Deg2Rad) * 0.1f;
				zAngle += Mathf.Cos((aim) * Mathf.Deg2Rad) * 0.1f;
				// Within 2 units of home, the return ends and the steering vector resets so the
				// old heading is dropped.
				if((initPos - transform.position).magnitude < 2){
					chrParam.backFlg = false;
					xAngle = 0;
					yAngle = 0;
					zAngle = 0;
				}
			} else {
				//Updateでは1秒ごとに変数timeleftを減らしていく
				timeleft -= Time.deltaTime;

				//もしその変数timeleftが0以下になったら、
				if( timeleft <= 0.0 ){
					timeleft = 1f;
					// Random.Range(0, 100) yields 0 to 99, so this check passes on every tick. The
					// companion is chosen only when it exists, is alive, and is no farther away
					// than the player.
					if(Random.Range(0, 100) < 100){
						if(cmpObj == null){
							targetKbn = 0;
						} else if(cmpObj.GetComponent<Character>().chrParam.hp <= 0){
							targetKbn = 0;
						} else {
							if(Vector3.Distance(cmpObj.transform.position, this.transform.position) 
							   > Vector3.Distance(playerObj.transform.position, this.transform.position)){
								targetKbn = 0;
							} else {
								targetKbn = 1;
							}
						}
					}
				}

				if(targetKbn == 0){
					//------目的地との角度を計算-------------------
					
					float aim = GetAim (new Vector2 (playerObj.transform.position.x, playerObj.transform.position.z), new Vector2 (this.transform.position.x, this.transform.position.z));
					
					//角度を計算して向かうべき方向にopponentObjectを回転させます------------
					
					xAngle -= Mathf.Sin((aim) * Mathf.Deg2Rad) * 0.1f;
					// GetAim(target, self) gives the angle from the target to this enemy. For a
					// target straight along +x, aim is 180°, so zAngle drops by 0.1 and xAngle is
					// unchanged. The facing step then yields atan2(0.1, 0) = 90°, which turns the
					// body toward +x.
					zAngle += Mathf.Cos((aim) * Mathf.Deg2Rad) * 0.1f;
				} else {
					//------目的地との角度を計算-------------------
					
					float aim = GetAim (new Vector2 (cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2 (this.transform.position.x, this.transform.position.z));
					
					//角度を計算して向かうべき方向にopponentObjectを回転させます------------
					
					xAngle -= Mathf.Sin((aim) * Mathf.Deg2Rad) * 0.1f;
					zAngle += Mathf.Cos((aim) * Mathf.Deg2Rad) * 0.1f;
				}
			}
			// In a boss fight, this has a 2-in-1000 chance per frame of summoning three more of
			// this enemy, but only while fewer than 3 EnemyParent objects exist.
			if(bossFlg && Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3){
				// Each spawn point is x in [-30, -10] and z in [-10, 10] at height 1, with a blast
				// effect that is removed after 2 seconds.
				float randX = Random.Range(-10f, 10f) - 20;
				float randX2 = Random.Range(-10f, 10f) - 20;
				float randX3 = Random.Range(-10f, 10f) - 20;
				float randZ = Random.Range(-10f, 10f);
				float randZ2 = Random.Range(-10f, 10f);
				float randZ3 = Random.Range(-10f, 10f);
				GameObject effect = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
				effect.transform.position = new Vector3(randX, 1f, randZ);
				GameObject.Destroy (effect, 2);
				GameObject man = GameObject.Instantiate(Resources.Load("Prefabs/Monster/StrangeMan")) as GameObject;
				// Summoned copies drop recovery items instead of normal loot, as handled in the
				// death branch below.
				man.GetComponent<StrangeManScript>().recoverDropFlg = true;
				man.transform.position = new Vector3(randX, 1f, randZ);
				GameObject effect2 = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
				effect2.transform.position = new Vector3(randX2, 1f, randZ2);
				GameObject.Destroy (effect2, 2);
				GameObject man2 = GameObject.Instantiate(Resources.Load("Prefabs/Monster/StrangeMan")) as GameObject;
				man2.GetComponent<StrangeManScript>().recoverDropFlg = true;
				man2.transform.position = new Vector3(randX2, 1f, randZ2);
				GameObject effect3 = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
				effect3.transform.position = new Vector3(randX3, 1f, randZ3);
				GameObject.Destroy (effect3, 2);
				GameObject man3 = GameObject.Instantiate(Resources.Load("Prefabs/Monster/StrangeMan")) as GameObject;
				man3.GetComponent<StrangeManScript>().recoverDropFlg = true;
				man3.transform.position = new Vector3(randX3, 1f, randZ3);
			}
		}

		//-----キャラクターを回転させる量と方向もセットする-----------
		if(speed == 0){
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}
		// Faces the body along the steering vector, using atan2(-zAngle, xAngle) in degrees as the
		// Y rotation.
		if(-zAngle != 0 || xAngle != 0){
			float aim = GetAim (new Vector2 (0, 0), new Vector2 (xAngle, -zAngle));
			
			transform.eulerAngles = new Vector3 (0f, aim, 0f);
		}
		//--------------------------------------------------------
		
		Rigidbody chrRigidbody = this.GetComponent<Rigidbody>();
		
		//-------キャラクターを指定した方向に進める処理--------------
		if(zAngle != 0 || xAngle != 0){
			// Chase movement applies only while idle (atkKbn 0) and moveFlg is set. Speed is 5
			// times localScale.x, so larger copies move faster.
			if(atkKbn == 0 && moveFlg){
				chrRigidbody.velocity = this.transform.forward * 5.0f * this.transform.localScale.x;
			}
		}
		//----------------------------------------------------------
		
		//--------キャラクターを回転させる時、徐々に回転速度を遅くする-----------
		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;
		//----------------------------------------------------------
		
		//角度が小さくなって0に漸近することを阻止---------------
		if(System.Math.Abs(xAngle) < 0.05f){
			xAngle = 0;
		}
		if(System.Math.Abs(yAngle) < 0.05f){
			yAngle = 0;
		}
		if(System.Math.Abs(zAngle) < 0.05f){
			zAngle = 0;
		}
		//-------------------------------------------------------

		if(speed != 0.1f){
			// This is the attack chain: 1 → 2 (hit search off, wait 0.5 s) → 3 (leap) → 4 (wait 1
			// s) → 5 (explosion and dash) → 6 (wait 0.25 s) → 0. The waiting states 2, 4 and 6
			// stop these branches from starting twice.
			if(atkKbn == 1){
				searchObj.SetActive(false);

				atkKbn = 2;
				StartCoroutine(_Attack1(0.5f));
			}
			if(atkKbn == 3){
				// The leap goes forward at 15 × scale, with upward speed 18 + 2 × scale. For
				// example, scale 1 gives 15 forward and 20 up.
				chrRigidbody.velocity = this.transform.forward * 15f * transform.localScale.x + new Vector3(0, 18f + transform.localScale.x * 2, 0);

				atkKbn = 4;
				StartCoroutine(_Attack2(1f));
			}
			if(atkKbn == 5){
				// The landing spawns an explosion effect 2 units above the body, facing the same
				// way, and adds a forward dash of 15.
				GameObject effect = GameObject.Instantiate(Resources.Load("Prefabs/Trap/explosionTrap")) as GameObject;
				effect.transform.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
				effect.transform.rotation = transform.rotation;
				GameObject.Destroy (effect, 2);

				chrRigidbody.velocity = this.transform.forward * 15f;
				atkKbn = 6;
				StartCoroutine(_Attack3(0.25f));
			}
		}
		
		if (chrParam.hp <= 0 && !deathFlg) {
			// Experience grows with the escape layer. At layer 5, the reward is 25.
			DataManagerScript.Instance.getData.exp += 5 * DataManagerScript.Instance.userData.escapeLayer;

			// Progress gained is 100000 / (45 + 3 × layer). At layer 5 that is 100000 / 60, which
			// truncates to 1666. The value is added to that layer's entry, which is 0-based, so
			// escapeLayer must be at least 1.
			int val = (int)(100000f / (45 + DataManagerScript.Instance.userData.escapeLayer * 3));
			DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] += val;
			// Caps the layer progress at 100000.
			if(DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] > 100000){
				DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] = 100000;
			}

			// deathFlg is set before the drops so the reward block cannot run again before Destroy
			// takes effect at the end of the frame.
			deathFlg = true;
			// Only one drop applies: summoned copies give a recovery item, the boss gives a
			// BossDrop, and anything else uses the normal item roll.
			if(recoverDropFlg){
				CommonManagerScript.Instance.GetRecover(this.gameObject);
			} else if(bossFlg){
				GameObject boss = GameObject.Instantiate(Resources.Load("Prefabs/Etc/BossDrop")) as GameObject;
				boss.transform.position = this.gameObject.transform.position;
			} else {
				CommonManagerScript.Instance.GetItem(chrParam, this.gameObject, 0);
			}

			GameObject deathEffect = GameObject.Instantiate(Resources.Load("Prefabs/Effect/DeathEffect")) as GameObject;
			deathEffect.transform.position = new Vector3(this.gameObject.transform.position.x,
			                                             this.gameObject.transform.position.y + 0.5f,
			                                             this.gameObject.transform.position.z);
			GameObject.Destroy (deathEffect, 2);
			GameObject.Destroy (this.gameObject);
		}
	}

	public IEnumerator _Attack1(float time){
		yield return new WaitForSeconds(time);
		// Moves from the wind-up state 2 to the leap state 3.
		atkKbn = 3;
	}

	public IEnumerator _Attack2(float time){
		yield return new WaitForSeconds(time);
		// Moves from the airborne state 4 to the landing state 5.
		atkKbn = 5;
	}

	public IEnumerator _Attack3(float time){
		yield return new WaitForSeconds(time);
		// The attack ends here: the hit record resets, the search trigger comes back on, and
		// atkKbn returns to idle.
		hitList.Clear();
		searchObj.SetActive(true);
		atkKbn = 0;
	}
	
	//------二点間の角度を計算する関数-------------------------
	public float GetAim(Vector2 p1, Vector2 p2) {
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy, dx);
		
		return rad * Mathf.Rad2Deg;
	}
	//----------------------------------------------------------

	protected override IEnumerator _AilmentFreeze(float time){
		// Any speed other than 0.1 resumes the attack chain. This means the freeze also suspends
		// attacks for its duration.
		speed = 0.1f;
		yield return new WaitForSeconds(time);
		speed = 6.0f;
	}

	private void OnCompletionHalfRoundHandler(){
		// Rotates the model to local x = 720 over 1 second at a linear rate. On completion it
		// calls this method again, which keeps the rolling spin going.
		iTween.RotateTo (modelObject, iTween.Hash ("x", 720f, "time", 1f, "islocal", true,
		                                    "easetype", iTween.EaseType.linear,
		                                    "oncomplete", "OnCompletionHalfRoundHandler", "oncompletetarget", this.gameObject));
	}

	protected virtual void OnTriggerStay(Collider c){
		if(c.gameObject.tag == "PlayerParent" 
		   || c.gameObject.tag == "CompanionParent"){
			// Only targets not yet hit in this attack take damage, and only during the leap,
			// landing or dash (atkKbn 4 to 6).
			if(!hitList.Contains(c.gameObject.GetInstanceID()) && atkKbn >= 4 && atkKbn <= 6){
				Vector3 position = c.ClosestPointOnBounds(this.transform.position);

				hitList.Add(c.gameObject.GetInstanceID());

				float X = c.gameObject.transform.position.x - gameObject.transform.position.x;
				float Z = c.gameObject.transform.position.z - gameObject.transform.position.z;
				float A = Mathf.Atan2(Z,X);
				Quaternion rotation = new Quaternion();
				// Converts the math angle from this enemy to the target into a Unity yaw. For a
				// target at +x, A is 0 and yaw is 90, so the knockback pushes along +x with
				// strength 20.
				rotation.eulerAngles = new Vector3(0f, -A * Mathf.Rad2Deg + 90, 0f );
				
				// The target's stats work out the damage from this enemy's stats at a ratio of 1.
				// The result then goes to Damage along with the knockback and the contact point.
				int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(chrParam, 1f);
				
				c.gameObject.GetComponent<Character>().Damage(damage, rotation * Vector3.forward * 20f, position, 0, null);
			}
		}
	}
}
