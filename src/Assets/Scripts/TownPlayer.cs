/*
 * Drives the town avatar from touch input and opens facility menus when the player taps near
 * objects tagged ActionObject. Start hides the two joystick images, the marker and the equip
 * camera, then swaps the default model child for the prefab named by the selected soul's master
 * data and copies that model's avatar into the Animator. Each unpaused Update, while controlFlg is
 * set, reads touches: one finger on the left side, or the finger already tracked by fingerId,
 * drives a virtual joystick, and a tap in the lower right area opens the menu of the nearest
 * in-range action object. The joystick offset in pos and the value v then set facing and velocity,
 * while menuFlg, once set, blocks both joystick and menu taps.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System;

public class TownPlayer : MonoBehaviour
{
	public Animator anim;
	/// <summary>
	/// True while a joystick touch is in progress; the frame it first becomes true records
	/// firstPosition and shows both joystick images.
	/// </summary>
	private bool leftTouchFlg;
	/// <summary>
	/// Set while a lower-right touch exists; the first frame with no such touch clears it together
	/// with touchFlg.
	/// </summary>
	private bool rightTouchFlg;
	/// <summary>
	/// Only compared against zero to decide whether to move; it holds the joystick drag length,
	/// capped at 50.
	/// </summary>
	private float v;
	/// <summary>
	/// Screen point where the current joystick touch began; it is the fixed centre the knob is
	/// measured from.
	/// </summary>
	private Vector2 firstPosition;
	/// <summary>
	/// Offset of the joystick finger from firstPosition, kept between frames and used to compute
	/// the facing angle.
	/// </summary>
	private Vector2 pos;
	private GameObject controllerObject1;
	private GameObject controllerObject2;
	private GameObject markerObject;
	private GameObject equipCameraObject;
	/// <summary>
	/// Set when a right-side touch begins near an action object, so a menu opens only for a tap
	/// that both begins and ends in range.
	/// </summary>
	private bool touchFlg;
	public ParticleSystem dashObject;
	/// <summary>
	/// Set when a menu opens; while true, touches neither steer nor open another menu.
	/// </summary>
	[HideInInspector] public bool menuFlg;

	private float Speed = 0.05f;
	public float speed = 6.0f;
	public float gravity = 20.0f;
	/// <summary>
	/// -1 means no tracked finger; otherwise the joystick finger, so it keeps steering after
	/// dragging past x = 400.
	/// </summary>
	private int fingerId = -1;
	private Vector3 moveDirection = Vector3.zero;
	/// <summary>
	/// When false, Update skips all input, movement and marker handling.
	/// </summary>
	[System.NonSerialized] public bool controlFlg = true;
	private float timeleft = 5.0f;

	void Start ()
	{
		// Overwrites any Animator assigned in the inspector with the one on this object.
		anim = GetComponent<Animator> ();

		// GameObject.Find only returns active objects, so these must be active when the scene
		// starts; they are hidden here and shown again when touched.
		controllerObject1 = GameObject.Find ("Controller1");
		controllerObject1.SetActive (false);
		controllerObject2 = GameObject.Find ("Controller2");
		controllerObject2.SetActive (false);
		markerObject = GameObject.Find ("Marker");
		markerObject.SetActive (false);

		equipCameraObject = GameObject.Find ("EquipCamera");
		equipCameraObject.SetActive (false);

		//デフォルトでキャラクターセット
		var EqmScript = EquipManagerScript.Instance;
		GameObject oldObj = null;
		// Keeps the last direct child tagged Model; that child is destroyed below.
		foreach (Transform chr in this.transform) {
			if(chr.tag == "Model"){
				oldObj = chr.gameObject;
			}
		}

		GameObject character = null;
		foreach (Transform chr in oldObj.transform)
		{
			if (chr.tag == "Character" || chr.tag == "Enemy")
			{
				character = chr.gameObject;
			}
		}

		//アバター切り替え
		GameObject.Destroy (oldObj);
			
		//最後に解放したソウルでのグラフィック取得
		var soulMst = (from sd in DataManagerScript.Instance.soulData
					   join sm in DataManagerScript.Instance.masterData.soulMaster on sd.soulSeq equals sm.seq
					   where sd.seq == DataManagerScript.Instance.userData.soulSeq
					   orderby sd.sortNo
					   select new { sd, sm }).SingleOrDefault ();

		// SingleOrDefault gives null when no soul row matches userData.soulSeq and throws when
		// more than one matches; on null the removed model gets no replacement.
		if (soulMst != null) {
			// Loads Prefabs/Chr/<fileName> and places it at the player's position and rotation as
			// a child, so it moves with this object.
			character = Instantiate (Resources.Load ("Prefabs/Chr/" + soulMst.sm.fileName) as GameObject);
			character.transform.position = this.transform.position;
			character.transform.rotation = this.transform.rotation;
			character.transform.parent = this.transform;

			var gameObject = Resources.Load("Model/" + soulMst.sm.fileName) as GameObject;
			// The avatar comes from a separate Model/<fileName> resource; instantiating it gives
			// the Animator its own avatar object instead of the asset itself.
			this.anim.avatar = Instantiate(gameObject.GetComponent<Animator>().avatar);
		}
	}

	void Update ()
	{
		// A time scale of zero means paused, so no input, movement or marker update happens.
		if (Time.timeScale == 0) {
			return;
		}

		//落下時
		if (this.transform.position.y < -10) {
			// Falling below y = -10 puts the player back at height 0, keeping x and z.
			this.transform.position = new Vector3 (this.transform.position.x, 0.0f, this.transform.position.z);
		}

		if (controlFlg) {
			int tCount = Input.touches.Where (t => t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended).Count ();
			bool tFlg = false;
			bool rightFlg = false;
			// Looked up once per frame and shared by the tap handling and the marker loop below.
			var actionObjects = GameObject.FindGameObjectsWithTag ("ActionObject");

			foreach (Touch t in Input.touches) {
				// A touch qualifies for the joystick if it lies left of x = 400 pixels, or it is
				// the tracked finger still moving or held, so a drag that crosses to the right
				// keeps steering.
				if (t.position.x <= 400 || (fingerId == t.fingerId && (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)) ) {
					// tFlg lets only the first qualifying touch each frame steer; later ones fall
					// through to the right-side check.
					if (!tFlg) {
						//Joystic 左固定
						if (
							!menuFlg
							) {

							tFlg = true;
							fingerId = t.fingerId;
							//イベントボタンタップ中はタッチ判定除外

							bool check = CommonManagerScript.Instance.IsEventButton (t.position);

							// A touch on an event button still claims the joystick finger and sets
							// tFlg, but does not move the knob or change v.
							if (!check) {
								if (!leftTouchFlg) {
									v = Speed;
									leftTouchFlg = true;
									firstPosition = t.position;
									controllerObject1.SetActive (true);
									controllerObject1.transform.position = t.position;
									controllerObject2.SetActive (true);
									controllerObject2.transform.position = t.position;
								}
								pos = t.position - firstPosition;

								// Clamp example: centre (100,100) and touch (160,180) give length
								// 100 > 50, angle atan2(80,60) ≈ 53°, knob at (130,140), v = 50; a
								// touch at (120,100) gives length 20, knob on the finger, v = 20.
								float length = Vector2.Distance (firstPosition, t.position);
								int limit = 50;
								if (length > limit) {
									float arg = Mathf.Atan2 (pos.y, pos.x);
									Vector2 joystic = Vector2.zero;
									joystic.x = firstPosition.x + limit * Mathf.Cos (arg);
									joystic.y = firstPosition.y + limit * Mathf.Sin (arg);
									controllerObject2.transform.position = joystic;
									v = limit;
								} else {
									controllerObject2.transform.position = t.position;
									v = length;
								}
							}
						}
						// A touch handled as the joystick is never also treated as a right-side
						// tap.
						continue;
					}
				}
				// The tap zone is right of x = 400 and below y = 400, screen y counting from the
				// bottom; rightFlg limits handling to one such touch per frame.
				if (t.position.x > 400 && t.position.y < 400 && !rightFlg) {
					rightFlg = true;
					//アイテム取得
					if (!rightTouchFlg) {
						rightTouchFlg = true;
					}


					if (!menuFlg) {

						foreach (var actionObject in actionObjects) {
							// Interaction range is 10 units, or 5 for a treasure box.
							float distance = 10f;
							if (actionObject.name == "treasure_box(Clone)") {
								distance = 5.0f;
							}
							if ((transform.position - actionObject.transform.position).magnitude < distance) {

								//処理
								if (t.phase == TouchPhase.Began) {
									touchFlg = true;
								}
								// Opening needs the Began seen earlier (touchFlg) plus the Ended
								// now; v = 0 stops movement and menuFlg keeps the joystick off
								// while the menu is open.
								if (touchFlg && t.phase == TouchPhase.Ended) {
									v = 0.0f;
									menuFlg = true;
									AdMobManagerScript.Instance.HideBanner ();

									//ネスト
									var mainPanel = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
									//メニューから、装備変更
									if (actionObject.name == "closetD(Clone)") {
										// The closet branch plays the open animation, switches on
										// the equip camera and shows EquipMenu, then dresses the
										// model with the current weapon.
										var anim = actionObject.GetComponent<Animator> ();
										anim.SetBool ("Open", true);
										//指定ナイトカメラに変更
										equipCameraObject.SetActive (true);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/EquipMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);
										//現在装備武器をデフォルトセット

										//最後に解放したソウルでのグラフィック取得
										var soul = DataManagerScript.Instance.soulData.Where (sd => sd.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault ();
										// Weapon of the current soul, joined with its master row
										// for model file names.
										var weapon = (from wd in DataManagerScript.Instance.weaponData
													  join wm in DataManagerScript.Instance.masterData.weaponMaster on wd.weaponSeq equals wm.seq
													  where wd.seq == soul.weaponSeq
													  orderby wd.sortNo
													  select new { wd, wm }).SingleOrDefault ();

										if (weapon != null) {
											// Effect choice: rare 4 gives 1, then each rate
											// strictly above the highest so far wins; e.g.
											// fireRate 10 and iceRate 10 pick fire (2), because
											// the tie is not greater, and all rates 0 keep 0 or 1.
											int effectNo = 0;
											int rateMax = 0;
											if (weapon.wd.rare == 4) {
												effectNo = 1;
											}
											if (DataManagerScript.Instance.chrData.fireRate > rateMax) {
												effectNo = 2;
												rateMax = DataManagerScript.Instance.chrData.fireRate;
											}
											if (DataManagerScript.Instance.chrData.iceRate > rateMax) {
												effectNo = 3;
												rateMax = DataManagerScript.Instance.chrData.iceRate;
											}
											if (DataManagerScript.Instance.chrData.poisonRate > rateMax) {
												effectNo = 4;
												rateMax = DataManagerScript.Instance.chrData.poisonRate;
											}
											if (DataManagerScript.Instance.chrData.thunderRate > rateMax) {
												effectNo = 5;
												rateMax = DataManagerScript.Instance.chrData.thunderRate;
											}
											if (DataManagerScript.Instance.chrData.hpRate > rateMax) {
												effectNo = 6;
												rateMax = DataManagerScript.Instance.chrData.hpRate;
											}
											if (DataManagerScript.Instance.chrData.spRate > rateMax) {
												effectNo = 7;
												rateMax = DataManagerScript.Instance.chrData.spRate;
											}


											// Uses the last direct child tagged Character as the
											// model to hang weapons on.
											GameObject chr = null;
											foreach (Transform obj in this.gameObject.transform) {
												if (obj.tag == "Character") {
													chr = obj.gameObject;
												}
											}
											if (!String.IsNullOrEmpty (weapon.wm.fileName)) {
												// The main weapon goes on the right hand bone,
												// turned 60° about z and mirrored on x, then
												// parented so it follows the hand.
												var rightHand = chr.transform.FindChild ("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
												var addWeaponModel = Instantiate (Resources.Load ("Prefabs/Weapon/" + weapon.wm.fileName) as GameObject);
												addWeaponModel.transform.position = rightHand.transform.position;
												addWeaponModel.transform.rotation = rightHand.transform.rotation;
												addWeaponModel.transform.eulerAngles += new Vector3 (0.0f, 0.0f, 60.0f);
												addWeaponModel.transform.localScale = new Vector3 (addWeaponModel.transform.localScale.x * -1, addWeaponModel.transform.localScale.y, addWeaponModel.transform.localScale.z);
												addWeaponModel.transform.SetParent (rightHand.transform);

												if (effectNo > 0) {
													CommonManagerScript.Instance.SetWeaponEffect (addWeaponModel, effectNo);
												}
											}
											if (!String.IsNullOrEmpty (weapon.wm.subName)) {
												// A sub weapon goes on the left hand, turned -60°
												// about z and not mirrored.
												var leftHand = chr.transform.FindChild ("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
												var addWeaponModel = Instantiate (Resources.Load ("Prefabs/Weapon/" + weapon.wm.subName) as GameObject);
												addWeaponModel.transform.position = leftHand.transform.position;
												addWeaponModel.transform.rotation = leftHand.transform.rotation;
												addWeaponModel.transform.eulerAngles += new Vector3 (0.0f, 0.0f, -60.0f);
												addWeaponModel.transform.SetParent (leftHand.transform);
												if (effectNo > 0) {
													CommonManagerScript.Instance.SetWeaponEffect (addWeaponModel, effectNo);
												}
											}
										}

										//メニューから、仲間に入ってもらう
										if (CommonManagerScript.Instance.cmpNum >= 0) {
											var companions = GameObject.FindGameObjectsWithTag ("CompanionParent");
											foreach (GameObject fr in companions) {
												TownCompanion townScript = fr.GetComponent<TownCompanion> ();
												if (townScript.comIdx == CommonManagerScript.Instance.cmpNum) {
													GameObject effect = Instantiate (Resources.Load ("Prefabs/Effect/YellowBuff") as GameObject);
													effect.transform.position = townScript.startPosition;
													GameObject effect2 = Instantiate (Resources.Load ("Prefabs/Effect/YellowBuff") as GameObject);
													effect2.transform.position = townScript.transform.position;
													//instおきかえ
													townScript.transform.position = townScript.startPosition;
													fr.SetLayer ("Human");
													townScript.inviteFlg = false;
													townScript.anim.SetBool ("Walk", false);
												}
											}
											CommonManagerScript.Instance.cmpNum = -1;
										}
									} else if (actionObject.name == "treasure_box(Clone)") {
										// The treasure box opens StorageMenu with no zoom camera.
										var anim = actionObject.GetComponent<Animator> ();
										anim.SetBool ("Open", true);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/StorageMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);
									} else if (actionObject.name == "Quester(Clone)") {
										// Each shop places a ZoomCamera at an offset from the
										// object, turned 180° about y relative to it and parented
										// to it; the offsets differ per shop.
										var zoomCamera = Instantiate (Resources.Load ("Prefabs/Etc/ZoomCamera") as GameObject);
										zoomCamera.transform.position = new Vector3 (actionObject.transform.position.x - 6.5f, actionObject.transform.position.y + 0.8f, actionObject.transform.position.z - 3.0f);
										zoomCamera.transform.eulerAngles = new Vector3 (actionObject.transform.eulerAngles.x, actionObject.transform.eulerAngles.y + 180.0f, actionObject.transform.eulerAngles.z);
										zoomCamera.transform.SetParent (actionObject.transform);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/QuestMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);

									} else if (actionObject.name == "ToolStore(Clone)") {
										var zoomCamera = Instantiate (Resources.Load ("Prefabs/Etc/ZoomCamera") as GameObject);
										zoomCamera.transform.position = new Vector3 (actionObject.transform.position.x - 3.0f, actionObject.transform.position.y + 0.8f, actionObject.transform.position.z + 6.5f);
										zoomCamera.transform.eulerAngles = new Vector3 (actionObject.transform.eulerAngles.x, actionObject.transform.eulerAngles.y + 180.0f, actionObject.transform.eulerAngles.z);
										zoomCamera.transform.SetParent (actionObject.transform);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/AccStoreMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);
									} else if (actionObject.name == "Blacksmith(Clone)") {
										var zoomCamera = Instantiate (Resources.Load ("Prefabs/Etc/ZoomCamera") as GameObject);
										zoomCamera.transform.position = new Vector3 (actionObject.transform.position.x + 3f, actionObject.transform.position.y + 0.8f, actionObject.transform.position.z - 6.5f);
										zoomCamera.transform.eulerAngles = new Vector3 (actionObject.transform.eulerAngles.x, actionObject.transform.eulerAngles.y + 180.0f, actionObject.transform.eulerAngles.z);
										zoomCamera.transform.SetParent (actionObject.transform);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/BlacksmithMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);
									} else if (actionObject.name == "DarkStore(Clone)") {
										//第一回目のみの店
										//準備が終わっていなかったら非活性ステータスに変更
										var prepareData = SaveManagerScript.Load<PrepareScript.PrepareData> ("PrepareData");
										// firstPlayKbn 0 opens the shop; otherwise a speech
										// balloon shows for 2 seconds and menuFlg is cleared so
										// the player can move again.
										if (prepareData.firstPlayKbn == 0) {
											var zoomCamera = Instantiate (Resources.Load ("Prefabs/Etc/ZoomCamera") as GameObject);
											zoomCamera.transform.position = new Vector3 (actionObject.transform.position.x - 6.5f, actionObject.transform.position.y + 0.8f, actionObject.transform.position.z - 3.0f);
											zoomCamera.transform.eulerAngles = new Vector3 (actionObject.transform.eulerAngles.x, actionObject.transform.eulerAngles.y + 180.0f, actionObject.transform.eulerAngles.z);
											zoomCamera.transform.SetParent (actionObject.transform);

											var menu = Instantiate (Resources.Load ("Prefabs/Menu/DarkStoreMenu") as GameObject);
											menu.transform.SetParent (mainPanel.transform);
											menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

											RectTransform rect = menu.GetComponent<RectTransform> ();
											//ボタンポジション調整
											rect.anchoredPosition = new Vector2 (180, -20);
										} else {
											// The Trap tag on the balloon keeps repeated taps from
											// stacking balloons while one is shown.
											if (GameObject.FindGameObjectsWithTag ("Trap").Count () == 0) {
												var balloon = Instantiate (Resources.Load ("Prefabs/UI/Hukidasi") as GameObject);
												balloon.tag = "Trap";
												balloon.transform.SetParent (mainPanel.transform);
												balloon.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
												balloon.transform.position = actionObject.transform.position;
												balloon.GetComponent<HukidasiScript> ().target = actionObject.transform;
												balloon.GetComponent<Text> ().text = "まだ準備中なんだ\nもう少し待ってくれ";
												Destroy (balloon, 2.0f);
											}
											menuFlg = false;
										}
									} else if (actionObject.name == "SoulStore(Clone)") {
										var zoomCamera = Instantiate (Resources.Load ("Prefabs/Etc/ZoomCamera") as GameObject);
										zoomCamera.transform.position = new Vector3 (actionObject.transform.position.x + 3f, actionObject.transform.position.y + 0.8f, actionObject.transform.position.z - 6.5f);
										zoomCamera.transform.eulerAngles = new Vector3 (actionObject.transform.eulerAngles.x, actionObject.transform.eulerAngles.y + 180.0f, actionObject.transform.eulerAngles.z);
										zoomCamera.transform.SetParent (actionObject.transform);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/SoulStoreMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);
									} else if (actionObject.name == "InnStore(Clone)") {
										var zoomCamera = Instantiate (Resources.Load ("Prefabs/Etc/ZoomCamera") as GameObject);
										zoomCamera.transform.position = new Vector3 (actionObject.transform.position.x - 3f, actionObject.transform.position.y + 0.8f, actionObject.transform.position.z + 6.5f);
										zoomCamera.transform.eulerAngles = new Vector3 (actionObject.transform.eulerAngles.x, actionObject.transform.eulerAngles.y + 180.0f, actionObject.transform.eulerAngles.z);
										zoomCamera.transform.SetParent (actionObject.transform);

										var menu = Instantiate (Resources.Load ("Prefabs/Menu/InnStoreMenu") as GameObject);
										menu.transform.SetParent (mainPanel.transform);
										menu.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

										RectTransform rect = menu.GetComponent<RectTransform> ();
										//ボタンポジション調整
										rect.anchoredPosition = new Vector2 (180, -20);
									}
									// Only one action object is handled per tap, the first in
									// range in FindGameObjectsWithTag order.
									break;
								}
							}
						}
					}
				}
			}

			// The marker sits 5 units above the first action object in range.
			bool add = false;
			foreach (var actionObject in actionObjects) {
				var distance = 10f;
				if (actionObject.name == "treasure_box(Clone)") {
					distance = 5.0f;
				}
				if ((transform.position - actionObject.transform.position).magnitude < distance) {
					//非表示にしてたマーカー表示
					markerObject.SetActive (true);
					//場所移動
					markerObject.transform.position = new Vector3 (actionObject.transform.position.x, actionObject.transform.position.y + 5.0f, actionObject.transform.position.z);
					add = true;
					break;
				}
			}
			//近くに何もない場合、マーカーとメニューを非表示にする
			if (!add) {
				// With nothing in range the equip camera and marker are hidden, a started tap is
				// dropped and one object tagged Menu is destroyed, so walking away closes the open
				// menu.
				equipCameraObject.SetActive (false);
				markerObject.SetActive (false);
				touchFlg = false;
				Destroy (GameObject.FindGameObjectWithTag ("Menu"));
			}

			var rigidbody = GetComponent<Rigidbody> ();

			//非タッチ時
			if (!tFlg && leftTouchFlg) {
				// The joystick finger was lifted this frame: hide the images, forget the finger
				// and stop the body.
				controllerObject1.SetActive (false);
				controllerObject2.SetActive (false);
				leftTouchFlg = false;
				timeleft = 5.0f;
				fingerId = -1;
				v = 0.0f;
				rigidbody.velocity = Vector3.zero;

			}
			// No lower-right touch this frame, so a later touch must begin again before it can
			// open a menu.
			if (!rightFlg && rightTouchFlg) {
				rightTouchFlg = false;
				touchFlg = false;
			}

			//角度取得
			if (v != 0.0f) {

				// Passing (pos.y, pos.x) makes GetAim return atan2(pos.x, pos.y), the angle
				// clockwise from screen up, which matches a y rotation where 0 faces +z; e.g. pos
				// (50,0) gives 90°, facing +x, and pos (0,-50) gives 180°.
				var angle = GetAim (new Vector2 (0, 0), new Vector2 (pos.y, pos.x));
				transform.eulerAngles = new Vector3 (0.0f, angle, 0.0f);
			}

			//移動処理
			if (v != 0.0f) {
				anim.SetBool ("Run", true);
				anim.SetBool ("Walk", true);
				// Speed is a constant 20 whatever v is; with rotation only about y, forward is
				// horizontal, so vertical velocity is zero while moving.
				rigidbody.velocity = transform.forward * 20.0f;

				// Play only when stopped, so the dash particles are not restarted every frame.
				if (!dashObject.isPlaying) {
					dashObject.Play();
				}

			} else {
				anim.SetBool ("Walk", false);
				anim.SetBool ("Run", false);
				dashObject.Stop ();
			}
		}
	}

	/// <summary>
	/// Returns the direction from p1 to p2 in degrees from atan2(y, x), in the range -180 to 180.
	/// </summary>
	public float GetAim(Vector2 p1, Vector2 p2)
	{
		float x  = p2.x - p1.x;
		float y  = p2.y - p1.y;

		float rad = Mathf.Atan2 (y, x);
		return rad * Mathf.Rad2Deg;
	}
}
