/*
 * Runs a beam-shooting enemy whose stats come from master record 17, with maxHp scaled by hpRate.
 * While alive, Update steers through decaying xAngle and zAngle sums. It heads home once it strays
 * beyond 40 units outside a boss fight or when its model is hidden; otherwise it chases the player
 * or the companion, re-chosen each second. atkKbn steps through a recoil, beam and cooldown cycle
 * whose waits come from the coroutines, and a boss may summon three more of these enemies. At zero
 * hp it credits experience and layer progress, spawns a drop and a death effect, and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using LitJson;
using System.Linq;

public class EvileyeScript : Character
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
	/// 0 chases the player, 1 the companion.
	/// </summary>
	private int targetKbn;
	private GameObject playerObj;
	private GameObject cmpObj;
	public GameObject searchObj;
	public GameObject shotPos;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;
	/// <summary>
	/// Countdown in seconds until the chase target is chosen again.
	/// </summary>
	float timeleft = 1.0f; // 残り時間
	// 敵全体の体力倍率
	public float hpRate = 1.0f;
	private List<int> hitList = new List<int>();				//攻撃が当たった対象を記録しておくリスト

	// Use this for initialization
	protected override void Start () {
		speed = 6;

		base.Start ();

		//マスターデータから敵基本情報を取得
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 17).SingleOrDefault());

		atkKbn = 0;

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

		//死んでいない時は動作する
		if (chrParam.hp > 0) {

			//移動限界距離に達した時はフラグを立てて自動で帰還する（ただしボス戦中は除く）
			if((initPos - gameObject.transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg){
				// Past 40 units from the spawn point, outside a boss fight, the enemy gives up,
				// heals fully and starts the 15-second return timer.
				chrParam.backFlg = true;
				chrParam.hp = chrParam.maxHp;
				startTime = Time.timeSinceLevelLoad;
			}

			//死亡していなくて、初期位置に戻る動きをしている時の角度計算
			if(chrParam.backFlg || !modelObject.activeSelf){
				//15秒後バックしていた時は初期位置に戻す
				if(Time.timeSinceLevelLoad - startTime > 15){
					// A return that has not reached home within 15 seconds is finished by
					// teleporting.
					transform.position = initPos;
				}

				// GetAim from home to this enemy, fed through the Sin/Cos update, pulls the
				// heading toward home.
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
						// farther than the player; a tie goes to the companion.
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
			
			// Heading from the sums: with xAngle 0.1 and zAngle 0, Atan2(0, 0.1) = 0°, which faces
			// +z.
			if (-zAngle != 0f || xAngle != 0f) {
				float yaw = GetAim (new Vector2 (0, 0), new Vector2 (xAngle, -zAngle));
				transform.eulerAngles = new Vector3 (0, yaw, 0);
			}

			Rigidbody r = GetComponent<Rigidbody> ();

			if (zAngle != 0f || xAngle != 0f) {
				// Velocity is set only while the attack cycle is idle and moveFlg allows it, at 6
				// units per second times the x scale.
				if(atkKbn == 0 && moveFlg){
					r.velocity = transform.forward * 6 * transform.localScale.x;
				}
			}

			//攻撃
			if(atkKbn == 1){
				// State 1 hides searchObj and kicks the body backward at 30 × scale; state 2 then
				// waits 0.75 s until _Attack1 sets 3.
				searchObj.SetActive (false);
				r.velocity = -transform.forward * 30 * transform.localScale.x;
				atkKbn = 2;
				StartCoroutine (_Attack1 (0.75f));
			}

			if(atkKbn == 3){
				var setEff = "Prefabs/Effect/Beam";
				// A boss uses the Beam2 prefab instead of Beam.
				if(bossFlg){setEff = "Prefabs/Effect/Beam2";}

				GameObject g = Instantiate (Resources.Load (setEff) as GameObject);

				g.transform.position = new Vector3(shotPos.transform.position.x,shotPos.transform.position.y,shotPos.transform.position.z);
				g.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y,transform.rotation.eulerAngles.z);

				// Parenting to shotPos keeps the beam on the muzzle as the enemy turns; it takes
				// this enemy's scale and lasts 2 s.
				g.transform.SetParent(shotPos.transform);
				g.transform.localScale = transform.localScale;
				Destroy (g, 2);

				// State 4 holds for 3 s until _Attack3 returns to 0 and re-enables searchObj, so
				// each state fires once per cycle.
				atkKbn = 4;
				StartCoroutine (_Attack3 (3f));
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

			//ボスの場合はブラックストームを召喚する
			if(bossFlg){
				
				// A 2-in-1000 chance per frame, about once every 8 s at 60 fps, and only while
				// fewer than 3 EnemyParent objects exist; the -20 offset places spawns at x -30 to
				// -10 and z -10 to 10.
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
					GameObject bm = Instantiate (Resources.Load ("Prefabs/Monster/Evileye") as GameObject);
					// Summoned copies give a recovery drop instead of loot when they die.
					bm.GetComponent<EvileyeScript>().recoverDropFlg = true;
					bm.transform.position = new Vector3(x,1,z);
					
					GameObject bef2 = Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					bef2.transform.position = new Vector3(x2,1,z2);
					Destroy (bef2, 2);
					GameObject bm2 = Instantiate (Resources.Load ("Prefabs/Monster/Evileye") as GameObject);
					bm2.GetComponent<EvileyeScript>().recoverDropFlg = true;
					bm2.transform.position = new Vector3(x2,1,z2);
					
					GameObject bef3 = Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast") as GameObject);
					bef3.transform.position = new Vector3(x3,1,z3);
					Destroy (bef3, 2);
					GameObject bm3 = Instantiate (Resources.Load ("Prefabs/Monster/Evileye") as GameObject);
					bm3.GetComponent<EvileyeScript>().recoverDropFlg = true;
					bm3.transform.position = new Vector3(x3,1,z3);
				}
			}
			
		}
		//体力が0以下になった時の処理
		if (chrParam.hp <= 0 && !deathFlg) {

			// deathFlg makes this block run once; experience grows by 5 per escapeLayer.
			DataManagerScript.Instance.getData.exp += 5 * DataManagerScript.Instance.userData.escapeLayer;
				

			// Layer progress credit: escapeLayer 5 gives (int)(100000 / 60) = 1666; escapeLayer
			// must be at least 1, as it indexes layer at escapeLayer - 1.
			int getLayer = (int)(100000f / (45 + DataManagerScript.Instance.userData.escapeLayer*3));
			DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] += getLayer;

			// Progress is capped at 100000.
			if(DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] > 100000){
				DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] = 100000;
			}

			
			deathFlg = true;

			// The drop depends on the enemy's origin: a summon gives recovery, a boss leaves the
			// BossDrop prefab, and any other enemy rolls an item from its parameters.
			if(recoverDropFlg){
				CommonManagerScript.Instance.GetRecover(gameObject);
			}else if(bossFlg){
				GameObject k = Instantiate (Resources.Load ("Prefabs/Etc/BossDrop") as GameObject);
				k.transform.position = gameObject.transform.position;
			}else{
				CommonManagerScript.Instance.GetItem(chrParam,gameObject,0);
			}

			// The death effect is raised 0.5 above the body and removed after 2 s, then the enemy
			// itself is destroyed.
			GameObject ef = Instantiate (Resources.Load ("Prefabs/Effect/DeathEffect") as GameObject);
			ef.transform.position = new Vector3(gameObject.transform.position.x,gameObject.transform.position.y + 0.5f,gameObject.transform.position.z);
			Destroy (ef, 2);

			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Returns the direction from p1 to p2 in degrees, between -180 and 180, measured from +x
	/// toward +y; callers pass world x and z.
	/// </summary>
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
	}

	public IEnumerator _Attack2(float time) {
		yield return new WaitForSeconds(time);
		atkKbn = 5;
	}

	public IEnumerator _Attack3(float time) {
		yield return new WaitForSeconds(time);
		atkKbn = 0;
		searchObj.SetActive (true);
	}
}
