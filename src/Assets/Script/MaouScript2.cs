/*
 * Runs a boss enemy that picks the player or a living companion as its target, keeps a set
 * distance from it, and fights through a chain of timed basic attacks and four random special
 * moves. Update turns, moves, steps the basic-attack state machine held in atkKbn, and may roll a
 * special move. Each special move starts a group of coroutines that fire effects at fixed delays
 * and then clear the move's flag. Both attack colliders are built in Start and switched on and off
 * each frame from the current Animator state. The shared flags (atkKbn, sp1Flg to sp4Flg, windFlg
 * and targetKbn) are how Update and the coroutines pass control to each other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using LitJson;

public class MaouScript2 : Human {
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    public GameObject target;
    private Vector3 moveDirection = Vector3.zero;
    public float hpRate = 1.0f;
    /// <summary>
    /// Seconds left until the target is chosen again; Update counts it down and resets it to 1.
    /// </summary>
    private float timeleft = 1.0f;
    /// <summary>
    /// xAngle and zAngle build up a heading toward the target each frame and decay by a fixed
    /// factor, so they act as a smoothed steering vector in the x-z plane.
    /// </summary>
    private float xAngle = 0;
    private float yAngle = 0;
    private float zAngle = 0;
    private float xAngleSp1;
    private float zAngleSp1;
    private int colorCount = 0;
    private float startTime;
    /// <summary>
    /// sp1Flg to sp4Flg are true while a special move's coroutines are still running; the matching
    /// Animator bool is cleared only after its flag goes false.
    /// </summary>
    private bool sp1Flg = false;
    [System.NonSerialized]
    public bool sp1SuccessFlg = false;
    private bool sp2Flg = false;
    private bool sp3Flg = false;
    private bool sp4Flg = false;
    [System.NonSerialized]
    public GameObject sp1TargetObject;
    private GameObject cameraObject;
    private GameObject playerObj;
    private GameObject cmpObj;
    /// <summary>
    /// 0 aims movement, projectiles and special moves at the player; 1 aims them at the companion.
    /// </summary>
    private int targetKbn;
    private Collider atkCollider1;
    private Collider atkCollider2;
    public GameObject leftGrab;
    public GameObject rightGrab;
    public GameObject searchObj;
    public GameObject beamPos;
    private string[] enemyName = { "Evileye", "Golem2", "Arachne", "Devil", "WoodMan"};
    /// <summary>
    /// True during the rush phase of special move 2, when Update drives the boss forward at speed
    /// 40.
    /// </summary>
    private bool windFlg = false;

    // Use this for initialization
    protected override void Start () {
        // The speed is set before base.Start() runs; Update later scales the return-to-range
        // velocities only by fixed numbers, not by this field.
        speed = 6;
        base.Start();
        // Boss stats come from the enemy master row with seq 41; SingleOrDefault gives null when
        // there is no such row and throws when there is more than one.
        chrParam.SetBossParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 41).SingleOrDefault());
        atkKbn = 0;
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        // Entering this fight refills the player's HP, and the companion's HP too if a companion
        // exists.
        playerObj.GetComponent<Character>().chrParam.hp = playerObj.GetComponent<Character>().chrParam.maxHp;
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        if (cmpObj != null)
        {
            cmpObj.GetComponent<Character>().chrParam.hp = cmpObj.GetComponent<Character>().chrParam.maxHp;
        }
        cameraObject = GameObject.Find("ParentCameraObject");

        // Each attack collider is made a child of the boss so it follows the boss, reports hits
        // through Hit with this boss as the source, and starts disabled until Update sees the
        // matching attack animation.
        GameObject cld1 = Instantiate(Resources.Load("Prefabs/Collider/MaouAtkCollider1") as GameObject);
        cld1.transform.position = transform.position;
        cld1.transform.rotation = transform.rotation;
        cld1.transform.SetParent(transform);
        cld1.GetComponent<Hit>().parentObject = this;
        cld1.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider1 = cld1.GetComponent<Collider>();
        atkCollider1.enabled = false;
        GameObject cld2 = Instantiate(Resources.Load("Prefabs/Collider/MaouAtkCollider2") as GameObject);
        cld2.transform.position = transform.position;
        cld2.transform.rotation = transform.rotation;
        cld2.transform.SetParent(transform);
        cld2.GetComponent<Hit>().parentObject = this;
        cld2.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider2 = cld2.GetComponent<Collider>();
        atkCollider2.enabled = false;
    }

    public GameObject getTarget()
    {
        return target;
    }

    protected override void Update()
    {
        // While the game is paused (timeScale 0) the boss does nothing, including base.Update.
        if (Time.timeScale == 0)
        {
            return;
        }
        base.Update();
        // The boss only re-aims while it is alive and not playing Attack1, so it keeps its facing
        // through that swing while the steering values decay.
        if(anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") == false && chrParam.hp > 0)
        {
            timeleft -= Time.deltaTime;
            if (timeleft <= 0.0)
            {
                timeleft = 1.0f;
                // Random.Range(0, 100) returns 0 to 99, so this test holds every time and the
                // target is chosen again once per second.
                if (Random.Range(0, 100) < 100)
                {
                    // The player is chosen when there is no companion, when the companion is dead,
                    // or when the companion is farther away than the player; a tie in distance
                    // goes to the companion.
                    if (cmpObj == null)
                    {
                        targetKbn = 0;
                    }
                    else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                    {
                        targetKbn = 0;
                    }
                    else if (Vector3.Distance(cmpObj.transform.position, transform.position) > Vector3.Distance(playerObj.transform.position, transform.position))
                    {
                        targetKbn = 0;
                    }
                    else
                    {
                        targetKbn = 1;
                    }
                }
            }
            if (targetKbn == 0)
            {
                // GetAim(target, self) gives the angle of the vector from the target to the boss.
                // Example: target at (10, 0) and boss at the origin gives atan2(0, -10) = 180°, so
                // sin is 0 and cos is -1, and zAngle drops by 1 each frame.
                float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(aim * Mathf.PI / 180f);
                zAngle += Mathf.Cos(aim * Mathf.PI / 180f);
            }
            else
            {
                float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(aim * Mathf.PI / 180f);
                zAngle += Mathf.Cos(aim * Mathf.PI / 180f);
            }
        }
        if (chrParam.hp > 0)
        {
            // The heading is atan2(-zAngle, xAngle). Continuing the example, xAngle 0 and zAngle
            // -1 give atan2(1, 0) = 90°, which faces +x, toward the target. During special move 2
            // the coroutines set the facing instead.
            if (-zAngle != 0 || xAngle != 0)
            {
                if (anim.GetBool("SP2Flg") == false)
                {
                    float aim = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
                    transform.eulerAngles = new Vector3(0, aim, 0);
                }
            }
            //前後移動
            Rigidbody rigid = GetComponent<Rigidbody>();
            moveDirection = new Vector3(0, 0, (System.Math.Abs(xAngle) + System.Math.Abs(zAngle)) / 2 * 0.5f);
            moveDirection = transform.TransformDirection(moveDirection);
            moveDirection *= speed;
            if (zAngle != 0 || xAngle != 0)
            {
                if (moveFlg)
                {
                    anim.SetBool("Walk", true);
                    // The rush speed applies only while moveFlg is set and the steering values are
                    // not zero.
                    if(windFlg)
                    {
                        rigid.velocity = transform.forward * 40;
                    }
                    else if(anim.GetBool("SP1Flg") || anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg") || anim.GetBool("SP4Flg") || atkKbn != 0 && atkKbn != 10)
                    {
                        // The && binds tighter than the ||s, so the boss also stands still
                        // whenever atkKbn is in the middle of the basic-attack chain, meaning not
                        // 0 and not 10.
                        rigid.velocity = Vector3.zero;
                    }
                    else if (targetKbn == 0)
                    {
                        // The boss keeps a 14 to 16 unit band from its target. Closer than 14 it
                        // backs off at 5, farther than 16 it closes in at 10, and inside the band
                        // it stops and leaves Walk.
                        if ((playerObj.transform.position - transform.position).magnitude < 14.0f)
                        {
                            rigid.velocity = transform.forward * -5;
                        }
                        else if ((playerObj.transform.position - transform.position).magnitude > 16.0f)
                        {
                            rigid.velocity = transform.forward * 10;
                        }
                        else
                        {
                            rigid.velocity = Vector3.zero;
                            anim.SetBool("Walk", false);
                        }
                    }
                    else
                    {
                        if ((cmpObj.transform.position - transform.position).magnitude < 14.0f)
                        {
                            rigid.velocity = transform.forward * -5;
                        }
                        else if ((cmpObj.transform.position - transform.position).magnitude > 16.0f)
                        {
                            rigid.velocity = transform.forward * 10;
                        }
                        else
                        {
                            rigid.velocity = Vector3.zero;
                            anim.SetBool("Walk", false);
                        }
                    }
                }
                else
                {
                    anim.SetBool("Walk", false);
                }
            }
            else
            {
                anim.SetBool("Walk", false);
            }
            // The basic-attack chain uses odd atkKbn values as one-frame action steps and even
            // values as waits that a coroutine ends: 1→2 (0.25s)→3 right-hand volley→4 (0.5s)→5
            // Slash2→6 (0.25s)→7 left-hand volley→8 (0.5s)→9→10 (2s)→0. searchObj is hidden for
            // the whole chain and shown again at the end.
            if (atkKbn == 1)
            {
                searchObj.SetActive(false);
                atkKbn = 2;
                StartCoroutine(_Attack1(0.25f));
            }
            // The projectiles' target tag follows the current target choice.
            if(atkKbn == 3)
            {
                string targetTag = "PlayerParent";
                if (targetKbn > 0)
                {
                    targetTag = "CompanionParent";
                }
                //魔法弾発射
                for (int i = 0; i < 5; i++)
                {
                    GameObject obj1 = Instantiate(Resources.Load("Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileNormal") as GameObject);
                    obj1.GetComponent<ShotScript>().targetTag = targetTag;
                    obj1.GetComponent<ShotScript>().parentObject = this.gameObject;
                    obj1.GetComponent<ShotScript>().parentObject2 = rightGrab;
                    obj1.GetComponent<ShotScript>().y = -2.5f;
                    // The int overload of Random.Range excludes its upper bound, so dir is a whole
                    // number from -5 to 5. The fire times are 0.2, 0.275, 0.35, 0.425 and 0.5
                    // seconds.
                    obj1.GetComponent<ShotScript>().dir = Random.Range(-5, 6);
                    obj1.GetComponent<ShotScript>().fireTime = 0.2f + 0.075f * i;
                    // The +2.5 cancels the y offset of -2.5 set just above, so each shot spawns at
                    // the hand's height, shifted by the ShotScript's own x and z offsets.
                    obj1.transform.position = new Vector3(rightGrab.transform.position.x + obj1.GetComponent<ShotScript>().x, rightGrab.transform.position.y + 2.5f + obj1.GetComponent<ShotScript>().y, rightGrab.transform.position.z + obj1.GetComponent<ShotScript>().z);
                    obj1.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
                    Destroy(obj1, 3.0f);
                }
                atkKbn = 4;
                StartCoroutine(_Attack2(0.5f));
            }
            if (atkKbn == 5)
            {
                anim.SetTrigger("Slash2");
                atkKbn = 6;
                StartCoroutine(_Attack3(0.25f));
            }
            if (atkKbn == 7)
            {
                string targetTag = "PlayerParent";
                if (targetKbn > 0)
                {
                    targetTag = "CompanionParent";
                }
                //魔法弾発射
                for (int i = 0; i < 5; i++)
                {
                    GameObject obj1 = Instantiate(Resources.Load("Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileNormal") as GameObject);
                    obj1.GetComponent<ShotScript>().targetTag = targetTag;
                    obj1.GetComponent<ShotScript>().parentObject = this.gameObject;
                    obj1.GetComponent<ShotScript>().parentObject2 = leftGrab;
                    obj1.GetComponent<ShotScript>().y = -2.5f;
                    // Unlike the right-hand volley, the left-hand volley also sets rate to 0.3 on
                    // each shot.
                    obj1.GetComponent<ShotScript>().rate = 0.3f;
                    obj1.GetComponent<ShotScript>().dir = Random.Range(-5, 6);
                    obj1.GetComponent<ShotScript>().fireTime = 0.2f + 0.075f * i;
                    obj1.transform.position = new Vector3(leftGrab.transform.position.x + obj1.GetComponent<ShotScript>().x, leftGrab.transform.position.y + 2.5f + obj1.GetComponent<ShotScript>().y, leftGrab.transform.position.z + obj1.GetComponent<ShotScript>().z);
                    obj1.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
                    Destroy(obj1, 3.0f);
                }
                atkKbn = 8;
                StartCoroutine(_Attack4(0.5f));
            }
            if (atkKbn == 9)
            {
                atkKbn = 10;
                StartCoroutine(_Attack5(2));
            }
            // Back in Idle or Walk, an Animator special-move bool is cleared only once the script
            // flag for that move has gone false, meaning all its coroutines are done. This keeps
            // the move from starting again and keeps the boss still while it runs.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle") || anim.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
            {
                if (anim.GetBool("SP1Flg") == true && sp1Flg == false)
                {
                    anim.SetBool("SP1Flg", false);
                }
                if (anim.GetBool("SP2Flg") == true && sp2Flg == false)
                {
                    anim.SetBool("SP2Flg", false);
                }
                if (anim.GetBool("SP3Flg") == true && sp3Flg == false)
                {
                    anim.SetBool("SP3Flg", false);
                }
                if (anim.GetBool("SP4Flg") == true && sp4Flg == false)
                {
                    anim.SetBool("SP4Flg", false);
                }
            }
            // hpNum is the chance per frame, out of 1000, for each of the four special-move rolls.
            // Example: hp 499 of 1000 gives 0.499, below 0.5, so the chance rises from 2 to 4. The
            // float cast keeps the ratio from being truncated to 0 by integer division.
            int hpNum = 2;
            if ((float)chrParam.hp / chrParam.maxHp < 0.5f)
            {
                hpNum = 4;
            }
            // Every roll needs all four special bools and StunFlg to be false. SetBool takes
            // effect at once, so after one move starts, the later rolls in the same frame fail,
            // and special move 1 gets the first chance.
            if (Random.Range(0, 1000) < hpNum && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("SP4Flg") == false && anim.GetBool("StunFlg") == false)
            {
                // Special moves start only between basic-attack chains (atkKbn 0 or 10), never in
                // the middle of one.
                if (atkKbn == 0 || atkKbn == 10)
                {
                    anim.SetBool("SP1Flg", true);
                    superArmorFlg = true;
                    // The speech bubble is parented to Canvas/MainPanel, follows the boss through
                    // HukidasiScript.target, and is destroyed after 3 seconds.
                    GameObject obj1 = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                    GameObject objMainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                    obj1.transform.SetParent(objMainPanel.transform);
                    obj1.transform.position = transform.position;
                    obj1.GetComponent<HukidasiScript>().target = transform;
                    obj1.GetComponent<Text>().text = "全てを穿つ滅びの一撃！";
                    obj1.transform.localScale = new Vector3(1, 1, 1);
                    Destroy(obj1, 3.0f);
                    anim.SetTrigger("SP1");
                    sp1Flg = true;
                    GameObject playerObj = GameObject.Find("Player");
                    // Special move 1 timeline: hand flames at 1s, then a frozen pose and a beam at
                    // 2.9s, then release at 7s.
                    StartCoroutine(Sp1Trigger1(1));
                    StartCoroutine(Sp1Trigger2(2.9f));
                    StartCoroutine(Sp1Trigger3(7));
                }
            }
            if (Random.Range(0, 1000) < hpNum && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("SP4Flg") == false && anim.GetBool("StunFlg") == false)
            {
                if (atkKbn == 0 || atkKbn == 10)
                {
                    anim.SetBool("SP2Flg", true);
                    superArmorFlg = true;
                    GameObject obj1 = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                    GameObject objMainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                    obj1.transform.SetParent(objMainPanel.transform);
                    obj1.transform.position = transform.position;
                    obj1.GetComponent<HukidasiScript>().target = transform;
                    obj1.GetComponent<Text>().text = "風となり切り裂く！";
                    obj1.transform.localScale = new Vector3(1, 1, 1);
                    Destroy(obj1, 3.0f);
                    anim.SetTrigger("SP2");
                    sp2Flg = true;
                    // Special move 2 timeline: effect at 1s, rush starts at 1.5s, re-aim at 2.5s
                    // and 3.5s, end at 4.5s.
                    StartCoroutine(Sp2Trigger1(1));
                    StartCoroutine(Sp2Trigger2(1.5f));
                    StartCoroutine(Sp2Trigger3(2.5f));
                    StartCoroutine(Sp2Trigger4(3.5f));
                    StartCoroutine(Sp2Trigger5(4.5f));
                }
            }
            if (Random.Range(0, 1000) < hpNum && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("SP4Flg") == false && anim.GetBool("StunFlg") == false)
            {
                if (atkKbn == 0 || atkKbn == 10)
                {
                    anim.SetBool("SP3Flg", true);
                    superArmorFlg = true;
                    GameObject obj1 = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                    GameObject objMainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                    obj1.transform.SetParent(objMainPanel.transform);
                    obj1.transform.position = transform.position;
                    obj1.GetComponent<HukidasiScript>().target = transform;
                    obj1.GetComponent<Text>().text = "荒ぶる我の怒りを知れ！";
                    obj1.transform.localScale = new Vector3(1, 1, 1);
                    Destroy(obj1, 3.0f);
                    anim.SetTrigger("SP3");
                    sp3Flg = true;
                    // Special move 3 timeline: animation step at 1s, pose frozen and meteors from
                    // 2s, release at 6.5s.
                    StartCoroutine(Sp3Trigger1(1));
                    StartCoroutine(Sp3Trigger2(2));
                    StartCoroutine(Sp3Trigger3(6.5f));
                }
            }
            if (Random.Range(0, 1000) < hpNum && anim.GetBool("SP1Flg") == false && anim.GetBool("SP2Flg") == false && anim.GetBool("SP3Flg") == false && anim.GetBool("SP4Flg") == false && anim.GetBool("StunFlg") == false)
            {
                if (atkKbn == 0 || atkKbn == 10)
                {
                    // The summon runs only while fewer than three objects are tagged EnemyParent.
                    if (GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
                    {
                        anim.SetBool("SP4Flg", true);
                        superArmorFlg = true;
                        GameObject obj1 = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                        GameObject objMainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                        obj1.transform.SetParent(objMainPanel.transform);
                        obj1.transform.position = transform.position;
                        obj1.GetComponent<HukidasiScript>().target = transform;
                        obj1.GetComponent<Text>().text = "魔王の名の元に出でよ！";
                        obj1.transform.localScale = new Vector3(1, 1, 1);
                        Destroy(obj1, 3.0f);
                        anim.SetTrigger("SP4");
                        sp4Flg = true;
                        StartCoroutine(Sp4Trigger(1));
                    }
                }
            }

            //当たり判定の制御
            AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            // Collider state follows the Animator's full path hash. Attack1 enables collider 1 and
            // leaves collider 2 as it was, Attack2 switches to collider 2 only, and every other
            // state disables both.
            if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
            {
                atkCollider1.enabled = true;
            }
            else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Attack2"))
            {
                atkCollider1.enabled = false;
                atkCollider2.enabled = true;
            }
            else
            {
                atkCollider1.enabled = false;
                atkCollider2.enabled = false;
            }
            // Each frame the steering values are multiplied by 0.9375. With one unit vector added
            // per frame they level off near 1 / (1 - 0.9375) = 16, and below 0.05 they snap to 0
            // so the boss comes to a full stop.
            xAngle = xAngle * 0.9375f;
            yAngle = yAngle * 0.9375f;
            zAngle = zAngle * 0.9375f;
            if (System.Math.Abs(xAngle) < 0.05f)
            {
                xAngle = 0;
            }
            if (System.Math.Abs(yAngle) < 0.05f)
            {
                yAngle = 0;
            }
            if (System.Math.Abs(zAngle) < 0.05f)
            {
                zAngle = 0;
            }
        }
    }

    /// <summary>
    /// _Attack1 to _Attack5 each wait, then move atkKbn to the next odd step that Update acts on.
    /// _Attack5 returns it to 0 and shows searchObj again.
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
        atkKbn = 7;
    }
    public IEnumerator _Attack4(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 9;
    }

    public IEnumerator _Attack5(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 0;
        searchObj.SetActive(true);
    }

    /// <summary>
    /// Puts a flame effect on each hand. They are children of the hands so they follow them, and
    /// they last 1.9 seconds, ending just before the beam starts at 2.9s.
    /// </summary>
    private IEnumerator Sp1Trigger1(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        //魔法エフェクトの生成
        GameObject obj1 = Instantiate(Resources.Load("Prefabs/Effect/FireMega") as GameObject);
        obj1.transform.position = new Vector3(leftGrab.transform.position.x, leftGrab.transform.position.y, leftGrab.transform.position.z);
        obj1.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        obj1.transform.SetParent(leftGrab.transform);
        Destroy(obj1, 1.9f);
        GameObject obj2 = Instantiate(Resources.Load("Prefabs/Effect/FireMega") as GameObject);
        obj2.transform.position = new Vector3(rightGrab.transform.position.x, rightGrab.transform.position.y, rightGrab.transform.position.z);
        obj2.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        obj2.transform.SetParent(rightGrab.transform);
        Destroy(obj2, 1.9f);
    }

    /// <summary>
    /// Freezes the Animator in its pose (speed 0) and fires a beam from beamPos. The beam lasts 5
    /// seconds, past the 7-second release set by Sp1Trigger3.
    /// </summary>
    private IEnumerator Sp1Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.speed = 0;
        //魔法エフェクトの生成
        GameObject obj1 = Instantiate(Resources.Load("Prefabs/Effect/FireBeam") as GameObject);
        obj1.transform.position = new Vector3(beamPos.transform.position.x, beamPos.transform.position.y, beamPos.transform.position.z);
        obj1.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        obj1.transform.SetParent(beamPos.transform);
        Destroy(obj1, 5.0f);
    }

    /// <summary>
    /// Ends special move 1. It moves the Animator on with SP1-2, lets it play again, and clears
    /// sp1Flg so Update can reset the SP1Flg bool.
    /// </summary>
    private IEnumerator Sp1Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.SetTrigger("SP1-2");
        anim.speed = 1;
        sp1Flg = false;
    }

    /// <summary>
    /// Starts the effect of special move 2 as a child of the boss, 1 unit above its origin, and
    /// removes it after 3.5 seconds, which is when the move ends.
    /// </summary>
    private IEnumerator Sp2Trigger1(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.SetTrigger("SP2-1");
        GameObject obj1 = Instantiate(Resources.Load("Prefabs/Effect/BWEffect") as GameObject);
        obj1.transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
        obj1.transform.SetParent(transform);
        obj1.GetComponent<BWScript>().parentObject = this.gameObject;
        obj1.GetComponent<BWScript>().targetTag = "PlayerParent";
        Destroy(obj1, 3.5f);
    }

    /// <summary>
    /// Snaps the boss to face its current target and starts the rush; Update then pushes it forward
    /// at speed 40 while windFlg stays true.
    /// </summary>
    private IEnumerator Sp2Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (targetKbn == 0)
        {
            float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            // 270 - aim turns the target-to-boss angle into a Unity yaw toward the target.
            // Example: target at +x gives aim 180, so the yaw is 90 (facing +x); target at +z
            // gives aim -90, so the yaw is 360 (facing +z).
            transform.rotation = Quaternion.Euler(0, 270 - aim, 0);
        }
        else
        {
            float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            transform.rotation = Quaternion.Euler(0, 270 - aim, 0);
        }
        windFlg = true;
    }

    /// <summary>
    /// Sp2Trigger3 and Sp2Trigger4 repeat the same re-aim one and two seconds into the rush, so the
    /// dash bends toward a moving target.
    /// </summary>
    private IEnumerator Sp2Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (targetKbn == 0)
        {
            float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            transform.rotation = Quaternion.Euler(0, 270 - aim, 0);
        }
        else
        {
            float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            transform.rotation = Quaternion.Euler(0, 270 - aim, 0);
        }
    }

    private IEnumerator Sp2Trigger4(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (targetKbn == 0)
        {
            float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            transform.rotation = Quaternion.Euler(0, 270 - aim, 0);
        }
        else
        {
            float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            transform.rotation = Quaternion.Euler(0, 270 - aim, 0);
        }
    }

    /// <summary>
    /// Ends special move 2. It stops the rush and clears sp2Flg so Update can clear the SP2Flg
    /// bool.
    /// </summary>
    private IEnumerator Sp2Trigger5(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.SetTrigger("SP2-2");
        sp2Flg = false;
        windFlg = false;
    }

    private IEnumerator Sp3Trigger1(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.SetTrigger("SP3-2");
    }

    /// <summary>
    /// Freezes the Animator and starts five meteors with delays of 0 to 4 seconds, landing at 2, 3,
    /// 4, 5 and 6 seconds into the move, before Sp3Trigger3 releases the pose at 6.5s.
    /// </summary>
    private IEnumerator Sp3Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.speed = 0;
        for (int i = 0; i < 5; i++)
        {
            StartCoroutine(Sp3Trigger(i * 1));
        }
    }

    private IEnumerator Sp3Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.speed = 1;
        sp3Flg = false;
    }

    /// <summary>
    /// Drops one meteor effect at y = 1 within ±15 units on x and z of where the current target is
    /// when it spawns. It reports hits through MeteoHitScript with the boss as the source and is
    /// destroyed after 3 seconds.
    /// </summary>
    private IEnumerator Sp3Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameObject fallObj = Instantiate(Resources.Load("Prefabs/Effect/TSEffect") as GameObject);
        if (targetKbn == 0)
        {
            fallObj.transform.position = new Vector3(playerObj.transform.position.x + Random.Range(-15f, 15f), 1, playerObj.transform.position.z + Random.Range(-15f, 15f));
        }
        else
        {
            fallObj.transform.position = new Vector3(cmpObj.transform.position.x + Random.Range(-15f, 15f), 1, cmpObj.transform.position.z + Random.Range(-15f, 15f));
        }
        fallObj.GetComponent<MeteoHitScript>().parentObject = this.gameObject;
        fallObj.GetComponent<MeteoHitScript>().targetTag = "PlayerParent";
        Destroy(fallObj, 3f);
    }

    /// <summary>
    /// Summons two minions, each with a blast effect lasting 2 seconds, then moves the Animator on
    /// and clears sp4Flg.
    /// </summary>
    private IEnumerator Sp4Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        float r1 = Random.Range(-5.0f, 5.0f);
        float r2 = Random.Range(-5.0f, 5.0f);
        float r3 = Random.Range(-5.0f, 5.0f);
        float r4 = Random.Range(-5.0f, 5.0f);
        GameObject eff = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
        // The spawn points are world coordinates near (-20, 1, 0), each spread ±5 on x and z, and
        // do not depend on where the boss stands. r1 and r3 set the first spawn point, r2 and r4
        // the second.
        eff.transform.position = new Vector3(r1 - 20, 1, r3);
        Destroy(eff, 2f);
        GameObject enemyObj1 = Instantiate(Resources.Load("Prefabs/Monster/elimShadow") as GameObject);
        enemyObj1.GetComponent<Human>().recoverDropFlg = true;
        enemyObj1.transform.position = new Vector3(r1 - 20, 1, r3);
        GameObject eff2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
        eff2.transform.position = new Vector3(r2 - 20, 1, r4);
        Destroy(eff2, 2f);
        GameObject enemyObj2 = Instantiate(Resources.Load("Prefabs/Monster/elimShadow") as GameObject);
        enemyObj2.GetComponent<Human>().recoverDropFlg = true;
        enemyObj2.transform.position = new Vector3(r2 - 20, 1, r4);
        anim.SetTrigger("SP4-2");
        sp4Flg = false;
    }

    /// <summary>
    /// Returns the angle in degrees, from -180 to 180, of the vector from p1 to p2 as atan2(dy,
    /// dx). Callers pass world x and z as the vector's x and y.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }


}
