/*
 * Runs a melee enemy whose stats come from master record 11, with maxHp scaled by hpRate. It
 * steers with decaying xAngle and zAngle sums to chase the nearer living target, return home or
 * summon copies as a boss. Update adds new pulls only while the enemy is alive and outside the
 * Attack1 animation, then turns, moves and decays the sums. atkKbn starts a swing at 1, and the
 * coroutines step it through 2, 3 and 4 back to 0. OnTriggerStay deals damage and knockback only
 * while atkKbn is 3, once per target per swing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using LitJson;
using System.Linq;

public class GargoyleScript : Human
{
	public GameObject target;
	/// <summary>
	/// Steering sums: each frame adds a 0.1 pull and then scales by 0.9375, settling near 1.5
	/// during a steady chase.
	/// </summary>
	private float xAngle,yAngle,zAngle;
	private int colorCount;
	private float startTime;
	/// <summary>
	/// 0 chases the player, 1 the companion; re-chosen once per second.
	/// </summary>
	private int targetKbn;
	private GameObject playerObj;
	private GameObject cmpObj;
	public GameObject searchObj;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;
	float timeleft = 1.0f; // 残り時間
	// 敵全体の体力倍率
	public float hpRate = 1.0f;
	/// <summary>
	/// Instance IDs struck in the current swing, so each target takes at most one hit per swing;
	/// cleared in _Attack3.
	/// </summary>
	private List<int> hitList = new List<int>();				//攻撃が当たった対象を記録しておくリスト

	// Use this for initialization
	protected override void Start () {
		speed = 6;

		base.Start ();

		//マスターデータから敵基本情報を取得
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 11).SingleOrDefault());

		// Starting at 1 begins a swing on the first Update.
		atkKbn = 1;

		playerObj = GameObject.FindGameObjectWithTag ("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag ("CompanionParent");

		// 全体のステータス倍率を適用
		chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
		chrParam.hp = chrParam.maxHp;
	}

	public GameObject getTarget(){
		return target;
	}
	
	// Update is called once per frame
	protected override void Update () {

		if(Time.timeScale == 0){
			return;
		}

		base.Update ();

		//攻撃中と死んでる時は動かない
		if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("Attack1") && chrParam.hp > 0) {
			//移動限界距離に達した時はフラグを立てて自動で帰還する（ただしボス戦中は除く）
			if((initPos - gameObject.transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg){
				// Past 40 units from home, outside a boss fight, the enemy heals fully and starts
				// the 15-second return timer.
				chrParam.backFlg = true;
				chrParam.hp = chrParam.maxHp;
				startTime = Time.timeSinceLevelLoad;
			}

			//死亡していなくて、初期位置に戻る動きをしている時の角度計算
			if(chrParam.backFlg || !modelObject.activeSelf){
				//15秒後バックしていた時は初期位置に戻す
				if(Time.timeSinceLevelLoad - startTime > 15){
					transform.position = initPos;
				}

				float yaw2 = GetAim (new Vector2 (initPos.x,initPos.z), new Vector2 (transform.position.x,transform.position.z));

				xAngle -= Mathf.Sin (yaw2 * Mathf.Deg2Rad) * 0.1f;
				zAngle += Mathf.Cos (yaw2 * Mathf.Deg2Rad) * 0.1f;

				// Within 2 units of home the return ends and the steering is cleared.
				if((initPos - transform.position).magnitude < 2){
					chrParam.backFlg = false;
					xAngle = 0;
					yAngle = 0;
					zAngle = 0;
				}
			}else{
				timeleft -= Time.deltaTime;
				if (timeleft <= 0) {
					timeleft = 1.0f;
					if (UnityEngine.Random.Range(0,100) < 100) {
						// The companion is chosen only if it exists, has hp above zero and is no
						// closer to being farther than the player, so a tie goes to the companion.
						if(cmpObj == null){
							targetKbn = 0;
						}
						else{
							if(cmpObj.GetComponent<Character>().chrParam.hp <= 0){
								targetKbn = 0;
							}else{
								if(Vector3.Distance(cmpObj.transform.position,transform.position) > Vector3.Distance(playerObj.transform.position,transform.position)){
									targetKbn = 0;
								}else{
									targetKbn = 1;
								}
							}
						}
					}
				}
				if(targetKbn == 0 ){
					float yaw = GetAim (new Vector2 (playerObj.transform.position.x,playerObj.transform.position.z), new Vector2 (transform.position.x,transform.position.z));
					xAngle -= Mathf.Sin (yaw * Mathf.Deg2Rad) * 0.1f;
					zAngle += Mathf.Cos (yaw * Mathf.Deg2Rad) * 0.1f;
				}else{
					
					float yaw = GetAim (new Vector2 (cmpObj.transform.position.x,cmpObj.transform.position.z), new Vector2 (transform.position.x,transform.position.z));
					xAngle -= Mathf.Sin (yaw * Mathf.Deg2Rad) * 0.1f;
					zAngle += Mathf.Cos (yaw * Mathf.Deg2Rad) * 0.1f;
				}
			}

			//ボスの場合はブラックストームを召喚する
			if(bossFlg){
				
				// A 2-in-1000 chance per frame while fewer than 3 EnemyParent objects exist;
				// spawns land at x -30 to -10 and z -10 to 10.
				if(UnityEngine.Random.Range(0,1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3){
					float x = UnityEngine.Random.Range(-10f,10f) - 20;
					float z = UnityEngine.Random.Range(-10f,10f);
					float x2 = UnityEngine.Random.Range(-10f,10f) - 20;
					float z2 = UnityEngine.Random.Range(-10f,10f);
					float x3 = UnityEngine.Random.Range(-10f,10f) - 20;
					float z3 = UnityEngine.Random.Range(-10f,10f);
					
					GameObject bef = Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					bef.transform.position = new Vector3(x,1,z);
					Destroy (bef, 2);
					GameObject bm = Instantiate (Resources.Load ("Prefabs/Monster/Gargoyle") as GameObject);
					// Summoned copies give a recovery drop instead of loot.
					bm.GetComponent<Human>().recoverDropFlg = true;
					bm.transform.position = new Vector3(x,1,z);
					
					GameObject bef2 = Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					bef2.transform.position = new Vector3(x2,1,z2);
					Destroy (bef2, 2);
					GameObject bm2 = Instantiate (Resources.Load ("Prefabs/Monster/Gargoyle") as GameObject);
					bm2.GetComponent<Human>().recoverDropFlg = true;
					bm2.transform.position = new Vector3(x2,1,z2);
					
					GameObject bef3 = Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					bef3.transform.position = new Vector3(x3,1,z3);
					Destroy (bef3, 2);
					GameObject bm3 = Instantiate (Resources.Load ("Prefabs/Monster/Gargoyle") as GameObject);
					bm3.GetComponent<Human>().recoverDropFlg = true;
					bm3.transform.position = new Vector3(x3,1,z3);
				}
			}
		}

		

		//死んだ時は回転を抑制する
		if(anim.speed == 0){
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}

		// Heading from the sums: with xAngle 0.1 and zAngle 0, Atan2(0, 0.1) = 0°, which faces +z.
		if (-zAngle != 0f || xAngle != 0f) {
			float yaw = GetAim (new Vector2 (0, 0), new Vector2 (xAngle, -zAngle));
			transform.eulerAngles = new Vector3 (0, yaw, 0);
		}

		Rigidbody r = GetComponent<Rigidbody> ();

		//走行
		if (zAngle != 0f || xAngle != 0f) {
			// This runs outside the alive and attack check, so leftover steering still moves the
			// body at 5 × scale until it decays to zero.
			if(moveFlg){
				anim.SetBool ("Run", true);
				r.velocity = transform.forward * 5 * transform.localScale.x;
			}else{
				anim.SetBool ("Run", false);
			}
		} else {
			anim.SetBool ("Run", false);
		}

		//攻撃
		if(atkKbn == 1){
			// Swing timing: state 2 waits 0.5 s, state 3 is the 0.25 s hit window, and state 4
			// lasts 1 s before _Attack3 returns to 0.
			searchObj.SetActive (false);
			StartCoroutine (_Attack1 (0.5f));
			atkKbn = 2;
		}

		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;

		if(Math.Abs(xAngle) < 0.05f)
		{
			xAngle = 0.0f;
		}
		if(Math.Abs(yAngle) < 0.05f)
		{
			yAngle = 0.0f;
		}
		if(Math.Abs(zAngle) < 0.05f)
		{
			zAngle = 0.0f;
		}
	}

	public float GetAim (Vector2 p1, Vector2 p2) {
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy,dx);
		return rad * Mathf.Rad2Deg;
	}

	//攻撃の撃ち分け
	public IEnumerator _Attack1(float time) {
		yield return new WaitForSeconds(time);
		atkKbn = 3;
		StartCoroutine (_Attack2 (0.25f));
	}

	public IEnumerator _Attack2(float time) {
		yield return new WaitForSeconds(time);
		atkKbn = 4;
		StartCoroutine (_Attack3 (1f));
	}

	public IEnumerator _Attack3(float time) {
		yield return new WaitForSeconds(time);
		// Clearing hitList before re-enabling searchObj lets the next swing hit the same targets
		// again.
		hitList.Clear ();
		searchObj.SetActive (true);
		atkKbn = 0;
	}

	protected virtual void OnTriggerStay (Collider c) {
		//プレイヤーを検知したとき
		if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent") 
		{
			// Only during the state 3 window, and only for targets not yet in hitList.
			if(!hitList.Contains(c.gameObject.GetInstanceID()) && atkKbn == 3){
				// The contact point is the point on the target's bounds closest to this enemy's
				// centre, and it is passed to Damage.
				Vector3 y = c.ClosestPointOnBounds(gameObject.transform.position);

				hitList.Add(c.gameObject.GetInstanceID());
				
				float tarX = c.gameObject.transform.position.x - gameObject.transform.position.x;
				float tarZ = c.gameObject.transform.position.z - gameObject.transform.position.z;
				float dirRotateZ = Mathf.Atan2(tarZ,tarX);
				
				Quaternion rot;
				rot  = new Quaternion(); 
				// Converts the Atan2 angle to a Unity yaw: a target along +x gives 0°, so the yaw
				// is 90° and the knockback of 20 points along +x, away from the enemy.
				rot.eulerAngles = new Vector3 (0, -dirRotateZ * Mathf.Rad2Deg + 90, 0);
				
				// Damage is computed on the target's parameters from this enemy's parameters with
				// a factor of 1.
				int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(chrParam,1);

				c.gameObject.GetComponent<Character>().Damage(damage, rot*Vector3.forward * 20, y,0,null);
			}
		}
	}
}
