/*
 * Runs a boss that steers toward the nearer living opponent, swings two blade colliders and
 * randomly starts one of three specials. Start loads boss stats, finds the player and companion
 * parents, and attaches four attack colliders that stay off until Update enables them by animator
 * state. Update turns the target's bearing into xAngle/zAngle, which set facing and Rigidbody
 * speed and decay every frame. The sp flags are cleared when a special ends, and the animator's SP
 * bools are cleared only after that and back in Idle. No new special can start before then.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RadiScript : Human
{
    public GameObject target;
    private float xAngle = 0.0f;
    private float yAngle = 0.0f;
    private float zAngle = 0.0f;
    private int colorCount;
    private float startTime;
    /// <summary>
    /// Each flag is set when its special starts and cleared at its end: SP1 at the SP1-5 state, SP2
    /// at the end of Fire, and SP3 at the end of Sp3Trigger.
    /// </summary>
    private bool sp1Flg;
    private bool sp2Flg;
    private bool sp3Flg;
    private Collider atkCollider1;
    private Collider atkCollider2;
    private Collider atkCollider3;
    private Collider atkCollider4;
    /// <summary>
    /// playerObj is read in Update without a null check, so an object tagged PlayerParent must
    /// exist. cmpObj may be null.
    /// </summary>
    private GameObject playerObj;
    private GameObject cmpObj;
    private int targetKbn;  //0:Player、1：Companion

	protected override void Start ()
    {
        speed = 6.0f;

        base.Start();

        // SingleOrDefault yields null when no row has seq 34 and throws if more than one does.
        chrParam.SetBossParam
        (
            DataManagerScript.Instance.masterData.enemyMaster.Where
            (
                m => m.seq == 34
            ).SingleOrDefault()
        );

        atkKbn = 0;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

        // Each collider prefab is parented to the boss so it follows it. parentObject links hits
        // to this boss, and targetTag aims them at PlayerParent.
        GameObject atkCollObj = Instantiate(Resources.Load("Prefabs/Collider/RadiAtkCollider") as GameObject);
        atkCollObj.transform.position = transform.position;
        atkCollObj.transform.rotation = transform.rotation;
        atkCollObj.transform.SetParent(transform);

        atkCollObj.transform.FindChild("DualSwdAtkCollider1_1").GetComponent<Hit>().parentObject = this;
        atkCollObj.transform.FindChild("DualSwdAtkCollider1_2").GetComponent<Hit>().parentObject = this;

        atkCollObj.transform.FindChild("DualSwdAtkCollider1_1").GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollObj.transform.FindChild("DualSwdAtkCollider1_2").GetComponent<Hit>().targetTag = "PlayerParent";

        atkCollider1 = atkCollObj.transform.FindChild("DualSwdAtkCollider1_1").GetComponent<Collider>();
        atkCollider2 = atkCollObj.transform.FindChild("DualSwdAtkCollider1_2").GetComponent<Collider>();

        atkCollider1.enabled = false;
        atkCollider2.enabled = false;

        GameObject atkCollObj2 = Instantiate(Resources.Load("Prefabs/Collider/RadiSp1Collider") as GameObject);
        atkCollObj2.transform.position = transform.position;
        atkCollObj2.transform.rotation = transform.rotation;
        atkCollObj2.transform.SetParent(transform);

        atkCollObj2.GetComponent<Hit>().parentObject = this;
        atkCollObj2.GetComponent<Hit>().targetTag = "PlayerParent";

        atkCollider3 = atkCollObj2.GetComponent<Collider>();
        atkCollider3.enabled = false;

        GameObject atkCollObj3 = Instantiate(Resources.Load("Prefabs/Collider/RadiSp2Collider") as GameObject);
        atkCollObj3.transform.position = transform.position;
        atkCollObj3.transform.rotation = transform.rotation;
        atkCollObj3.transform.SetParent(transform);

        atkCollObj3.GetComponent<Hit>().parentObject = this;
        atkCollObj3.GetComponent<Hit>().targetTag = "PlayerParent";

        atkCollider4 = atkCollObj3.GetComponent<Collider>();
        atkCollider4.enabled = false;
    }

    public GameObject getTarget()
    {
        return target;
    }

    Vector3 moveDirection = Vector3.zero;
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;

    public float hpRate = 1.0f;

    /// <summary>
    /// Counts down to the next target choice, about once per second. Until the first expiry,
    /// targetKbn stays 0, which is the player.
    /// </summary>
    private float timeleft = 1.0f;

    protected override void Update()
    {
        // With timeScale 0 the whole frame is skipped, so no rolls, steering or decay happen while
        // paused.
        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();

        //入力時間
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0)
        {
            timeleft -= Time.deltaTime;
            if (timeleft <= 0.0)
            {
                timeleft = 1.0f;

                if (UnityEngine.Random.Range(0, 100) < 100)
                {
                    // The player is chosen when there is no companion, the companion's hp is 0 or
                    // less, or the companion is farther away. An equal distance picks the
                    // companion.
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

            if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun"))
            {
                if (targetKbn == 0)
                {
                    // GetAim(target, self) is the bearing from the target to the boss. For a
                    // target straight along +x, aim is 180 and zAngle drops by 0.1, and the
                    // rotation step below turns that into yaw 90, facing +x.
                    float aim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

                    // The step per frame is 0.5 in SP2, 0.2 in SP1 and 0.1 otherwise. With the
                    // 0.9375 decay, one axis settles where a = (a + step) * 0.9375: 1.5 for 0.1,
                    // 3.0 for 0.2 and 7.5 for 0.5.
                    if (sp2Flg)
                    {
                        xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.5f;
                        zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.5f;
                    }
                    else if (sp1Flg)
                    {
                        xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.2f;
                        zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.2f;
                    }
                    else
                    {
                        xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                        zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;
                    }
                }
                else
                {
                    // targetKbn becomes 1 only when cmpObj was non-null at the last choice.
                    float aim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));

                    if (sp2Flg)
                    {
                        xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.5f;
                        zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.5f;
                    }
                    else if (sp1Flg)
                    {
                        xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.2f;
                        zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.2f;
                    }
                    else
                    {
                        xAngle -= Mathf.Sin(aim * Mathf.Deg2Rad) * 0.1f;
                        zAngle += Mathf.Cos(aim * Mathf.Deg2Rad) * 0.1f;
                    }
                }
            }
        }

        //止まる時
        if (anim.speed == 0)
        {
            xAngle = 0.0f;
            yAngle = 0.0f;
            zAngle = 0.0f;
        }

        //回転
        if (-zAngle != 0 || xAngle != 0)
        {
            // Yaw is atan2(-zAngle, xAngle) in degrees, so xAngle 0 and zAngle -0.1 give 90. The
            // guard keeps the last facing when both are 0, because atan2(0, 0) would snap yaw to
            // 0.
            float aim = GetAim(new Vector2(0.0f, 0.0f), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0, aim, 0);
        }

        Rigidbody r = GetComponent<Rigidbody>();

        //歩く
        moveDirection = new Vector3(0, 0, (Math.Abs(xAngle) + Math.Abs(zAngle)) / 2 * 0.5f);
        moveDirection = transform.TransformDirection(moveDirection);
        moveDirection *= speed;

        // Speed scales with |xAngle| + |zAngle|. At the settled 1.5 from a 0.1 step along one
        // axis, normal walking is 1.5 * 2 = 3 units per second, and SP1 charging at 3.0 gives 3.0
        // * 3 = 9.
        if ((zAngle != 0 || xAngle != 0) && moveFlg)
        {
            anim.SetBool("Walk", true);

            if (anim.GetBool("SP1Flg"))
            {
                // SP1-0, SP1-7 and SP1-8 hold the boss in place, while SP2 and SP3 below hold it
                // still for their whole duration. Steering still turns it in those states.
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-0") || anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-7") || anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-8"))
                {
                    r.velocity = Vector3.zero;
                }
                else
                {
                    r.velocity = transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 3.0f;
                }
            }
            else if (anim.GetBool("SP2Flg")
                || anim.GetBool("SP3Flg")
                )
            {
                r.velocity = Vector3.zero;
            }
            else
            {
                r.velocity = transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 2f;
            }
        }
        else
        {
            anim.SetBool("Walk", false);
        }

        // From SP1-5 on, steering returns to the 0.1 step and the SP1 bool can clear at the next
        // Idle.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-5"))
        {
            sp1Flg = false;
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("AttackL") || anim.GetCurrentAnimatorStateInfo(0).IsName("AttackR"))
        {
            // Every frame in AttackL/AttackR starts another DelayAttack. atkKbn returns to 0 four
            // seconds after the first, and the later ones set 0 again as they end.
            atkKbn = 2;
            StartCoroutine(DelayAttack());
        }

        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            if (anim.GetBool("SP1Flg") && !sp1Flg)
            {
                anim.SetBool("SP1Flg", false);
            }

            if (anim.GetBool("SP2Flg") && !sp2Flg)
            {
                anim.SetBool("SP2Flg", false);
            }

            if (anim.GetBool("SP3Flg") && !sp3Flg)
            {
                anim.SetBool("SP3Flg", false);
            }
        }

        // The chance per roll is percent in 1000 per frame: 1 normally, and 2 once the hp ratio is
        // below 0.5 (for example 499/1000).
        int percent = 1;

        if ((float)chrParam.hp / (float)chrParam.maxHp < 0.5f)
        {
            percent = 2;
        }

        // Each success sets its animator bool at once, so the later rolls in the same frame fail
        // and at most one special starts per frame.
        if (UnityEngine.Random.Range(0, 1000) < percent && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg"))
        {
            anim.SetBool("SP1Flg", true);

            // The bubble sits under Canvas/MainPanel, follows this transform through
            // HukidasiScript, and is destroyed after 3 seconds.
            GameObject hukidashi = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
            GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            hukidashi.transform.SetParent(mainPanel.transform);
            hukidashi.transform.position = transform.position;
            hukidashi.GetComponent<HukidasiScript>().target = transform;
            hukidashi.GetComponent<Text>().text = "散れ！！羽虫のごとく！！";
            hukidashi.transform.localScale = new Vector3(1, 1, 1);

            Destroy(hukidashi, 3f);

            anim.SetTrigger("SP1");
            sp1Flg = true;
        }

        if (UnityEngine.Random.Range(0, 1000) < percent && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg"))
        {
            anim.SetBool("SP2Flg", true);

            GameObject hukidashi = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
            GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            hukidashi.transform.SetParent(mainPanel.transform);
            hukidashi.transform.position = transform.position;
            hukidashi.GetComponent<HukidasiScript>().target = transform;
            hukidashi.GetComponent<Text>().text = "地獄の炎に焼かれて消えろ！！";
            hukidashi.transform.localScale = new Vector3(1, 1, 1);

            Destroy(hukidashi, 3f);

            // Flames start 2 seconds after the trigger, and sp2Flg stays set until Fire finishes.
            StartCoroutine(Sp2Trigger(2f));
            anim.SetTrigger("SP2");
            sp2Flg = true;
        }

        if (UnityEngine.Random.Range(0, 1000) < percent && !anim.GetBool("SP1Flg") && !anim.GetBool("SP2Flg") && !anim.GetBool("SP3Flg")
            && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
        {
            anim.SetBool("SP3Flg", true);

            GameObject hukidashi = Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
            GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            hukidashi.transform.SetParent(mainPanel.transform);
            hukidashi.transform.position = transform.position;
            hukidashi.GetComponent<HukidasiScript>().target = transform;
            hukidashi.GetComponent<Text>().text = "いでよ！我がしもべ達！！";
            hukidashi.transform.localScale = new Vector3(1, 1, 1);

            Destroy(hukidashi, 3f);

            StartCoroutine(Sp3Trigger(2f));
            anim.SetTrigger("SP3");
            sp3Flg = true;
        }

        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);

        // Colliders not named in a branch keep their previous enabled state. Only the final branch
        // turns all four off.
        if (info.fullPathHash == Animator.StringToHash("Base Layer.AttackL") ||
            info.fullPathHash == Animator.StringToHash("Base Layer.AttackR"))
        {
            atkCollider1.enabled = true;
            atkCollider2.enabled = true;
        }
        else if (
            info.fullPathHash == Animator.StringToHash("Base Layer.SP1-1") ||
            info.fullPathHash == Animator.StringToHash("Base Layer.SP1-2") ||
            info.fullPathHash == Animator.StringToHash("Base Layer.SP1-3") ||
            info.fullPathHash == Animator.StringToHash("Base Layer.SP1-4") ||
            info.fullPathHash == Animator.StringToHash("Base Layer.SP1-5")
            )
        {
            atkCollider3.enabled = false;
            atkCollider3.enabled = true;
        }
        else if (info.fullPathHash == Animator.StringToHash("Base Layer.SP1-6"))
        {
            // SP1-6 swaps the SP1 collider for atkCollider4, which was built from the SP2 prefab.
            atkCollider3.enabled = false;
            atkCollider4.enabled = true;
        }
        else
        {
            atkCollider1.enabled = false;
            atkCollider2.enabled = false;
            atkCollider3.enabled = false;
            atkCollider4.enabled = false;
        }

        // Decay is per frame: an axis at 1.5 with no steering falls below 0.05 and snaps to 0
        // after 53 frames (1.5 * 0.9375^53 ≈ 0.049).
        xAngle *= 0.9375f;
        yAngle *= 0.9375f;
        zAngle *= 0.9375f;

        if (Math.Abs(xAngle) < 0.05f)
        {
            xAngle = 0;
        }

        if (Math.Abs(yAngle) < 0.05f)
        {
            yAngle = 0;
        }

        if (Math.Abs(zAngle) < 0.05f)
        {
            zAngle = 0;
        }
    }

    private IEnumerator Sp1Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        anim.SetTrigger("SP1");
    }

    private IEnumerator Sp2Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(Fire());
    }

    /// <summary>
    /// Summons two James monsters with a blast effect at world points with x in [-25, -15], z in
    /// [-5, 5] and height 1. The spot does not depend on the boss's position. Clearing sp3Flg lets
    /// the SP3 bool reset at the next Idle.
    /// </summary>
    private IEnumerator Sp3Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        float x1 = UnityEngine.Random.Range(-5f, 5f) - 20f;
        float x2 = UnityEngine.Random.Range(-5f, 5f) - 20f;
        float y1 = UnityEngine.Random.Range(-5f, 5f);
        float y2 = UnityEngine.Random.Range(-5f, 5f);

        GameObject eff1 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
        eff1.transform.position = new Vector3(x1, 1.0f, y1);
        Destroy(eff1, 2f);

        GameObject rusiObj1 = Instantiate(Resources.Load("Prefabs/Monster/James") as GameObject);
        rusiObj1.GetComponent<Human>().recoverDropFlg = true;
        rusiObj1.transform.position = new Vector3(x1, 1.0f, y1);

        GameObject eff2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
        eff2.transform.position = new Vector3(x2, 1.0f, y2);
        Destroy(eff2, 2f);

        GameObject rusiObj2 = Instantiate(Resources.Load("Prefabs/Monster/James") as GameObject);
        rusiObj2.GetComponent<Human>().recoverDropFlg = true;
        rusiObj2.transform.position = new Vector3(x2, 1.0f, y2);

        sp3Flg = false;
    }

    /// <summary>
    /// Spawns 11 flames 2 units above the boss along its facing: one at once and ten more 0.3
    /// seconds apart, about 3 seconds in all, each removed after 4 seconds. Only then does SP2 end.
    /// </summary>
    private IEnumerator Fire()
    {
        GameObject firePre = Instantiate(Resources.Load("Prefabs/Effect/Shoot_Fire") as GameObject);
        firePre.transform.position = new Vector3(transform.position.x, transform.position.y + 2.0f, transform.position.z);
        firePre.transform.rotation = transform.rotation;
        Destroy(firePre, 4f);

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.3f);

            GameObject firePre2 = Instantiate(Resources.Load("Prefabs/Effect/Shoot_Fire") as GameObject);
            firePre2.transform.position = new Vector3(transform.position.x, transform.position.y + 2.0f, transform.position.z);
            firePre2.transform.rotation = transform.rotation;
            Destroy(firePre2, 4f);
        }

        sp2Flg = false;
        anim.SetTrigger("SP2End");
    }

    /// <summary>
    /// Returns the angle of p2 - p1 in degrees, between -180 and 180, measured from +x toward +y.
    /// For example, p1 (0,0) and p2 (0,1) give 90.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float w = p2.x - p1.x;
        float h = p2.y - p1.y;
        float n = Mathf.Atan2(h, w);
        return n * Mathf.Rad2Deg;
    }

    IEnumerator DelayAttack()
    {
        yield return new WaitForSeconds(4.0f);

        atkKbn = 0;
    }
}
