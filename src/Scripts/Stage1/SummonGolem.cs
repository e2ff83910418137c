/*
 * Drives a golem summoned in the boss fight that chases the player or companion using the same
 * steering-vector scheme as the stage's other chasers. When the golem's hp reaches zero, it
 * cancels the boss's special moves and stuns it. Chasing pauses while the Attack1 animation plays,
 * and atkKbn follows that animation state.
 */
using UnityEngine;
using System.Linq;

public class SummonGolem : Human {
	
	public GameObject target = null; //物がぶつかったことを検知している物体の情報
	
	private float xAngle = 0f; //X軸回転量
	private float yAngle = 0f; //Y軸回転量
	private float zAngle = 0f; //Z軸回転量
	
	private int colorCount = 0; //ダメージ時の点滅用
	
	private float startTime = 0f;

	private GameObject playerObj = null; //プレイヤーオブジェクト
	private GameObject cmpObj = null; //コンパニオンオブジェクト
	private int targetKbn = 0; //0:プレイヤー 1:コンパニオン

	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;

	/// <summary>
	/// This factor is applied to the master max hp in Start. For example, a master maxHp of 200
	/// with hpRate 0.5 gives 100, and hp starts full.
	/// </summary>
	public float hpRate = 1.0f;

	private float timeleft = 1f;	// 経過時間

	protected override void Start() {
		speed = 6.0f;

		base.Start();

		// Loads the stats from the master record with seq 12. This must happen before the hpRate
		// scaling below.
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => (m.seq == 12)).SingleOrDefault());
		atkKbn = 1;
		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

		chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
		chrParam.hp = chrParam.maxHp;
	}

	public GameObject getTarget(){
		return target;
	}
	
	protected override void Update () {
		//ゲームストップ中の時は処理しないのだ-------------------------------------
		if (Time.timeScale == 0)
		{
			return;
		}
		//--------------------------------------------------------------------------

		if (chrParam.hp <= 0 && !deathFlg) {
			// While hp is zero or below and deathFlg is unset, this runs every frame. It looks up
			// the boss by its clone name, clears all three special flags and their animator bools,
			// and triggers Stun.
			IvanScript ivan = GameObject.Find ("ivanBoss(Clone)").GetComponent<IvanScript>();
			ivan.anim.SetBool("SP1Flg", false);
			ivan.anim.SetBool("SP2Flg", false);
			ivan.anim.SetBool("SP3Flg", false);
			ivan.sp1Flg = false;
			ivan.sp2Flg = false;
			ivan.sp3Flg = false;
			ivan.anim.SetBool("StunFlg", true);
			ivan.anim.SetTrigger("Stun");
		}

		base.Update ();

		
		// The golem picks a target and steers only while alive and not playing Attack1, so it
		// stays in place during its swing.
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0){
			//Updateでは1秒ごとに変数timeleftを減らしていく
			timeleft -= Time.deltaTime;
			
			//もしその変数timeleftが0以下になったら、
			if( timeleft <= 0.0 ){
				timeleft = 1f;
				// The roll always passes, since it yields 0 to 99. The target is re-picked every
				// second and favors the companion when it is alive and no farther away than the
				// player.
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
				zAngle += Mathf.Cos((aim) * Mathf.Deg2Rad) * 0.1f;
			} else {
				//------目的地との角度を計算-------------------
				
				float aim = GetAim (new Vector2 (cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2 (this.transform.position.x, this.transform.position.z));
				
				//角度を計算して向かうべき方向にopponentObjectを回転させます------------
				
				xAngle -= Mathf.Sin((aim) * Mathf.Deg2Rad) * 0.1f;
				zAngle += Mathf.Cos((aim) * Mathf.Deg2Rad) * 0.1f;
			}
		}

		// When the animator is stopped, the steering vector is cleared so the golem neither turns
		// nor moves.
		if(anim.speed == 0){
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}
		//-----キャラクターを回転させる量と方向もセットする-----------
		if(-zAngle != 0 || xAngle != 0){
			// Faces along the steering vector, using atan2(-zAngle, xAngle) in degrees as the Y
			// rotation.
			float aim = GetAim (new Vector2 (0, 0), new Vector2 (xAngle, -zAngle));
			
			transform.eulerAngles = new Vector3 (0f, aim, 0f);
		}
		//--------------------------------------------------------
		
		Rigidbody chrRigidbody = this.GetComponent<Rigidbody>();
		
		//-------キャラクターを指定した方向に進める処理--------------
		if(zAngle != 0 || xAngle != 0){
			// Moves at a fixed 7.5 and plays Run only while steering and moveFlg are both set.
			// Otherwise Run is turned off.
			if(moveFlg){
				anim.SetBool("Run", true);
				chrRigidbody.velocity = this.transform.forward * 7.5f;
			} else {
				anim.SetBool("Run", false);
			}
		} else {
			anim.SetBool("Run", false);
		}
		
		// atkKbn is 1 during Attack1 and falls to 0 once it ends. The 1 set in Start therefore
		// lasts only until the first frame outside Attack1.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1")){
			atkKbn = 1;
		} else if(atkKbn == 1){
			atkKbn = 0;
		}
		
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
	}
	
	//------二点間の角度を計算する関数-------------------------
	public float GetAim(Vector2 p1, Vector2 p2) {
		// Returns the angle of the vector from p1 to p2 in degrees, from -180 to 180.
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy, dx);
		
		return rad * Mathf.Rad2Deg;
	}
	//----------------------------------------------------------
	
}
