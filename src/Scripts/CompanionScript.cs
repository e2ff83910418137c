/*
 * Drives an AI companion that fights beside the player, following them and attacking nearby
 * enemies. Start reads the companion's save entry from DataManagerScript, swaps in the soul model
 * and animator avatar, builds the weapon hit colliders, weapon meshes and animator controller for
 * the weapon type, and creates its HP and info UI. Update then runs each unpaused frame: it picks
 * combat or follow behaviour from enemy and player distances, and turns hit colliders on or off to
 * match the current attack animation state. Speech bubbles are tracked in hukidasiList so that
 * each new bubble hides the ones before it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CompanionScript : Human {

	/// <summary>
	/// Found by the name "Player" at the end of Start; Update measures the 5, 20 and teleport
	/// distances against it, so a scene with no object of that name fails on the first controlled
	/// frame.
	/// </summary>
	private GameObject playerObj;
	//セリフ表示用
	private List<GameObject>hukidasiList;
	//基礎スピード
	private float spd = 0f;
	//移動ロック用フラグ
	private bool lockFlg = false;
	//コンパニオンのセーブデータ
	private CompanionData cmpData;
	//近くに敵がいる際、ターゲットに設定するオブジェクト
	private GameObject targetObj = null;
	//攻撃行動フラグ
	private bool atkFlg = false;
	//行動フラグ
	private int cmvKbn = -1;
	/// <summary>
	/// Countdown, in seconds of time spent within attack range, between weapon-skill rolls; it is
	/// reset to 2 on each roll.
	/// </summary>
	private float timeleft = 2.0f;
	/// <summary>
	/// One-second countdown that drives the soul-specific passive effects in Update.
	/// </summary>
	private float timeleft2 = 1f;
	/// <summary>
	/// Set when the player gets more than 20 units away during combat; while set, the combat branch
	/// is skipped and the follow branch runs until the companion is back within 5 units.
	/// </summary>
	private bool backFlg = false;
	// 重力
	public float gravity = 20.0f;
	// 移動速度
	private float Speed = 6.0f;
	//メニュー表示フラグ（カメラ用）
	[HideInInspector]
	public bool menuFlg = false;
	//移動制御フラグ
	[HideInInspector]
	public bool controlFlg = true;
	//色遷移フラグ
	public int colorCount = 0;
	//左ジョイスティックタッチフラグ
	private bool leftTouchFlg = false;
	//右ジョイスティックタッチフラグ
	private bool rightTouchFlg = false;
	//開始地点
	private Vector2 firstPosition = Vector2.zero;

	//タッチ位置（移動用）
	private Vector2 pos;

	//移動方向
	private Vector3 moveDirection = Vector3.zero;

	//罠ヒット時刻
	private float trapTime = 0f;
	/// <summary>
	/// Weapon type and the two skill ids, taken from the save data's weapon entry and passed
	/// unchanged to SpecialMoveManagerScript.ExecuteSkill.
	/// </summary>
	private int weaponType = 0;
	private int weaponSkill1 = 0;
	private int weaponSkill2 = 0;
	private Vector2 skillPosition1  = Vector2.zero;
	private Vector2 skillPosition2 = Vector2.zero;
	private float xAngle = 0f;
	private float yAngle = 0f;
	private float zAngle = 0f;
	/// <summary>
	/// Level time when backFlg was last set; once 5 seconds have passed, a companion still more
	/// than 5 units from the player is teleported to them.
	/// </summary>
	private float startTime = 0f;

	/// <summary>
	/// Hit colliders for attack stages 1 to 3; slots 4 to 6 hold the second-hand colliders and are
	/// filled only for weapon type 2, so they stay null for other types and every use checks for
	/// null.
	/// </summary>
	private Collider atkCollider1;
	private Collider atkCollider2;
	private Collider atkCollider3;
	private Collider atkCollider4;
	private Collider atkCollider5;
	private Collider atkCollider6;

	/// <summary>
	/// Loads the companion's save entry, the soul model, the weapon setup and the UI, in that
	/// order, before the first Update.
	/// </summary>
	protected override void Start () {
		//インスタンスの取得
		cmpData = DataManagerScript.Instance.comData[DataManagerScript.Instance.getData.comIdx];

		// base.Start runs before chrParam, anim and childObject are touched here, and its default
		// speed is then overwritten with 6.
		base.Start ();
		speed = 6f;
		chrParam.SetParam (cmpData.chrData);
		chrParam.chrType = 2;
		chrParam.hp = DataManagerScript.Instance.getData.comHp;
		chrParam.sp = DataManagerScript.Instance.getData.comSp;

		//セリフ表示リストの生成
		hukidasiList = new List<GameObject> ();

		// Live HP and SP come from the current save data rather than from cmpData.chrData, so
		// values carried over from earlier play replace the ones SetParam just applied.
		atkFlg = true;

		//装備マネージャの取得
		EquipManagerScript em = EquipManagerScript.Instance;
		// The model left by the base class is destroyed and replaced by the soul's prefab; if no
		// soul master row matches, no new model is created.
		Destroy (childObject);
		var soulData = cmpData.soulData;
		// SingleOrDefault gives null when no soulMaster row has the saved soulSeq and throws if
		// more than one does; the anonymous pair keeps the save data next to the master row.
		var result = DataManagerScript.Instance.masterData.soulMaster.Where(sm=>sm.seq==cmpData.soulData.soulSeq).Select (sm => new { sd=soulData,sm=sm}).SingleOrDefault();
		if (result!=null) {	
			chrParam.soulSeq = result.sm.seq;
			childObject = (GameObject)Instantiate(Resources.Load("Prefabs/Chr/"+result.sm.fileName));
			childObject.transform.position = transform.position;
			childObject.transform.rotation = transform.rotation;
			childObject.transform.parent = modelObject.transform;
			childObject.SetLayer ("Companion");
			//アニメーションの設定
			anim.avatar = Instantiate (((GameObject)Resources.Load("Model/" + result.sm.fileName)).GetComponent<Animator>().avatar);
		}
		// The collider set is chosen from the save data's weaponType, while the animator
		// controller further down is chosen from the master row's weaponType.
		WeaponData wepData = cmpData.wepData; 
		var result2 = DataManagerScript.Instance.masterData.weaponMaster.Where(wm=>wm.seq==cmpData.wepData.weaponSeq).Select(wm => new { wd=wepData,wm=wm}).SingleOrDefault();
		if (result2 != null) {	
			weaponType = result2.wd.weaponType;
			weaponSkill1 = result2.wd.equipSkill1;
			weaponSkill2 = result2.wd.equipSkill2;
			// Each case creates three collider prefabs at the companion's position and rotation
			// and parents them to it; parentObject on each Hit points back here so hits are
			// attributed to this companion, and all start disabled until Update sees an attack
			// state.
			switch (weaponType) {
				// 片手剣
				case 0:
					GameObject colliderObj = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider1"));
					colliderObj.transform.position = transform.position;
					colliderObj.transform.rotation = transform.rotation;
					colliderObj.transform.SetParent (transform);
					colliderObj.GetComponent<Hit> ().parentObject = this;
					atkCollider1 = colliderObj.GetComponent<Collider>();
					atkCollider1.enabled = false;

					GameObject colliderObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider2"));
					colliderObj2.transform.position = transform.position;
					colliderObj2.transform.rotation = transform.rotation;
					colliderObj2.transform.SetParent (transform);
					colliderObj2.GetComponent<Hit> ().parentObject = this;
					atkCollider2 = colliderObj2.GetComponent<Collider>();
					atkCollider2.enabled = false;

					GameObject colliderObj3 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider3"));
					colliderObj3.transform.position = transform.position;
					colliderObj3.transform.rotation = transform.rotation;
					colliderObj3.transform.SetParent (transform);
					colliderObj3.GetComponent<Hit> ().parentObject = this;
					atkCollider3 = colliderObj3.GetComponent<Collider>();
					atkCollider3.enabled = false;
					break;
				// 両手剣
				case 1:
					GameObject colliderObj4 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider1"));
					colliderObj4.transform.position = transform.position;
					colliderObj4.transform.rotation = transform.rotation;
					colliderObj4.transform.SetParent (transform);
					colliderObj4.GetComponent<Hit> ().parentObject = this;
					atkCollider1 = colliderObj4.GetComponent<Collider>();
					atkCollider1.enabled = false;

					GameObject colliderObj5 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider2"));
					colliderObj5.transform.position = transform.position;
					colliderObj5.transform.rotation = transform.rotation;
					colliderObj5.transform.SetParent (transform);
					colliderObj5.GetComponent<Hit> ().parentObject = this;
					atkCollider2 = colliderObj5.GetComponent<Collider>();
					atkCollider2.enabled = false;

					GameObject colliderObj6 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider3"));
					colliderObj6.transform.position = transform.position;
					colliderObj6.transform.rotation = transform.rotation;
					colliderObj6.transform.SetParent (transform);
					colliderObj6.GetComponent<Hit> ().parentObject = this;
					atkCollider3 = colliderObj6.GetComponent<Collider>();
					atkCollider3.enabled = false;
					break;
				// 双剣
				case 2:
					// Dual-sword prefabs each contain two children, suffixed _1 and _2; the _1
					// colliders fill slots 1 to 3 and the _2 colliders fill slots 4 to 6, so both
					// blades switch with the same attack stage.
					GameObject colliderObj7 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/DualSwdAtkCollider1"));
					colliderObj7.transform.position = transform.position;
					colliderObj7.transform.rotation = transform.rotation;
					colliderObj7.transform.SetParent (transform);
					colliderObj7.transform.FindChild ("DualSwdAtkCollider1_1").GetComponent<Hit> ().parentObject = this;
					colliderObj7.transform.FindChild ("DualSwdAtkCollider1_2").GetComponent<Hit> ().parentObject = this;
					atkCollider1 = colliderObj7.transform.FindChild ("DualSwdAtkCollider1_1").GetComponent<Collider> ();
					atkCollider4 = colliderObj7.transform.FindChild ("DualSwdAtkCollider1_2").GetComponent<Collider> ();
					atkCollider1.enabled = false;
					atkCollider4.enabled = false;

					GameObject colliderObj8 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/DualSwdAtkCollider2"));
					colliderObj8.transform.position = transform.position;
					colliderObj8.transform.rotation = transform.rotation;
					colliderObj8.transform.SetParent (transform);
					colliderObj8.transform.FindChild ("DualSwdAtkCollider2_1").GetComponent<Hit> ().parentObject = this;
					colliderObj8.transform.FindChild ("DualSwdAtkCollider2_2").GetComponent<Hit> ().parentObject = this;
					atkCollider2 = colliderObj8.transform.FindChild ("DualSwdAtkCollider2_1").GetComponent<Collider> ();
					atkCollider5 = colliderObj8.transform.FindChild ("DualSwdAtkCollider2_2").GetComponent<Collider> ();
					atkCollider2.enabled = false;
					atkCollider5.enabled = false;

					GameObject colliderObj9 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/DualSwdAtkCollider3"));
					colliderObj9.transform.position = transform.position;
					colliderObj9.transform.rotation = transform.rotation;
					colliderObj9.transform.SetParent (transform);
					colliderObj9.transform.FindChild ("DualSwdAtkCollider3_1").GetComponent<Hit> ().parentObject = this;
					colliderObj9.transform.FindChild ("DualSwdAtkCollider3_2").GetComponent<Hit> ().parentObject = this;
					atkCollider3 = colliderObj9.transform.FindChild ("DualSwdAtkCollider3_1").GetComponent<Collider> ();
					atkCollider6 = colliderObj9.transform.FindChild ("DualSwdAtkCollider3_2").GetComponent<Collider> ();
					atkCollider3.enabled = false;
					atkCollider6.enabled = false;
					break;
				// 槍
				case 3:
					GameObject colliderObj10 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider1"));
					colliderObj10.transform.position = transform.position;
					colliderObj10.transform.rotation = transform.rotation;
					colliderObj10.transform.SetParent (transform);
					colliderObj10.GetComponent<Hit> ().parentObject = this;
					atkCollider1 = colliderObj10.GetComponent<Collider>();
					atkCollider1.enabled = false;

					GameObject colliderObj11 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider2"));
					colliderObj11.transform.position = transform.position;
					colliderObj11.transform.rotation = transform.rotation;
					colliderObj11.transform.SetParent (transform);
					colliderObj11.GetComponent<Hit> ().parentObject = this;
					atkCollider2 = colliderObj11.GetComponent<Collider>();
					atkCollider2.enabled = false;

					GameObject colliderObj12 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider3"));
					colliderObj12.transform.position = transform.position;
					colliderObj12.transform.rotation = transform.rotation;
					colliderObj12.transform.SetParent (transform);
					colliderObj12.GetComponent<Hit> ().parentObject = this;
					atkCollider3 = colliderObj12.GetComponent<Collider>();
					atkCollider3.enabled = false;
					break;
				// 杖
				case 4: 
					GameObject colliderObj13 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/StaffAtkCollider1"));
					colliderObj13.transform.position = transform.position;
					colliderObj13.transform.rotation = transform.rotation;
					colliderObj13.transform.SetParent (transform);
					colliderObj13.GetComponent<Hit> ().parentObject = this;
					atkCollider1 = colliderObj13.GetComponent<Collider>();
					atkCollider1.enabled = false;

					GameObject colliderObj14 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/StaffAtkCollider2"));
					colliderObj14.transform.position = transform.position;
					colliderObj14.transform.rotation = transform.rotation;
					colliderObj14.transform.SetParent (transform);
					colliderObj14.GetComponent<Hit> ().parentObject = this;
					atkCollider2 = colliderObj14.GetComponent<Collider>();
					atkCollider2.enabled = false;

					GameObject colliderObj15 = (GameObject)Instantiate(Resources.Load("Prefabs/Collider/StaffAtkCollider3"));
					colliderObj15.transform.position = transform.position;
					colliderObj15.transform.rotation = transform.rotation;
					colliderObj15.transform.SetParent (transform);
					colliderObj15.GetComponent<Hit> ().parentObject = this;
					atkCollider3 = colliderObj15.GetComponent<Collider>();
					atkCollider3.enabled = false;
					break;
			}
			// Picks one weapon effect index: 1 when the weapon's rare is 4, then replaced by
			// whichever element or stat rate is strictly highest, checked in the order fire, ice,
			// poison, thunder, hp, sp. Example: fireRate 10, iceRate 30, hpRate 30 gives 3,
			// because 30 is not greater than the running max of 30. With rare not 4 and all rates
			// 0 it stays 0, and no effect is applied.
			int effIdx = 0;
			int max = 0;
			if (result2.wd.rare==4) {
				effIdx = 1;
			}
			if (cmpData.chrData.fireRate>max) {
				effIdx = 2;
				max = cmpData.chrData.fireRate;
			}
			if (cmpData.chrData.iceRate>max) {
				effIdx = 3;
				max = cmpData.chrData.iceRate;
			}
			if (cmpData.chrData.poisonRate>max) {
				effIdx = 4;
				max = cmpData.chrData.poisonRate;
			}
			if (cmpData.chrData.thunderRate>max) {
				effIdx = 5;
				max = cmpData.chrData.thunderRate;
			}
			if (cmpData.chrData.hpRate>max) {
				effIdx = 6;
				max = cmpData.chrData.hpRate;
			}
			if (cmpData.chrData.spRate>max) {
				effIdx = 7;
				max = cmpData.chrData.spRate;
			}
			//メイン武器を装備
			if (!string.IsNullOrEmpty (result2.wm.fileName)) {
				// The main weapon attaches to the right-hand bone path inside the soul model, is
				// turned 60 degrees on z and has its x scale negated, then is parented so it
				// follows the hand animation.
				GameObject holderObj = childObject.transform.FindChild ("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
				GameObject toolObj = (GameObject)Instantiate(Resources.Load("Prefabs/Weapon/"+result2.wm.fileName));
				toolObj.transform.position = holderObj.transform.position;
				toolObj.transform.rotation = holderObj.transform.rotation;
				toolObj.transform.eulerAngles += new Vector3(0f,0f,60f);
				toolObj.transform.localScale = new Vector3(toolObj.transform.localScale.x*-1,toolObj.transform.localScale.y,toolObj.transform.localScale.z);
				toolObj.transform.SetParent (holderObj.transform);
				toolObj.SetLayer ("Companion");
				if (toolObj.GetComponent<WeaponScript> () != null) {
					toolObj.GetComponent<WeaponScript> ().parentObject = this;
				}
				if (toolObj.GetComponent<Hit> () != null) {
					toolObj.GetComponent<Hit> ().parentObject = this;
				}
				if (effIdx > 0) {
					CommonManagerScript.Instance.SetWeaponEffect (toolObj, effIdx); 
				}
			}
			//サブ武器を装備
			if (!string.IsNullOrEmpty (result2.wm.subName)) {
				// The sub weapon attaches to the left-hand bone and is turned the opposite way, by
				// -60 degrees, without the scale flip.
				GameObject holderObj = childObject.transform.FindChild ("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
				GameObject toolObj = (GameObject)Instantiate(Resources.Load("Prefabs/Weapon/"+result2.wm.subName));
				toolObj.transform.position = holderObj.transform.position;
				toolObj.transform.rotation = holderObj.transform.rotation;
				toolObj.transform.eulerAngles += new Vector3(0f,0f,-60f);
				toolObj.transform.SetParent (holderObj.transform);
				toolObj.SetLayer ("Companion");
				if (toolObj.GetComponent<WeaponScript> () != null) {
					toolObj.GetComponent<WeaponScript> ().parentObject = this;
				}
				if (toolObj.GetComponent<Hit> () != null) {
					toolObj.GetComponent<Hit> ().parentObject = this;
				}
				if (effIdx > 0) {
					CommonManagerScript.Instance.SetWeaponEffect (toolObj, effIdx); 
				}
			}
			//モーションコントローラーの変更
			switch(result2.wm.weaponType){
				// 片手剣
				case 0:
					// A fresh copy of the controller is instantiated for this Animator; a
					// weaponType outside 0 to 4 leaves the controller from base.Start in place.
					anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/SwdAnim"));
					break;
				// 両手剣
				case 1:
					anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/LongSwdAnim"));
					break;
				// 双剣
				case 2:
					anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/DualSwdAnim"));
					break;
				// 槍
				case 3:
					anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/SpearAnim"));
					break;
				// 杖
				case 4: 
					anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/StaffAnim"));
					break;
			}
		}

		// Player lookup happens only once, so the player object must already exist when the
		// companion starts.
		playerObj = GameObject.Find ("Player");


		// Starting trapTime at level time makes the trap warning stay quiet for the first 5
		// seconds.
		trapTime = Time.timeSinceLevelLoad;

		//HPの表示
		GameObject hpTextObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/CmpHpText"));
		// The HP text goes under Canvas/MainPanel with unit scale and a zero anchored position;
		// its "text" child shows the soul's name.
		GameObject canvas = GameObject.Find ("Canvas").transform.FindChild("MainPanel").gameObject;
		hpTextObj.transform.SetParent (canvas.transform);
		hpTextObj.transform.localScale = new Vector3 (1, 1, 1);
		var rt2 = hpTextObj.GetComponent<RectTransform> ();
		rt2.anchoredPosition = new Vector2(0, 0);
		hpTextObj.transform.FindChild("text").GetComponent<UnityEngine.UI.Text> ().text = cmpData.soulData.name;

		// The info panel is parented to the scene object with this exact name; GameObject.Find
		// returns null if it is missing.
		GameObject panelObj = GameObject.Find ("RB_PREFAB_VSPLIT_with_camera").gameObject;
		GameObject infObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/CmpInfObj"));
		infObj.transform.SetParent (panelObj.transform);
		//イブリスの場合は火球を表示
		if(chrParam.soulSeq==12){
			// For soulSeq 12, two fire balls are spawned 1.5 units below the companion facing
			// opposite ways (0 and 180 degrees); both glow children use a damage rate of 0.2 and
			// point back to this object.
			GameObject fireObj1 = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/FireBall"));
			fireObj1.transform.position = new Vector3 (transform.position.x,transform.position.y-1.5f,transform.position.z);
			fireObj1.transform.rotation = Quaternion.Euler (0,0,0);
			fireObj1.GetComponent<FireBallScript> ().parentObject = gameObject;
			fireObj1.transform.FindChild ("FireMeshGlow").GetComponent<FireBallScript2> ().parentObject = gameObject;
			fireObj1.transform.FindChild ("FireMeshGlow").GetComponent<FireBallScript2> ().dmgRate = 0.2f;
			GameObject fireObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/FireBall"));
			fireObj2.transform.position = new Vector3 (transform.position.x,transform.position.y-1.5f,transform.position.z);
			fireObj2.transform.rotation = Quaternion.Euler (0,180,0);
			fireObj2.GetComponent<FireBallScript> ().parentObject = gameObject;
			fireObj2.transform.FindChild ("FireMeshGlow").GetComponent<FireBallScript2> ().parentObject = gameObject;
			fireObj2.transform.FindChild ("FireMeshGlow").GetComponent<FireBallScript2> ().dmgRate = 0.2f;
		}
	}


	/// <summary>
	/// Runs combat or follow logic only while control and movement are allowed and HP is above 0;
	/// dialogue at death runs outside that gate.
	/// </summary>
	protected override void Update () {
		// A time scale of 0 means the game is paused, so no AI, timers or colliders change.
		if (Time.timeScale == 0) {
			return;
		}
		// A companion that has fallen below y = -10 is put back at y = 0.5 at the same x and z.
		if (transform.position.y < -10) {
			transform.position = new Vector3 (transform.position.x, 0.5f, transform.position.z);
		}
		base.Update();
		if (controlFlg&&moveFlg&&chrParam.hp>0) {
			AnimatorStateInfo currentBaseState = anim.GetCurrentAnimatorStateInfo(0);

			//セリフ表示
			hukidasiList.RemoveAll (h => h == null);
			// Destroyed bubbles are purged first, so HP warnings appear only when no other bubble
			// is showing. With maxHp 100, HP 30 gives the first warning and HP 15 the second; each
			// bubble lasts 2 seconds, so the warning repeats every 2 seconds while HP stays in
			// range.
			if (hukidasiList.Count == 0) {
				if (chrParam.hp >= chrParam.maxHp * 0.2f && chrParam.hp < chrParam.maxHp * 0.4f) {
					Hukidasi("ちょっとやばいかも",2f);
				}
				else if (chrParam.hp < chrParam.maxHp * 0.2f) {
					Hukidasi("死にそう・・・",2f);
				}
			} 
			//戦闘行動
			GameObject enemyObj = serchTag (gameObject,"EnemyParent");
			//敵が近くにいて、後ろに下がる行動を取っていない
			if (enemyObj != null && (enemyObj.transform.position - transform.position).magnitude < 10f && !backFlg) {
				//助けに行く
				//テキスト
				if (cmvKbn != 1) {
					// cmvKbn records the last announced mode (1 combat, 0 follow, -1 not yet set),
					// so each announcement appears only when the mode changes. This branch is
					// taken only for a living enemy within 10 units while backFlg is clear.
					Hukidasi("敵を発見！攻撃します！",2f);
					cmvKbn = 1;
				}
				//敵の方向へ向く
				float kakudo = GetAim (new Vector2(transform.position.z, transform.position.x), new Vector2(enemyObj.transform.position.z, enemyObj.transform.position.x));
				// Yaw is computed from the x/z plane so the companion faces the enemy without
				// pitching.
				transform.eulerAngles = new Vector3 (0, kakudo, 0);
				//基準より近ければ攻撃
				if ((enemyObj.transform.position - transform.position).magnitude < 4f) {
					// The Combo integer mirrors the current attack state (Attack1 to Attack3 gives
					// 1 to 3, anything else gives 0), which the animator is expected to use to
					// chain the next hit while Attack keeps firing.
					anim.SetTrigger ("Attack");
					if(currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack1")) {
						anim.SetInteger ("Combo", 1);	
					} else if(currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack2")) {
						anim.SetInteger ("Combo", 2);
					} else if(currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack3")) {
						anim.SetInteger ("Combo", 3);	
					} else {
						anim.SetInteger ("Combo",0);
					}
					// This timer only counts down while an enemy is within 4 units, so rolls
					// happen after 2 seconds of close combat.
					timeleft -= Time.deltaTime;
					if (timeleft <= 0.0) {
						timeleft = 2.0f;
						// Range(0,100) on integers yields 0 to 99, so each roll has a 25% chance
						// of a skill, split evenly between skill 1 and skill 2 (12.5% each).
						if(UnityEngine.Random.Range(0,100)<25){
							if(UnityEngine.Random.Range(0,100)<50){
								bool f;
								//表示済みのセリフはfalseにする
								do{
									// Removing from a List during foreach throws, so after
									// removing one destroyed entry the loop breaks and starts
									// over; it ends after a full pass that only hides bubbles.
									f = false;
									foreach(GameObject childObj in hukidasiList){
										if (childObj == null) {
											hukidasiList.Remove (childObj);
											f = true;
											break;
										} 
										childObj.SetActive (false);
									}
								}
								while(f);
								//武器スキル発動
								GameObject restNumberObj = SpecialMoveManagerScript.Instance.ExecuteSkill(weaponType,weaponSkill1,gameObject,anim);
								// A returned object is tracked with the bubbles so the next speech
								// bubble hides it.
								if (restNumberObj != null) {
									hukidasiList.Add (restNumberObj);
								}
							}
							else{
								bool f;
								//表示済みのセリフはfalseにする
								do{
									f = false;
									foreach(GameObject childObj in hukidasiList){
										if (childObj == null) {
											hukidasiList.Remove (childObj);
											f = true;
											break;
										}
										childObj.SetActive (false);
									}
								}
								while(f);
								//武器スキル発動
								GameObject restNumberObj = SpecialMoveManagerScript.Instance.ExecuteSkill(weaponType,weaponSkill2,gameObject,anim);
								if (restNumberObj != null) {
									hukidasiList.Add (restNumberObj);
								}
							}
						}
					}
				} else {
					//でなければダッシュ
					Rigidbody rb = GetComponent<Rigidbody> ();
					// Beyond 4 units the companion dashes forward at a fixed 12.5 units per second
					// along its facing, which was just turned toward the enemy.
					rb.velocity = transform.forward * 12.5f;
					anim.SetBool ("Run", true);
				}

				//プレイヤーに置いて行かれないよう行動を調整
				if ((playerObj.transform.position - transform.position).magnitude > 20f) {
					// Falling more than 20 units behind the player switches to follow mode and
					// starts the 5-second teleport timer.
					Hukidasi("待ってください！",2f);
					backFlg = true;
					startTime = Time.timeSinceLevelLoad;
					cmvKbn = 0;
				}
			}
			//移動行動
			else {
				//プレイヤーから離れすぎていたら追いかける
				if ((transform.position - playerObj.transform.position).magnitude > 5f) {
					//テキスト
					if (cmvKbn != 0) {
						Hukidasi("先に進みましょう",2f);
						cmvKbn = 0;
					}
					//後ろに下がっているなら時間経過で引き戻す
					if (backFlg && (Time.timeSinceLevelLoad - startTime) > 5f) {
						// Snaps straight onto the player's position when retreating has lasted
						// more than 5 seconds and the player is still over 5 units away.
						transform.position = playerObj.transform.position;
					}
					//徐々に加速する
					if (spd < 2f) {
						// Speed grows by 0.02 per frame, so starting from 0 it reaches 2 after 100
						// frames; the check happens before the add, so it can end slightly above
						// 2.
						spd += 0.02f;
					}
				} else {
					//ある程度まで近付いたら止まる
					backFlg = false;
					// Within 5 units, backFlg clears and speed falls by 0.02 per frame, clamped at
					// 0, so the companion slows down rather than stopping at once.
					spd-=0.02f;
					if (spd < 0f) {
						spd = 0f;
					}
				}
				//動く
				if (spd > 0f) {
					// Lerp moves a fraction of the remaining distance each frame: with spd 2 at 60
					// fps (deltaTime about 0.0167) that is about 3.3%, so the approach slows as
					// the gap closes.
					transform.position = Vector3.Lerp (transform.position, playerObj.transform.position, spd * Time.deltaTime);
					//移動方向へ向く
					float degAngle = GetAim (new Vector2(transform.position.z, transform.position.x), new Vector2(playerObj.transform.position.z, playerObj.transform.position.x));
					transform.eulerAngles = new Vector3 (0, degAngle, 0);

					//RUNモーション
					anim.SetBool ("Run", true);
				} else {
					//RUNモーションをやめる
					anim.SetBool ("Run", false);
				}
			}

			// Once-per-second tick for the soul-based passive effects below; it runs in both
			// combat and follow modes.
			timeleft2 -= Time.deltaTime;
			if (timeleft2 <= 0.0) {
				timeleft2 = 1f;

				//アイの常時回復効果
				if (chrParam.soulSeq == 8) {
					// soulSeq 8 restores maxHp / 100 HP each second and shows that amount as green
					// floating text that is destroyed after 1 second.
					chrParam.AddHp (chrParam.maxHp / 100);
					GameObject dmgTextObj = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/DmgText"));
					GameObject canvas = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
					dmgTextObj.transform.SetParent (canvas.transform);
					dmgTextObj.transform.localScale = new Vector3 (1, 1, 1);
					dmgTextObj.transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
					dmgTextObj.GetComponent<DmgTextScript> ().target = transform;
					UnityEngine.UI.Text uitext = dmgTextObj.GetComponent<UnityEngine.UI.Text> ();
					uitext.color = new Color (0f, 1f, 0f);
					uitext.text = "" + GetComponent<Character> ().chrParam.maxHp / 100;
					Destroy (dmgTextObj, 1f);
				}
				//ルーニーの常時回復効果
				if (chrParam.soulSeq == 10) {
					// soulSeq 10 does the same for SP, with purple text.
					chrParam.AddSp (chrParam.maxSp / 100);
					GameObject dmgTextObj = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/DmgText"));
					GameObject canvas = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
					dmgTextObj.transform.SetParent (canvas.transform);
					dmgTextObj.transform.localScale = new Vector3 (1, 1, 1);
					dmgTextObj.transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
					dmgTextObj.GetComponent<DmgTextScript> ().target = transform;
					UnityEngine.UI.Text uitext = dmgTextObj.GetComponent<UnityEngine.UI.Text> ();
					uitext.color = new Color (0.5f, 0.2f, 0.55f);
					uitext.text = "" + GetComponent<Character> ().chrParam.maxSp / 100;
					Destroy (dmgTextObj, 1f);
				}
				//リサの形態切替
				if (chrParam.soulSeq == 9 && UnityEngine.Random.Range (0, 100) < 5) {
					// soulSeq 9 has a 5% chance per second (Range(0,100) < 5) to toggle jaFlg,
					// play a 2-second blast parented to the companion and swap the material on the
					// "lady6" child to match the new state.
					chrParam.jaFlg = !chrParam.jaFlg;
					GameObject sphereObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Event/StormSphereBlast"));
					sphereObj.transform.position = new Vector3 (transform.position.x, transform.position.y + 1f, transform.position.z);
					sphereObj.transform.localScale = new Vector3 (1f, 1f, 1f);
					sphereObj.transform.SetParent (transform);
					//2秒後に破棄
					Destroy (sphereObj, 2f);

					//マテリアル変更処理
					if (chrParam.jaFlg) {
						childObject.transform.FindChild ("lady6").GetComponent<Renderer> ().material = (Material)Resources.Load ("Model/Materials/lady6Mat");
					} else {
						childObject.transform.FindChild ("lady6").GetComponent<Renderer> ().material = (Material)Resources.Load ("Model/Materials/lady7Mat");
					}
				}
			}

			//攻撃コライダー
			if (currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack1")) {
				// Colliders follow the attack state: entering stage 2 turns off stage 1 and turns
				// on stage 2, entering stage 3 does the same for 2 and 3, and any non-attack state
				// turns all of them off. Without this, hitboxes would stay active between swings.
				atkCollider1.enabled = true;
				if (atkCollider4 != null) {
					atkCollider4.enabled = true;
				}
			}
			else if(currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack2")) {
				atkCollider1.enabled = false;
				atkCollider2.enabled = true;
				if (atkCollider4 != null) {
					atkCollider4.enabled = false;
				}
				if (atkCollider5 != null) {
					atkCollider5.enabled = true;
				}
			}
			else if(currentBaseState.fullPathHash == Animator.StringToHash("Base Layer.Attack3")) {
				atkCollider2.enabled = false;
				atkCollider3.enabled = true;
				if (atkCollider5 != null) {
					atkCollider5.enabled = false;
				}
				if (atkCollider6 != null) {
					atkCollider6.enabled = true;
				}
			}
			else {
				atkCollider1.enabled = false;
				atkCollider2.enabled = false;
				atkCollider3.enabled = false;
				if (atkCollider4 != null) {
					atkCollider4.enabled = false;
				}
				if (atkCollider5 != null) {
					atkCollider5.enabled = false;
				}
				if (atkCollider6 != null) {
					atkCollider6.enabled = false;
				}
			}


			//罠探知
			GameObject trapObj = serchTag (gameObject,"Trap");
			// Finds the nearest object tagged Trap and warns when it is within 15 units, at most
			// once every 5 seconds.
			if (trapObj != null) {
				//罠にヒットする範囲に入った
				if ((trapObj.transform.position - transform.position).magnitude < 15f&&(Time.timeSinceLevelLoad-trapTime)>5f) {
					Hukidasi("トラップです！\n気を付けて！",2f);
					trapTime = Time.timeSinceLevelLoad;
				}
			}
		}
		// While HP is 0 or below, this runs every frame, and each call hides the previous bubble
		// and shows a new 1-second one.
		if (chrParam.hp <= 0) {
			Hukidasi("ここまでか・・・",1f);
		}
	}

	//一番近くにあるタグのオブジェクトを返す
	public GameObject serchTag(GameObject nowObj, string tagName)
	{
		// nearDis 0 marks that nothing has been chosen yet; the result is null when no object has
		// the tag (or, for enemies, when none has HP above 0).
		float tmpDis = 0;
		float nearDis = 0;
		GameObject targetObj = null;

		foreach (GameObject obs in GameObject.FindGameObjectsWithTag(tagName))
		{
			// Only for the enemy tag, objects whose Character has HP of 0 or less are skipped, so
			// dead enemies are never targeted.
			if(tagName=="EnemyParent"){
				if (obs.GetComponent<Character> ().chrParam.hp > 0) {
					tmpDis = Vector3.Distance(obs.transform.position, nowObj.transform.position);

					if (nearDis == 0 || nearDis > tmpDis)
					{
						nearDis = tmpDis;
						targetObj = obs;
					}
				} 
			}
			else{
				tmpDis = Vector3.Distance(obs.transform.position, nowObj.transform.position);

				if (nearDis == 0 || nearDis > tmpDis)
				{
					nearDis = tmpDis;
					targetObj = obs;
				}
			}
		}

		return targetObj;
	}

	/// <summary>
	/// Hides every bubble already shown, then creates a new one under Canvas/MainPanel that follows
	/// this transform, shows word and is destroyed after delay seconds.
	/// </summary>
	public void Hukidasi(string word,float delay = 2f){
		bool f;
		//表示済みのセリフはfalseにする
		do{
			// Same restart-on-removal loop as in Update: a destroyed entry is removed, then
			// enumeration starts again to avoid modifying the list mid-iteration.
			f = false;
			foreach(GameObject childObj in hukidasiList){
				if (childObj == null) {
					hukidasiList.Remove (childObj);
					f = true;
					break;
				}
				childObj.SetActive (false);
			}
		}
		while(f);
		//セリフ部分の生成
		GameObject hukidasiObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Hukidasi"));
		GameObject canvas = GameObject.Find ("Canvas").transform.FindChild("MainPanel").gameObject;
		hukidasiObj.transform.SetParent (canvas.transform);
		hukidasiObj.transform.localScale = new Vector3 (1, 1, 1);
		hukidasiObj.transform.position = transform.position;
		hukidasiObj.GetComponent<HukidasiScript>().target = transform;
		hukidasiObj.GetComponent<UnityEngine.UI.Text> ().text = word;
		hukidasiList.Add (hukidasiObj);
		// The destroyed bubble stays in hukidasiList as a null entry until the next purge or
		// Hukidasi call removes it.
		Destroy (hukidasiObj, delay);
	}

	/// <summary>
	/// Returns a yaw in degrees for callers that pass (z, x) pairs: Atan2(Δx, Δz) gives 0 for a
	/// target straight along +z and 90 for one along +x. Example: target 1 unit away in x and 0 in
	/// z gives Atan2(1, 0) = 90 degrees.
	/// </summary>
	public float GetAim(Vector2 p1,Vector2 p2)
	{
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy,dx);
		float degree = rad * Mathf.Rad2Deg;
		return degree;
	}

	/// <summary>
	/// Unity message raised when a particle system's particles hit this object; the shot's tag
	/// selects how damage is computed.
	/// </summary>
	private void OnParticleCollision(GameObject obj){
		//パルチザンビッグ：エリミネータ本体からの攻撃を受けて最大HPの20%のダメージを受ける（カメラ揺れ）
		if (obj.tag == "EliminatorShot") {
			// Each branch shakes the camera by 0.3 on x and y for 0.5 seconds before applying
			// damage.
			iTween.ShakePosition(cameraObj,iTween.Hash("x",0.3f,"y",0.3f,"time",0.5f));

			// This shot does a fixed 20% of max HP through SetForceDamage, independent of the
			// attacker's stats.
			int dmg = GetComponent<Character> ().chrParam.SetForceDamage ((int)(chrParam.maxHp*0.2f));
			Damage (dmg, Vector3.zero,Vector3.zero, 0, null);
		}
		//パルチザンボーイ：エリミネータ本体のニーラディからの攻撃を受けてダメージ（カメラ揺れ）
		else if (obj.tag == "RadiShot") {
			iTween.ShakePosition(cameraObj,iTween.Hash("x",0.3f,"y",0.3f,"time",0.5f));
			// Damage is computed from the stats of the scene object named "radi(Clone)" at rate
			// 0.5; Find returns null if it does not exist.
			Character chrScript = GameObject.Find ("radi(Clone)").GetComponent<Character> ();
			int dmg = GetComponent<Character> ().chrParam.SetDamage (chrScript.chrParam, 0.5f);
			Damage (dmg, Vector3.zero,Vector3.zero, 0, null);
		}
		//リサ：エアルブラストを受けてダメージ（カメラ揺れ）
		else if (obj.tag == "LisaShot") {
			iTween.ShakePosition(cameraObj,iTween.Hash("x",0.3f,"y",0.3f,"time",0.5f));
			Character chrScript = GameObject.Find ("lisaBoss(Clone)").GetComponent<Character> ();
			int dmg = GetComponent<Character> ().chrParam.SetDamage (chrScript.chrParam, 1f);
			Damage (dmg, Vector3.zero,Vector3.zero, 0, null);
			//２割の確率で凍結動作＋エフェクト表示
			if (UnityEngine.Random.Range (0, 10) < 2) {
				// Range(0,10) on integers yields 0 to 9, so values 0 and 1 give a 20% chance; the
				// freeze effect sits 5 units above and lasts as long as the 2.5-second Freeze
				// ailment.
				GameObject freezeObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Effect/FreezeEffect"));
				freezeObj.transform.position = new Vector3 (transform.position.x, transform.position.y + 5f, transform.position.z);
				freezeObj.transform.SetParent (transform);
				Destroy (freezeObj, 2.5f);
				SetStatusAilment (Character.StatusAilment.Freeze, 2.5f);
			}
		}
	}
}
