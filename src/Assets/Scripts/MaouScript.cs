/*
 * Drives a boss enemy built on Human. Each frame it picks a target, either the player or a live
 * companion that is no farther away, and steers toward it through a decaying two-axis steering
 * vector. It enables its two child attack colliders during the matching attack animation states
 * and randomly launches one of three special moves. Each move sets an Animator bool, shows a
 * speech bubble, and starts coroutines that spawn meteors, spikes or helper monsters, fire
 * follow-up triggers and clear the move's script-side flag. Update clears an Animator special bool
 * only once the Animator is back in Idle or Walk and that script flag is already false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class MaouScript : Human
{
    // velocity
    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;
    private Vector3 moveDirection = Vector3.zero;

    // effect
    public GameObject target;

    //キャラ情報
    private float xAngle = 0.0f;
    private float yAngle = 0.0f;
    /// <summary>
    /// zAngle and xAngle form a steering vector. Each frame Update adds a unit-length step toward
    /// the target, multiplies both parts by 0.9375 and snaps parts under 0.05 to zero. Under
    /// constant input the length settles at 15, because x = (x + 1) * 0.9375.
    /// </summary>
    private float zAngle = 0.0f;
    private float xAngleSp1 = 0.0f;
    private float zAngleSp1 = 0.0f;
    private int colorCount = 0;
    private float startTime;

    /// <summary>
    /// Set when SP1 starts and cleared 8 s later by Sp1Trigger3. While it is true, Update will not
    /// clear the Animator's SP1Flg bool.
    /// </summary>
    private bool sp1Flg = false;
    [NonSerialized]
    public bool sp1SuccessFlg = false;
    private bool sp2Flg = false;
    private bool sp3Flg = false;
    [NonSerialized]
    public GameObject sp1TargetObject;
    GameObject cameraObject;

    public float hpRate = 1.0f;
    /// <summary>
    /// Seconds until the target is picked again, reset to 1 each time it runs out. It only counts
    /// down while the boss is alive and not in Attack1.
    /// </summary>
    private float timeleft = 1f;
    private GameObject playerObj;
    private GameObject cmpObj;
    /// <summary>
    /// 0 targets the player object and 1 the companion. Update's steering and every meteor spawn
    /// read it at the moment they run.
    /// </summary>
    private int targetKbn;
    private Collider atkCollider1;
    private Collider atkCollider2;
    /// <summary>
    /// SP1 stage. It is 0 from the start of SP1, 1 once the SP1-2 state is seen, and 2 once the
    /// Animator is back in Idle or Walk. At 2 the boss may walk again even though SP1Flg is still
    /// set.
    /// </summary>
    private int SP1EndKbn = 0;

    // Use this for initialization
    protected override void Start()
    {
        this.speed = 6.0f;
        base.Start();

        // Boss stats come from the enemyMaster row whose seq is 40. SingleOrDefault yields null
        // when no row matches and throws when more than one does.
        this.chrParam.SetBossParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 40).SingleOrDefault());
        this.atkKbn = AtkKbn.Attack1;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        this.maouFlg = true;

        cameraObject = GameObject.Find("ParentCameraObject");

        // Each attack collider is made from a prefab and parented to the boss so it follows its
        // transform. Hit is given the owner and the tag to hit, and the collider starts disabled
        // until Update enables it during the matching attack state.
        GameObject atkCollider1Object = GameObject.Instantiate(Resources.Load("Prefabs/Collider/MaouAtkCollider1") as GameObject);
        atkCollider1Object.transform.position = this.gameObject.transform.position;
        atkCollider1Object.transform.rotation = this.gameObject.transform.rotation;
        atkCollider1Object.transform.SetParent(this.gameObject.transform);
        atkCollider1Object.GetComponent<Hit>().parentObject = this;
        atkCollider1Object.GetComponent<Hit>().targetTag = "PlayerParent";
        this.atkCollider1 = atkCollider1Object.GetComponent<Collider>();
        this.atkCollider1.enabled = false;

        GameObject atkCollider2Object = GameObject.Instantiate(Resources.Load("Prefabs/Collider/MaouAtkCollider2") as GameObject);
        atkCollider2Object.transform.position = this.gameObject.transform.position;
        atkCollider2Object.transform.rotation = this.gameObject.transform.rotation;
        atkCollider2Object.transform.SetParent(this.gameObject.transform);
        atkCollider2Object.GetComponent<Hit>().parentObject = this;
        atkCollider2Object.GetComponent<Hit>().targetTag = "PlayerParent";
        this.atkCollider2 = atkCollider2Object.GetComponent<Collider>();
        this.atkCollider2.enabled = false;
    }

    public GameObject getTarget()
    {
        return this.target;
    }

    // Update is called once per frame
    protected override void Update()
    {
        // While paused, all logic is skipped, including base.Update.
        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();

        // During Attack1 or after death no steering input is added, so the vector only decays.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && this.chrParam.hp > 0)
        {
            this.timeleft -= Time.deltaTime;

            if (this.timeleft <= 0.0)
            {
                this.timeleft = 1.0f;
                if (UnityEngine.Random.Range(0, 100) < 100)
                {
                    // The companion is chosen only when it exists, has hp above 0 and is no
                    // farther away than the player. Equal distances pick the companion.
                    if (cmpObj == null)
                    {
                        targetKbn = 0;
                    }
                    else if (cmpObj.GetComponent<Character>().chrParam.hp <= 0)
                    {
                        targetKbn = 0;
                    }
                    else if (Vector3.Distance(cmpObj.transform.position, this.transform.position) > Vector3.Distance(playerObj.transform.position, this.transform.position))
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
                // GetAim(target, self) gives the angle of the target-to-boss vector. Subtracting
                // its sine from xAngle and adding its cosine to zAngle makes the heading below
                // point at the target. Example: a target straight along +x gives 180°, sin 0 and
                // cos −1, so zAngle drops by 1 and the heading is atan2(1, 0) = 90°, facing +x.
                float enemyToAim = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                this.xAngle -= Mathf.Sin(enemyToAim * Mathf.Deg2Rad);
                this.zAngle += Mathf.Cos(enemyToAim * Mathf.Deg2Rad);
            }
            else
            {
                float enemyToAim = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(this.transform.position.x, this.transform.position.z));
                this.xAngle -= Mathf.Sin(enemyToAim * Mathf.Deg2Rad);
                this.zAngle += Mathf.Cos(enemyToAim * Mathf.Deg2Rad);
            }
        }

        if (this.chrParam.hp > 0)
        {
            // With the Animator stopped, steering is cleared so the boss neither turns nor walks.
            if (this.anim.speed == 0)
            {
                this.xAngle = 0;
                this.yAngle = 0;
                this.zAngle = 0;
            }
            
            if (this.zAngle != 0 || this.xAngle != 0)
            {
                // Yaw is taken from the steering vector only while it is nonzero, so the boss
                // keeps its last facing once the vector has decayed.
                float aim = GetAim(new Vector2(0, 0), new Vector2(this.xAngle, -this.zAngle));
                transform.eulerAngles = new Vector3(0, aim, 0);
            }

            Rigidbody rigid = this.GetComponent<Rigidbody>();
            this.moveDirection = new Vector3(0, 0, (Math.Abs(this.xAngle) + Math.Abs(this.zAngle)) / 2 * 0.5f);
            this.moveDirection = transform.TransformDirection(this.moveDirection);
            this.moveDirection *= speed;

            if ((this.zAngle != 0 || this.xAngle != 0) && this.moveFlg)
            {
                this.anim.SetBool("Walk", true);

                // While a special move holds the boss in place, velocity is zero. SP1 releases
                // this hold only at stage 2.
                if ((this.anim.GetBool("SP1Flg") && this.SP1EndKbn != 2) || (this.anim.GetBool("SP2Flg")) || (this.anim.GetBool("SP3Flg")))
                {

                    rigid.velocity = Vector3.zero;
                }
                else
                {
                    // Walking speed here is a fixed 10 along the facing, whatever the steering
                    // magnitude.
                    rigid.velocity = transform.forward * 10;
                }
            }
            else
            {
                this.anim.SetBool("Walk", false);
            }

            // Attack1 sets atkKbn to None, and DelayAttack restores Attack1 after 4 s. The check
            // repeats each frame the state lasts, starting another coroutine each time.
            if (this.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
            {
                this.atkKbn = AtkKbn.None;
                StartCoroutine(DelayAttack());
            }

            if (this.anim.GetCurrentAnimatorStateInfo(0).IsName("SP1-2") && this.SP1EndKbn == 0)
            {
                this.SP1EndKbn = 1;
            }

            // Reaching Idle or Walk marks a special move as played out. It advances SP1 to stage 2
            // and clears each Animator special bool whose script flag its coroutine has already
            // cleared.
            if (this.anim.GetCurrentAnimatorStateInfo(0).IsName("Idle") || this.anim.GetCurrentAnimatorStateInfo(0).IsName("Walk"))
            {

                if (this.anim.GetBool("SP1Flg") && this.SP1EndKbn == 1)
                {
                    this.SP1EndKbn = 2;
                }

                if (this.anim.GetBool("SP1Flg") && !this.sp1Flg)
                {
                    this.anim.SetBool("SP1Flg", false);
                }

                if (this.anim.GetBool("SP2Flg") && !this.sp2Flg)
                {
                    this.anim.SetBool("SP2Flg", false);
                }

                if (this.anim.GetBool("SP3Flg") && !this.sp3Flg)
                {
                    this.anim.SetBool("SP3Flg", false);
                }
            }

            int spFlg = 1;

            //技発動
            if (((float)this.chrParam.hp / (float)this.chrParam.maxHp) < 0.5f)
            {
                spFlg = 2;
            }

            // Three rolls run in order each frame. A move that starts sets its Animator bool, so
            // the later rolls in that frame fail and at most one move starts per frame.
            if (UnityEngine.Random.Range(0, 1000) < spFlg && !this.anim.GetBool("SP1Flg") && !this.anim.GetBool("SP2Flg") && !this.anim.GetBool("SP3Flg") && !this.anim.GetBool("StunFlg"))
            {
                this.anim.SetBool("SP1Flg", true);
                this.superArmorFlg = true;
                GameObject hukidasiObj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                hukidasiObj.transform.SetParent(mainPanel.transform);
                hukidasiObj.transform.position = this.gameObject.transform.position;
                hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
                hukidasiObj.GetComponent<Text>().text = "災厄の星達よ、降り注げ！";
                hukidasiObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                Destroy(hukidasiObj, 3);

                this.anim.SetTrigger("SP1");

                // 40 meteors fall at 0.2 s intervals from 0 to 7.8 s, each placed when its
                // coroutine fires. SP1-2 is triggered at 3 s and the script flag is cleared at 8
                // s.
                for (int i = 0; i < 40; i++)
                {
                    StartCoroutine(Sp1Trigger(i * 0.2f));
                }

                this.sp1Flg = true;
                this.SP1EndKbn = 0;

                StartCoroutine(Sp1Trigger2(3.0f));
                StartCoroutine(Sp1Trigger3(8.0f));
            }

            if (UnityEngine.Random.Range(0, 1000) < spFlg && !this.anim.GetBool("SP1Flg") && !this.anim.GetBool("SP2Flg") && !this.anim.GetBool("SP3Flg") && !this.anim.GetBool("StunFlg"))
            {
                this.anim.SetBool("SP2Flg", true);
                this.superArmorFlg = true;

                GameObject hukidasiObj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                hukidasiObj.transform.SetParent(mainPanel.transform);
                hukidasiObj.transform.position = this.gameObject.transform.position;
                hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
                hukidasiObj.GetComponent<Text>().text = "苦しめ！我を楽しませよ！";
                hukidasiObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                Destroy(hukidasiObj, 3);
                this.anim.SetTrigger("SP2");
                StartCoroutine(Sp2Trigger(2.0f));

                // Five fans of 10 spikes go out at −60, −30, 0, 30 and 60 degrees from the boss's
                // yaw. Each spike follows the previous one by 0.1 s, from 2.5 s to 3.4 s.
                for (int i = 0; i < 10; i++)
                {
                    StartCoroutine(Sp2Trigger2((2.5f + 0.1f * i), i, -60));
                }

                for (int i = 0; i < 10; i++)
                {
                    StartCoroutine(Sp2Trigger2((2.5f + 0.1f * i), i, -30));
                }

                for (int i = 0; i < 10; i++)
                {
                    StartCoroutine(Sp2Trigger2((2.5f + 0.1f * i), i, 0));
                }

                for (int i = 0; i < 10; i++)
                {
                    StartCoroutine(Sp2Trigger2((2.5f + 0.1f * i), i, 30));
                }

                for (int i = 0; i < 10; i++)
                {
                    StartCoroutine(Sp2Trigger2((2.5f + 0.1f * i), i, 60));
                }

                this.sp2Flg = true;
                // sp2Flg clears at 2.5 s, as the first spikes appear, so the Animator bool can be
                // cleared at the next Idle or Walk frame.
                StartCoroutine(Sp2Trigger3(2.5f));

            }

            // SP3 ignores StunFlg and does not set super armor. It needs fewer than three objects
            // tagged EnemyParent in the scene.
            if (UnityEngine.Random.Range(0, 1000) < spFlg && !this.anim.GetBool("SP1Flg") && !this.anim.GetBool("SP2Flg") && !this.anim.GetBool("SP3Flg") && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
            {
                this.anim.SetBool("SP3Flg", true);
                GameObject hukidasiObj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Hukidasi") as GameObject);
                GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                hukidasiObj.transform.SetParent(mainPanel.transform);
                hukidasiObj.transform.position = this.gameObject.transform.position;
                hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
                hukidasiObj.GetComponent<Text>().text = "魔王の名の元に出でよ！";
                hukidasiObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                Destroy(hukidasiObj, 3);
                StartCoroutine(Sp3Trigger(2.0f));
                this.anim.SetTrigger("SP3");
                this.sp3Flg = true;
            }

        }

        AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
        // Colliders follow the full state path: Attack1 enables collider 1, Attack2 swaps to
        // collider 2, and any other state disables both.
        if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
        {
            this.atkCollider1.enabled = true;
        }
        else if (stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Attack2"))
        {
            this.atkCollider1.enabled = false;
            this.atkCollider2.enabled = true;
        }
        else
        {
            this.atkCollider1.enabled = false;
            this.atkCollider2.enabled = false;
        }

        // After input stops, a component of 15 falls below 0.05 in about 89 frames and is then
        // snapped to zero.
        this.xAngle *= 0.9375f;
        this.yAngle *= 0.9375f;
        this.zAngle *= 0.9375f;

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


    //<summary>
    // 災厄の星達よ降り注げ！
    //</summary>
    private IEnumerator Sp1Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        GameObject fallObj = GameObject.Instantiate(Resources.Load("Prefabs/Effect/Meteor") as GameObject);

        if (targetKbn == 0)
        {
            // The meteor appears within ±20 of the current target on x and z and 10 to 20 above
            // it, and is removed after 3 s.
            fallObj.transform.position = new Vector3(playerObj.transform.position.x + UnityEngine.Random.Range(-20.0f, 20.0f), playerObj.transform.position.y + UnityEngine.Random.Range(10.0f, 20.0f), playerObj.transform.position.z + UnityEngine.Random.Range(-20.0f, 20.0f));
        }
        else
        {
            fallObj.transform.position = new Vector3(cmpObj.transform.position.x + UnityEngine.Random.Range(-20.0f, 20.0f), cmpObj.transform.position.y + UnityEngine.Random.Range(10.0f, 20.0f), cmpObj.transform.position.z + UnityEngine.Random.Range(-20.0f, 20.0f));
        }

        fallObj.GetComponent<MeteoHitScript>().parentObject = this.gameObject;
        fallObj.GetComponent<MeteoHitScript>().targetTag = "PlayerParent";
        Destroy(fallObj, 3);
    }

    private IEnumerator Sp1Trigger2(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // This moves the Animator into SP1's second phase. Update sets stage 1 when that state
        // appears.
        this.anim.SetTrigger("SP1-2");
    }

    private IEnumerator Sp1Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Once this runs, the next Idle or Walk frame can clear the Animator's SP1Flg. Resetting
        // the stage to 0 holds the boss still again until then.
        this.sp1Flg = false;
        this.SP1EndKbn = 0;
    }

    private IEnumerator Sp2Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.anim.SetTrigger("SP2-1");
    }

    private IEnumerator Sp2Trigger2(float waitTime, int index, int angle)
    {
        yield return new WaitForSeconds(waitTime);
        GameObject spikeObj = GameObject.Instantiate(Resources.Load("Prefabs/Effect/Spike") as GameObject);
        spikeObj.transform.rotation = Quaternion.Euler(this.gameObject.transform.rotation.eulerAngles.x, this.gameObject.transform.rotation.eulerAngles.y + angle, this.gameObject.transform.rotation.eulerAngles.z);
        spikeObj.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y + 1.0f, this.gameObject.transform.position.z) + this.gameObject.transform.forward * 2.0f + spikeObj.transform.forward * index * 3.0f;

        spikeObj.GetComponent<SpikeHitScript>().parentObject = this.gameObject;
        spikeObj.GetComponent<SpikeHitScript>().targetTag = "PlayerParent";

        // Each spike lives for 1 s.
        Destroy(spikeObj, 1);
    }


    private IEnumerator Sp2Trigger3(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        this.sp2Flg = false;
    }

    private IEnumerator Sp3Trigger(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // These are world coordinates, not offsets from the boss. x lies from −25 to −15, y1 and
        // y2 serve as z from −5 to 5, and the height is 1.
        float x1 = UnityEngine.Random.Range(-5.0f, 5.0f) - 20.0f;
        float x2 = UnityEngine.Random.Range(-5.0f, 5.0f) - 20.0f;
        float y1 = UnityEngine.Random.Range(-5.0f, 5.0f);
        float y2 = UnityEngine.Random.Range(-5.0f, 5.0f);

        GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
        obj.transform.position = new Vector3(x1, 1.0f, y1);
        Destroy(obj, 2);

        GameObject obj2 = GameObject.Instantiate(Resources.Load("Prefabs/Monster/elimShadow") as GameObject);
        // Each summoned monster gets recoverDropFlg. The blast effect at the same point is
        // destroyed after 2 s, but the monsters are not destroyed here.
        obj2.GetComponent<Human>().recoverDropFlg = true;
        obj2.transform.position = new Vector3(x1, 1.0f, y1);

        GameObject obj3 = GameObject.Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject);
        obj3.transform.position = new Vector3(x2, 1.0f, y2);
        Destroy(obj3, 2);

        GameObject obj4 = GameObject.Instantiate(Resources.Load("Prefabs/Monster/elimShadow") as GameObject);
        obj4.GetComponent<Human>().recoverDropFlg = true;
        obj4.transform.position = new Vector3(x2, 1.0f, y2);

        // After both summons, SP3-2 plays and sp3Flg clears, so the Animator's SP3Flg can be
        // cleared at the next Idle or Walk frame.
        this.anim.SetTrigger("SP3-2");
        this.sp3Flg = false;
    }

    private IEnumerator Fire()
    {
        yield return new WaitForSeconds(0.5f);
        this.sp2Flg = false;
        this.anim.SetTrigger("SP2End");
    }

    public float GetAim(Vector2 p1, Vector2 p2)
    {
        // Returns atan2 of p2 − p1 in degrees, from −180 to 180, measured from +x toward +y. For
        // example, p1 (0, 0) and p2 (0, 1) give 90.
        var x = p2.x - p1.x;
        var y = p2.y - p1.y;
        var angle = Mathf.Atan2(y, x);
        return angle * Mathf.Rad2Deg;
    }

    private IEnumerator DelayAttack()
    {
        // Restores the normal attack mode that Update set to None when Attack1 was seen.
        yield return new WaitForSeconds(4.0f);
        this.atkKbn = AtkKbn.Attack1;
    }
}
