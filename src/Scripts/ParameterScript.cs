/*
 * Holds the battle stats of one character and resolves attacks against it. A SetParam overload
 * fills the stats from character data plus the hp and sp kept in CommonManagerScript, from an
 * enemy master scaled by depth, or with dummy values when the master is null; SetBossParam copies
 * a master unscaled. SetDamage treats this object as the defender and the argument as the
 * attacker, lowers hp and reports the outcome as a signed code, while AddHp and AddSp keep hp and
 * sp between zero and their maximums.
 */
using UnityEngine;
using System;
using System.Linq;

public class ChrParameter
{
	/// <summary>
	/// Shared weight in both the hit-chance and the damage formula of SetDamage.
	/// </summary>
	public const float RATE = 0.5f;

    public string name;
	public int hp = 100;
	public int maxHp = 100;
	public int sp = 50;
	public int maxSp = 50;
	public int atk = 50;
	public int def = 50;
	public int acc = 50;
	public int eva = 50;
    /// <summary>
    /// Multiplies def inside the damage formula only, not the hit chance.
    /// </summary>
    public float defRate = 1.0f;
    public bool jaFlg = true;

    /// <summary>
    /// Values 5, 6 and 7 enable the death-avoidance, damage-cut and shuriken effects in SetDamage.
    /// </summary>
    public int soulSeq;
	public int spAbility1;
    public int spValue1_1;
    public int spValue1_2;
    public int spValue1_3;
    public int spAbility2;
    public int spValue2_1;
    public int spValue2_2;
    public int spValue2_3;
    public int spAbility3;
    public int spValue3_1;
    public int spValue3_2;
    public int spValue3_3;

    public int gold;
    public int goldProb;
    public int dropType1;
    public int dropSeq1;
    public string dropName1;
    public int dropRate1;
    public int dropType2;
    public int dropSeq2;
    public string dropName2;
    public int dropRate2;
    public int dropType3;
    public int dropSeq3;
    public string dropName3;
    public int dropRate3;

    public int critRate;
    public int guardRate;
    public int silentFootRate;
    public int spCostRate;
    public int recoverRate;
    public int thunderRate;
    public int fireRate;
    public int iceRate;
    public int poisonRate;
    public int hpRate;
    public int spRate;

	/// <summary>
	/// 1 makes SetDamage use the Player object for effects, 2 the Companion(Clone) object.
	/// </summary>
	public int chrType;
	/// <summary>
	/// Each stance counts as active when above zero.
	/// </summary>
	public int guardStance;
	public int berserkStance;
	public int danceStance;
	public int aimStance;
	/// <summary>
	/// While above zero, a landed hit on this character deals 0.
	/// </summary>
	public int parryTime;
	/// <summary>
	/// When true, SetDamage changes nothing and returns 0.
	/// </summary>
	public bool backFlg;

	public ChrParameter()
	{
	}

	public void SetParam(ChrData data)
	{
        this.name = data.name;
        // hp is carried over instead of reset to the maximum; sp is carried over only when
        // positive, so a stored 0 restarts at full sp.
        this.hp = CommonManagerScript.Instance.hp;
		this.maxHp = data.hp;
        if (CommonManagerScript.Instance.sp > 0)
        {
            this.sp = CommonManagerScript.Instance.sp;
        }
        else
        {
            this.sp = data.sp;
        }     
		this.maxSp = data.sp;
		this.atk = data.atk;
		this.def = data.def;
		this.acc = data.acc;
		this.eva = data.eva;
        this.spAbility1 = data.spAbility1;
        this.spValue1_1 = data.spValue1_1;
        this.spValue1_2 = data.spValue1_2;
        this.spValue1_3 = data.spValue1_3;
        this.spAbility2 = data.spAbility2;
        this.spValue2_1 = data.spValue2_1;
        this.spValue2_2 = data.spValue2_2;
        this.spValue2_3 = data.spValue2_3;
        this.spAbility3 = data.spAbility3;
        this.spValue3_1 = data.spValue3_1;
        this.spValue3_2 = data.spValue3_2;
        this.spValue3_3 = data.spValue3_3;
		this.critRate = data.critRate;
		this.guardRate = data.guardRate;
		this.silentFootRate = data.silentFootRate;
		this.spCostRate = data.spCostRate;
		this.recoverRate = data.recoverRate;
		this.thunderRate = data.thunderRate;
		this.fireRate = data.fireRate;
		this.iceRate = data.iceRate;
		this.poisonRate = data.poisonRate;
		this.hpRate = data.hpRate;
		this.spRate = data.spRate;
	}

	public void SetParam(EnemyMaster data)
	{
	    if (data == null) {
	        this.SetParam();
	        return;
	    }

		this.name = data.name;
        
		// Each stat is multiplied by 1 + (escapeLayer - fromFloor) * 0.05 * (1 + floor * 0.01) and
		// truncated by the int cast; a difference of 4 at floor 0 gives about 1.2, so hp 100
		// becomes 120, while a layer below fromFloor gives a factor under 1.
		this.hp = (int)(data.hp * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
		this.maxHp = this.hp;
		this.sp = (int)(data.sp * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
		this.maxSp = this.sp;
		this.atk = (int)(data.atk * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
		this.def = (int)(data.def * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
		this.acc = (int)(data.acc * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
		this.eva = (int)(data.eva * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
        this.gold = (int)(data.gold * (1f + (DataManagerScript.Instance.userData.escapeLayer - data.fromFloor) * 0.05f * (1f + DataManagerScript.Instance.getData.floor * 0.01f)));
        // The gold chance is copied unscaled.
        this.goldProb = data.goldRate;

		this.dropType1 = data.dropType1;
		this.dropSeq1 = data.dropSeq1;
        this.dropName1 = this.SetItemName (data.dropType1, data.dropSeq1);
		this.dropRate1 = data.dropRate1;
		this.dropType2 = data.dropType2;
        this.dropSeq2 = data.dropSeq2;
        this.dropName2 = this.SetItemName (data.dropType2, data.dropSeq2);
		this.dropRate2 = data.dropRate2;
		this.dropType3 = data.dropType3;
        this.dropSeq3 = data.dropSeq3;
        this.dropName3 = this.SetItemName (data.dropType3, data.dropSeq3);
		this.dropRate3 = data.dropRate3;
	}

    /// <summary>
    /// Same as the enemy overload without the depth scaling.
    /// </summary>
    public void SetBossParam(EnemyMaster data)
    {
        if (data == null) {
            this.SetParam ();
            return;
        }

        this.name = data.name;

        this.hp = data.hp;
        this.maxHp = this.hp;
        this.sp = data.sp;
        this.maxSp = this.sp;
        this.atk = data.atk;
        this.def = data.def;
        this.acc = data.acc;
        this.eva = data.eva;
        this.gold = data.gold;
        this.goldProb = data.goldRate;

        this.dropType1 = data.dropType1;
        this.dropSeq1 = data.dropSeq1;
        this.dropName1 = this.SetItemName (data.dropType1, data.dropSeq1);
        this.dropRate1 = data.dropRate1;
        this.dropType2 = data.dropType2;
        this.dropSeq2 = data.dropSeq2;
        this.dropName2 = this.SetItemName (data.dropType2, data.dropSeq2);
        this.dropRate2 = data.dropRate2;
        this.dropType3 = data.dropType3;
        this.dropSeq3 = data.dropSeq3;
        this.dropName3 = this.SetItemName (data.dropType3, data.dropSeq3);
        this.dropRate3 = data.dropRate3;
    }

    /// <summary>
    /// Returns the name of the item master entry matching both type and seq, or null when none
    /// matches; SingleOrDefault throws if several match.
    /// </summary>
    private string SetItemName(int type, int seq)
    {
        return DataManagerScript.Instance.masterData.itemMaster
            .Where(m => m.type == type && m.seq == seq)
            .Select(m => m.name)
                .SingleOrDefault();
    }

    /// <summary>
    /// Resets only the name, hp, sp and the four core stats; drops, gold, rates and stances keep
    /// their previous values.
    /// </summary>
    public void SetParam()
	{
		this.name = "ダミー";
		this.hp = 100;
		this.maxHp = 100;
		this.sp = 100;
		this.maxSp = 100;
		this.atk = 50;
		this.def = 50;
		this.acc = 50;
		this.eva = 50;
	}

	/// <summary>
	/// Returns 0 when backFlg is set or a parry zeroes the hit, -2 for a guard, -1 for a miss, a
	/// positive value for a normal hit and the negated value for a critical one, so callers tell
	/// outcomes apart by sign.
	/// </summary>
	public int SetDamage(ChrParameter chrParam, float dmgRate = 1.0f)
	{
		int dmg = 0;
		float damage = 0.0f, def = 0.0f, acc = 0.0f, eva = 0.0f;
		string target = string.Empty;

		if (this.chrType == 1) {
			target = "Player";
		}else if (this.chrType == 2) {
			target = "Companion(Clone)";
		}

		if (!this.backFlg) {
			// Integer Range(0, 100) yields 0 to 99, so guardRate 30 blocks the whole attack 30% of
			// the time.
			if (this.guardRate > UnityEngine.Random.Range(0, 100)) {
				dmg = -2;
			}else{
				damage = chrParam.atk * dmgRate;
				acc = chrParam.acc;
				def = this.def;
				eva = this.eva;

				// The attacker's dance stance lowers this defender's def and raises its eva; the
				// defender's own guard stance does the reverse.
				if (chrParam.danceStance > 0) {      
					def *= 0.75f;
					eva *= 1.5f;
				}

				if (this.guardStance > 0) {
					def *= 1.5f;
					eva *= 0.75f;
				}

				// A ±10% spread is applied before the attacker's berserk or aim stance trades
				// damage against accuracy.
				damage *= UnityEngine.Random.Range(0.9f, 1.1f);

				if (chrParam.berserkStance > 0) {
					damage *= 1.5f;
					acc *= 0.75f;
				}

				if (chrParam.aimStance > 0) {
					damage *= 0.75f;
					acc *= 1.5f;
				}

				// Hit chance is acc / (acc * 0.5 + eva): with acc and eva both 50 it is 50 / 75,
				// about 67%, and it reaches 1 once acc is twice eva.
				if (acc / (acc * RATE + eva) > UnityEngine.Random.Range(0f, 1f)) {
                    // With atk 50, no spread, def 50 and defRate 1 this is 50 * (50 / 100) * 0.5 =
                    // 12.5, truncated to 12; higher def shrinks the middle ratio instead of being
                    // subtracted.
                    dmg = (int)(damage * (damage / (damage + (def * this.defRate)) * RATE));

                    if (this.soulSeq == 6) {
                        dmg = (int)(dmg * 0.8f);
                    }

                    // critRate is compared with >= against 0 to 99, so critRate 10 is critical on
                    // 11 of 100 rolls; a critical deals 1.5 times damage, at least 3, unless a
                    // parry zeroes it.
                    if (chrParam.critRate >= UnityEngine.Random.Range(0, 100)) {
                        dmg = (int)(dmg * 1.5f);

                        if (dmg <= 2) {
                            dmg = 3;
                        }

                        if (this.parryTime > 0) {
                            dmg = 0;
                        }
						this.hp -= dmg;
						// Negated after hp is lowered so the return value marks the hit as
						// critical.
						dmg *= -1;
					}else{

                        if (this.parryTime > 0) {
                            dmg = 0;
                        }
						this.hp -= dmg;					
					}

                    // Spawns the shuriken effect 1.5 units above the object chosen by chrType,
                    // facing its yaw, and links it to that object.
                    if (this.soulSeq == 7 && UnityEngine.Random.Range(0, 100) < 100)
                    {
                        GameObject obj = GameObject.Find(target).gameObject;
                        GameObject effectObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Weapon/ShootShuriken") as GameObject);
                        effectObj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y + 1.5f, obj.transform.position.z);
                        effectObj.transform.rotation = Quaternion.Euler (0f, obj.transform.rotation.eulerAngles.y, 0f);
                        effectObj.GetComponent<ShootScript2>().parentObject = obj;
                    }

                    // Clamping happens only below 0, so a hit that leaves exactly 0 hp skips the
                    // death-avoidance roll.
                    if (this.hp < 0) {
						this.hp = 0;

                        // A roll of 0 to 74 out of 0 to 99, a 75% chance, leaves this character at
                        // 1 hp and shows a label over the target on MainPanel.
                        if (this.soulSeq == 5 && UnityEngine.Random.Range(0, 100) < 75)
                        {
                            this.hp = 1;
                            GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;                            
                            GameObject GmObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/DmgText2") as GameObject);
                            GameObject obj = GameObject.Find(target).gameObject;
                            GmObj.transform.SetParent(mainPanel.transform);
                            GmObj.transform.localScale = new Vector3(1f, 1f, 1f);
                            GmObj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, obj.transform.position.z);
                            GmObj.GetComponent<DmgTextScript2>().target = obj.transform;
                            GmObj.GetComponent<UnityEngine.UI.Text>().text = "死亡回避";
                        }
					}
				}else{
					//miss
					dmg = -1;
				}
			}
		}

		return dmg;
	}

    /// <summary>
    /// Skips every guard, hit, stance and parry check, clamps at 0 and returns the requested amount
    /// even when less hp was lost.
    /// </summary>
    public int SetForceDamage(int dmg)
    {
        this.hp -= dmg;

        if (this.hp < 0) {
            this.hp = 0;
        }

        return dmg;
    }

	/// <summary>
	/// A negative value subtracts; the result stays within 0 to maxHp.
	/// </summary>
	public void AddHp(int value)
	{
		this.hp += value;
		if (this.hp < 0) {
			this.hp = 0;
		}
		if (this.hp > this.maxHp) {
			this.hp = this.maxHp;
		}
	}

	/// <summary>
	/// Keeps sp within 0 to maxSp, as AddHp does for hp.
	/// </summary>
	public void AddSp(int value)
	{
		this.sp += value;
	 	if (this.sp < 0) {
	 		this.sp = 0;
		}
		if (this.sp > this.maxSp) {
			this.sp = this.maxSp;
		}
	}
}
