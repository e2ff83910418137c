/*
 * Drives the touch-controlled player character: Start builds the body from stored data, and Update
 * turns touches into movement, facing, attacks and skills each frame. Start reads the user's
 * selected soul to swap in its model and avatar. It then reads that soul's equipped weapon to
 * spawn per-combo hit colliders, hand-held weapon meshes, a weapon effect index and an animator
 * controller. Update treats touches at x <= 400 as a virtual stick and touches to the right as a
 * swipe-or-tap pad, and resolves that pad when its finger lifts. The Animator's current state,
 * read once per frame, decides which hit colliders are live, how the body turns and how velocity
 * is applied, while particle hits from tagged enemy shots deal damage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

//プレイヤーの挙動を管理するスクリプト
public class Player : Human
{
    //重力の宣言
    public float gravity = 20f;
    //移動速度
    private float Speed = 6f;
    //ベクトルを減算する際の値
    private float c;
    //フラグ
    //移動フラグ
    [HideInInspector]
    public bool controlFlg = true;
    //timeleftのインターバル
    private float timeleft = 1f;
    /// <summary>
    /// Public so it can be set from the Inspector or other scripts; this class only hands it back
    /// through getTarget, and target2 through getTarget2.
    /// </summary>
    public GameObject target;
    public GameObject target2;
    //ロック状態かどうか
    private bool lockFlg;
    //専用のオブジェクト
    private GameObject targetObj;
    //攻撃コリジョンの出現可否フラグ
    private bool atkFlg;
    //破壊可能オブジェクトの色数カウント用
    public int colorCount;
    //タッチフラグ 移動用
    private bool leftTouchFlg = false;
    //タッチフラグ スキル用
    private bool rightTouchFlg = false;
    //タップしている指のID。-1の時はどの指もタップされていない
    private int fingerId = -1;
    //移動方向
    private Vector3 moveDirection = Vector3.zero;
    //武器の種類（0:片手剣, 1:大剣, 2:双剣, 3:槍, 4:杖）
    private int weaponType;
    //剣技1
    private int weaponSkill1;
    //剣技2
    private int weaponSkill2;
    //スキルのタッチが開始した時間
    private float startTime;

    //メニューフラグ
    [HideInInspector]
    public bool menuFlg = false;
    //移動開始位置
    private Vector2 firstPosition;
    //移動位置
    private Vector2 pos;
    //スキルのタッチが開始した時の座標
    private Vector2 skillPosition1;
    //スキルのタッチが終了した時の座標
    private Vector2 skillPosition2;
    //操作を行うため、nullになることはない
    //操作用オブジェクト2点
    [System.NonSerialized]
    public GameObject controllerObject1;
    /// <summary>
    /// NonSerialized, so the Inspector never fills these; Start finds both by name and hides them,
    /// and Update shows and moves them while the stick finger is down.
    /// </summary>
    [System.NonSerialized]
    public GameObject controllerObject2;
    //攻撃用コリジョン
    private Collider atkCollider1;
    /// <summary>
    /// Colliders 1 to 3 are the three combo hitboxes for every weapon type. Colliders 4 to 6 are
    /// filled only for weaponType 2 as the second blade of each step and stay null otherwise, which
    /// is why Update null-checks them separately.
    /// </summary>
    private Collider atkCollider2;
    private Collider atkCollider3;
    private Collider atkCollider4;
    private Collider atkCollider5;
    private Collider atkCollider6;

    /// <summary>
    /// Order matters here: base.Start runs first, then character stats load, the soul model
    /// replaces the default one, and only after that can the weapon be attached to the new model's
    /// hand bones. It ends by picking the animator controller.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        speed = 6f;
        // The element rates compared further down (fireRate, iceRate and the rest) are read from
        // chrParam after this call, so it has to come before them.
        chrParam.SetParam(DataManagerScript.Instance.chrData);
        chrParam.chrType = 1;
        // GameObject.Find returns only active objects, so both controller objects must be active
        // in the scene when Start runs; they are switched off right away and reappear on the first
        // stick touch.
        controllerObject1 = GameObject.Find("Controller1");
        controllerObject1.SetActive(false);
        controllerObject2 = GameObject.Find("Controller2");
        controllerObject2.SetActive(false);
        atkFlg = true;
        // Destroy is deferred to the end of the frame, and childObject is reassigned below only
        // when a soul is found. The weapon query filters on soul != null, so without a soul no
        // weapon exists and the hand-bone lookups never reach the destroyed model.
        Destroy(childObject);
        // Joins the user's owned souls with the soul master on soulSeq = seq and keeps the one
        // whose seq equals userData.soulSeq. SingleOrDefault yields null when none matches and
        // throws if more than one does, so the OrderBy has no effect on the result.
        var soul = DataManagerScript.Instance.soulData
            .Join(DataManagerScript.Instance.masterData.soulMaster, sd => sd.soulSeq, sm => sm.seq, (sd, sm) => new { sd, sm })
            .Where(a => a.sd.seq == DataManagerScript.Instance.userData.soulSeq)
            .OrderBy(a => a.sd.sortNo).Select(a => new { a.sd, a.sm })
            .SingleOrDefault();
        if (soul != null)
        {
            chrParam.soulSeq = soul.sm.seq;
			// For soul 3, both the live Animator speed and the inherited animSpeed field are set
			// to 1.3, so its animations play 30% faster.
			if(chrParam.soulSeq == 3)
			{
				anim.speed = 1.3f;
				animSpeed = 1.3f;
			}
            // The model is placed at the player's pose before parenting under modelObject, so its
            // world position and rotation already match once it becomes a child.
            childObject = Instantiate(Resources.Load("Prefabs/Chr/" + soul.sm.fileName)) as GameObject;
            childObject.transform.position = transform.position;
            childObject.transform.rotation = transform.rotation;
            childObject.transform.parent = modelObject.transform;
            childObject.SetLayer("Player");
            // The avatar comes from the Animator on the Model/ asset of the same file name, and an
            // instantiated copy is assigned so this Animator maps onto the new rig.
            var avatar = ((GameObject)Resources.Load("Model/" + soul.sm.fileName)).GetComponent<Animator>().avatar;
            anim.avatar = Instantiate(avatar);
        }
        // Picks the owned weapon whose seq equals the selected soul's weaponSeq, joined with its
        // master record for file names and type.
        var weapon = DataManagerScript.Instance.weaponData
            .Join(DataManagerScript.Instance.masterData.weaponMaster, wd => wd.weaponSeq, wm => wm.seq, (wd, wm) => new { wd, wm })
            .Where(a => soul != null && a.wd.seq == soul.sd.weaponSeq)
            .OrderBy(a => a.wd.sortNo).Select(a => new { a.wd, a.wm })
            .SingleOrDefault();
        // Chooses the weapon effect index. It starts at 0 and becomes 1 for rare 4, then each rate
        // strictly above the best so far replaces it. Because the best starts at 0, any positive
        // rate beats rarity. Example: rare 4, fireRate 10, iceRate 10, hpRate 15 gives 1, then 2
        // with best 10; ice does not exceed 10; hp gives 6. Ties keep the earlier rate.
        int subIndex = 0;
        int maxPropertyCorrection = 0;
        if(weapon != null && weapon.wd.rare == 4)
        {
            subIndex = 1;
        }
        if (chrParam.fireRate > maxPropertyCorrection)
        {
            subIndex = 2;
            maxPropertyCorrection = chrParam.fireRate;
        }
        if (chrParam.iceRate > maxPropertyCorrection)
        {
            subIndex = 3;
            maxPropertyCorrection = chrParam.iceRate;
        }
        if (chrParam.poisonRate > maxPropertyCorrection)
        {
            subIndex = 4;
            maxPropertyCorrection = chrParam.poisonRate;
        }
        if (chrParam.thunderRate > maxPropertyCorrection)
        {
            subIndex = 5;
            maxPropertyCorrection = chrParam.thunderRate;
        }
        if (chrParam.hpRate > maxPropertyCorrection)
        {
            subIndex = 6;
            maxPropertyCorrection = chrParam.hpRate;
        }
        if (chrParam.spRate > maxPropertyCorrection)
        {
            subIndex = 7;
            maxPropertyCorrection = chrParam.spRate;
        }
        // Everything below needs the weapon record, and also the childObject created for the soul.
        if (weapon != null)
        {
            weaponType = weapon.wd.weaponType;
            weaponSkill1 = weapon.wd.equipSkill1;
            weaponSkill2 = weapon.wd.equipSkill2;
            // For each known weaponType, three collider prefabs are spawned at the player's pose
            // and parented to it. Each Hit gets this player as parentObject so hits are credited
            // to it. Each collider starts disabled, and Update enables it only during its attack
            // state. Any other type leaves the colliders null, so Update applies no hit checks.
            switch (weaponType)
            {
                case 0:
                    {
                        GameObject atkObject1 = Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider1")) as GameObject;
                        atkObject1.transform.position = transform.position;
                        atkObject1.transform.rotation = transform.rotation;
                        atkObject1.transform.SetParent(transform);
                        atkObject1.GetComponent<Hit>().parentObject = this;
                        atkCollider1 = atkObject1.GetComponent<Collider>();
                        atkCollider1.enabled = false;

                        GameObject atkObject2 = Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider2")) as GameObject;
                        atkObject2.transform.position = transform.position;
                        atkObject2.transform.rotation = transform.rotation;
                        atkObject2.transform.SetParent(transform);
                        atkObject2.GetComponent<Hit>().parentObject = this;
                        atkCollider2 = atkObject2.GetComponent<Collider>();
                        atkCollider2.enabled = false;

                        GameObject atkObject3 = Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider3")) as GameObject;
                        atkObject3.transform.position = transform.position;
                        atkObject3.transform.rotation = transform.rotation;
                        atkObject3.transform.SetParent(transform);
                        atkObject3.GetComponent<Hit>().parentObject = this;
                        atkCollider3 = atkObject3.GetComponent<Collider>();
                        atkCollider3.enabled = false;
                    }
                    break;
                case 1:
                    {
                        GameObject atkObject1 = Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider1")) as GameObject;
                        atkObject1.transform.position = transform.position;
                        atkObject1.transform.rotation = transform.rotation;
                        atkObject1.transform.SetParent(transform);
                        atkObject1.GetComponent<Hit>().parentObject = this;
                        atkCollider1 = atkObject1.GetComponent<Collider>();
                        atkCollider1.enabled = false;

                        GameObject atkObject2 = Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider2")) as GameObject;
                        atkObject2.transform.position = transform.position;
                        atkObject2.transform.rotation = transform.rotation;
                        atkObject2.transform.SetParent(transform);
                        atkObject2.GetComponent<Hit>().parentObject = this;
                        atkCollider2 = atkObject2.GetComponent<Collider>();
                        atkCollider2.enabled = false;

                        GameObject atkObject3 = Instantiate(Resources.Load("Prefabs/Collider/LongSwdAtkCollider3")) as GameObject;
                        atkObject3.transform.position = transform.position;
                        atkObject3.transform.rotation = transform.rotation;
                        atkObject3.transform.SetParent(transform);
                        atkObject3.GetComponent<Hit>().parentObject = this;
                        atkCollider3 = atkObject3.GetComponent<Collider>();
                        atkCollider3.enabled = false;
                    }
                    break;
                // Each dual-sword prefab holds two children, _1 and _2. The _1 colliders go to
                // atkCollider1 to 3 and the _2 colliders to atkCollider4 to 6, so both blades turn
                // on together in Update.
                case 2:
                    {
                        GameObject atkObject1 = Instantiate(Resources.Load("Prefabs/Collider/DualSwdAtkCollider1")) as GameObject;
                        atkObject1.transform.position = transform.position;
                        atkObject1.transform.rotation = transform.rotation;
                        atkObject1.transform.SetParent(transform);
                        atkObject1.transform.FindChild("DualSwdAtkCollider1_1").GetComponent<Hit>().parentObject = this;
                        atkObject1.transform.FindChild("DualSwdAtkCollider1_2").GetComponent<Hit>().parentObject = this;
                        atkCollider1 = atkObject1.transform.FindChild("DualSwdAtkCollider1_1").GetComponent<Collider>();
                        atkCollider4 = atkObject1.transform.FindChild("DualSwdAtkCollider1_2").GetComponent<Collider>();
                        atkCollider1.enabled = false;
                        atkCollider4.enabled = false;

                        GameObject atkObject2 = Instantiate(Resources.Load("Prefabs/Collider/DualSwdAtkCollider2")) as GameObject;
                        atkObject2.transform.position = transform.position;
                        atkObject2.transform.rotation = transform.rotation;
                        atkObject2.transform.SetParent(transform);
                        atkObject2.transform.FindChild("DualSwdAtkCollider2_1").GetComponent<Hit>().parentObject = this;
                        atkObject2.transform.FindChild("DualSwdAtkCollider2_2").GetComponent<Hit>().parentObject = this;
                        atkCollider2 = atkObject2.transform.FindChild("DualSwdAtkCollider2_1").GetComponent<Collider>();
                        atkCollider5 = atkObject2.transform.FindChild("DualSwdAtkCollider2_2").GetComponent<Collider>();
                        atkCollider2.enabled = false;
                        atkCollider5.enabled = false;

                        GameObject atkObject3 = Instantiate(Resources.Load("Prefabs/Collider/DualSwdAtkCollider3")) as GameObject;
                        atkObject3.transform.position = transform.position;
                        atkObject3.transform.rotation = transform.rotation;
                        atkObject3.transform.SetParent(transform);
                        atkObject3.transform.FindChild("DualSwdAtkCollider3_1").GetComponent<Hit>().parentObject = this;
                        atkObject3.transform.FindChild("DualSwdAtkCollider3_2").GetComponent<Hit>().parentObject = this;
                        atkCollider3 = atkObject3.transform.FindChild("DualSwdAtkCollider3_1").GetComponent<Collider>();
                        atkCollider6 = atkObject3.transform.FindChild("DualSwdAtkCollider3_2").GetComponent<Collider>();
                        atkCollider3.enabled = false;
                        atkCollider6.enabled = false;
                    }
                    break;
                case 3:
                    {
                        GameObject atkObject1 = Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider1")) as GameObject;
                        atkObject1.transform.position = transform.position;
                        atkObject1.transform.rotation = transform.rotation;
                        atkObject1.transform.SetParent(transform);
                        atkObject1.GetComponent<Hit>().parentObject = this;
                        atkCollider1 = atkObject1.GetComponent<Collider>();
                        atkCollider1.enabled = false;

                        GameObject atkObject2 = Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider2")) as GameObject;
                        atkObject2.transform.position = transform.position;
                        atkObject2.transform.rotation = transform.rotation;
                        atkObject2.transform.SetParent(transform);
                        atkObject2.GetComponent<Hit>().parentObject = this;
                        atkCollider2 = atkObject2.GetComponent<Collider>();
                        atkCollider2.enabled = false;

                        GameObject atkObject3 = Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider3")) as GameObject;
                        atkObject3.transform.position = transform.position;
                        atkObject3.transform.rotation = transform.rotation;
                        atkObject3.transform.SetParent(transform);
                        atkObject3.GetComponent<Hit>().parentObject = this;
                        atkCollider3 = atkObject3.GetComponent<Collider>();
                        atkCollider3.enabled = false;
                    }
                    break;
                case 4:
                    {
                        GameObject atkObject1 = Instantiate(Resources.Load("Prefabs/Collider/StaffAtkCollider1")) as GameObject;
                        atkObject1.transform.position = transform.position;
                        atkObject1.transform.rotation = transform.rotation;
                        atkObject1.transform.SetParent(transform);
                        atkObject1.GetComponent<Hit>().parentObject = this;
                        atkCollider1 = atkObject1.GetComponent<Collider>();
                        atkCollider1.enabled = false;

                        GameObject atkObject2 = Instantiate(Resources.Load("Prefabs/Collider/StaffAtkCollider2")) as GameObject;
                        atkObject2.transform.position = transform.position;
                        atkObject2.transform.rotation = transform.rotation;
                        atkObject2.transform.SetParent(transform);
                        atkObject2.GetComponent<Hit>().parentObject = this;
                        atkCollider2 = atkObject2.GetComponent<Collider>();
                        atkCollider2.enabled = false;

                        GameObject atkObject3 = Instantiate(Resources.Load("Prefabs/Collider/StaffAtkCollider3")) as GameObject;
                        atkObject3.transform.position = transform.position;
                        atkObject3.transform.rotation = transform.rotation;
                        atkObject3.transform.SetParent(transform);
                        atkObject3.GetComponent<Hit>().parentObject = this;
                        atkCollider3 = atkObject3.GetComponent<Collider>();
                        atkCollider3.enabled = false;
                    }
                    break;
                default:
                    break;
            }
            // The right-hand weapon is placed at the hand.R bone of the soul model's rig, turned
            // 60 degrees about z and mirrored on x before parenting. WeaponScript and Hit are both
            // optional on the prefab and get this player only if present.
            if (!string.IsNullOrEmpty(weapon.wm.fileName))
            {
                GameObject obj = childObject.transform.FindChild("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
                var rweapon = Instantiate(Resources.Load("Prefabs/Weapon/" + weapon.wm.fileName)) as GameObject;
                rweapon.transform.position = obj.transform.position;
                rweapon.transform.rotation = obj.transform.rotation;
                rweapon.transform.eulerAngles += new Vector3(0, 0, 60);
                rweapon.transform.localScale = new Vector3(rweapon.transform.localScale.x * -1, rweapon.transform.localScale.y, rweapon.transform.localScale.z);
                rweapon.transform.SetParent(obj.transform);
                rweapon.SetLayer("Player");
                if (rweapon.GetComponent<WeaponScript>() != null)
                {
                    rweapon.GetComponent<WeaponScript>().parentObject = this;
                }
                if (rweapon.GetComponent<Hit>() != null)
                {
                    rweapon.GetComponent<Hit>().parentObject = this;
                }
                // Index 0 means neither rarity 4 nor any positive rate was found, so no effect is
                // applied.
                if (subIndex > 0)
                {
                    CommonManagerScript.Instance.SetWeaponEffect(rweapon, subIndex);
                }
            }
            // The left-hand weapon mirrors the right one with a -60 degree turn and no x flip, and
            // is built only when the master record names a subName.
            if (!string.IsNullOrEmpty(weapon.wm.subName))
            {
                GameObject obj = childObject.transform.FindChild("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
                var lweapon = Instantiate(Resources.Load("Prefabs/Weapon/" + weapon.wm.subName)) as GameObject;
                lweapon.transform.position = obj.transform.position;
                lweapon.transform.rotation = obj.transform.rotation;
                lweapon.transform.eulerAngles += new Vector3(0, 0, -60);
                lweapon.transform.SetParent(obj.transform);
                lweapon.SetLayer("Player");
                if (lweapon.GetComponent<WeaponScript>() != null)
                {
                    lweapon.GetComponent<WeaponScript>().parentObject = this;
                }
                if (lweapon.GetComponent<Hit>() != null)
                {
                    lweapon.GetComponent<Hit>().parentObject = this;
                }
                if (subIndex > 0)
                {
                    CommonManagerScript.Instance.SetWeaponEffect(lweapon, subIndex);
                }
            }
            // Instantiate gives this Animator its own copy of the controller. This switch reads
            // the master record's weaponType, while the collider switch above read the owned
            // weapon's weaponType.
            switch (weapon.wm.weaponType)
            {
                case 0:
                    anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/SwdAnim"));
                    break;
                case 1:
                    anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/LongSwdAnim"));
                    break;
                case 2:
                    anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/DualSwdAnim"));
                    break;
                case 3:
                    anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/SpearAnim"));
                    break;
                case 4:
                    anim.runtimeAnimatorController = (RuntimeAnimatorController)Instantiate(Resources.Load("Animation/StaffAnim"));
                    break;
            }
        }
		// Soul 12 spawns two FireBall effects 1.5 below the player, one facing yaw 0 and one
		// facing yaw 180. They are not parented to the player; their scripts get this GameObject
		// as owner and a dmgRate of 0.2.
		if(chrParam.soulSeq == 12)
		{
			GameObject prefab = Instantiate(Resources.Load("Prefabs/Effect/FireBall")) as GameObject;
			prefab.transform.position = new Vector3(transform.position.x, transform.position.y - 1.5f, transform.position.z);
			prefab.transform.rotation = Quaternion.Euler(0, 0, 0);
			prefab.GetComponent<FireBallScript>().parentObject = gameObject;
			prefab.transform.FindChild("FireMeshGlow").GetComponent<FireBallScript2>().parentObject = gameObject;
			prefab.transform.FindChild("FireMeshGlow").GetComponent<FireBallScript2>().dmgRate = 0.2f;
			GameObject prefab2 = Instantiate(Resources.Load("Prefabs/Effect/FireBall")) as GameObject;
			prefab2.transform.position = new Vector3(transform.position.x, transform.position.y - 1.5f, transform.position.z);
			prefab2.transform.rotation = Quaternion.Euler(0, 180, 0);
			prefab2.GetComponent<FireBallScript>().parentObject = gameObject;
			prefab2.transform.FindChild("FireMeshGlow").GetComponent<FireBallScript2>().parentObject = gameObject;
			prefab2.transform.FindChild("FireMeshGlow").GetComponent<FireBallScript2>().dmgRate = 0.2f;
		}
    }

    //ターゲットを取得（向いている方向を調べるのに使用）
    public GameObject getTarget()
    {
        return target;
    }

    //ターゲットを取得（向いている方向を調べるのに使用）
    public GameObject getTarget2()
    {
        return target2;
    }

    //テクスチャの管理とコントローラ
    protected override void Update()
    {
        // A zero time scale is treated as paused, so nothing below runs, not even the fall reset.
        if (Time.timeScale == 0)
        {
            return;
        }
        Rigidbody rbody = GetComponent<Rigidbody>();
        // Falling below y = -10 snaps the player back to y = 0.5 at the same x and z. This runs
        // before the control check, so it works even while control is off.
        if (transform.position.y < -10f)
        {
            transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        }
        // base.Update, input and movement all run only while both flags are set; otherwise the
        // body keeps whatever velocity it already had.
        if (controlFlg && moveFlg)
        {
            base.Update();
            // This one snapshot of layer 0 is used for every state check this frame, including
            // states the Attack trigger set further down would change.
            AnimatorStateInfo st = anim.GetCurrentAnimatorStateInfo(0);
            //タッチしている指の数
            int touchCnt = Input.touches.Count(t => t.phase != TouchPhase.Canceled && t.phase != TouchPhase.Ended);
            // tapFlg means a stick touch was accepted this frame and tapFlg2 means a pad touch
            // was; both are cleared every frame, so a lifted finger shows up as a false flag with
            // its touch flag still true.
            bool tapFlg = false;
            bool tapFlg2 = false;
            // With hp at 0 no touch is read, so both flags stay false and the release handling
            // below fires for any finger that was down.
            if(chrParam.hp > 0)
            {
				for (int i = 0; i < Input.touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);
					// A touch counts as the stick if it is in the left 400 pixels, or if it is the
					// tracked finger still Moved or Stationary. Dragging the stick finger past x =
					// 400 therefore keeps control.
					if (touch.position.x <= 400 || (fingerId == touch.fingerId && (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)))
					{
						if (!tapFlg)
						{
							// While menuFlg is set, tapFlg stays false, so the release block below
							// hides the stick and stops the body.
							if (!menuFlg)
							{
								tapFlg = true;
								fingerId = touch.fingerId;

								// A touch over an event button still claims the stick finger but
								// does not move the stick or change speed, so v just decays.
								if (CommonManagerScript.Instance.IsEventButton(touch.position) == false)
								{
									// While rolling, the anchor, knob and speed are frozen, so a
									// roll is not steered by the stick.
									if (st.fullPathHash != Animator.StringToHash("Base Layer.Rolling"))
									{
										// Only the first frame of a stick touch sets the anchor
										// and shows both controller images there.
										if (!leftTouchFlg)
										{
											leftTouchFlg = true;
											firstPosition = touch.position;
											controllerObject1.SetActive(true);
											controllerObject1.transform.position = touch.position;
											controllerObject2.SetActive(true);
											controllerObject2.transform.position = touch.position;
											c = 0f;
											startTime = Time.time;
										}
										// pos is the drag in screen pixels from the anchor; it
										// drives both facing and locked-on movement later.
										pos = touch.position - firstPosition;
										var dist = Vector2.Distance(firstPosition, touch.position);
										int cirR = 50; // 2点間の距離が半径50より大きい時にコントローラを移動させる
										// Keeps the knob inside a radius of 50. Example: anchor
										// (100,100), touch (180,160) gives pos (80,60) and dist
										// 100 > 50; rad = atan2(60,80) ≈ 0.6435, so the knob sits
										// at (140,130).
										if (dist > cirR)
										{
											var rad = Mathf.Atan2(pos.y, pos.x);
											var tempPos = Vector2.zero;
											tempPos.x = firstPosition.x + cirR * Mathf.Cos(rad);
											tempPos.y = firstPosition.y + cirR * Mathf.Sin(rad);
											controllerObject2.transform.position = tempPos;
										}
										else
										{
											controllerObject2.transform.position = touch.position;
										}
										// Speed is 6, so a drag over 1/3 pixel already reaches the
										// cap of 2. Example: magnitude 0.2 gives 1.2, and
										// magnitude 5 gives 30, capped to 2. The decay below then
										// runs in the same frame.
										v = pos.magnitude * Speed;
										if (v > 2f)
										{
											v = 2f;
										}
									}
									c = c + 0.1f;
									if (c > 2f)
                            		{
                            		    c = 2f;
                            		}
								}
							}
							continue;
						}
					}
					// Only the first right-side touch each frame is used. skillPosition1 keeps
					// where that finger first landed and skillPosition2 follows it to its last
					// position.
					if (touch.position.x > 400 && !tapFlg2)
					{
						tapFlg2 = true;
						if (CommonManagerScript.Instance.IsEventButton(touch.position) == false)
						{
							if (!rightTouchFlg)
							{
								rightTouchFlg = true;
								skillPosition1 = touch.position;
							}
							skillPosition2 = touch.position;
						}
					}
				}
			}

            // timeleft counts one second of scaled time; each time it runs out, the per-second
            // soul effects below run, and only while hp is above 0.
            if (chrParam.hp > 0)
            {
                timeleft -= Time.deltaTime;
                if (timeleft <= 0.0)
                {
                    timeleft = 1f;
                    if (chrParam.soulSeq == 8)//リジェネレーション
                    {
                        // Soul 8 adds a hundredth of maxHp and shows the same amount as green
                        // floating text under Canvas/MainPanel, destroyed after 1 second.
                        chrParam.AddHp(chrParam.maxHp / 100);

                        GameObject dmgObj = Instantiate(Resources.Load("Prefabs/UI/DmgText")) as GameObject;
                        GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                        dmgObj.transform.SetParent(mainPanel.transform);
                        dmgObj.transform.localScale = new Vector3(1, 1, 1);
                        dmgObj.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                        dmgObj.GetComponent<DmgTextScript>().target = this.transform;
                        Text text = dmgObj.GetComponent<Text>();
                        text.color = new Color(0, 1, 0);
                        text.text = "" + GetComponent<Character>().chrParam.maxHp / 100;
                        Destroy(dmgObj, 1f);
                    }
                    if (chrParam.soulSeq == 10)//パッション
                    {
                        // Soul 10 works the same way for SP, with purple text.
                        chrParam.AddSp(chrParam.maxSp / 100);

                        GameObject dmgObj = Instantiate(Resources.Load("Prefabs/UI/DmgText")) as GameObject;
                        GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                        dmgObj.transform.SetParent(mainPanel.transform);
                        dmgObj.transform.localScale = new Vector3(1, 1, 1);
                        dmgObj.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
                        dmgObj.GetComponent<DmgTextScript>().target = this.transform;
                        Text text = dmgObj.GetComponent<Text>();
                        text.color = new Color(0.5f, 0.2f,0.55f);
                        text.text = "" + GetComponent<Character>().chrParam.maxSp / 100;
                        Destroy(dmgObj, 1f);
                    }
                    // Random.Range(0, 100) returns integers 0 to 99, so this fires on 5 of 100
                    // values, about 5% each second. It flips jaFlg, plays a 2-second blast on the
                    // player and swaps the lady6 renderer's material to match the new flag.
                    if (chrParam.soulSeq == 9 && Random.Range(0, 100) < 5)//レーベンマカブルク
                    {
                        chrParam.jaFlg = !chrParam.jaFlg;
                        var obj = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast")) as GameObject;
                        obj.transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
                        obj.transform.localScale = new Vector3(1f, 1f, 1f);
                        obj.transform.SetParent(transform);
                        Destroy(obj, 2f);
                        if (chrParam.jaFlg)
                        {
                            childObject.transform.FindChild("lady6").GetComponent<Renderer>().material = Resources.Load("Model/Materials/lady6Mat") as Material;
                        }
                        else
                        {
                            childObject.transform.FindChild("lady6").GetComponent<Renderer>().material = Resources.Load("Model/Materials/lady7Mat") as Material;
                        }
                    }
                }
            }
            // Runs on the first frame after the pad finger lifts. start.y minus end.y below -50
            // means the finger ended over 50 px higher and fires skill 1; above 50 means lower and
            // fires skill 2. Example: start y 200, end y 300 gives -100, so skill 1. Anything else
            // becomes a normal attack.
            if (!tapFlg2 && rightTouchFlg)
            {
                rightTouchFlg = false;
                if((skillPosition1 - skillPosition2).y < -50f && chrParam.hp > 0)
                {
                    SpecialMoveManagerScript.Instance.ExecuteSkill(weaponType, weaponSkill1, this.gameObject, this.anim);
                }
                else if ((skillPosition1 - skillPosition2).y > 50f && chrParam.hp > 0)
                {
                    SpecialMoveManagerScript.Instance.ExecuteSkill(weaponType, weaponSkill2, this.gameObject, this.anim);
                }
                else
                {
                    // Combo reports which attack step is playing now, 1 to 3, or 0 when none is,
                    // next to the Attack trigger.
                    anim.SetTrigger("Attack");
                    if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
                    {
                        anim.SetInteger("Combo", 1);
                    }
                    else if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack2"))
                    {
                        anim.SetInteger("Combo", 2);
                    }
                    else if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack3"))
                    {
                        anim.SetInteger("Combo", 3);
                    }
                    else
                    {
                        anim.SetInteger("Combo", 0);
                    }
                }
            }
            // Colliders 1 to 3 are null when no weapon or an unknown weapon type was set up in
            // Start, so no hitbox is touched then.
            if (atkCollider1 == null || atkCollider2 == null || atkCollider3 == null)
            {
                //武器が無い時は攻撃判定なし
            }
            else if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
            {
                // Each attack state turns on its own hitbox and turns off the previous step's; any
                // non-attack state turns all six off, so hitboxes are live only during Attack1 to
                // Attack3.
                atkCollider1.enabled = true;
                if (atkCollider4 != null)
                {
                    atkCollider4.enabled = true;
                }
            }
            else if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack2"))
            {
                atkCollider1.enabled = false;
                atkCollider2.enabled = true;
                if (atkCollider4 != null)
                {
                    atkCollider4.enabled = false;
                }
                if (atkCollider5 != null)
                {
                    atkCollider5.enabled = true;
                }
            }
            else if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack3"))
            {
                atkCollider2.enabled = false;
                atkCollider3.enabled = true;
                if (atkCollider5 != null)
                {
                    atkCollider5.enabled = false;
                }
                if (atkCollider6 != null)
                {
                    atkCollider6.enabled = true;
                }
            }
            else
            {
                atkCollider1.enabled = false;
                atkCollider2.enabled = false;
                atkCollider3.enabled = false;
                if (atkCollider4 != null)
                {
                    atkCollider4.enabled = false;
                }
                if (atkCollider5 != null)
                {
                    atkCollider5.enabled = false;
                }
                if (atkCollider6 != null)
                {
                    atkCollider6.enabled = false;
                }
            }

            //タッチが解除されたとき
            if (!tapFlg && leftTouchFlg)
            {
                // fingerId -1 marks that no finger is tracked, so the next stick touch must start
                // in the left strip again.
                leftTouchFlg = false;
                fingerId = -1;
                controllerObject1.SetActive(false);
                controllerObject2.SetActive(false);
                v = 0;
				rbody.velocity = Vector3.zero;
            }
            // v shrinks by 0.9375 per frame and snaps to 0 below 0.2. Example: v reset to 2 while
            // dragging becomes 1.875 the same frame. Left alone, 2 falls under 0.2 after 36
            // frames. Rolling pauses the decay.
            if (v != 0 && st.fullPathHash != Animator.StringToHash("Base Layer.Rolling"))
            {
                v *= 0.9375f;
                if (v < 0.2f)
                {
                    v = 0f;
                }
            }
            // atkFlg is true exactly while one of the three attack states is playing.
            if (st.fullPathHash == Animator.StringToHash("Base Layer.Attack1") || st.fullPathHash == Animator.StringToHash("Base Layer.Attack2") || st.fullPathHash == Animator.StringToHash("Base Layer.Attack3"))
            {
                atkFlg = true;
            }
            else
            {
                atkFlg = false;
            }

            // Locks on when the nearest living enemy is closer than 5 and unlocks only beyond 6.
            // At 5.5 the previous state is kept, so the lock does not flicker at the edge.
            GameObject temp = targetObj = serchTag(this.gameObject, "EnemyParent");
            if (temp == null)
            {
                lockFlg = false;
            }
            else if (lockFlg == false)
            {
                if ((transform.position - temp.transform.position).magnitude < 5f)
                {
                    lockFlg = true;
                }
            }
            else
            {
                if ((transform.position - temp.transform.position).magnitude > 6f)
                {
                    lockFlg = false;
                }
            }

            // GetAim is given (z, x) pairs, so atan2 yields a Unity yaw where 0 faces +z and 90
            // faces +x. Example: enemy one unit along +x gives atan2(1, 0) = 90. Slerp by
            // deltaTime × 10 turns about a sixth of the way per frame at 60 fps.
            if (lockFlg == true)
            {
                if(st.fullPathHash != Animator.StringToHash("Base Layer.Down") && st.fullPathHash != Animator.StringToHash("Base Layer.Death"))
                {
                    float angle = GetAim(new Vector2(this.transform.position.z, this.transform.position.x), new Vector2(temp.transform.position.z, temp.transform.position.x));
                    this.transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, angle, 0), Time.deltaTime * 10);
                }
            }
            else if (st.fullPathHash == Animator.StringToHash("Base Layer.Cast"))
            {
                // In Cast without a lock, the player still turns toward the nearest living enemy,
                // however far away it is.
                if(targetObj != null && st.fullPathHash != Animator.StringToHash("Base Layer.Down") && st.fullPathHash != Animator.StringToHash("Base Layer.Death"))
                {
                    float angle = GetAim(new Vector2(this.transform.position.z, this.transform.position.x), new Vector2(targetObj.transform.position.z, targetObj.transform.position.x));
                    this.transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, angle, 0), Time.deltaTime * 10);
                }
            }
            else
            {
                if (tapFlg && st.fullPathHash != Animator.StringToHash("Base Layer.Rolling") && st.fullPathHash != Animator.StringToHash("Base Layer.Down") && st.fullPathHash != Animator.StringToHash("Base Layer.Death"))
                {
                    // With no lock the player turns toward the stick direction: screen right maps
                    // to world +x and screen up to world +z.
                    float angle = GetAim(new Vector2(0, 0), new Vector2(pos.y, pos.x));
                    this.transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, angle, 0), Time.deltaTime * 10);
                }
            }
            // Locked on, the player strafes: each stick axis × 0.02, clamped to ±1.5, × 7.5 (× 1.3
            // for soul 11), independent of facing. Example: pos (50,-100) gives (1.0, -1.5), so
            // velocity (7.5, 0, -11.25). Unlocked, the player moves forward at 12.5, or 16.25 for
            // soul 11.
            if (v != 0)
            {
                anim.SetBool("Run", true);
                if (lockFlg == true)
                {
                    float tempX = pos.x * 0.02f;
                    if (tempX > 1.5f)
                    {
                        tempX = 1.5f;
                    }
                    else if (tempX < -1.5f)
                    {
                        tempX = -1.5f;
                    }
                    float tempZ = pos.y * 0.02f;
                    if (tempZ > 1.5f)
                    {
                        tempZ = 1.5f;
                    }
                    else if (tempZ < -1.5f)
                    {
                        tempZ = -1.5f;
                    }
                    if (v == 0)
                    {
                        tempX = 0;
                        tempZ = 0;
                    }
					if(chrParam.soulSeq == 11)
					{
						rbody.velocity = new Vector3(tempX, 0, tempZ) * 7.5f * 1.3f;
					}
					else
					{
						rbody.velocity = new Vector3(tempX, 0, tempZ) * 7.5f;
					}
                }
                else
				{
					if(chrParam.soulSeq == 11)
					{
						rbody.velocity = transform.forward * 12.5f * 1.3f;
					}
					else
                    {
                   		rbody.velocity = transform.forward * 12.5f;
					} 
                }
        	}
			else
			{   
        		anim.SetBool("Run", false);
			}


            // A dead player is held still; in Down, motion stops once 40% of the clip has played.
            if (chrParam.hp <= 0 && moveFlg)
            {
                rbody.velocity = Vector3.zero;
            }
            else
            {
				if(st.fullPathHash == Animator.StringToHash("Base Layer.Down") && anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.4f)
				{
					rbody.velocity = Vector3.zero;
				}
			}
        }
    }

    /// <summary>
    /// Returns the nearest object with the tag whose hp is above 0, or null if none qualifies.
    /// Every object with the tag must carry a Character. nearDis 0 stands for no candidate yet.
    /// </summary>
    public GameObject serchTag(GameObject nowObj, string tagName)
    {
        float tmpDis = 0;
        float nearDis = 0;
        GameObject targetObj = null;

        foreach (GameObject obj in GameObject.FindGameObjectsWithTag(tagName))
        {
            if(obj.GetComponent<Character>().chrParam.hp > 0)
            {
                tmpDis = Vector3.Distance(obj.transform.position, nowObj.transform.position);
                if (nearDis == 0 || nearDis > tmpDis)
                {
                    nearDis = tmpDis;
                    targetObj = obj;
                }
            }
        }
        return targetObj;
    }

    /// <summary>
    /// Angle in degrees from p1 to p2, from -180 to 180, with atan2 taking dy over dx. Callers pass
    /// (z, x) pairs to get a Unity yaw.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The shot kind is chosen by tag, and each hit shakes the camera 0.3 on x and y for 0.5
    /// seconds.
    /// </summary>
    private void OnParticleCollision(GameObject obj)
    {
        if (obj.tag == "EliminatorShot")
        {
            iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            // Damage of 20% of maxHp goes through SetForceDamage, e.g. maxHp 500 gives 100, and
            // the returned value is applied through Damage.
            int dmg = (int)GetComponent<Character>().chrParam.SetForceDamage((int)(chrParam.maxHp * 0.2f));
            Damage(dmg, Vector3.zero, Vector3.zero, 0, null);
        }
        else if (obj.tag == "RadiShot")
        {
            iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            // The attacker's stats come from an object found by name, so it must exist in the
            // scene when this shot hits; the 1.5 is passed to SetDamage with them.
            int dmg = (int)GetComponent<Character>().chrParam.SetDamage(GameObject.Find("radi(Clone)").GetComponent<Character>().chrParam, 1.5f);
            Damage(dmg, Vector3.zero, Vector3.zero, 0, null);
        }
        else if (obj.tag == "LisaShot")
        {
            iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            int dmg = (int)GetComponent<Character>().chrParam.SetDamage(GameObject.Find("lisaBoss(Clone)").GetComponent<Character>().chrParam, 1.5f);
            Damage(dmg, Vector3.zero, Vector3.zero, 0, null);
            // Random.Range(0, 10) returns 0 to 9, so about 20% of these hits freeze the player for
            // 2.5 seconds, with a matching effect placed 5 above.
            if(Random.Range(0, 10) < 2)
            {
                var freezeObj = Instantiate(Resources.Load("Prefabs/Effect/FreezeEffect")) as GameObject;
                freezeObj.transform.position = new Vector3(transform.position.x, transform.position.y + 5, transform.position.z);
                freezeObj.transform.SetParent(transform);
                Destroy(freezeObj, 2.5f);
                SetStatusAilment(StatusAilment.Freeze, 2.5f);
            }
        }
    }
}
