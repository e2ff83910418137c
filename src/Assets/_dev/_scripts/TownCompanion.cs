/*
 * Runs a town NPC that swaps its placeholder model for the model of its assigned soul, shows a
 * greeting bubble when the player is near and, on a touch on the right of the screen, arms the
 * model and opens the companion menu. Start builds the model and the bubble and records the
 * starting time, yaw and position; Update then runs every frame unless time is paused. Before
 * inviteFlg is set, the NPC turns toward a nearby player or back to its starting yaw; once it is
 * set, the NPC follows the player with a speed that ramps up and down. The bubble only appears
 * while menuFlg is false and hukidasiObj2 is null, and the menu it opens keeps a reference back to
 * this component.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class TownCompanion : MonoBehaviour
{
	/// <summary>
	/// Index into DataManagerScript.Instance.comData that selects this companion's soul, weapon and
	/// element rates.
	/// </summary>
	public int comIdx;
	public Animator anim;
	[System.NonSerialized]
	public GameObject equipCameraObject;
	[System.NonSerialized]
	public GameObject playerObj;
	GameObject hukidasiObj;
	[System.NonSerialized]
	public GameObject hukidasiObj2;
	[System.NonSerialized]
	public bool inviteFlg;
	/// <summary>
	/// Follow speed, raised or lowered by 0.02 per frame and used as the Lerp rate toward the
	/// player.
	/// </summary>
	float spd;
	float startTime;
	/// <summary>
	/// Cleared whenever the player is within 5 units; the teleport to the player needs it to be
	/// true.
	/// </summary>
	bool backFlg;
	float startAngle;
	/// <summary>
	/// The character model parented under this object; weapons are attached to its hand bones.
	/// </summary>
	GameObject grandObject;

	[System.NonSerialized]
	public Vector3 startPosition;
	[System.NonSerialized]
	public bool rightTouchFlg;
	[System.NonSerialized]
	public bool menuFlg;

	void Start ()
	{
		anim = GetComponent<Animator> ();

		//装備カメラ用のオブジェクトを取得
		equipCameraObject = transform.FindChild("EquipCamera").gameObject;
		equipCameraObject.SetActive(false);

		//装備品マネージャを取得
		EquipManagerScript emm = EquipManagerScript.Instance;

		//コンパニオンのモデルオブジェクトを取得
		GameObject otherObj = null;
		// If several children are tagged Model, the last one is used.
		foreach (Transform trans in transform)
		{
			if(trans.tag == "Model")
			{
				otherObj = trans.gameObject;
			}
		}

		//コンパニオンのキャラクターオブジェクトを取得
		foreach(Transform trans2 in otherObj.transform)
		{
			// The matching grandchild is re-parented to this object before the placeholder is
			// destroyed, so it survives that destruction.
			if(trans2.tag == "Character" || trans2.tag == "Enemy")
			{
				grandObject = trans2.gameObject;
			}

		}
			
		//仮モデルを消す
		if(grandObject != null) grandObject.transform.parent = transform;
		Destroy(otherObj);

		//ソウルの情報を取得
		var soulList = (from sm in DataManagerScript.Instance.masterData.soulMaster where sm.seq == DataManagerScript.Instance.comData[comIdx].soulData.soulSeq select new { sm });
		var sm2 = soulList.SingleOrDefault ();


		//ソウルのモデルを表示
		if(sm2 != null)
		{
			if(grandObject != null) Destroy(grandObject);
			// The soul prefab replaces any model kept from the placeholder and takes over this
			// object's position, rotation and parent.
			grandObject = Instantiate(Resources.Load ("Prefabs/Chr/" + sm2.sm.fileName) as GameObject);
			grandObject.transform.position = transform.position;
			grandObject.transform.rotation = transform.rotation;
			grandObject.transform.parent = transform;
			grandObject.SetLayer("Human");
			GameObject modelObj = Resources.Load ("Model/" + sm2.sm.fileName) as GameObject;
			// Copies the avatar from the model asset with the same file name, so this object's
			// Animator drives the new rig.
			anim.avatar = Instantiate(modelObj.GetComponent<Animator>().avatar);
		}

		playerObj = GameObject.Find("Player");


		// The bubble lives under Canvas/MainPanel, and HukidasiScript is pointed at this
		// transform. It stays hidden until the player comes close.
		hukidasiObj = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);

		GameObject mainPanel = GameObject.Find ("Canvas").transform.Find ("MainPanel").gameObject;

		hukidasiObj.transform.SetParent (mainPanel.transform);
		hukidasiObj.transform.localScale = new Vector3(1f,1f,1f);
		hukidasiObj.transform.position = transform.position;
		hukidasiObj.GetComponent<HukidasiScript> ().target = transform;
		hukidasiObj.GetComponent<Text> ().text = DataManagerScript.Instance.comData[comIdx].soulData.name + "です。\nよろしくお願いします";
		hukidasiObj.SetActive (false);

		startTime = Time.timeSinceLevelLoad;
		startAngle = transform.rotation.eulerAngles.y;
		startPosition = transform.position;
	}


	void Update ()
	{
		// A paused game skips all movement and input handling.
		if(Time.timeScale == 0)return;

		// Anything that falls below y = -10 is snapped back to y = 0.
		if (transform.position.y < -10f) {
			transform.position = new Vector3 (transform.position.x, 0f, transform.position.z);
		}

		//仲間にする前
		if (!inviteFlg) {
			
			float dis = 3f;
			// The 3-unit distance includes height, not just ground distance.
			if ((transform.position - playerObj.transform.position).magnitude < dis) {
				
				// Passing (z, x) pairs makes GetAim return yaw measured from +z. For a player
				// directly along +x, dx = 0 and dy = 1, so Atan2 gives 90°, which faces +x.
				float _aimAngle = GetAim (new Vector2(transform.position.z,transform.position.x), new Vector2(playerObj.transform.position.z,playerObj.transform.position.x));
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler(0f, _aimAngle, 0f), Time.deltaTime*10f);


				if (!menuFlg) {

					//吹き出し表示
					if(hukidasiObj2 == null) hukidasiObj.SetActive (true);


						// 右スワイプ
						foreach (Touch tEvent in Input.touches) {
							// A touch with x over 400 pixels counts as the right side.
							// rightTouchFlg lets one touch open only one menu until a touch at x ≤
							// 400 clears it.
							if (tEvent.position.x > 400f) {
								if(!rightTouchFlg)
								{
									rightTouchFlg = true;
									menuFlg = true;


									var wepList = (from wm in DataManagerScript.Instance.masterData.weaponMaster where wm.seq == DataManagerScript.Instance.comData[comIdx].wepData.weaponSeq select new { wd = DataManagerScript.Instance.comData[comIdx].wepData, wm });
									var wep = wepList.SingleOrDefault ();

									if(wep != null)
									{
										int equipFlg = 0;
										int rate = 0;
										// Rarity 4 gives effect 1 unless an element rate is
										// positive, which overrides it.
										if(wep.wd.rare == 4){equipFlg = 1;}

										//6つのエレメントレートを比較し値が最も大きいエレメントのエフェクトを武器につける
										if(DataManagerScript.Instance.comData[comIdx].chrData.fireRate > rate) {equipFlg = 2; rate = DataManagerScript.Instance.comData[comIdx].chrData.fireRate;}
										// Each comparison is strictly greater, so ties keep the
										// earlier element. For example, fireRate 10 and iceRate 30
										// with the others 0 gives equipFlg 3.
										if(DataManagerScript.Instance.comData[comIdx].chrData.iceRate > rate) {equipFlg = 3; rate = DataManagerScript.Instance.comData[comIdx].chrData.iceRate;}
										if(DataManagerScript.Instance.comData[comIdx].chrData.poisonRate > rate) {equipFlg = 4; rate = DataManagerScript.Instance.comData[comIdx].chrData.poisonRate;}
										if(DataManagerScript.Instance.comData[comIdx].chrData.thunderRate > rate) {equipFlg = 5; rate = DataManagerScript.Instance.comData[comIdx].chrData.thunderRate;}
										if(DataManagerScript.Instance.comData[comIdx].chrData.hpRate > rate) {equipFlg = 6; rate = DataManagerScript.Instance.comData[comIdx].chrData.hpRate;}
										if(DataManagerScript.Instance.comData[comIdx].chrData.spRate > rate) {equipFlg = 7; rate = DataManagerScript.Instance.comData[comIdx].chrData.spRate;}



										if(!string.IsNullOrEmpty(wep.wm.fileName))
										{
											//装備品ウェポンを持たせる
											GameObject mainObj = grandObject.transform.FindChild("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
											GameObject mainWeapon = Instantiate(Resources.Load ("Prefabs/Weapon/" + wep.wm.fileName) as GameObject);
											mainWeapon.transform.position = mainObj.transform.position;
											mainWeapon.transform.rotation = mainObj.transform.rotation;
											// The right-hand weapon is tilted +60° on z and
											// mirrored on x before it is parented to the bone, so
											// it keeps that world pose.
											mainWeapon.transform.eulerAngles += new Vector3 (0f, 0f, 60f);
											mainWeapon.transform.localScale = new Vector3(mainWeapon.transform.localScale.x * -1, mainWeapon.transform.localScale.y, mainWeapon.transform.localScale.z);
											mainWeapon.transform.SetParent(mainObj.transform);
											mainWeapon.SetLayer("TownCompanion");

											//エレメントエフェクトを武器につける
											if(equipFlg > 0)
											{
												CommonManagerScript.Instance.SetWeaponEffect(mainWeapon, equipFlg);
											}
										}


										if(!string.IsNullOrEmpty(wep.wm.subName))
										{
											GameObject subObj = grandObject.transform.FindChild("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
											GameObject subWeapon = Instantiate(Resources.Load ("Prefabs/Weapon/" + wep.wm.subName) as GameObject);
											subWeapon.transform.position = subObj.transform.position;
											subWeapon.transform.rotation = subObj.transform.rotation;
											// The left-hand weapon is tilted the opposite way and
											// is not mirrored.
											subWeapon.transform.eulerAngles += new Vector3 (0f, 0f, -60f);
											subWeapon.transform.SetParent(subObj.transform);
											subWeapon.SetLayer("TownCompanion");

											//エレメントエフェクトを武器につける
											if(equipFlg > 0)
											{
												CommonManagerScript.Instance.SetWeaponEffect(subWeapon, equipFlg);
											}
										}
									}
									// The whole model, weapons included, moves to the
									// TownCompanion layer, the same layer the weapons were given.
									grandObject.SetLayer("TownCompanion");

									//装備カメラをアクティブにする
									equipCameraObject.SetActive (true);

									//装備品メニューを作成
									GameObject menuObj = Instantiate (Resources.Load ("Prefabs/Menu/CompanionMenu") as GameObject);
									GameObject mPanel = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
									menuObj.transform.SetParent(mPanel.transform);
									menuObj.transform.localScale = new Vector3 (1f, 1f, 1f);
									RectTransform rc = menuObj.GetComponent<RectTransform>();
									rc.anchoredPosition = new Vector2(180,-20);
									
									//メニューの管理コンパニオンに自分を記憶させる
									CmpMenuControllerScript cmpScript = menuObj.transform.FindChild("MenuController").GetComponent<CmpMenuControllerScript>();
									// Gives the menu this companion so the menu can act on it.
									cmpScript.cmpScript = this;

									//プレイヤーの操作をしない
									playerObj.GetComponent<TownPlayer>().controlFlg = false;

									//バナーを消す
									AdMobManagerScript.Instance.HideBanner();
								}

							} else {
								rightTouchFlg = false;
							}
						}

				}


				//話しかけられたとき吹き出しを消す
				else{
					// Hides the bubble while the menu is open.
					hukidasiObj.SetActive (false);
				}

				

			//プレイヤーが離れたら元の向きに戻す
			} else {
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler(0f, startAngle, 0f), Time.deltaTime*10f);
				hukidasiObj.SetActive (false);
			}
			

		//仲間にした後
		} else {

			// Beyond 5 units the speed rises toward 2; within 5 units it falls to 0. The companion
			// therefore coasts to a stop near the player instead of halting at once.
			if((transform.position - playerObj.transform.position).magnitude > 5f)
			{
				// Teleports only when more than 5 seconds have passed since Start and backFlg is
				// set.
				if(backFlg && Time.timeSinceLevelLoad - startTime > 5f)
				{
					transform.position = playerObj.transform.position;
				}


				if(spd < 2f)
				{
					spd += 0.02f;
				}
			}
			else
			{
				backFlg = false;
				spd -= 0.02f;
				if(spd < 0) spd = 0f;
			}


			if(spd > 0)
			{
				// At spd 2 and 60 fps, each frame closes about 3.3% of the remaining gap.
				transform.position = Vector3.Lerp(transform.position, playerObj.transform.position, spd * Time.deltaTime);
				float _angle = GetAim (new Vector2(transform.position.z,transform.position.x), new Vector2(playerObj.transform.position.z,playerObj.transform.position.x));
				transform.eulerAngles = new Vector3 (0f, _angle, 0f);
				anim.SetBool("Walk",true);
			}
			else
			{
				anim.SetBool("Walk",false);
			}
		}			
	}


	/// <summary>
	/// Returns the angle of p2 as seen from p1, in degrees within [-180, 180], using Atan2(dy, dx).
	/// </summary>
	public float GetAim (Vector2 p1, Vector2 p2)
	{
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2 (dy, dx);
		return rad * Mathf.Rad2Deg;
	}

}
