/*
 * Drives a mimic enemy: it picks its stats row from the current escape layer, chases the player or
 * companion, and runs a timed leap attack once atkKbn is set to 1. Update does most of the work
 * each frame. It sends the mimic home when it strays too far. Otherwise it builds decaying
 * steering inputs toward a target and turns them into facing and velocity. It then steps the
 * attack stages that the _Attack coroutines advance, lets a boss summon minions, and on zero hp
 * pays out rewards, drops loot and destroys itself. OnTriggerStay deals contact damage only during
 * the airborne stages, and hitList stops a target being hit twice in one leap.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MimicScript : Character {

    //入力値
    private float xAngle;
    /// <summary>
    /// xAngle and zAngle are ground-plane steering inputs. Update pushes them toward a goal by 0.1
    /// per frame and shrinks them by 0.9375 per frame. yAngle is only ever zeroed or shrunk.
    /// </summary>
    private float yAngle;
    private float zAngle;
    private int colorCount;

    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;

    public GameObject searchObj;
    public GameObject lightObj;
    /// <summary>
    /// Instance IDs of characters already damaged in the current leap; _Attack3 clears it when the
    /// leap ends.
    /// </summary>
    private List<int> hitList = new List<int>();

    /// <summary>
    /// 0 chases playerObj, 1 chases cmpObj.
    /// </summary>
    private int targetKbn;
    private GameObject playerObj;
    private GameObject cmpObj;
    /// <summary>
    /// Counts down by frame time and is reset to 1 second each time a target is chosen.
    /// </summary>
    private float timeleft = 1.0f;//経過時間

    /// <summary>
    /// Level time of the last leash trigger; the 15 second teleport in Update is measured from it.
    /// </summary>
    private float startTime;

    protected override void Start() {

        speed = 6.0F;
        base.Start();

        // Maps escapeLayer to an enemyMaster seq in bands of five, from 1–5 giving 18 up to 36–40
        // giving 25. For example, layer 12 falls in 11–15 and gives seq 20. A layer above 40
        // leaves seq at 0.
        int seq = 0;
        if (DataManagerScript.Instance.userData.escapeLayer <= 5) {
            seq = 18;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 5 && DataManagerScript.Instance.userData.escapeLayer <= 10) {
            seq = 19;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 10 && DataManagerScript.Instance.userData.escapeLayer <= 15) {
            seq = 20;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 15 && DataManagerScript.Instance.userData.escapeLayer <= 20) {
            seq = 21;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 20 && DataManagerScript.Instance.userData.escapeLayer <= 25) {
            seq = 22;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 25 && DataManagerScript.Instance.userData.escapeLayer <= 30) {
            seq = 23;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 30 && DataManagerScript.Instance.userData.escapeLayer <= 35) {
            seq = 24;
        } else if (DataManagerScript.Instance.userData.escapeLayer > 35 && DataManagerScript.Instance.userData.escapeLayer <= 40) {
            seq = 25;
        }
        // SingleOrDefault yields null when no row has this seq and throws when several rows do.
        chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m=>m.seq==seq).SingleOrDefault());

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        // At -1 the mimic neither turns (that needs atkKbn >= 0), moves (needs 0) nor flaps its
        // cover until atkKbn is changed.
        atkKbn = -1;

    }

    /// <summary>
    /// The death check at the end sits outside the hp &gt; 0 block, so it runs on the frame hp
    /// first reaches zero.
    /// </summary>
    protected override void Update() {

        // While the game is paused with timeScale 0, nothing runs, including base.Update.
        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();

        float angR;

        if (this.chrParam.hp > 0)
        {
            // Straying over 40 units from initPos outside a boss fight restores full hp and starts
            // the trip home. The test runs every frame, so startTime keeps moving forward while
            // the mimic is still beyond 40.
            if ((this.initPos - this.transform.position).magnitude > 40.0f && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
            if (this.chrParam.backFlg || !this.modelObject.activeSelf)
            {
                // If the mimic is not home 15 seconds after startTime, it is placed at initPos
                // directly.
                if (Time.timeSinceLevelLoad - startTime > 15.0f)
                {
                    this.transform.position = this.initPos;
                }

                // The goal is passed as p1 and the mimic as p2, so angR points from goal to mimic.
                // The sign choices below still make the facing step point toward the goal.
                angR = GetAim(new Vector2(this.initPos.x, this.initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));
                xAngle -= Mathf.Sin(angR * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(angR * Mathf.Deg2Rad) * 0.1f;
                // Within 2 units of home the return ends and all inputs are cleared.
                if ((this.initPos - this.transform.position).magnitude < 2.0f)
                {
                    chrParam.backFlg = false;
                    xAngle = 0.0f;
                    yAngle = 0.0f;
                    zAngle = 0.0f;
                }
            }
            else
            {
                timeleft -= Time.deltaTime;
                if (timeleft <= 0.0)
                {
                    timeleft = 1.0f;
                    // Range(0, 100) returns 0 to 99, so this test always passes.
                    if (UnityEngine.Random.Range(0, 100) < 100)
                    {
                        // The player is chosen when there is no companion, when the companion has
                        // no hp left, or when the companion is farther away than the player.
                        // Otherwise the companion is chosen.
                        if (this.cmpObj == null)
                        {
                            targetKbn = 0;
                        }
                        else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                        {
                            targetKbn = 0;
                        }
                        else if (Vector3.Distance(this.cmpObj.transform.position, this.transform.position) > Vector3.Distance(this.playerObj.transform.position, this.transform.position))
                        {
                            targetKbn = 0;
                        }
                        else
                        {
                            targetKbn = 1;
                        }
                    }
                }

                // Each frame adds a 0.1 push toward the current target. The pushes build up and
                // are worn down by the decay near the end of Update.
                if (targetKbn == 0)
                {
                    angR = GetAim(new Vector2(this.playerObj.transform.position.x, this.playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    this.xAngle -= Mathf.Sin(angR * Mathf.Deg2Rad) * 0.1f;
                    this.zAngle += Mathf.Cos(angR * Mathf.Deg2Rad) * 0.1f;

                }else{
                    angR = GetAim(new Vector2(this.cmpObj.transform.position.x, this.cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                    this.xAngle -= Mathf.Sin(angR * Mathf.Deg2Rad) * 0.1f;
                    this.zAngle += Mathf.Cos(angR * Mathf.Deg2Rad) * 0.1f;
                }
            }

            // speed equals 0.1 only while _AilmentFreeze runs, so a frozen mimic loses its inputs
            // and neither turns nor moves.
            if(speed==0.1f){
                xAngle=0;
                yAngle=0;
                zAngle=0;
            }

            //プレイヤーの方へ回転
            if (-this.zAngle != 0.0f || this.xAngle != 0)
            {
                if (atkKbn >= 0)
                {
                    // Worked case: a target 10 units along +x gives angR 180, so zAngle falls by
                    // 0.1. GetAim((0,0),(0,0.1)) then returns 90, a yaw that faces +x. A target
                    // along +z gives angR -90, so xAngle rises by 0.1, yaw becomes 0 and the mimic
                    // faces +z.
                    float a = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
                    this.transform.eulerAngles = new Vector3(0, a, 0);
                }
            }

            Rigidbody rb = this.GetComponent<Rigidbody>();
            //プレイヤーの方へ移動
            if (zAngle != 0 || xAngle != 0)
            {
                // Steering velocity applies only in idle state 0, so it does not overwrite the
                // leap velocity set in state 3.
                if (atkKbn == 0 && moveFlg)
                {
                    // Speed is (|xAngle|+|zAngle|) * 6 * scale. An input settled at 1.5 along one
                    // axis gives 9 units per second at scale 1.
                    rb.velocity = this.transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 6f * this.transform.localScale.x;
                }
            }

            // While frozen, the coroutines can still advance atkKbn, but the next stage waits here
            // until speed leaves 0.1.
            if (speed != 0.1f)
            {
                //攻撃開始
                if (atkKbn >= 0)
                {
                    // The Cover swings between 0 and 90 degrees. Time.time is scaled by 16, which
                    // gives about 2.5 swings per second.
                    this.transform.FindChild("ModelObject").transform.FindChild("mimic").transform.FindChild("Cover").localRotation = Quaternion.Euler((45.0f - (Mathf.Sin(Time.time * 16.0f) * 45.0f)), 0, 0);
                }
                // Each stage moves atkKbn past its own value at once, so it fires on a single
                // frame. The path runs 1 (hide light and search, wait 0.5 s), then 3 (leap, wait
                // 0.7 s), then 5 (level out, wait 0.25 s), then back to 0.
                if (atkKbn == 1)
                {
                    lightObj.SetActive(false);
                    searchObj.SetActive(false);
                    atkKbn = 2;
                    StartCoroutine(_Attack1(0.5f));
                }
                if (atkKbn == 3)
                {
                    this.transform.FindChild("ModelObject").transform.FindChild("mimic").localRotation = Quaternion.Euler(-45, 180, 0);
                    // At scale 1 the leap is 15 units per second along forward and 20 upward (18 +
                    // 2 * scale).
                    rb.velocity = (this.transform.forward * 15f * this.transform.localScale.x) + new Vector3(0, 18 + (this.transform.localScale.x * 2), 0);
                    atkKbn = 4;
                    StartCoroutine(_Attack2(0.7f));
                }
                if (atkKbn == 5)
                {
                    this.transform.FindChild("ModelObject").transform.FindChild("mimic").localRotation = Quaternion.Euler(0, 180, 0);
                    atkKbn = 6;
                    StartCoroutine(_Attack3(0.25f));
                }
            }

            // Under a steady 0.1 push each input settles where (v + 0.1) * 0.9375 = v, which is v
            // = 1.5.
            this.xAngle *= 0.9375f;
            this.yAngle *= 0.9375f;
            this.zAngle *= 0.9375f;
            // Values under 0.05 snap to zero, so with no push an input of 1.5 reaches zero after
            // about 53 frames.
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

            //エクストリームオブゼション
            if (bossFlg)
            {
                //ボスの加護
                if (UnityEngine.Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
                {
                    // Boss only: each frame has a 2 in 1000 chance to summon three mimics, but
                    // only while fewer than 3 EnemyParent objects exist. The count is checked
                    // once, before all three are made.
                    float eX;
                    float eZ;
                    float eX2;
                    float eZ2;
                    float eX3;
                    float eZ3;

                    // Spawn x lies between -30 and -10, z between -10 and 10, and height is 1.
                    eX = UnityEngine.Random.Range(-10.0f, 10f) - 20;
                    eX2 = UnityEngine.Random.Range(-10.0f, 10f) - 20;
                    eX3 = UnityEngine.Random.Range(-10.0f, 10f) - 20;
                    eZ = UnityEngine.Random.Range(-10.0f, 10f);
                    eZ2 = UnityEngine.Random.Range(-10.0f, 10f);
                    eZ3 = UnityEngine.Random.Range(-10.0f, 10f);


                    // Each summon has a blast effect at the same spot, destroyed after 2 seconds.
                    GameObject pre = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    pre.transform.position = new Vector3(eX, 1, eZ);
                    Destroy(pre, 2);
                    GameObject init = Instantiate(Resources.Load("Prefabs/Monster/mimic") as GameObject);
                    // Summoned mimics take the recovery branch of the drop code when they die.
                    init.GetComponent<MimicScript>().recoverDropFlg = true;
                    init.transform.position = new Vector3(eX, 1, eZ);

                    GameObject pre2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    pre2.transform.position = new Vector3(eX2, 1, eZ2);
                    Destroy(pre2, 2);
                    GameObject init2 = Instantiate(Resources.Load("Prefabs/Monster/mimic") as GameObject);
                    init2.GetComponent<MimicScript>().recoverDropFlg = true;
                    init2.transform.position = new Vector3(eX2, 1, eZ2);

                    GameObject pre3 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
                    pre3.transform.position = new Vector3(eX3, 1, eZ3);
                    Destroy(pre3, 2);
                    GameObject init3 = Instantiate(Resources.Load("Prefabs/Monster/mimic") as GameObject);
                    init3.GetComponent<MimicScript>().recoverDropFlg = true;
                    init3.transform.position = new Vector3(eX3, 1, eZ3);
                }
            }
        }

        //HPが0以下
        if (this.chrParam.hp <= 0  && !this.deathFlg)
        {
            DataManagerScript.Instance.getData.exp += 5 * DataManagerScript.Instance.userData.escapeLayer;
            // Progress per kill shrinks with depth. Layer 5 gives 100000/60, truncated to 1666,
            // and layer 40 gives 100000/165, truncated to 606.
            int curve = (int)(100000.0f / (45 + DataManagerScript.Instance.userData.escapeLayer * 3));
            // layer[] is zero-based, so escapeLayer 1 updates element 0.
            DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] += curve;
            if (DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer-1] > 100000)
            {
                DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] = 100000;
            }
            // deathFlg stops the rewards and drops from being paid again before Destroy takes
            // effect.
            this.deathFlg = true;
            // Summoned minions drop recovery, a boss spawns a BossDrop at its position, and any
            // other mimic uses the normal item drop.
            if (this.recoverDropFlg)
            {
                CommonManagerScript.Instance.GetRecover(this.gameObject);
            }
            else if (bossFlg)
            {
                GameObject init = Instantiate(Resources.Load("Prefabs/Etc/BossDrop") as GameObject);
                init.transform.position = this.gameObject.transform.position;
            }
            else
            {
                //通常ドロップ
                CommonManagerScript.Instance.GetItem(chrParam, this.gameObject, 0);
            }
            // The effect appears half a unit above the body and is destroyed 2 seconds later,
            // separately from the mimic.
            GameObject effect = Instantiate(Resources.Load("Prefabs/Effect/DeathEffect") as GameObject);
            effect.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y + 0.5f, this.gameObject.transform.position.z);
            Destroy(effect, 2);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Each of the three coroutines waits and then sets atkKbn to the next stage for Update to act
    /// on.
    /// </summary>
    public IEnumerator _Attack1(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 3;
    }

    public IEnumerator _Attack2(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 5;
    }

    public IEnumerator _Attack3(float time)
    {
        yield return new WaitForSeconds(time);
        // Clearing hitList lets the same targets be hit on the next leap. Re-enabling searchObj
        // and setting atkKbn to 0 return the mimic to chasing.
        hitList.Clear();
        searchObj.SetActive(true);
        atkKbn = 0;
    }

    /// <summary>
    /// 2点間の角度を求める
    /// </summary>
    /// <param name="p1">始点</param>
    /// <param name="p2">終点</param>
    /// <returns>角度</returns>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        // Returns the direction of p2 - p1 in degrees, from +x toward +y, between -180 and 180.
        // For example, (0,0) to (0,1) gives 90.
        var dx = p2.x - p1.x;
        var dy = p2.y - p1.y;
        var rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    //状態異常（凍結）
    protected override IEnumerator _AilmentFreeze(float time)
    {
        // Update treats a speed of exactly 0.1 as frozen. Speed is set back to 6 after the wait.
        speed = 0.1f;
        yield return new WaitForSeconds(time);
        speed = 6.0F;
    }

    /// <summary>
    /// Contact damage to the player or companion applies only during leap and landing (atkKbn 4 to
    /// 6).
    /// </summary>
    protected virtual void OnTriggerStay(Collider c) {
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
            if (!hitList.Contains(c.gameObject.GetInstanceID()) && atkKbn >= 4 && atkKbn <= 6)
            {
                Vector3 hitPos = c.ClosestPointOnBounds(this.transform.position);

                hitList.Add(c.gameObject.GetInstanceID());

                // Knockback points from the mimic to the victim. A victim along +x gives rad 0 and
                // yaw 90, which is +x; one along +z gives rad 90 and yaw 0, which is +z. The push
                // has magnitude 20.
                var dx = c.gameObject.transform.position.x - this.gameObject.transform.position.x;
                var dz = c.gameObject.transform.position.z - this.gameObject.transform.position.z;
                var rad = Mathf.Atan2(dz, dx);
                Quaternion angle = new Quaternion();
                angle.eulerAngles = new Vector3(0, (-rad * Mathf.Rad2Deg) + 90, 0);

                // The victim's SetDamage, given the mimic's parameters and a factor of 1.0,
                // returns the amount that Damage applies with the knockback and contact point.
                int damage = c.gameObject.GetComponent<Character>().chrParam.SetDamage(this.chrParam,1.0f);
                c.gameObject.GetComponent<Character>().Damage(damage, angle * Vector3.forward * 20, hitPos, 0, null);

            }
        }
    }
}
