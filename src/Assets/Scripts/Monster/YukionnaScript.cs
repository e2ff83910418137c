/*
 * Drives a ranged enemy that steers toward the player or the companion, leaps backward and fires
 * three tornado shots, and walks home when it strays. Update adds steering steps from GetAim into
 * xAngle and zAngle, damps them each frame, turns to face the result and sets the rigidbody
 * velocity from its length. The attack runs through atkKbn: Update handles each odd state once,
 * moves it to the next even value and starts a coroutine that sets the next odd value after a
 * delay, ending at 0 with the search object back on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class YukionnaScript : Human
{

    public GameObject target;
    private float xAngle;
    private float yAngle;
    private float zAngle;
    private int colorCount;
    public float jumpSpeed = 8.0F;
    public float gravity = 20.0F;
    private Vector3 moveDirection = Vector3.zero;

    /// <summary>
    /// Countdown in seconds to the next target choice.
    /// </summary>
    private float timeleft = 1.0f;
    private float startTime;
    private int targetKbn;
    private GameObject playerObj;
    private GameObject cmpObj;
    /// <summary>
    /// Multiplier for the master maximum HP, applied in Start; for example 1.5 turns 200 into 300.
    /// </summary>
    public float hpRate = 1f;

    public GameObject searchObj;

    List<int> hitList = new List<int>();

    /// <summary>
    /// Point the tornado shots are placed from, also handed to each shot as parentObject2.
    /// </summary>
    public GameObject shotPos;

    protected override void Start()
    {
        this.speed = 6;
        base.Start();

        // Stats come from the enemy master row with seq 7; SingleOrDefault throws if several rows
        // match.
        this.chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 7).SingleOrDefault());
        this.atkKbn = 0;

        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        // Scaling runs after SetParam, the cast truncates, and HP is refilled so the enemy starts
        // at the scaled maximum.
        this.chrParam.maxHp = (int)(this.chrParam.maxHp * this.hpRate);
        this.chrParam.hp = this.chrParam.maxHp;

    }

    public GameObject getTarget()
    {
        return target;
    }


    protected override void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        base.Update();
        // Steering and the target choice pause while the Attack1 animator state plays on layer 0,
        // and once HP is gone.
        if (!this.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && this.chrParam.hp > 0)
        {
            // Straying more than 40 units from the spawn point outside a boss fight refills HP and
            // starts the walk home, which ends within 2 units of the spawn point or by teleport
            // after 15 seconds.
            if ((this.initPos - this.transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg)
            {
                this.chrParam.backFlg = true;
                this.chrParam.hp = this.chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }





            if (this.chrParam.backFlg || !this.modelObject.activeSelf)
            {
                if (Time.timeSinceLevelLoad - startTime > 15)
                {
                    this.transform.position = this.initPos;
                }

                var aimBack = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(this.transform.position.x, this.transform.position.z));

                xAngle = xAngle - (Mathf.Sin(aimBack * Mathf.Deg2Rad) * 0.1f);
                zAngle = zAngle + (Mathf.Cos(aimBack * Mathf.Deg2Rad) * 0.1f);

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
        }

        // A stopped Animator clears all steering.
        if (this.anim.speed == 0)
        {
            xAngle = 0;
            yAngle = 0;
            zAngle = 0;
        }

        // Turning goes on during attacks too; the yaw is atan2(-zAngle, xAngle) in degrees.
        if (-zAngle != 0.0f || xAngle != 0.0f)
        {
            float yawCurrent1 = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            this.transform.eulerAngles = new Vector3(0, yawCurrent1, 0);

        }


        Rigidbody rigidbody = GetComponent<Rigidbody>();

        //座標の移動
        moveDirection = new Vector3(0, 0, ((Mathf.Abs(xAngle) + Mathf.Abs(zAngle)) / 2) * 0.5f);
        moveDirection = transform.TransformDirection(moveDirection);
        moveDirection *= speed;
        if (zAngle != 0.0f || xAngle != 0.0f)
        {
            if (this.atkKbn == 0 && this.moveFlg)
            {
                anim.SetBool("Run", true);
                // Speed follows the steering length: a steady pull settles the components at 1.5
                // times the sine and cosine of the direction, so the velocity runs from 3 along an
                // axis to about 4.24 on a diagonal. It is only written while atkKbn is 0, so the
                // leap below is not overwritten.
                rigidbody.velocity = this.transform.TransformDirection(Vector3.forward) * (Mathf.Abs(xAngle) + Mathf.Abs(zAngle)) * 2f;
            }
            else
            {
                anim.SetBool("Run", false);
            }
        }
        else
        {
            anim.SetBool("Run", false);
        }

        // State 1 starts the attack with a leap 14 backward and 14 up, and _Attack1 stops it after
        // 0.75 seconds; the waits add up to 3 seconds before atkKbn returns to 0.
        if (this.atkKbn == 1)
        {
            this.searchObj.SetActive(false);
            rigidbody.velocity = -this.transform.forward * 14f + new Vector3(0, 14f, 0);
            this.atkKbn = 2;

            StartCoroutine(this._Attack1(0.75f));
        }

        if (this.atkKbn == 3)
        {
            // Plays the Slash2 trigger; the shots follow 0.25 seconds later.
            this.anim.SetTrigger("Slash2");
            this.atkKbn = 4;

            StartCoroutine(this._Attack2(0.25f));
        }

        // Fires three tornado shots at PlayerParent with dir values -10, 0 and 10. Each starts at
        // shotPos raised by 2.5 and then moved by the shot's x, y and z offsets; y is -2.5, so the
        // height equals that of shotPos. Each shot takes the enemy's current rotation and is
        // removed after 3 seconds.
        if (this.atkKbn == 5)
        {
            // 召喚エフェクトを作る
            GameObject gameObj = Instantiate(Resources.Load("Prefabs/Effect/tornado") as GameObject);

            gameObj.GetComponent<ShotScript>().targetTag = "PlayerParent";
            gameObj.GetComponent<ShotScript>().parentObject = this.gameObject;
            gameObj.GetComponent<ShotScript>().parentObject2 = shotPos;
            gameObj.GetComponent<ShotScript>().y = -2.5f;
            gameObj.GetComponent<ShotScript>().dir = -10;
            gameObj.GetComponent<ShotScript>().fireTime = 0.25f;
            gameObj.GetComponent<ShotScript>().knockbackValue = 20f;

            gameObj.transform.position = new Vector3(shotPos.transform.position.x + gameObj.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + gameObj.GetComponent<ShotScript>().y, shotPos.transform.position.z + gameObj.GetComponent<ShotScript>().z);

            gameObj.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);

            //3秒経ったら勝手に削除
            Destroy(gameObj, 3);

            // 召喚エフェクトを作る
            GameObject gameObj2 = Instantiate(Resources.Load("Prefabs/Effect/tornado") as GameObject);

            gameObj2.GetComponent<ShotScript>().targetTag = "PlayerParent";
            gameObj2.GetComponent<ShotScript>().parentObject = this.gameObject;
            gameObj2.GetComponent<ShotScript>().parentObject2 = shotPos;
            gameObj2.GetComponent<ShotScript>().y = -2.5f;
            gameObj2.GetComponent<ShotScript>().dir = 0;
            gameObj2.GetComponent<ShotScript>().fireTime = 0.25f;
            gameObj2.GetComponent<ShotScript>().knockbackValue = 20f;

            gameObj2.transform.position = new Vector3(shotPos.transform.position.x + gameObj.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + gameObj.GetComponent<ShotScript>().y, shotPos.transform.position.z + gameObj.GetComponent<ShotScript>().z);

            gameObj2.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);

            //3秒経ったら勝手に削除
            Destroy(gameObj2, 3);

            // 召喚エフェクトを作る
            GameObject gameObj3 = Instantiate(Resources.Load("Prefabs/Effect/tornado") as GameObject);

            gameObj3.GetComponent<ShotScript>().targetTag = "PlayerParent";
            gameObj3.GetComponent<ShotScript>().parentObject = this.gameObject;
            gameObj3.GetComponent<ShotScript>().parentObject2 = shotPos;
            gameObj3.GetComponent<ShotScript>().y = -2.5f;
            gameObj3.GetComponent<ShotScript>().dir = 10;
            gameObj3.GetComponent<ShotScript>().fireTime = 0.25f;
            gameObj3.GetComponent<ShotScript>().knockbackValue = 20f;

            gameObj3.transform.position = new Vector3(shotPos.transform.position.x + gameObj.GetComponent<ShotScript>().x, shotPos.transform.position.y + 2.5f + gameObj.GetComponent<ShotScript>().y, shotPos.transform.position.z + gameObj.GetComponent<ShotScript>().z);

            gameObj3.transform.rotation = Quaternion.Euler(this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);

            //3秒経ったら勝手に削除
            Destroy(gameObj3, 3);


            // State 6 holds for 2 seconds before _Attack3 returns the enemy to idle.
            this.atkKbn = 6;

            StartCoroutine(this._Attack3(2f));
        }







        // Damping by 1/16 per frame, with values under 0.05 snapped to zero, lets the enemy coast
        // to a stop once the pull ends.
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



    }
    /// <summary>
    /// Angle in degrees of the vector from p1 to p2, atan2(p2.y - p1.y, p2.x - p1.x), in -180 to
    /// 180.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dy = p2.x - p1.x;
        float dx = p2.y - p1.y;
        float rad = Mathf.Atan2(dx, dy);

        return rad * Mathf.Rad2Deg;
    }


    public IEnumerator _Attack1(float time)
    {

        yield return new WaitForSeconds(time);

        this.atkKbn = 3;
        // Ends the leap by zeroing the velocity, since Update does not write velocity while atkKbn
        // is nonzero.
        GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);

    }

    public IEnumerator _Attack2(float time)
    {

        yield return new WaitForSeconds(time);

        this.atkKbn = 5;


    }

    public IEnumerator _Attack3(float time)
    {

        yield return new WaitForSeconds(time);

        this.atkKbn = 0;
        // Back to idle: atkKbn 0 allows movement again and the search object is switched back on.
        this.searchObj.SetActive(true);


    }




}
