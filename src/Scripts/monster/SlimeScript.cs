/*
 * Drives one slime enemy each frame. It steers like the shadow man: a decaying xAngle/zAngle
 * vector sets its facing and rigidbody velocity while it chases the player or a nearer living
 * companion, and it returns home when it strays. Setting atkKbn to 1 starts a chain run by three
 * coroutines: squash and hold (2), leap up and forward (3→4), lunge (5→6), then reset to 0.
 * OnTriggerStay deals damage during states 4–6, and hitList limits each target to one hit per
 * attack. On death it pays experience, raises the layer gauge and drops a reward unless it is a
 * tutorial slime.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class SlimeScript : Character
{
	private float xAngle;
	private float yAngle;
	private float zAngle;
	/// <summary>
	/// Hidden for the whole attack and re-enabled by _Attack3 when the attack ends.
	/// </summary>
	public GameObject searchObj;
	private int colorCount = 0;
	private int targetKbn;						//0:プレイヤー　1:コンパニオン
	private GameObject playerObj;
	private GameObject cmpObj;
	/// <summary>
	/// Instance IDs of characters hit during the current attack; _Attack3 clears it.
	/// </summary>
	private List<int> hitList = new List<int>();

	//重力
	public float jumpSpeed = 8f;
	public float gravity = 20.0f;

	private float timeleft = 1.0f;	// Left time for current interval

	private float startTime;

	[NonSerialized]
	public bool tutorialFlg;

	/// <summary>
	/// Stats come from the enemy master entry with seq 1; both tagged objects are looked up once
	/// here.
	/// </summary>
	protected override void Start()
	{
		//初期設定
		speed = 6;

		//共通初期設定
		base.Start();

		//パラメータ初期化
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 1).SingleOrDefault());

		//オブジェクト取得
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj    = GameObject.FindGameObjectWithTag("CompanionParent");

		// Starts idle, so it walks until an attack is triggered.
		atkKbn = 0;
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		if (Time.timeScale == 0)
		{
			return;
		}

		//共通アップデート
		base.Update ();

		//生存中
		if(chrParam.hp > 0)
		{
			//初期位置から遠い場合は帰還
			Vector3 diff_0 = initPos - transform.position;
			// Over 40 units from home outside a boss stage, it restores HP and starts the return,
			// refreshing startTime each such frame.
			if(diff_0.magnitude > 40 && !CommonManagerScript.Instance.bossFlg)
			{
				//帰還
				chrParam.backFlg = true;

				//HP回復
				chrParam.hp = chrParam.maxHp;

				//帰還回避
				startTime = Time.timeSinceLevelLoad;
			}

			//AI
			if(chrParam.backFlg || !modelObject.activeSelf)
			{
				// Returning for over 15 s teleports it home.
				if((Time.timeSinceLevelLoad - startTime) > 15f)
				{
					transform.position = initPos;
				}

				//本拠地に戻る
				float aim;
				aim = GetAim(new Vector2(initPos.x, initPos.z),new Vector2(transform.position.x, transform.position.z));
				xAngle -= Mathf.Sin(aim * (3.1415926f / 180f)) * 0.1f;
				zAngle += Mathf.Cos(aim * (3.1415926f / 180f)) * 0.1f;

				//近づいたら戻る
				Vector3 diff = initPos - transform.position;
				// Within 2 units of home the return ends and steering is cleared.
				if(diff.magnitude < 2f)
				{
					chrParam.backFlg = false;
					xAngle = 0;
					yAngle = 0;
					zAngle = 0;
				}
			}
			else
			{
				// Targets are re-chosen once per second; in between, the last choice is kept.
				timeleft -= Time.deltaTime;
				if (timeleft <= 0.0) 
				{
					timeleft = 1.0f;

					//ターゲット指定
					if(UnityEngine.Random.Range(0,100) < 100)
					{
						// The companion wins only when it exists, is alive and is no farther than
						// the player.
						if(cmpObj == null)
						{
							targetKbn = 0;
						}
						else if(cmpObj.GetComponent<Character>().chrParam.hp <= 0)
						{
							targetKbn = 0;
						}
						else if(Vector3.Distance(cmpObj.transform.position,transform.position) > Vector3.Distance(playerObj.transform.position,transform.position))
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
					//プレイヤー追跡
					float aim;
					// Example: a player along +x gives aim 180°, so zAngle gains −0.1 and the
					// facing becomes 90°, whose forward is +x.
					aim = GetAim(new Vector2(playerObj.transform.position.x,playerObj.transform.position.z),new Vector2(transform.position.x, transform.position.z));
					xAngle -= Mathf.Sin(aim * (3.1415926f / 180f)) * 0.1f;
					zAngle += Mathf.Cos(aim * (3.1415926f / 180f)) * 0.1f;
				}
				else
				{
					//コンパニオン追跡
					float aim;
					aim = GetAim(new Vector2(cmpObj.transform.position.x,cmpObj.transform.position.z),new Vector2(transform.position.x, transform.position.z));
					xAngle -= Mathf.Sin(aim * (3.1415926f / 180f)) * 0.1f;
					zAngle += Mathf.Cos(aim * (3.1415926f / 180f)) * 0.1f;
				}
			}

			//スロウ
			if(speed == 0.1f)
			{
				// While frozen, steering is cleared so the slime stays still and keeps its facing.
				xAngle = 0;
				yAngle = 0;
				zAngle = 0;
			}
			
			if(((zAngle != 0)||(xAngle != 0)))
			{
				//角度取得
				float angle1 = GetAim(new Vector2(0f,0f),new Vector2(xAngle,-zAngle));
				transform.eulerAngles = new Vector3(0, angle1, 0);
			}
			
			Rigidbody rigid = GetComponent<Rigidbody>();
			
			// Velocity is written only while steering is nonzero and atkKbn is 0, so the leap and
			// lunge velocities set below are not overwritten during an attack.
			if((zAngle != 0)||(xAngle != 0))
			{
				if(atkKbn == 0 && moveFlg)
				{
					rigid.velocity = (transform.TransformDirection(Vector3.forward)) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 2 ;
				}
			}

			//スロウアニメーション
			if(speed != 0.1f)
			{
				// The idle wobble plays only when not attacking; the x/z and y scales swing in
				// opposite directions between 1.5 and 2.5.
				if(speed != 0.1f && atkKbn == 0)
				{
					transform.FindChild("ModelObject").transform.FindChild("slime").localScale = new Vector3(Mathf.Sin(Time.time*4)*0.5f+2f,-Mathf.Sin(Time.time*4)*0.5f+2f,Mathf.Sin(Time.time*4)*0.5f+2f);
				}
				//攻撃中
				if(atkKbn == 1)
				{
					// State 1: flatten, hide the search object and hold 0.5 s in state 2. While
					// frozen these blocks do not run, so the chain stalls at the next state until
					// the freeze ends.
					transform.FindChild("ModelObject").transform.FindChild("slime").localScale = new Vector3(2.5f,1f,2.5f);
					searchObj.SetActive(false);
					atkKbn = 2;
					StartCoroutine(_Attack1(0.5f)); 
				}
				if(atkKbn == 3)
				{
					// State 3: leap with forward speed 15×scale and upward speed 18+2×scale, e.g.
					// 15 and 20 at scale 1, then spend 1 s in state 4.
					transform.FindChild("ModelObject").transform.FindChild("slime").localScale = new Vector3(Mathf.Sin(Time.time*4)*0.1f+1.5f,-Mathf.Sin(Time.time*4)*0.1f+2.5f,Mathf.Sin(Time.time*4)*0.1f+1.5f);
					rigid.velocity = (transform.forward) * 15f * transform.localScale.x + new Vector3(0f,18f+(transform.localScale.x*2),0f);
					atkKbn = 4;
					StartCoroutine(_Attack2(1f)); 
				}
				if(atkKbn == 5)
				{
					// State 5: a flat forward lunge at 15, held 0.25 s in state 6.
					transform.FindChild("ModelObject").transform.FindChild("slime").localScale = new Vector3(Mathf.Sin(Time.time*4)*0.1f+2f,-Mathf.Sin(Time.time*4)*0.1f+2f,Mathf.Sin(Time.time*4)*0.1f+2f);
					rigid.velocity = (transform.forward) * 15f ;
					atkKbn = 6;
					StartCoroutine(_Attack3(0.25f)); 
				}
			}


			//移動を減速
			xAngle *= 0.9375f;
			yAngle *= 0.9375f;
			zAngle *= 0.9375f;
			
			//移動が規定値以下になったら停止
			if(Math.Abs(xAngle) < 0.05f)
				xAngle=0;
			if(Math.Abs(yAngle) < 0.05f)
				yAngle=0;
			if(Math.Abs(zAngle) < 0.05f)
				zAngle=0;


			//ボスの特殊能力
			if(bossFlg)
			{
				// Roughly a 2-in-1000 chance per frame, only while fewer than 3 EnemyParent
				// objects exist.
				if(UnityEngine.Random.Range(0,1000)<2 && GameObject.FindGameObjectsWithTag("EnemyParent").Length < 3)
				{
					float bossx = UnityEngine.Random.Range(-10f,10f) - 20;
					float bossy = UnityEngine.Random.Range(-10f,10f) - 20;
					float bossz = UnityEngine.Random.Range(-10f,10f) - 20;
					float genx = UnityEngine.Random.Range(-10f,10f);
					// Each of the three summons gets its own x in −30..−10 and z in −10..10.
					float geny = UnityEngine.Random.Range(-10f,10f);
					float genz = UnityEngine.Random.Range(-10f,10f);

					//ギミックオブジェクトを追加(召喚予告サークル)
					GameObject gimmick1 = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Event/StormSphereBlast"));
					gimmick1.transform.position = new Vector3(bossx,1f,genx);
					Destroy(gimmick1,2f);
					
					GameObject gimmick2 = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Monster/Slime"));
					// Summoned slimes drop recovery items on death.
					gimmick2.GetComponent<SlimeScript>().recoverDropFlg = true;
					gimmick2.transform.position = new Vector3(bossx,1f,genx);
					
					//ギミックオブジェクトを追加(召喚予告サークル)
					gimmick1 = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Event/StormSphereBlast"));
					gimmick1.transform.position = new Vector3(bossy,1f,geny);
					Destroy(gimmick1,2f);
					
					gimmick2 = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Monster/Slime"));
					gimmick2.GetComponent<SlimeScript>().recoverDropFlg = true;
					gimmick2.transform.position = new Vector3(bossy,1f,geny);

					//ギミックオブジェクトを追加(召喚予告サークル)
					gimmick1 = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Event/StormSphereBlast"));
					gimmick1.transform.position = new Vector3(bossz,1f,genz);
					Destroy(gimmick1,2f);
					
					gimmick2 = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Monster/Slime"));
					gimmick2.GetComponent<SlimeScript>().recoverDropFlg = true;
					gimmick2.transform.position = new Vector3(bossz,1f,genz);
				}
			}
		}

		//死んだ
		if(chrParam.hp <= 0 && deathFlg == false)
		{
			//経験値取得
			DataManagerScript.Instance.getData.exp += 5 * DataManagerScript.Instance.userData.escapeLayer;

			//消滅ゲージ解消
			int minus = (int)(100000f / (45+DataManagerScript.Instance.userData.escapeLayer*3));
			// Float division, then truncation: layer 2 gives 100000/51 ≈ 1960.78, so 1960, with
			// the gauge capped at 100000.
			DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] += minus;
			if(DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] > 100000)
			{
				DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] = 100000;
			}

			deathFlg = true;

			// Tutorial slimes skip every drop branch; the experience and gauge above still apply.
			if(!tutorialFlg)
			{
				if(recoverDropFlg)
				{
					//回復アイテムドロップ
					CommonManagerScript.Instance.GetRecover(this.gameObject);
				}
				else if(bossFlg)
				{
					//ボス報酬の処理
					GameObject bossDrop = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Etc/BossDrop"));
					bossDrop.transform.position = this.gameObject.transform.position;
				}
				else
				{
					//アイテムドロップ
					CommonManagerScript.Instance.GetItem(chrParam,this.gameObject,0);
				}
			}

			//エフェクト
			GameObject damage = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Effect/DeathEffect"));
			damage.transform.position = new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y+0.5f,this.gameObject.transform.position.z);
			Destroy(damage,2f);

			//敵消滅
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// The squash hold ends and the leap state begins.
	/// </summary>
	public IEnumerator _Attack1(float time)
    {
		yield return new WaitForSeconds(time);
		atkKbn = 3; 
    }

	/// <summary>
	/// The leap ends and the lunge state begins.
	/// </summary>
	public IEnumerator _Attack2(float time)
    {
		yield return new WaitForSeconds(time);
		atkKbn = 5; 
    }

	/// <summary>
	/// The attack ends: hits are forgotten so the next attack can damage the same targets, the
	/// search object returns, and walking resumes.
	/// </summary>
	public IEnumerator _Attack3(float time)
    {
		yield return new WaitForSeconds(time);
		hitList.Clear();
		searchObj.SetActive(true);
		atkKbn = 0; 
    }
	
	
	/* 指定された2点から角度を求める(戻り値：度 */
	public float GetAim(Vector2 p1, Vector2 p2)
	{
		// Returns the angle in degrees of the vector p1→p2, in −180..180; e.g. (0,0)→(1,0) gives
		// 0.
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}

	//凍結異常
	protected override IEnumerator _AilmentFreeze(float time)
	{
		// Speed 0.1 marks the freeze for Update and pauses the attack chain; it is restored to a
		// fixed 6 after time seconds.
		speed = 0.1f;
		yield return new WaitForSeconds(time);
		speed = 6;
	}

	
	// triggger
	protected virtual void OnTriggerStay(Collider c)
	{
		// Only the player and the companion take contact damage.
		if(c.gameObject.tag == "PlayerParent"||c.gameObject.tag == "CompanionParent")
		{
			// Damage lands only in leap/lunge states 4–6, at most once per target per attack.
			if(!hitList.Contains(c.gameObject.GetInstanceID ()) && (atkKbn >= 4 && atkKbn <= 6  ))
			{
				Vector3 hitPosition = c.ClosestPointOnBounds(transform.position);

				hitList.Add(c.gameObject.GetInstanceID());
				float x = c.gameObject.transform.position.x - gameObject.transform.position.x;
				float z = c.gameObject.transform.position.z - gameObject.transform.position.z;
				// Knockback points from the slime to the target: a target on +x gives rad 0 and a
				// Y rotation of 90°, so forward is +x, scaled by 20.
				float rad = Mathf.Atan2(z,x);
				Quaternion aimRotation = new Quaternion();
				aimRotation.eulerAngles = new Vector3(0,-rad * Mathf.Rad2Deg + 90f,0);
				// The victim's params compute the damage against the slime's params with factor 1,
				// then apply it with the knockback and the contact point.
				int aimDmg = c.gameObject.GetComponent<Character>().chrParam.SetDamage(chrParam,1);
				c.gameObject.GetComponent<Character>().Damage(aimDmg, aimRotation * Vector3.forward * 20f,hitPosition, (int)0 ,null);
			}
		}
	}
}
