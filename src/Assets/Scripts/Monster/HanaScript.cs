/*
 * Runs one flower enemy each frame: it chases the player or companion through the xAngle and
 * zAngle accumulators, walks home after straying beyond 40 units, and as a boss sometimes summons
 * three more flowers; its run speed grows with the size of the accumulators. Its attack is a
 * backward leap followed by a volley of three projectiles, with atkKbn moving 1, 2, 3, 4, 5, 6 and
 * back to 0. Update handles 1, 3 and 5, and each of those starts a coroutine that later sets the
 * next value, so every step spans at least one frame. Start leaves atkKbn at 0, so an attack
 * begins only once something sets it to 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// マップ1の花スクリプト.
/// </summary>
public class HanaScript : Human
{
    // プレイヤー情報
    /// <summary>セットするターゲットオブジェクト.</summary>
	public GameObject target;

    /// <summary>移動方向 x.</summary>
    private float xAngle;

    /// <summary>移動方向 y.</summary>
    private float yAngle;

    /// <summary>移動方向 z.</summary>
    private float zAngle;

    private int colorCount;

    /// <summary>ゲーム開始時間.</summary>
    private float startTime;

    /// <summary>ターゲットの判別用.</summary>
    private int targetKbn;

    /// <summary>現在のゲーム画面に居るプレイが操作しているオブジェクトを探してこのオブジェクトに格納.</summary>
    private GameObject playerObj;

    /// <summary>現在のゲーム画面に居るコンパニオンオブジェクトを探してこのオブジェクトに格納.</summary>
    private GameObject cmpObj;

    // Object情報
    /// <summary>追尾するオブジェクト.</summary>
    public GameObject searchObj;

    /// <summary>弾を発射するsオブジェクト.</summary>
    public GameObject shotPos;

    /// <summary>ジャンプした際に速度を追加する値.</summary>
    public float jumpSpeed = 8.0f;

    /// <summary>ジャンプした際に速度を減速する値.</summary>
    public float gravity = 20.0f;

    /// <summary>ターゲット方向のベクトル数値を格納.</summary>
    private Vector3 moveDirection = Vector3.zero;

    /// <summary>1秒.</summary>
    private float timeleft = 1.0f;

    /// <summary>HPの増減値.</summary>
    public float hpRate = 1;

    /// <summary>1度攻撃が当たったら反対判定を無視する為のリスト.</summary>
    private List<int> hitList = new List<int>();

    /// <summary>
    /// ゲームオブジェクトの初期化用の処理.
    /// </summary>
    protected override void Start()
    {
        // 移動するスピードを設定
        this.speed = 6.0f;

        // スーパーのスタートを実行
        base.Start();
		
        // 花のパラメーターを読み込む
        this.chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster
                .Where(m => m.seq == 5)
                .SingleOrDefault());

        // 攻撃区分
        this.atkKbn = 0;
		
        // プレイが操作しているオブジェクトを探してまだ格納
        this.playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
 
        // コンパニオンが操作しているオブジェクトを探してまだ格納
        this.cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        // HPレートを計算して格納
        this.chrParam.maxHp = (int)(this.chrParam.maxHp * this.hpRate);
        // maxHp is multiplied by hpRate after SetParam and truncated by the int cast, then hp
        // starts equal to it; maxHp 80 with hpRate 0.5 gives 40.
        this.chrParam.hp = this.chrParam.maxHp;
    }

    /// <summary>
    /// ターゲットのゲームオブジェクトを返す.
    /// </summary>
    /// <returns>ターゲットのゲームオブジェクト</returns>
	public GameObject getTarget()
    {
        return this.target;
    }

    /// <summary>
    /// ゲームオブジェクトの更新用の処理.
    /// </summary>
    protected override void Update()
    {
        // ゲームステータスがゲームプレイ以外だったら処理を終了
        if (Time.timeScale == 0)
        {
            // A time scale of 0 skips the frame entirely, freezing the accumulators and any attack
            // step Update would take.
            return;
        }

        // スーパーのアップデートを実行
        base.Update();

        // 攻撃アニメ以外かつHPが0より大きかったら処理を実行
        if (!this.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && this.chrParam.hp > 0)
        {
			// 初期位置からの長さが40以上かつボスではなかったら処理を実行
            if ((this.initPos - this.transform.position).magnitude > 40.0f && !CommonManagerScript.Instance.bossFlg)
            {
				// 戻る為のフラグをONにする
                this.chrParam.backFlg = true;
				// HPを回復する
                this.chrParam.hp = this.chrParam.maxHp;
				// 開始時間を格納
                this.startTime = Time.timeSinceLevelLoad;
            }

            // 戻るフラグがONまたはオブジェクトが非表示だったら処理を実行
            if (this.chrParam.backFlg || !this.modelObject.activeSelf)
            {
                // 開始時間から15秒経過していたら処理を実行
                if (Time.timeSinceLevelLoad - this.startTime > 15.0f)
                {
                    // 初期位置に移動する
                    this.transform.position = this.initPos;
                }

                // 方向を取得
                float aim = this.GetAim(new Vector2(this.initPos.x, this.initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));
				
                // 移動距離を計算して格納
                this.xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                // aim is the angle from initPos to the flower, so these updates push the
                // accumulators toward home by 0.1 per frame; standing 10 units along +z from home
                // gives aim 90, xAngle drops by 0.1, and the facing code yields yaw 180, pointing
                // along -z.
                this.zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;
				
                // 初期位置から2.0以内だったら処理を実行
                if ((this.initPos - this.transform.position).magnitude < 2.0f)
                {
					// 戻るフラグをOFFにする
                    this.chrParam.backFlg = false;
                    // Within 2 units of home the return ends with motion zeroed. While the flower
                    // stays beyond 40 units startTime is renewed every frame, so the 15-second
                    // teleport counts from the last such frame; if only the model is hidden, the
                    // old startTime stands, so the teleport happens as soon as 15 s of level time
                    // lie past it.
                    this.xAngle = 0;
                    this.yAngle = 0;
                    this.zAngle = 0;
                }
            }
            else // 上記以外
            {
                // 1秒をデクリメント
                this.timeleft -= Time.deltaTime;
                // This countdown advances only while chasing; when it expires the target is
                // re-chosen: the player (0) if there is no companion, if its hp is 0 or less or if
                // it is farther than the player, else the companion (1), ties included.
                if (this.timeleft <= 0)
                {
					// 1秒をリセット
                    this.timeleft = 1.0f;
                    if (UnityEngine.Random.Range(0, 100) < 100)
                    {
                        // 非表示だったら処理を実行
                        if (this.cmpObj == null)
                        {
                            this.targetKbn = 0;
                        }
						// HPが0以下だったら処理を実行
                        else if (this.cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                        {
                            this.targetKbn = 0;
                        }
						// 位置の距離がコンパニオンよりも遠かったら処理を実行
                        else if (Vector3.Distance(this.cmpObj.transform.position, this.transform.position) > Vector3.Distance(this.playerObj.transform.position, this.transform.position))
                        {
                            this.targetKbn = 0;
                        }
                        else
                        {
                            this.targetKbn = 1;
                        }
                    }
                }
				
				// ターゲット区分が0だったら
                if (this.targetKbn == 0)
                {
					// プレイヤーの方向を取得
                    float aim = this.GetAim(new Vector2(this.playerObj.transform.position.x, this.playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));

                    // 移動距離を計算して格納
                    this.xAngle -=  Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                    // Each push has length 0.1 and the decay keeps 15/16 per frame, so a steady
                    // chase settles the accumulators at a combined length near 1.5, which sets the
                    // run speed below.
                    this.zAngle +=  Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;
                }
                else
                {
					// コンパニオンの方向を取得
                    float aim = this.GetAim(new Vector2(this.cmpObj.transform.position.x, this.cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
					
                    // 移動距離を計算して格納
                    this.xAngle -=  Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                    this.zAngle +=  Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;
                }
            }
			
			// ボスだったら確率で処理を実行
            if (this.bossFlg && UnityEngine.Random.Range(0, 1000) < 2)
            {
				// 敵の数が3未満だったら処理を実行
                if (GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
                {
					// ランダムで花を発生させる為
					// X軸、Z軸の座標を準備
                    float x = UnityEngine.Random.Range(-10f, 10f) - 20f;
                    // For a boss, a 2-in-1000 chance per frame (about every 8 s at 60 frames per
                    // second) adds three flowers while fewer than 3 EnemyParent objects exist; x
                    // is drawn in -30 to -10 and z in -10 to 10, so spawns land in a 20 by 20
                    // square centred on (-20, 0) at height 1.
                    float x2 = UnityEngine.Random.Range(-10f, 10f) - 20f;
                    float x3 = UnityEngine.Random.Range(-10f, 10f) - 20f;
                    float z = UnityEngine.Random.Range(-10f, 10f);
                    float z2 = UnityEngine.Random.Range(-10f, 10f);
                    float z3 = UnityEngine.Random.Range(-10f, 10f);

                    GameObject effectFire = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    effectFire.transform.position = new Vector3(x, 1, z);
                    Destroy(effectFire, 2.0f);

                    GameObject obj1 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/Hana") as GameObject);
                    // Each spawned flower gets recoverDropFlg set before its own Start runs, next
                    // to a blast effect destroyed after 2 s.
                    obj1.GetComponent<Human>().recoverDropFlg = true;
                    obj1.transform.position = new Vector3(x, 1, z);

                    GameObject effectFire2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    effectFire2.transform.position = new Vector3(x2, 1, z2);
                    Destroy(effectFire2, 2.0f);

                    GameObject obj2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/Hana") as GameObject);
                    obj2.GetComponent<Human>().recoverDropFlg = true;
                    obj2.transform.position = new Vector3(x2, 1, z2);

                    GameObject effectFire3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    effectFire3.transform.position = new Vector3(x3, 1, z3);
                    Destroy(effectFire3, 2.0f);

                    GameObject obj3 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Monster/Hana") as GameObject);
                    obj3.GetComponent<Human>().recoverDropFlg = true;
                    obj3.transform.position = new Vector3(x3, 1, z3);
                }
            }
        }
		
		// アニメーションスピードが0だったら座標情報をリセット
        if (this.anim.speed == 0.0f)
        {
            // A stopped Animator zeroes the accumulators, so the flower neither turns nor runs
            // this frame.
            this.xAngle = 0;
            this.yAngle = 0;
            this.zAngle = 0;
        }

		// 移動方向の数値がゼロ以外だったら処理を実行
        if (-this.zAngle != 0 || this.xAngle != 0)
        {
			// 方向を取得
            float aim = this.GetAim(new Vector2(0, 0), new Vector2(this.xAngle, -this.zAngle));

            // オブジェクトの角度を計算して格納
            this.transform.eulerAngles = new Vector3(0, aim, 0);
        }
		
		// 自身のオブジェクトのRigidbodyを取得して格納
        Rigidbody rigidbody = this.GetComponent<Rigidbody>();

        // 移動方向の計算
        this.moveDirection = new Vector3(0, 0, (Math.Abs(this.xAngle) + Math.Abs(this.zAngle)) / 2 * 0.5f);
        this.moveDirection = this.transform.TransformDirection(this.moveDirection);
        this.moveDirection *= this.speed;

        // Run speed is (|xAngle| + |zAngle|) times 2 times localScale.x along the facing yaw
        // atan2(-zAngle, xAngle): a steady chase along an axis gives 1.5 x 2 = 3 per second at
        // scale 1, a 45-degree chase about 2.12 x 2 = 4.24. Running needs atkKbn 0 and moveFlg;
        // otherwise only Run is cleared and velocity is not assigned, so the leap's velocity is
        // not overwritten.
        if (this.zAngle != 0 || this.xAngle != 0)
        {
			// 攻撃区分が0かつ移動可能だったら処理を実行
            if (this.atkKbn == 0 && this.moveFlg)
            {
				// 動作をセットする
                this.anim.SetBool("Run", true);
				
				// 移動速度を計算して格納
                rigidbody.velocity = this.transform.TransformDirection(Vector3.forward) * (Math.Abs(this.xAngle) + Math.Abs(this.zAngle)) * 2.0f * this.transform.localScale.x;
            }
            else
            {
                this.anim.SetBool("Run", false);
            }
        }
        else
        {
			// 動作をセットする
            this.anim.SetBool("Run", false);
        }

        // 攻撃区分が1だったら処理を実行
        if (this.atkKbn == 1)
        {
			// 索敵のオブジェクトを非表示にする
            this.searchObj.SetActive(false);

            // ジャンプの速度を足してから移動速度を掛けて格納
            rigidbody.velocity = -this.transform.forward * 14.0f * this.transform.localScale.x + new Vector3(0, 13 + this.transform.localScale.x, 0);
			// 攻撃区分を2にしておく
            this.atkKbn = 2;
			
			// 攻撃アニメを遅らせる
            this.StartCoroutine(this._Attack1(0.75f));
        }

		// 攻撃アニメだったら処理を実行
        if (this.atkKbn == 3)
        {
			// 攻撃アニメの動作をセットする
            this.anim.SetTrigger("Slash2");
			// 攻撃区分をセット
            this.atkKbn = 4;
			// 弾を発射する時間を遅らせる
            this.StartCoroutine(this._Attack2(0.25f));
        }

		// 弾を発射する区分だったら処理を実行
        if (this.atkKbn == 5)
        {
			// 弾の名前を準備
            string shotName = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileNormal";
			
			// ボスだったら処理を実行
            if (this.bossFlg)
            {
                // 弾の名前を書き換える
                shotName = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileMega";
            }

            // 弾を作成する
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load(shotName) as GameObject);
			
			// 弾のオブジェクトからShotスクリプトを探してターゲットタグを格納
            go.GetComponent<ShotScript>().targetTag = "PlayerParent";
			
			// 弾のオブジェクトからShotスクリプトを探して自身のオブジェクトを格納
            go.GetComponent<ShotScript>().parentObject = this.gameObject;
			
			// 弾のオブジェクトからShotスクリプトを探して位置情報オブジェクトを格納
            go.GetComponent<ShotScript>().parentObject2 = this.shotPos;
			
			// 弾のオブジェクトからShotスクリプトを探してy座標を格納
            go.GetComponent<ShotScript>().y = -2.5f;

			// 弾のオブジェクトからShotスクリプトを探して発射方向を格納
            go.GetComponent<ShotScript>().dir = UnityEngine.Random.Range(-5, 6);
			
			// 弾のオブジェクトからShotスクリプトを探して発射時間を格納
            go.GetComponent<ShotScript>().fireTime = 0.25f;
			
			// 弾の位置情報を格納
            go.transform.position = new Vector3(this.shotPos.transform.position.x + go.GetComponent<ShotScript>().x, this.shotPos.transform.position.y + 2.5f + go.GetComponent<ShotScript>().y, this.shotPos.transform.position.z + go.GetComponent<ShotScript>().z);
			
			// 弾のオブジェクトの角度に自身のオブジェクトの角度を引き継いで買い手格納
            go.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
			
			// 弾のオブジェクトを3秒後に破壊
            UnityEngine.Object.Destroy(go, 3.0f);

			// 上記まで同じ処理を続ける
            GameObject go2 = UnityEngine.Object.Instantiate(Resources.Load(shotName) as GameObject);
            // Set up like the first projectile from shotName, the Mega prefab for a boss, aimed at
            // PlayerParent; only fireTime differs (0.25, 0.5 and 0.75 for the three), and dir is a
            // fresh integer from -5 to 5, since the int Range excludes 6.
            go2.GetComponent<ShotScript>().targetTag = "PlayerParent";
            go2.GetComponent<ShotScript>().parentObject = this.gameObject;
            go2.GetComponent<ShotScript>().parentObject2 = this.shotPos;
            go2.GetComponent<ShotScript>().y = -2.5f;
            go2.GetComponent<ShotScript>().dir = UnityEngine.Random.Range(-5, 6);
            go2.GetComponent<ShotScript>().fireTime = 0.5f;
            // The offsets come from the first projectile's ShotScript, so all three start at one
            // spot: shotPos shifted by its x and z, at shotPos height because 2.5 + (-2.5) is 0.
            go2.transform.position = new Vector3(this.shotPos.transform.position.x + go.GetComponent<ShotScript>().x, this.shotPos.transform.position.y + 2.5f + go.GetComponent<ShotScript>().y, this.shotPos.transform.position.z + go.GetComponent<ShotScript>().z);
            go2.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
            UnityEngine.Object.Destroy(go2, 3.0f);
			
			// 上記まで同じ処理を続ける
            GameObject go3 = UnityEngine.Object.Instantiate(Resources.Load(shotName) as GameObject);
            go3.GetComponent<ShotScript>().targetTag = "PlayerParent";
            go3.GetComponent<ShotScript>().parentObject = this.gameObject;
            go3.GetComponent<ShotScript>().parentObject2 = this.shotPos;
            go3.GetComponent<ShotScript>().y = -2.5f;
            go3.GetComponent<ShotScript>().dir = UnityEngine.Random.Range(-5, 6);
            go3.GetComponent<ShotScript>().fireTime = 0.75f;
            go3.transform.position = new Vector3(this.shotPos.transform.position.x + go.GetComponent<ShotScript>().x, this.shotPos.transform.position.y + 2.5f + go.GetComponent<ShotScript>().y, this.shotPos.transform.position.z + go.GetComponent<ShotScript>().z);
            go3.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
            UnityEngine.Object.Destroy(go3, 3.0f);
            
			// 攻撃区分をセットする
            this.atkKbn = 6;
			
			// 攻撃区分を遅らせて変更
            this.StartCoroutine(this._Attack3(2.0f));
        }

		// 移動配置を割ってリセット
        this.xAngle = this.xAngle * 0.9375f;
        this.yAngle = this.yAngle * 0.9375f;
        this.zAngle = this.zAngle * 0.9375f;
        // Each frame keeps 0.9375 of each accumulator and cuts values under 0.05 to 0; without
        // pushes, 1.5 reaches 0 in about 53 frames, so the flower slows down gradually rather than
        // stopping at once.
        if (Math.Abs(this.xAngle) < 0.05f)
        {
            this.xAngle = 0;
        }

        if (Math.Abs(this.yAngle) < 0.05f)
        {
            this.yAngle = 0;
        }

        if (Math.Abs(this.zAngle) < 0.05f)
        {
            this.zAngle = 0;
        }
    }

    /// <summary>
    /// 2次元ベクトルの方向の角度を返す.
    /// </summary>
    /// <param name="p1">進みたいポジション</param>
    /// <param name="p2">自分のポジション</param>
    /// <returns>自キャラから見た角度</returns>
	public float GetAim(Vector2 p1, Vector2 p2)
    {
        // Degrees of the vector from p1 to p2 in -180 to 180, counted from +x toward +y; p1 (0,0)
        // and p2 (-1,0) give 180.
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rotate = Mathf.Atan2(dy, dx);
        return rotate * Mathf.Rad2Deg;
    }

    /// <summary>
    /// 指定秒後に1の攻撃を行う.
    /// </summary>
    /// <param name="time">攻撃する時間</param>
    /// <returns>コルーチン</returns>
	public IEnumerator _Attack1(float time)
    {
        // Started by the atkKbn 1 block, which in the same frame hides the search object, sets
        // velocity to 14 x localScale.x backwards plus 13 + localScale.x upwards (14 back, 14 up
        // at scale 1) and sets 2; 0.75 s later this sets 3, so the next Update fires Slash2 and
        // starts _Attack2.
        yield return new WaitForSeconds(time);
		// 攻撃区分をセットする
        this.atkKbn = 3;
    }

    /// <summary>
    /// 指定秒後に2の攻撃を行う.
    /// </summary>
    /// <param name="time">攻撃する時間</param>
    /// <returns>コルーチン</returns>
    public IEnumerator _Attack2(float time)
    {
        // 0.25 s after Slash2 this sets 5, and the next Update fires the three projectiles, sets 6
        // and starts _Attack3 with 2 s.
        yield return new WaitForSeconds(time);
		// 攻撃区分をセットする
        this.atkKbn = 5;
    }

    /// <summary>
    /// 指定秒後に3の攻撃を行う.
    /// </summary>
    /// <param name="time">攻撃する時間</param>
    /// <returns>コルーチン</returns>
    public IEnumerator _Attack3(float time)
    {
        // Ends the attack: atkKbn 0 allows running again and the search object returns, roughly
        // 0.75 + 0.25 + 2 = 3 s plus a few frames after atkKbn was 1.
        yield return new WaitForSeconds(time);
		// 攻撃区分をセットする
        this.atkKbn = 0;
		// 索敵オブジェクトを表示させる
        this.searchObj.SetActive(true);
    }
}
