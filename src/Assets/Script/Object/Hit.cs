/*
 * Handles an attack hitbox owned by a character. On contact it opens chests and breaks barrels for
 * the player, and damages characters matching targetTag during the owner's active animation
 * window. A hit list, cleared whenever the owner's animator state changes, lets each target be hit
 * once per swing. Each hit applies knockback, then delayed skill and elemental effects through
 * DeleyDmg, HP and SP drain, a brief hit stop on the attacker via attackHitStop, and an SP gain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hit : MonoBehaviour {

	public Character parentObject;
	/// <summary>
	/// Tag of valid victims. "PlayerParent" also matches companions.
	/// </summary>
	public string targetTag = "EnemyParent";
    /// <summary>
    /// Active window on the owner's normalized animation time. Hits count only strictly between
    /// startTime and endTime, so defaults of 0 and 1 cover the clip's first pass.
    /// </summary>
    public float startTime;
    public float endTime = 1.0f;
    private AnimatorStateInfo stateInfo;
    /// <summary>
    /// Instance IDs already hit during the owner's current animator state.
    /// </summary>
    private List<int> hitList = new List<int>();
    private GameObject cameraObject;

    /// <summary>
    /// Count of hit stops running at once. The owner's animator speed is restored only when it
    /// drops back to 0.
    /// </summary>
    public int hitStopStack;
    public bool knockbackFlg = true;
    /// <summary>
    /// Length of the knockback vector handed to Damage.
    /// </summary>
    public float knockbackValue = 10;
    /// <summary>
    /// Base multiplier passed to SetDamage.
    /// </summary>
    public float dmgRate = 1;

    // Use this for initialization
    protected void Start () {
        cameraObject = GameObject.Find("ParentCameraObject");
    }
	// Update is called once per frame
	void Update () {
        if (Time.timeScale == 0) return;

        // isChange is true when the owner's state hash differs from the stored one, so a new swing
        // can hit the same targets again. With no owner or animator it is true every frame, so the
        // list empties every frame.
        if (isChange()) hitList.Clear();
	}

	protected virtual void OnTriggerStay (Collider c) {

        //被ダメージ側の処理
        if (parentObject != null && parentObject.tag == "PlayerParent")
        {
            // A chest opens only once. The Open bool both plays its animation and blocks repeat
            // rewards while it stays in contact during the 2 s before destruction.
            if (c.gameObject.tag == "treasureBox")
            {
                Animator anim = c.gameObject.GetComponent<Animator>();
                if (!anim.GetBool("Open"))
                {
                    anim.SetBool("Open", true);
                    CommonManagerScript.Instance.GetTreasure(c.gameObject);
                    Destroy(c.gameObject.transform.FindChild("RegenerateYellow(Clone)").gameObject);
                    Destroy(c.gameObject, 2.0f);
                }
            }
            if (c.gameObject.name == "barrelD(Clone)" || c.gameObject.name == "kinohakoD(Clone)")
            {
                // The hit list keeps a barrel from paying out twice. Destroy only takes effect at
                // the end of the frame, so the position read for the effect below is still valid.
                if (isAlreadyHit(c.gameObject.GetInstanceID()) == false)
                {
                    hitList.Add(c.gameObject.GetInstanceID());
                    CommonManagerScript.Instance.GetRecover(c.gameObject);
                    c.gameObject.SetActive(false);
                    Destroy(c.gameObject);

                    GameObject eff = Instantiate(Resources.Load("Prefabs/Effect/DestroyEffect") as GameObject);
                    eff.transform.position = new Vector3(c.gameObject.transform.position.x, c.gameObject.transform.position.y + 0.5f, c.gameObject.transform.position.z);
                    Destroy(eff, 2.0f);
                }
            }
        }
        //与ダメージ側の処理
        if (
            (targetTag == "PlayerParent" && (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")) ||
            (targetTag != "PlayerParent" && c.gameObject.tag == targetTag))
        {
            // Skipped when the owner is outside its active window, when the victim is a player or
            // companion already in KnockBack, or when this victim was already hit in this state.
            if (isAttacking() && !isKnockBacking(c.gameObject) && isAlreadyHit(c.gameObject.GetInstanceID()) == false)
            {
                // Both attacker and victim must still be alive.
                if (c.gameObject.GetComponent<Character>().chrParam.hp > 0 && parentObject.gameObject.GetComponent<Character>().chrParam.hp>0)
                {
                    Vector3 closestPos = c.ClosestPointOnBounds(this.transform.position);
                    float x = c.gameObject.transform.position.x - parentObject.gameObject.transform.position.x;
                    float z = c.gameObject.transform.position.z - parentObject.gameObject.transform.position.z;
                    // Knockback yaw: atan2 gives the owner-to-victim angle counterclockwise from
                    // +x, and 90 minus it in degrees is Unity's clockwise yaw from +z. A victim
                    // due +x gives angle 0 and yaw 90, pushing along +x.
                    float angle = Mathf.Atan2(z, x);
                    Quaternion old = new Quaternion();
                    old.eulerAngles = new Vector3(0, -angle * 57.29578f + 90, 0);

                    GameObject model = null;
                    foreach (Transform child in c.gameObject.transform)
                    {
                        if (child.tag == "Model") model = child.gameObject;
                    }
                    // Recorded before damage so later contacts in this state are ignored.
                    hitList.Add(c.gameObject.GetInstanceID());

                    float rate = dmgRate;
                    // Soul 9 scales the rate by jaFlg: dmgRate 1 becomes 1.25 when it is set and
                    // 0.75 when it is not.
                    if (parentObject.GetComponent<Character>().chrParam.soulSeq == 9)
                    {
                        if (parentObject.GetComponent<Character>().chrParam.jaFlg)
                        {
                            rate *= 1.25f;
                        }
                        else {
                            rate *= 0.75f;
                        }
                    }

                    int dmg = c.GetComponent<Character>().chrParam.SetDamage(parentObject.chrParam, rate);
                    if (knockbackFlg)
                    {
                        c.GetComponent<Character>().Damage(dmg, old * Vector3.forward * knockbackValue, closestPos, 0, parentObject.gameObject);
                    }
                    else {
                        c.GetComponent<Character>().Damage(dmg, Vector3.zero, closestPos, 0, parentObject.gameObject);
                    }

                    // アタッカーがスキル適用者で確率にあたったらダメージを１回追加する
                    if (parentObject.chrParam.soulSeq == 4 && Random.Range(0, 100) < 20)
                    {
                        // The extra hit is DeleyDmg type 5, a half-rate physical hit without
                        // knockback.
                        StartCoroutine(DeleyDmg(c, closestPos, 5, 0));
                    }

                    // アタッカーに付加効果があればダメージを追加する処理を入れる
                    if (parentObject.chrParam.fireRate > 0)
                    {
                        // Each element with a positive rate queues its own delayed effect, so
                        // fire, ice, poison and thunder can all follow one hit.
                        StartCoroutine(DeleyDmg(c, closestPos, 1, 0));
                    }
                    if (parentObject.chrParam.iceRate > 0)
                    {
                        StartCoroutine(DeleyDmg(c, closestPos, 2, 0));
                    }
                    if (parentObject.chrParam.poisonRate > 0)
                    {
                        StartCoroutine(DeleyDmg(c, closestPos, 3, 0));
                    }
                    if (parentObject.chrParam.hpRate > 0)
                    {
                        int drain = dmg;
                        // SetDamage results of -1 and -2 give no drain. Otherwise drain is an
                        // integer percentage with a floor of 1: dmg 37 at hpRate 10 gives 3, and
                        // dmg 5 gives 0, raised to 1.
                        if (drain != -1 && drain != -2)
                        {
                            drain = dmg * parentObject.chrParam.hpRate / 100;
                            if (drain < 1) drain = 1;
                            // The drained amount goes to the attacker's own Damage with type 5,
                            // with the victim as source.
                            parentObject.GetComponent<Character>().Damage(drain, Vector3.zero, closestPos, 5, c.gameObject);
                        }
                    }

                    if (parentObject.chrParam.spRate > 0)
                    {
                        int drain = dmg;
                        if (drain != -1 && drain != -2)
                        {
                            drain = dmg * parentObject.chrParam.spRate / 100;
                            if (drain < 1) drain = 1;
                            // Same as the HP drain, but using spRate and Damage type 6.
                            parentObject.GetComponent<Character>().Damage(drain, Vector3.zero, closestPos, 6, c.gameObject);
                        }
                    }
                    if (parentObject.chrParam.thunderRate > 0)
                    {
                        StartCoroutine(DeleyDmg(c, closestPos, 4, 0));
                    }

                    //アタッカー側を止める処理
                    StartCoroutine("attackHitStop", 0.15f);

                    //spを増やす処理
                    parentObject.chrParam.AddSp(parentObject.chrParam.maxSp / 20);
                }
            }
        }

	}

    /// <summary>
    /// Idle and Run never count as attacking; with no animator, every contact counts.
    /// </summary>
    private bool isAttacking()
    {
        if (parentObject.GetAnim() != null)
        {
            AnimatorStateInfo info = parentObject.GetAnim().GetCurrentAnimatorStateInfo(0);
            return info.fullPathHash != Animator.StringToHash("Base Layer.Idle") &&
                info.fullPathHash != Animator.StringToHash("Base Layer.Run") &&
                info.normalizedTime > startTime && info.normalizedTime < endTime;
        } else {

            return true;
        }
    }
    /// <summary>
    /// Only players and companions can be protected by KnockBack; enemies are never treated as
    /// knocked back.
    /// </summary>
    private bool isKnockBacking(GameObject g)
    {
        if (g.GetComponent<Character>().GetAnim() != null)
        {
            AnimatorStateInfo info = g.GetComponent<Character>().GetAnim().GetCurrentAnimatorStateInfo(0);

            if (g.tag == "PlayerParent" || g.tag == "CompanionParent")
            {
                return info.fullPathHash == Animator.StringToHash("Base Layer.KnockBack");
            } else {
                return false;
            }

        } else {
            return false;
        }
    }
    private bool isChange(){
        if (parentObject != null && parentObject.GetAnim() != null)
        {

            // The new state is stored when it differs, so the next frame compares against it.
            if (stateInfo.fullPathHash != parentObject.GetAnim().GetCurrentAnimatorStateInfo(0).fullPathHash)
            {
                stateInfo = parentObject.GetAnim().GetCurrentAnimatorStateInfo(0);
                return true;
            }
            else
            {
                return false;
            }
        } else {

            return true;
        }
    }
    private bool isAlreadyHit(int id){
        return hitList.Contains(id);
    }
    /// <summary>
    /// Slows the owner's animator to 0.01 for the given time unless a freeze is active. Overlapping
    /// stops share hitStopStack, and the last one to end restores animSpeed only if there is no
    /// freeze.
    /// </summary>
    public IEnumerator attackHitStop(float time)
    {
        if (parentObject.GetAnim() != null)
        {
            if (parentObject.GetComponent<Character>().freezeStack == 0)
            {
                parentObject.GetAnim().speed = 0.01f;
            }
            hitStopStack++;
            yield return new WaitForSeconds(time);
            hitStopStack--;
            if (hitStopStack == 0 && parentObject.GetComponent<Character>().freezeStack == 0)
            {
                parentObject.GetAnim().speed = parentObject.GetComponent<Character>().animSpeed;
            }
        }
    }

	/// <summary>
	/// Resets the renderer's colour to opaque white after 0.1 s.
	/// </summary>
	public IEnumerator _ColorEnd(Renderer r){
		yield return new WaitForSeconds (.1f);
		r.material.color = new UnityEngine.Color (1, 1, 1, 1);
	}

    /// <summary>
    /// Applies follow-up effects 0.2 s after a hit, by type: 1 fire, 2 ice, 3 poison, 4 thunder, 5
    /// an extra physical hit.
    /// </summary>
    public IEnumerator DeleyDmg(Collider c, Vector3 hitPos,int type,int dmg=0)
    {
        yield return new WaitForSeconds(0.2f);

        //ファイヤ
        if (type == 1)
        {
            // In Unity, a destroyed collider compares equal to null, so a victim removed during
            // the wait is skipped.
            if (c != null)
            {
                GameObject elementObj = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_fire") as GameObject);
                elementObj.transform.position = c.gameObject.transform.position;
                Destroy(elementObj, 2.0f);
                // Fire damage equals fireRate itself, set through SetForceDamage before Damage
                // with type 4.
                c.GetComponent<Character>().chrParam.SetForceDamage(parentObject.chrParam.fireRate);
                c.GetComponent<Character>().Damage(parentObject.chrParam.fireRate, Vector3.zero,
                                                   hitPos , 4, parentObject.gameObject);
            }
        }
        //アイス
        else if (type == 2)
        {
            if (c != null)
            {
                GameObject elementObj = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_ice") as GameObject);
                elementObj.transform.position = c.gameObject.transform.position;
                Destroy(elementObj, 2.0f);

                // Random.Range(0, 100) returns 0 to 99, so an iceRate of 30 passes on 31 of 100
                // values. Bosses are never frozen, and the freeze lasts 2.5 s, matching the trap
                // object's lifetime.
                if (Random.Range(0, 100) <= parentObject.chrParam.iceRate && c.gameObject.GetComponent<Character>().bossFlg == false)
                {
                    GameObject freezeObj = Instantiate(Resources.Load("Prefabs/Trap/freezeTrap") as GameObject);
                    freezeObj.transform.position = new Vector3(c.gameObject.transform.position.x, c.gameObject.transform.position.y + 5.0f,
                                                               c.gameObject.transform.position.z);
                    freezeObj.transform.SetParent(c.gameObject.transform);
                    Destroy(freezeObj, 2.5f);
                    c.gameObject.GetComponent<Character>().SetStatusAilment(Character.StatusAilment.Freeze, 2.5f);
                }
            }
        }
        //ポイズン
        else if (type == 3)
        {
            if (c != null)
            {
                GameObject elementObj = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_poison") as GameObject);
                elementObj.transform.position = c.gameObject.transform.position;
                Destroy(elementObj, 2.0f);

                // Same inclusive roll using poisonRate; success sets poisonCount to 5.
                if (Random.Range(0, 100) <= parentObject.chrParam.poisonRate)
                {
                    c.gameObject.GetComponent<Character>().poisonCount = 5;
                }
            }
        }

        //サンダー
        else if (type == 4)
        {
            if (c != null)
            {
                float dis = 0.0f;
                // Every living EnemyParent within 15 units of the victim takes thunderRate / 3,
                // with arcs drawn toward the victim, and the victim then takes thunderRate / 2. A
                // victim tagged EnemyParent is in range of itself and takes both.
                foreach (GameObject obs in GameObject.FindGameObjectsWithTag("EnemyParent"))
                {
                    if (obs.GetComponent<Character>().chrParam.hp > 0)
                    {
                        dis = Vector3.Distance(obs.transform.position, c.transform.position);
                        if (dis < 15.0f)
                        {
                            // Arcs start from the child named ModelObject.
                            Vector3 targetPos = obs.transform.Find("ModelObject").transform.position;
                            
                            GameObject elementObj = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_thunder5") as GameObject);
                            elementObj.transform.position = targetPos;
                            elementObj.transform.LookAt(c.gameObject.transform);
                            Destroy(elementObj, 0.25f);

                            GameObject elementObj2 = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_thunder6") as GameObject);
                            elementObj2.transform.position = targetPos;
                            elementObj2.GetComponent<LightningScript>().endPos = hitPos;
                            Destroy(elementObj2, 0.25f);

                            obs.GetComponent<Character>().chrParam.SetForceDamage(parentObject.chrParam.thunderRate / 3);
                            obs.GetComponent<Character>().Damage(parentObject.chrParam.thunderRate / 3, Vector3.zero,
                                                                 hitPos, 4, parentObject.gameObject);
                        }
                    }
                }

                GameObject elementObj3 = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_thunder4") as GameObject);
                elementObj3.transform.position = hitPos;
                Destroy(elementObj3, 0.25f);

                c.GetComponent<Character>().chrParam.SetForceDamage(parentObject.chrParam.thunderRate / 2);
                c.GetComponent<Character>().Damage(parentObject.chrParam.thunderRate / 2, Vector3.zero,
                                                    hitPos, 4, parentObject.gameObject);
            }
        }

        // スキルの物理攻撃
        else if (type == 5)
        {
            if (c != null)
            {
                // A half-rate SetDamage hit with no knockback.
                int scdDmg = c.GetComponent<Character>().chrParam.SetDamage(parentObject.chrParam, 0.5f);
                c.GetComponent<Character>().Damage(scdDmg, Vector3.zero, hitPos, 0, parentObject.gameObject);
            }
        }
    }

}
