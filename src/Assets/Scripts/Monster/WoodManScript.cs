/*
 * Drives a melee enemy that steers toward the player or the companion, runs a timed tilt-and-slam
 * attack, walks home when it strays, and grants rewards when it dies. Update adds steering steps
 * from GetAim into xAngle and zAngle, damps them every frame, and turns and pushes the rigidbody
 * from them. The attack is a state machine in atkKbn: Update handles each odd state once, moves it
 * to the next even value and starts a coroutine that sets the next odd value after a delay, ending
 * back at 0. OnTriggerStay deals damage only in the early attack states, and hitList limits each
 * target to one hit per attack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WoodManScript : Character
{
    /// <summary>
    /// xAngle and zAngle together form the steering vector whose direction becomes the yaw; yAngle
    /// is only damped and reset.
    /// </summary>
    private float xAngle;
    private float yAngle;
    private float zAngle;
    private int colorCount;
    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;
    public GameObject searchObj;
    public GameObject colObj;
    /// <summary>
    /// Instance IDs of players and companions already hit in the current attack; _Attack4 clears it
    /// so the next attack can hit them again.
    /// </summary>
    List<int> hitList = new List<int>();

    /// <summary>
    /// 0 aims at the player and 1 at the companion; Update re-chooses it once per second.
    /// </summary>
    private int targetKbn;
    private GameObject playerObj;
    private GameObject cmpObj;

    /// <summary>
    /// Countdown in seconds until the next target choice.
    /// </summary>
    private float timeleft = 1.0f;
    /// <summary>
    /// Level time when the walk home last started; the 15 second teleport fallback measures from
    /// it.
    /// </summary>
    private float startTime;

    protected override void Start()
    {
        this.speed = 6;
        base.Start();
        // Stats come from the enemy master row whose seq is 13; SingleOrDefault throws if several
        // rows match and yields null if none does.
        this.chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 13).SingleOrDefault());
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        this.atkKbn = 0;

        

    }



    protected override void Update()
    {
        // Nothing moves while the game is paused by a zero time scale.
        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();

        if (this.chrParam.hp > 0)
        {
            // Straying more than 40 units from the spawn point outside a boss fight ends the
            // chase: HP is refilled and the walk home starts, timed from now.
            if ((this.initPos - this.transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg )
            {
                this.chrParam.backFlg = true;
                this.chrParam.hp = this.chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }

            if (this.chrParam.backFlg || !this.modelObject.activeSelf)
            {
                // If the walk home takes more than 15 seconds, the enemy is placed on the spawn
                // point, which the 2 unit check below then treats as arrival.
                if (Time.timeSinceLevelLoad - startTime > 15)
                {
                    this.transform.position = this.initPos;
                }

                // GetAim gives the angle of the vector from the spawn point to this enemy, and
                // subtracting its sine from xAngle and adding its cosine to zAngle adds a step
                // back toward the spawn point. Example: spawn at the origin and enemy at (10, 0)
                // give aim 0, so zAngle grows by 0.1 and the yaw below becomes -90 degrees, facing
                // -x.
                var aim = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));

                xAngle = xAngle - (Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f);
                zAngle = zAngle + (Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f);

                // Within 2 units of the spawn point the return ends and the steering is cleared,
                // so the enemy stops turning.
                if ((this.initPos - this.transform.position).magnitude < 2)
                {
                    this.chrParam.backFlg = false;

                    this.xAngle = 0;
                    this.yAngle = 0;
                    this.zAngle = 0;
                }
            }
            else
            {

                timeleft -= Time.deltaTime;
                if (timeleft <= 0)
                {
                    timeleft = 1.0f;

                    if (Random.Range(0, 100) < 100)
                    {
                        // The companion is chosen when it exists, is alive and is no farther than
                        // the player; otherwise the player is the target.
                        if (cmpObj == null || cmpObj.GetComponent<Character>().chrParam.hp <= 0 || Vector3.Distance(cmpObj.transform.position, transform.position) > Vector3.Distance(playerObj.transform.position, transform.position))
                        {
                            targetKbn = 0;

                        }
                        else
                        {
                            targetKbn = 1;
                        }
                    }

                }

                // Same steering step as the walk home, aimed at the chosen target.
                if (targetKbn == 0)
                {
                    var aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));

                    xAngle = xAngle - (Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f);
                    zAngle = zAngle + (Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f);
                }
                else
                {
                    var aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));

                    xAngle = xAngle - (Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f);
                    zAngle = zAngle + (Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f);
                }

            }

            // A speed of zero drops all steering, so the enemy neither turns nor is pushed this
            // frame.
            if (this.speed == 0)
            {
                xAngle = 0;
                yAngle = 0;
                zAngle = 0;
            }

            // Turning only happens while no attack is running, so the facing holds through the
            // attack; the yaw is atan2(-zAngle, xAngle) in degrees.
            if (-zAngle != 0.0f || xAngle != 0.0f)
            {
                if (this.atkKbn == 0)
                {
                    float yawCurrent1 = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
                    this.transform.eulerAngles = new Vector3(0, yawCurrent1, 0);
                }
            }

            Rigidbody rigidbody = GetComponent<Rigidbody>();

            if (zAngle != 0.0f || xAngle != 0.0f)
            {
                // Velocity is only written while idle and allowed to move, so during an attack the
                // rigidbody keeps the velocity it already has. The 6 units per second is
                // multiplied by the x scale.
                if (this.atkKbn == 0 && this.moveFlg)
                {
                    rigidbody.velocity = this.transform.forward * 6f * this.transform.localScale.x;
                }
            }

            // A speed of exactly 0.1, set by _AilmentFreeze, holds the attack where it is;
            // coroutines already running still advance atkKbn, and the next odd state waits until
            // the freeze ends.
            if (this.speed != 0.1f)
            {
                // State 1 starts the attack. Each odd state is handled in one frame and moved
                // straight to the next even value, so each tween and coroutine starts once; the
                // waits of 0.25, 0.3, 1.5 and 1 seconds add up to 3.05 seconds.
                if (this.atkKbn == 1)
                {
                    this.searchObj.SetActive(false);
                    this.atkKbn = 2;

                    // Wind-up: the model leans to -30 degrees on its local x axis over the same
                    // 0.25 seconds that _Attack1 waits.
                    iTween.RotateTo(modelObject, iTween.Hash("x", -30f - 0, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.linear));

                    StartCoroutine(this._Attack1(0.25f));
                }

                if (this.atkKbn == 3)
                {
                    this.colObj.SetActive(false);
                    this.atkKbn = 4;

                    // Swing: the model falls forward to 90 degrees over 0.3 seconds while colObj
                    // is off.
                    iTween.RotateTo(modelObject, iTween.Hash("x", 90f + 0, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.linear));

                    StartCoroutine(this._Attack2(0.3f));
                }

                if (this.atkKbn == 5)
                {
                    // colObj comes back on while the model lies at 90 degrees for 1.5 seconds.
                    this.colObj.SetActive(true);
                    this.atkKbn = 6;
                    StartCoroutine(this._Attack3(1.5f));
                }

                if (this.atkKbn == 7)
                {
                    this.colObj.SetActive(false);
                    // Recovery: the model rotates upright over 0.25 seconds, and _Attack4 restores
                    // the idle state 1 second later.
                    iTween.RotateTo(modelObject, iTween.Hash("x", 0f, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.linear));
                    atkKbn = 8;
                    StartCoroutine(this._Attack4(1f));
                }
            }

            // Damping shrinks the steering by 1/16 per frame and snaps values under 0.05 to zero.
            // A constant 0.1 pull on one axis settles where v = (v + 0.1) * 0.9375, which is 1.5.
            xAngle = xAngle * 0.9375f;
            yAngle = yAngle * 0.9375f;
            zAngle = zAngle * 0.9375f;

            if (Mathf.Abs(xAngle) < 0.05f)
            {
                xAngle = 0;
            }
            if (Mathf.Abs(yAngle) < 0.05f)
            {
                yAngle = 0;
            }
            if (Mathf.Abs(zAngle) < 0.05f)
            {
                zAngle = 0;
            }

            // Only for a boss: each frame has a 1 in 1000 chance to summon three more of this
            // enemy, and the EnemyParent count is checked only after the roll succeeds and must be
            // below 3. Each copy lands at height 1 at a random point with x from -30 to -10 and z
            // from -10 to 10, under a blast effect that is removed after 2 seconds.
            if (bossFlg)
            {
                if (Random.Range(0, 1000) < 1 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
                {
                    float x1 = Random.Range(-10f, 10f) - 20;
                    float x2 = Random.Range(-10f, 10f) - 20;
                    float x3 = Random.Range(-10f, 10f) - 20;
                    float z1 = Random.Range(-10f, 10f);
                    float z2 = Random.Range(-10f, 10f);
                    float z3 = Random.Range(-10f, 10f);

                    // 召喚エフェクトを作る
                    GameObject gameObj1 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    // 位置は敵と同じにする
                    gameObj1.transform.position = new Vector3(x1, 1, z1);

                    Destroy(gameObj1, 2);

                    GameObject gameObjSnake = Instantiate(Resources.Load("Prefabs/Monster/WoodMan") as GameObject);

                    // Summoned copies drop a recovery item instead of normal loot when they die.
                    gameObjSnake.GetComponent<WoodManScript>().recoverDropFlg = true;

                    gameObjSnake.transform.position = new Vector3(x1, 1, z1);


                    // 召喚エフェクトを作る
                    GameObject gameObj2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    // 位置は敵と同じにする
                    gameObj2.transform.position = new Vector3(x2, 1, z2);

                    Destroy(gameObj2, 2);

                    GameObject gameObjSnake2 = Instantiate(Resources.Load("Prefabs/Monster/WoodMan") as GameObject);

                    gameObjSnake2.GetComponent<WoodManScript>().recoverDropFlg = true;

                    gameObjSnake2.transform.position = new Vector3(x2, 1, z2);

                    // 召喚エフェクトを作る
                    GameObject gameObj3 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    // 位置は敵と同じにする
                    gameObj3.transform.position = new Vector3(x3, 1, z3);

                    Destroy(gameObj3, 2);

                    GameObject gameObjSnake3 = Instantiate(Resources.Load("Prefabs/Monster/WoodMan") as GameObject);

                    gameObjSnake3.GetComponent<WoodManScript>().recoverDropFlg = true;

                    gameObjSnake3.transform.position = new Vector3(x3, 1, z3);
                }
            }

        }

        // Runs in the frame HP reaches zero or below, and deathFlg keeps the block to one run.
        if (this.chrParam.hp <= 0 && !this.deathFlg)
        {
            // Experience grows with the escape layer, for example 25 on layer 5.
            DataManagerScript.Instance.getData.exp += 5 * DataManagerScript.Instance.userData.escapeLayer;

            // Adds 100000 / (45 + 3 * layer) to that layer's progress and caps it at 100000;
            // escapeLayer must be at least 1 for the index. Example: on layer 5 each kill adds
            // 1666 after truncation, so 61 kills fill it.
            var num = (int)(100000 / (45 + DataManagerScript.Instance.userData.escapeLayer * 3));
            DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] += num;
            if (DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] > 100000)
            {
                DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] = 100000;
            }

            //訃報
            this.deathFlg = true;

            // Drop order: summoned copies give a recovery item, a boss drops the BossDrop prefab,
            // and any other enemy goes through GetItem with its stats.
            if (this.recoverDropFlg)
            {
                CommonManagerScript.Instance.GetRecover(this.gameObject);
            }
            else if (this.bossFlg)
            {
                GameObject gameObj = Instantiate(Resources.Load("Prefabs/Etc/BossDrop") as GameObject);
                gameObj.transform.position = this.gameObject.transform.position;
            }
            else
            {
                CommonManagerScript.Instance.GetItem(chrParam, this.gameObject, 0);
            }



            // 死亡エフェクトを作る
            GameObject gameObj2 = Instantiate(Resources.Load("Prefabs/Effect/DeathEffect") as GameObject);
            // 位置は敵と同じにする
            gameObj2.transform.position = this.gameObject.transform.position;

            Destroy(gameObj2, 2);

            // 該当のオブジェクトを削除
            Destroy(this.gameObject);




        }



    }

    /// <summary>
    /// _Attack1 to _Attack3 each wait and then set the next odd state for Update to pick up.
    /// </summary>
    public IEnumerator _Attack1(float time)
    {

        yield return new WaitForSeconds(time);
        this.atkKbn = 3;


    }

    public IEnumerator _Attack2(float time)
    {

        yield return new WaitForSeconds(time);
        this.atkKbn = 5;


    }

    public IEnumerator _Attack3(float time)
    {

        yield return new WaitForSeconds(time);
        this.atkKbn = 7;


    }

    public IEnumerator _Attack4(float time)
    {

        yield return new WaitForSeconds(time);
        // End of the attack: targets can be hit again, both trigger objects are switched on, and
        // atkKbn 0 lets the enemy turn and move again.
        hitList.Clear();
        this.searchObj.SetActive(true);
        this.colObj.SetActive(true);
        this.atkKbn = 0;


    }

    /// <summary>
    /// Returns the angle in degrees of the vector from p1 to p2, which is atan2(p2.y - p1.y, p2.x -
    /// p1.x) in -180 to 180 whatever the local names say. Example: p1 (0, 0) and p2 (0, 1) give 90.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dy = p2.x - p1.x;
        float dx = p2.y - p1.y;
        float rad = Mathf.Atan2(dx, dy);

        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Freeze sets speed to 0.1, which holds the attack state machine in Update, and restores 6
    /// after the given time.
    /// </summary>
    protected override IEnumerator _AilmentFreeze(float time)
    {

        speed = 0.1f;

        yield return new WaitForSeconds(time);

        speed = 6f;
    }


    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
            // Damage only lands in states 2 to 4, the wind-up and the fall, and at most once per
            // object per attack.
            if (!hitList.Contains(c.gameObject.GetInstanceID()) && atkKbn >= 2 && atkKbn <= 4)
            {

                var hitPos = c.ClosestPointOnBounds(this.transform.position);

                hitList.Add(c.gameObject.GetInstanceID());

                int addDamage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(chrParam, 1f);

                // The knockback points from this enemy to the hit object, because a yaw of 90
                // minus atan2(dz, dx) in degrees turns forward into that direction. Example: a
                // target along +x gives yaw 90 and a push of (40, 0, 0).
                var dy = c.gameObject.transform.position.x - gameObject.transform.position.x;
                var dx = c.gameObject.transform.position.z - gameObject.transform.position.z;
                var rad = Mathf.Atan2(dx, dy);
                Quaternion rot = new Quaternion();
                rot.eulerAngles = new Vector3(0, -rad * Mathf.Rad2Deg + 90, 0);
                c.gameObject.GetComponent<Character>().Damage(addDamage, rot * Vector3.forward * 40f, hitPos, 0, null);

                //カメラ揺れ
                iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            }
        }
    }


}
