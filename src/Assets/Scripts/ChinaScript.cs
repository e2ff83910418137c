/*
 * Drives a boss-stat enemy that keeps a middle distance from its target. It approaches beyond 12
 * units, backs off inside 10 and stands still in between. Start loads stats from enemy master row
 * 7 and attaches a sword hit collider as a child, aimed at the player side. Update enables that
 * collider only while the Attack1 animation state plays. Target choice, leash, return home and the
 * decaying xAngle/zAngle steering vector work as in ArachneScript. atkKbn starts at 1, so the
 * first Update starts a 2-second wait that returns it to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ChinaScript : Human {
	public GameObject target;
	float xAngle = 0;
	float yAngle = 0;
	float zAngle = 0;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
    public float hpRate = 1.0f;
    Vector3 moveDirection = Vector3.zero;

	int colorCount = 0;
    float timeleft = 1.0f;
    float startTime;
    GameObject playerObj = null;
    GameObject cmpObj = null;
	int targetKbn = 0;
    /// <summary>
    /// Owned as a child of this enemy and disabled until Attack1 plays.
    /// </summary>
    Collider atkCollider1 = null;

    // Use this for initialization
    protected override void Start ()
    {
        speed = 6.0f;
		base.Start ();
        // Boss-level stats come from the master row with seq 7. SingleOrDefault gives null when no
        // row matches.
        chrParam.SetBossParam(
            DataManagerScript.Instance.masterData.enemyMaster
            .Where(m => m.seq == 7)
            .SingleOrDefault()
        );
        atkKbn = 1;
        playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
        cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
        // The collider is placed and rotated to match this enemy before parenting, so its local
        // offset is zero. Hit receives this enemy as the damage source.
        GameObject obj1 = Instantiate(Resources.Load("Prefabs/Collider/SwdAtkCollider1") as GameObject) as GameObject;
        obj1.transform.position = transform.position;
        obj1.transform.rotation = transform.rotation;
        obj1.transform.SetParent(transform);
        obj1.GetComponent<Hit>().parentObject = this;
        obj1.GetComponent<Hit>().targetTag = "PlayerParent";
        atkCollider1 = obj1.GetComponent<Collider>();
        atkCollider1.enabled = false;
    }
		
	public GameObject getTarget() {
		return target;
	}

	// Update is called once per frame
	protected override void Update ()
	{
        if (Time.timeScale == 0)
        {
            return;
        }
        base.Update ();

	// Steering only runs while alive and outside Attack1. Collider toggling and movement below run
	// regardless.
	if (!anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1") && chrParam.hp > 0)
	{
			// Leaving a 40-unit radius outside a global boss fight starts a return with full hp.
			// startTime refreshes every frame while the enemy is still outside.
			if ((initPos - transform.position).magnitude > 40 && !CommonManagerScript.Instance.bossFlg)
            {
                chrParam.backFlg = true;
                chrParam.hp = chrParam.maxHp;
                startTime = Time.timeSinceLevelLoad;
            }
            if (chrParam.backFlg || !modelObject.activeSelf)
            {
                // 15 seconds after startTime, the enemy snaps home.
                if (Time.timeSinceLevelLoad - startTime > 15)
                {
                    transform.position = initPos;
                }
                float angle = GetAim(new Vector2(initPos.x, initPos.z), new Vector2(transform.position.x, transform.position.z));
                xAngle -= Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
                zAngle += Mathf.Cos(angle * Mathf.Deg2Rad) * 0.1f;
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

                timeleft -= Time.deltaTime;
                if (timeleft <= 0.0)
                {
                    timeleft = 1.0f;
                    if (Random.Range(0, 100) < 100)
                    {
                        // Re-picked once a second. The companion is chosen only when present,
                        // alive and no farther than the player.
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
        }
        AnimatorStateInfo animeInfo = anim.GetCurrentAnimatorStateInfo(0);
        // Comparing the full-path hash ties hit detection to the animation: the sword collider is
        // live exactly while Base Layer.Attack1 plays.
        if (animeInfo.fullPathHash == Animator.StringToHash("Base Layer.Attack1"))
        {
            atkCollider1.enabled = true;
        }
        else
        {
            atkCollider1.enabled = false;
        }

        if (anim.speed == 0)
        {
            xAngle = 0;
            yAngle = 0;
            zAngle = 0;
        }
        if (-zAngle != 0 || xAngle != 0)
        {
            float angle = GetAim(new Vector2(0, 0), new Vector2(xAngle, -zAngle));
            transform.eulerAngles = new Vector3(0, angle, 0);
        }
        Rigidbody rb = GetComponent<Rigidbody>();
		
		// Distance band. A target 9 away makes it back up at 3; 11 away makes it stop; 13 away
		// makes it advance at 4. While returning home it always advances. Since the facing points
		// at the target, −3 along forward is a retreat.
		if (zAngle != 0 || xAngle != 0)
		{
            if (moveFlg)
            {
                bool backing = chrParam.backFlg || !modelObject.activeSelf;
                // cmpObj is only read when targetKbn is 1, and the re-pick sets 1 only while the
                // companion exists.
                Vector3 targetPos = backing ? initPos : (targetKbn == 0 ? playerObj.transform.position : cmpObj.transform.position);
                float targetDist = (targetPos - transform.position).magnitude;
                if (!backing && targetDist < 10)
                {
                    anim.SetBool("Run", true);
                    rb.velocity = transform.forward * -3;
                }
                else if (backing || targetDist > 12)
                {
                    anim.SetBool("Run", true);
                    rb.velocity = transform.forward * (4);
                }
                else
                {
                    rb.velocity = Vector3.zero;
                    anim.SetBool("Run", false);
                }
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
		// Moving to 2 keeps the wait from restarting; after 2 seconds _Attack1 sets 0. Movement
		// here does not depend on atkKbn.
		if (atkKbn == 1)
		{
			StartCoroutine (_Attack1(2));
			atkKbn = 2;
		}
        // The 15/16 decay makes the steering vector settle near length 1.5 under a steady pull and
        // fade to 0 about 53 frames after the pull stops.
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
    /// Returns the angle of p2 − p1 in degrees from +x, from −180 to 180. Update passes world (x,
    /// z) as (x, y).
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;
        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

    public IEnumerator _Attack1(float time) {
		yield return new WaitForSeconds (time);
		atkKbn = 0;
	}
}
