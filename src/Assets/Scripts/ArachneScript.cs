/*
 * Drives an enemy through a frame loop. It picks the player or the companion as its target and
 * steers by building up a smoothed direction in xAngle and zAngle. When pulled more than 40 units
 * from its start it runs back home at full health. Start loads its stats from enemy master row 15
 * and scales hit points by hpRate. Update turns the steering values into a facing and a velocity,
 * and steps an attack chain held in atkKbn through a backward leap, a Slash2 trigger and a
 * five-shot fan. When bossFlg is set it can also summon three more Arachne prefabs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ArachneScript : Human {

	public GameObject target;
	/// <summary>
	/// xAngle and zAngle are the x and z parts of a steering vector, not angles. Each frame adds
	/// about 0.1 toward the target and then shrinks the sum by 15/16. Under a steady pull the
	/// length settles near 1.5, because v = (v + 0.1) × 0.9375 gives v = 1.5. yAngle is only
	/// cleared and decayed.
	/// </summary>
	float xAngle = 0;
	float yAngle = 0;
	float zAngle = 0;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
    public float hpRate = 1.0f;
    Vector3 moveDirection = Vector3.zero;

	int colorCount = 0;
    /// <summary>
    /// Counts down one second between target re-picks.
    /// </summary>
    float timeleft = 1.0f;
    /// <summary>
    /// Set when the leash trips and used for the 15-second snap home. It stays 0 until the leash
    /// first trips.
    /// </summary>
    float startTime;
	/// <summary>
	/// 0 steers at playerObj and 1 at cmpObj. It only changes during the once-a-second re-pick.
	/// </summary>
	int targetKbn = 0;
    List<int> hitList = new List<int>();
    /// <summary>
    /// playerObj and cmpObj are looked up once by tag in Start. A null cmpObj is never chosen as
    /// target.
    /// </summary>
    GameObject playerObj = null;
    GameObject cmpObj = null;

    /// <summary>
    /// searchObj is hidden for the whole attack chain and shown again when _Attack3 ends. shotPos
    /// is the origin of the projectile fan.
    /// </summary>
    public GameObject searchObj;
    public GameObject shotPos;

    // Use this for initialization
    protected override void Start ()
    {
        speed = 6.0f;
		base.Start ();
        // SingleOrDefault yields null when no master row has seq 15 and throws when more than one
        // does.
        chrParam.SetParam(
            DataManagerScript.Instance.masterData.enemyMaster
            .Where(m => m.seq == 15)
            .SingleOrDefault()
        );
        atkKbn = 0;
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        // Scaling runs after SetParam, so it applies to the master value. The int cast truncates:
        // maxHp 205 with hpRate 1.5 gives 307, and hp is then filled to that maximum.
        chrParam.maxHp = (int)(chrParam.maxHp * hpRate);
        chrParam.hp = chrParam.maxHp;
    }
		
	public GameObject getTarget() {
		return target;
	}

	// Update is called once per frame
	protected override void Update ()
	{
        // A time scale of zero skips everything, including base.Update, so nothing steers, spawns
        // or attacks while paused.
        if (Time.timeScale == 0)
        {
            return;
        }
        base.Update ();

        // Steering and summoning only happen while alive and not playing Attack1. The facing,
        // velocity and atkKbn steps below run either way.
        if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0)
		{
			// The leash: beyond 40 units from initPos, and outside a global boss fight, the enemy
			// heads home with full hp. This check repeats every frame while it is still outside,
			// so startTime keeps moving until it is back within 40.
			if ((initPos - transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
            
            // A hidden model is treated the same as returning home.
            if (chrParam.backFlg || !modelObject.activeSelf)
            {
                // If more than 15 seconds have passed since startTime, it snaps to initPos.
                // Because startTime starts at 0, a hidden model is snapped home at once after the
                // first 15 seconds of the level.
                if (Time.timeSinceLevelLoad - startTime > 15)
                {
                    transform.position = initPos;
                }
                // GetAim(home, self) gives the angle of self − home. Subtracting its sine from
                // xAngle and adding its cosine to zAngle pushes the vector toward home. Example:
                // self 5 units along +x from home gives angle 0, so zAngle grows by 0.1 and the
                // later yaw is atan2(-0.1, 0) = -90°, facing −x.
                float angle = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(angle * Mathf.Deg2Rad) * 0.1f;
                // Within 2 units the return ends and the steering vector is cleared, so no
                // leftover push carries it past home.
                if ((initPos - transform.position).magnitude < 2)
                {
                    chrParam.backFlg = false;
                    xAngle = 0;
                    yAngle = 0;
                    zAngle = 0;
                }
            }
            else
            {

                // Once a second the target is re-chosen. The companion wins only if it exists, has
                // hp above 0 and is no farther than the player; a tie goes to the companion.
                // Otherwise the player is chosen.
                timeleft -= Time.deltaTime;
                if (timeleft <= 0.0)
                {
                    timeleft = 1.0f;
                    if (Random.Range(0, 100) < 100)
                    {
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
                // Same steering step as the return, aimed at the chosen target.
                if (targetKbn == 0)
                {
                    float angle = GetAim(new Vector2(playerObj.transform.position.x, playerObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
                    zAngle += Mathf.Cos(angle * Mathf.Deg2Rad) * 0.1f;
                }
                else
                {
                    float angle = GetAim(new Vector2(cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2(transform.position.x, transform.position.z));
                    xAngle -= Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
                    zAngle += Mathf.Cos(angle * Mathf.Deg2Rad) * 0.1f;
                }
            }

            // Only on a boss instance, and only while fewer than 3 EnemyParent-tagged objects
            // exist. The roll passes on about 2 frames in 1000, which at 60 fps is about 0.12 per
            // second, or one summon roughly every 8 seconds.
            if (bossFlg && Random.Range(0, 1000) < 2 && GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3)
            {
                // Spawn points are in world space, not relative to this enemy: x in [-30, -10], z
                // in [-10, 10], all at y = 1.
                float X1 = Random.Range(-10f, 10f) - 20f;
                float X2 = Random.Range(-10f, 10f) - 20f;
                float X3 = Random.Range(-10f, 10f) - 20f;
                float Z1 = Random.Range(-10f, 10f);
                float Z2 = Random.Range(-10f, 10f);
                float Z3 = Random.Range(-10f, 10f);

                // Each spawn pairs a blast effect, removed after 2 seconds, with a minion at the
                // same point. Every minion gets recoverDropFlg.
                GameObject effect1 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
                effect1.transform.position = new Vector3(X1, 1, Z1);
                Destroy(effect1, 2);
                GameObject minion1 = Instantiate(Resources.Load("Prefabs/Monster/Arachne") as GameObject) as GameObject;
                minion1.GetComponent<Human>().recoverDropFlg = true;
                minion1.transform.position = new Vector3(X1, 1, Z1);

                GameObject effect2 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
                effect2.transform.position = new Vector3(X2, 1, Z2);
                Destroy(effect2, 2);
                GameObject minion2 = Instantiate(Resources.Load("Prefabs/Monster/Arachne") as GameObject) as GameObject;
                minion2.GetComponent<Human>().recoverDropFlg = true;
                minion2.transform.position = new Vector3(X2, 1, Z2);

                GameObject effect3 = Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast") as GameObject) as GameObject;
                effect3.transform.position = new Vector3(X3, 1, Z3);
                Destroy(effect3, 2);
                GameObject minion3 = Instantiate(Resources.Load("Prefabs/Monster/Arachne") as GameObject) as GameObject;
                minion3.GetComponent<Human>().recoverDropFlg = true;
                minion3.transform.position = new Vector3(X3, 1, Z3);
            }
        }

        // A stopped animator (speed 0) cancels all steering, so the enemy neither turns nor runs
        // this frame.
        if (anim.speed == 0)
        {
            xAngle = 0;
            yAngle = 0;
            zAngle = 0;
        }
        // The yaw is atan2(-zAngle, xAngle) in degrees, which turns the steering vector into a
        // facing. When both parts are 0, the last facing is kept.
        if (-zAngle != 0 || xAngle != 0)
        {
            float angle = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0, angle, 0);
        }
        Rigidbody rb = GetComponent<Rigidbody>();
		moveDirection = new Vector3(0, 0, (Mathf.Abs(xAngle) + Mathf.Abs(zAngle)) / 2f * (0.5f));
		moveDirection = transform.TransformDirection(moveDirection);

		moveDirection *= speed;

		if (zAngle != 0 || xAngle != 0)
		{
            // Running needs atkKbn 0 and moveFlg. Speed is |xAngle| + |zAngle| times 4 times the x
            // scale: a steady pull along z gives zAngle near 1.5, so 1.5 × 4 × 1 = 6 units per
            // second at scale 1. Otherwise velocity is left as it is.
            if (atkKbn == 0 && moveFlg)
            {
                anim.SetBool("Run", true);
                rb.velocity = transform.TransformDirection(Vector3.forward) * (Mathf.Abs(xAngle) + Mathf.Abs(zAngle)) * 4 * transform.localScale.x;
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
		// Attack chain. Each step moves atkKbn to an even waiting value, so the step runs once,
		// and a coroutine later sets the next odd value. Step 1 leaps back by 14 × scale and up by
		// 13 + scale; at scale 1 that is 14 back and 14 up.
		if (atkKbn == 1)
		{
            searchObj.SetActive(false);
            rb.velocity = -transform.forward * 14 * transform.localScale.x + new Vector3(0, 13 + transform.localScale.x, 0);
            atkKbn = 2;
			StartCoroutine(_Attack1(0.75f));
		}
		// Step 3, 0.75 s after the leap: trigger Slash2, then wait 0.25 s before the volley.
		if (atkKbn == 3)
		{
			anim.SetTrigger("Slash2");
            atkKbn = 4;
            StartCoroutine(_Attack2(0.25f));
        }
		// Step 5 fires five shots at the player side with dir -10, -5, 0, 5 and 10, forming a
		// spread. A boss uses the Mega prefab. Each shot copies this enemy's rotation and is
		// destroyed after 3 seconds.
		if (atkKbn == 5)
		{
            string path = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileNormal";
            if (bossFlg)
            {
                path = "Prefabs/SPMV/Projectiles/Arcane/ArcaneProjectileMega";
            }

            GameObject shotObj1 = 
                Instantiate(Resources.Load(path) as GameObject) as GameObject;
            shotObj1.GetComponent<ShotScript>().targetTag = "PlayerParent";
            shotObj1.GetComponent<ShotScript>().parentObject = gameObject;
            shotObj1.GetComponent<ShotScript>().parentObject2 = shotPos;
            // The position adds 2.5 to height and ShotScript.y is -2.5, so the shot starts level
            // with shotPos.
            shotObj1.GetComponent<ShotScript>().y = -2.5f;
            shotObj1.GetComponent<ShotScript>().dir = -5;
            shotObj1.GetComponent<ShotScript>().fireTime = 0.5f;
            shotObj1.transform.position =
                new Vector3(
                    shotPos.transform.position.x + shotObj1.GetComponent<ShotScript>().x
                    , shotPos.transform.position.y + 2.5f + shotObj1.GetComponent<ShotScript>().y
                    , shotPos.transform.position.z + shotObj1.GetComponent<ShotScript>().z
                );
            shotObj1.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            Destroy(shotObj1, 3.0f);

            GameObject shotObj2 =
                Instantiate(Resources.Load(path) as GameObject) as GameObject;
            shotObj2.GetComponent<ShotScript>().targetTag = "PlayerParent";
            shotObj2.GetComponent<ShotScript>().parentObject = gameObject;
            shotObj2.GetComponent<ShotScript>().parentObject2 = shotPos;
            shotObj2.GetComponent<ShotScript>().y = -2.5f;
            shotObj2.GetComponent<ShotScript>().dir = 0;
            shotObj2.GetComponent<ShotScript>().fireTime = 0.5f;
            shotObj2.transform.position =
                new Vector3(
                    shotPos.transform.position.x + shotObj1.GetComponent<ShotScript>().x
                    , shotPos.transform.position.y + 2.5f + shotObj1.GetComponent<ShotScript>().y
                    , shotPos.transform.position.z + shotObj1.GetComponent<ShotScript>().z
                );
            shotObj2.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            Destroy(shotObj2, 3.0f);

            GameObject shotObj3 =
                Instantiate(Resources.Load(path) as GameObject) as GameObject;
            shotObj3.GetComponent<ShotScript>().targetTag = "PlayerParent";
            shotObj3.GetComponent<ShotScript>().parentObject = gameObject;
            shotObj3.GetComponent<ShotScript>().parentObject2 = shotPos;
            shotObj3.GetComponent<ShotScript>().y = -2.5f;
            shotObj3.GetComponent<ShotScript>().dir = 5;
            shotObj3.GetComponent<ShotScript>().fireTime = 0.5f;
            shotObj3.transform.position =
                new Vector3(
                    shotPos.transform.position.x + shotObj1.GetComponent<ShotScript>().x
                    , shotPos.transform.position.y + 2.5f + shotObj1.GetComponent<ShotScript>().y
                    , shotPos.transform.position.z + shotObj1.GetComponent<ShotScript>().z
                );
            shotObj3.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            Destroy(shotObj3, 3.0f);

            GameObject shotObj4 =
                Instantiate(Resources.Load(path) as GameObject) as GameObject;
            shotObj4.GetComponent<ShotScript>().targetTag = "PlayerParent";
            shotObj4.GetComponent<ShotScript>().parentObject = gameObject;
            shotObj4.GetComponent<ShotScript>().parentObject2 = shotPos;
            shotObj4.GetComponent<ShotScript>().y = -2.5f;
            shotObj4.GetComponent<ShotScript>().dir = -10;
            shotObj4.GetComponent<ShotScript>().fireTime = 0.5f;
            shotObj4.transform.position =
                new Vector3(
                    shotPos.transform.position.x + shotObj1.GetComponent<ShotScript>().x
                    , shotPos.transform.position.y + 2.5f + shotObj1.GetComponent<ShotScript>().y
                    , shotPos.transform.position.z + shotObj1.GetComponent<ShotScript>().z
                );
            shotObj4.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            Destroy(shotObj4, 3.0f);

            GameObject shotObj5 =
                Instantiate(Resources.Load(path) as GameObject) as GameObject;
            shotObj5.GetComponent<ShotScript>().targetTag = "PlayerParent";
            shotObj5.GetComponent<ShotScript>().parentObject = gameObject;
            shotObj5.GetComponent<ShotScript>().parentObject2 = shotPos;
            shotObj5.GetComponent<ShotScript>().y = -2.5f;
            shotObj5.GetComponent<ShotScript>().dir = 10;
            shotObj5.GetComponent<ShotScript>().fireTime = 0.5f;
            shotObj5.transform.position =
                new Vector3(
                    shotPos.transform.position.x + shotObj1.GetComponent<ShotScript>().x
                    , shotPos.transform.position.y + 2.5f + shotObj1.GetComponent<ShotScript>().y
                    , shotPos.transform.position.z + shotObj1.GetComponent<ShotScript>().z
                );
            shotObj5.transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
            Destroy(shotObj5, 3.0f);
            // atkKbn 6 holds for 2 seconds. Then _Attack3 returns it to 0, and running is allowed
            // again.
            atkKbn = 6;
			StartCoroutine(_Attack3(2));
		}
        // Decaying by 15/16 each frame makes the steering vector a smoothed direction. A vector of
        // length 1.5 drops below the 0.05 cutoff 53 frames after the pull stops.
        xAngle *= 0.9375f; // 15/16f
        yAngle *= 0.9375f; // 15/16f
        zAngle *= 0.9375f; // 15/16f
        // 微量なら切り捨てる（暫定）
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
    /// Returns the direction of p2 − p1 in degrees, from −180 to 180, measured from +x toward +y.
    /// Callers pass world (x, z) as (x, y). Equal points give 0.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Sets atkKbn to 3 after the leap delay, which starts the Slash2 step.
    /// </summary>
    public IEnumerator _Attack1(float time) {
		yield return new WaitForSeconds (time);
		atkKbn = 3;
	}

    /// <summary>
    /// Sets atkKbn to 5 after the Slash2 delay, which fires the volley.
    /// </summary>
    public IEnumerator _Attack2(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 5;
    }

    /// <summary>
    /// Ends the chain by setting atkKbn back to 0 and showing searchObj again.
    /// </summary>
    public IEnumerator _Attack3(float time)
    {
        yield return new WaitForSeconds(time);
        atkKbn = 0;
        searchObj.SetActive(true);
    }
}
