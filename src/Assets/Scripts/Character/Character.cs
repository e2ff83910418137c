/*
 * Base behaviour for player, companion, enemy and summon characters. Start records the spawn
 * position, finds the camera, the child tagged "Model", the blob shadow and a tagged child inside
 * the model, and hides ordinary enemy models outside boss encounters. Update ticks poison damage
 * and four stance counters once every 60 frames. Damage is the single entry point for hits and
 * potion recovery: it spawns floating text and then picks label, colour, knockback, hit effect and
 * HP/SP gain from the sign-coded damage value, the type code and chrParam state. Start must run
 * before Damage or SetModelActivate, because both use the objects it looks up.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class Character : MonoBehaviour
{
    /// <summary>
    /// SetStatusAilment has no case for normal, so passing it starts no coroutine.
    /// </summary>
    public enum StatusAilment
    {
        normal,
        Freeze,
        DontMove
    }

    /// <summary>
    /// Damage reads this only when chrParam.backFlg is set, to choose between the two labels shown
    /// in that case.
    /// </summary>
    protected bool deathFlg = false;

    /// <summary>
    /// Suppresses only the "Dmg" animation trigger in Damage; knockback velocity and the DontMove
    /// ailment still apply.
    /// </summary>
    [System.NonSerialized]
    public bool superArmorFlg = false;

    [System.NonSerialized]
    public bool bossFlg = false;

    //カメラ
    protected GameObject cameraObj;

    //キャラクターが描かれているオブジェクト
    [HideInInspector]
    public GameObject modelObject;

    //子オブジェクト
    [HideInInspector]
    public GameObject childObject;

    //影のオブジェクト
    protected GameObject shadowObject;

    //毒状態
    [System.NonSerialized]
    public int poisonCount = 0;

    //構えエフェクト
    [System.NonSerialized]
    public GameObject stanceEffect = null;

    //冷凍状態
    public int freezeStack = 0;

    //開始時のポジション
    protected Vector3 initPos;

    [System.NonSerialized]
    public int atkKbn;

    [HideInInspector]
    public Animator anim = null;

    public float speed = 6f;
    public ChrParameter chrParam = new ChrParameter();

    /// <summary>
    /// attackHitStop restores the target's animator to this value, meaning the speed of the
    /// character running the coroutine, not the target's own.
    /// </summary>
    public float animSpeed = 1f;

    public bool moveFlg = true;

    [System.NonSerialized]
    public bool recoverDropFlg = false;

    protected float alpha = 1;

    [HideInInspector]
    public float v;

    /// <summary>
    /// May return null when the character has no Animator, so callers such as attackHitStop check
    /// it first.
    /// </summary>
    public Animator GetAnim()
    {
        return anim;
    }

    // Use this for initialization
    protected virtual void Start()
    {
        //初期ポジション保存
        initPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        //カメラ設定
        cameraObj = GameObject.Find("ParentCameraObject");

        //子オブジェクト検索
        foreach (Transform child in transform)
        {
            // If several children carry the tag, the last one found wins. At least one is
            // required, because the summon search below dereferences modelObject.
            if (child.tag == "Model")
            {
                modelObject = child.gameObject;
            }
        }

        //影オブジェクト
        shadowObject = transform.FindChild("BlobShadowProjector").gameObject;

        //モデルの中から召喚獣を検索
        foreach (Transform child in modelObject.transform)
        {
            // Only direct children of the model are searched, and the last match wins. childObject
            // stays null when nothing matches, and the null checks below and in SetModelActivate
            // allow for that.
            if (child.tag == "Character" || child.tag == "Enemy" || child.tag == "Summon" || child.tag == "Golem")
            {
                childObject = child.gameObject;
            }
        }

        //エネミー属性の場合はホーム狩りエンカウント中は見えないように
        if (tag == "EnemyParent")
        {
            //召喚獣なら非表示処理は行わない。
            if (childObject == null || (childObject.tag != "Summon" && childObject.tag != "Golem"))
            {
                // Hidden enemies stay invisible until something calls SetModelActivate(true). In a
                // boss encounter they are visible from the start.
                if(CommonManagerScript.Instance.bossFlg == false)
                    {
                    modelObject.SetActive(false);
                    shadowObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Toggles model and shadow together. Summons and golems are skipped, so they keep whatever
    /// visibility they already have.
    /// </summary>
    public void SetModelActivate(bool flg)
    {
        //召喚獣の場合は、初期値をfalseにイジらない
        if (childObject == null || (childObject.tag != "Summon" && childObject.tag != "Golem"))
        {
            modelObject.SetActive(flg);
            shadowObject.SetActive(flg);
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        //中毒処理
        if (poisonCount > 0)
        {
            // The tick counts rendered frames, not seconds, so a poison count of 5 lasts 300
            // frames (about 5 s at 60 fps), and the timing changes with frame rate. The same check
            // drives the stance counters below.
            if (Time.frameCount % 60 == 0)
            {
                //主人公グループならチカチカ
                if (tag == "PlayerParent")
                {
                    iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
                }
                //ダメージを与える
                int d = (int)(chrParam.maxHp * 0.02f);
                // The tick is 2% of maxHp, clamped to 1..40. For example maxHp 500 gives 10, maxHp
                // 3000 gives 60 capped to 40, and maxHp 30 gives 0 raised to 1.
                if (d > 40)
                {
                    d = 40;
                }
                if (d < 1)
                {
                    d = 1;
                }
                int dmg = chrParam.SetForceDamage(d);
                // Type 1 shows the poison effect and never fires the "Dmg" trigger. The zero
                // knockback also means no velocity change and no DontMove.
                Damage(dmg, Vector3.zero, transform.position, 1);
                poisonCount--;
            }
        }

        //構え中処理
        if (chrParam.guardStance > 0)
        {
            // All four stance counters share one stanceEffect field, so whichever counter reaches
            // zero first destroys the effect.
            if (Time.frameCount % 60 == 0)
            {
                chrParam.guardStance--;
                if (chrParam.guardStance == 0)
                {
                    //エフェクトのおしまい
                    Destroy(stanceEffect);
                    stanceEffect = null;
                }
            }
        }
        //構え中処理(狩人の舞))
        if (chrParam.danceStance > 0)
        {
            if (Time.frameCount % 60 == 0)
            {
                chrParam.danceStance--;
                if (chrParam.danceStance == 0)
                {
                    //エフェクトのおしまい
                    Destroy(stanceEffect);
                    stanceEffect = null;
                }
            }
        }
        //構え中処理(狂戦士の構え)
        if (chrParam.berserkStance > 0)
        {
            if (Time.frameCount % 60 == 0)
            {
                chrParam.berserkStance--;
                if (chrParam.berserkStance == 0)
                {
                    //エフェクトのおしまい
                    Destroy(stanceEffect);
                    stanceEffect = null;
                }
            }
        }
        //構え中処理(照準モード)
        if (chrParam.aimStance > 0)
        {
            if (Time.frameCount % 60 == 0)
            {
                chrParam.aimStance--;
                if (chrParam.aimStance == 0)
                {
                    //エフェクトのおしまい
                    Destroy(stanceEffect);
                    stanceEffect = null;
                }
            }
        }
    }

    //ダメージ
    public void Damage(int damage, Vector3 knockback, Vector3 hitPos, int type = 0, GameObject attackerObj = null)
    {
        //ダメージテキスト
        GameObject gameObject = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/UI/DmgText"));
        // The scene must contain a "Canvas" with a "MainPanel" child. The text is parented there
        // and follows this transform through DmgTextScript.
        GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        gameObject.transform.SetParent(mainPanel.transform);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        gameObject.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        //追尾する物体を設定
        gameObject.GetComponent<DmgTextScript>().target = this.transform;

        //ヒットテキストのものを代入
        Text text = gameObject.GetComponent<Text>();

        //base色つけ
        if (this.gameObject.tag == "PlayerParent" || this.gameObject.tag == "CompanionParent")
        {
            // Damage dealt to the player side shows in red, to everyone else in white. Types 5, 6
            // and 7 override this below.
            text.color = Color.red;
        }
        else
        {
            text.color = Color.white;
        }

        //type が５ならまた特別な色
        if (type == 5)
        {
            text.color = new Color(0f, 1f, 0);
        }
        //type が６ならまた特別な色
        if (type == 6)
        {
            text.color = new Color(0.5f, 0.2f, 0.55f);
        }
        //type が７スニークなら白
        if (type == 7)
        {
            text.color = Color.white;
        }

        // backFlg takes priority over every other case, including potion types 5 and 6, so while
        // it is set no HP or SP is restored and no knockback applies.
        if (chrParam.backFlg)
        {
            //死亡してたら倒れた文言
            if (deathFlg)
            {
                text.text = "死亡";
            }
            //無敵はバックステップさん
            else
            {
                text.text = "無敵";
            }
            //かぶる文字は白で対比
            text.color = Color.white;
        }
        else if (type == 7)
        {
            text.text = "忍び足";
        }
        //ハネカエシのパリー効果中なら跳ね返し
        else if (chrParam.parryTime > 0)
        {
            // Each reflected hit uses up one parryTime charge. The incoming damage is not applied;
            // instead a short-lived reflect hitbox (knockback 15, damage rate 0.75) is spawned on
            // this character.
            text.text = "リフレクト";
            //対策、背景も白に
            text.color = Color.white;

            //弾き返しエフェクトを出して無効化
            GameObject reflectEffectObj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Effect/ReflectEffect"));
            reflectEffectObj.transform.position = new Vector3(transform.position.x, transform.position.y+0.5f, transform.position.z);
            reflectEffectObj.transform.localScale = new Vector3(1f, 1f, 1f);
            reflectEffectObj.transform.SetParent(this.transform);
            reflectEffectObj.GetComponent<ParticleHitTestScript>().parentObject = this.gameObject;
            reflectEffectObj.GetComponent<ParticleHitTestScript>().knockbackValue = 15f;
            reflectEffectObj.GetComponent<ParticleHitTestScript>().dmgRate = 0.75f;

            Destroy(reflectEffectObj, 0.35f);
            iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            chrParam.parryTime--;

            // Clearing the animator flag when the charges run out ends the parry pose.
            if (chrParam.parryTime == 0)
            {
                anim.SetBool("ParryFlg", false);
            }


        }
        //回避中効果の場合そもそも効果なし
        else if (damage >=-1 && damage <= 0)
        {
            text.text = "回避";
            //対策、背景も白に
            text.color = Color.white;
        }
        //ガード中ならガードポイント
        else if (damage == -2)
        {
            text.text = "ガード";
            text.color = Color.white;
            //主人公グループならチカチカ
            if (tag == "PlayerParent")
            {
                iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            }

            //ガードエフェクトを出す
            GameObject guardEffectObj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Effect/GuardEffect"));
            guardEffectObj.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            guardEffectObj.transform.localScale = new Vector3(1f, 1f, 1f);
            guardEffectObj.transform.SetParent(this.transform);

            Destroy(guardEffectObj, 0.35f);
        }
        else
        {
            //クリティカルなら黄色に
            if (damage <= -3)
            {
                damage = damage * (-1);
                if (this.gameObject.tag != "PlayerParent" && this.gameObject.tag != "CompanionParent")
                {
                    text.color = Color.yellow;
                }
                text.fontSize = 30;
            }

            text.text = "" + damage;
            //ダメージ受け時の硬直
            if (type != 5 && type != 6)
            {
                // The trigger fires only when there is an animator, no super armor, the type is
                // not poison and the knockback is non-zero.
                if (anim != null && superArmorFlg == false && type != 1 && knockback != Vector3.zero)
                {
                    anim.SetTrigger("Dmg");

                }

                //プレイヤーはよろける
                if (knockback != Vector3.zero)
                {
                    //ソウルが１３ならノックバック半減
                    if (chrParam.soulSeq == 13)
                    {
                        knockback /= 2f;
                    }
                    GetComponent<Rigidbody>().velocity = knockback;
                    // The 0.5 s DontMove runs through the virtual coroutine, so its effect depends
                    // on the subclass override.
                    GetComponent<Character>().SetStatusAilment(StatusAilment.DontMove, 0.5f);
                }

                //主人公グループならチカチカ
                if (tag == "PlayerParent")
                {
                    iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
                }
            }


            //エフェクトがnull以外なら呼ぶ
            if (hitPos != Vector3.zero)
            {

                GameObject effectObject = null;

                //0 は爪一閃
                switch (type)
                {
                    // Type 0 is the default when the caller omits type.
                    case 0:
                        effectObject = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/BloodNormal"));
                        effectObject.transform.position = hitPos;
                        Destroy(effectObject, 1f);
                        break;
                    case 1:
                        effectObject = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/PoisonEffect"));
                        effectObject.transform.position = hitPos;
                        Destroy(effectObject, 1f);
                        break;
                    case 2:
                        effectObject = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/Hit_02"));
                        effectObject.transform.localScale = new Vector3(2f, 2f, 2f);
                        effectObject.transform.position = hitPos;
                        Destroy(effectObject, 1f);
                        break;
                    case 3:
                        effectObject = (GameObject)Instantiate(Resources.Load("Prefabs/SPMV/Projectiles/Arcane/ArcaneImpactNormal"));
                        effectObject.transform.position = hitPos;
                        Destroy(effectObject, 2f);
                        break;
                    case 4:
                        break;
                    case 5: //HPポーション使用時
                        GameObject effectObject1 = (GameObject)Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_hp"));
                        effectObject1.transform.position = attackerObj.transform.position;
                        Destroy(effectObject1, 2f);
                        //HP回復値をダメージ数値の分プラスにする
                        chrParam.AddHp(damage);
                        break;
                    case 6: //SPポーション使用時
                        GameObject effectObject2 = (GameObject)Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_sp"));
                        effectObject2.transform.position = attackerObj.transform.position;
                        Destroy(effectObject2, 2f);
                        //回復値をダメージ数値の分プラスにする
                        chrParam.AddSp(damage);
                        break;

                }

            }
        }

        //1秒表示後消える
        Destroy(gameObject, 1.0f);
    }

    public void SetStatusAilment(StatusAilment ailment, float time)
    {
        // Each call starts a new coroutine on this component, so overlapping calls run side by
        // side. The base _AilmentFreeze and _AilmentDontMove only wait one frame, and subclasses
        // override them to apply the actual effect.
        switch (ailment)
        {
            case StatusAilment.Freeze:
                StartCoroutine(_AilmentFreeze(time));
                break;
            case StatusAilment.DontMove:
                StartCoroutine(_AilmentDontMove(time));
                break;
        }
    }
    //凍っている
    protected virtual IEnumerator _AilmentFreeze(float time)
    {
        //どのパラメータも設定可能
        yield return null;
    }

    //動けない状態異常
    protected virtual IEnumerator _AilmentDontMove(float time)
    {
        //どのパラメータも設定可能
        yield return null;
    }

    //ヒットしたらストップするやつ
    public IEnumerator attackHitStop(float time, Character parentObject)
    {
        // Meant to be started with StartCoroutine: it drops the target's animator to 0.01 speed
        // for time seconds, then resets it to this character's animSpeed. It does nothing if the
        // target has no Animator.
        if (parentObject.GetAnim() != null)
        {
            parentObject.GetAnim().speed = 0.01f;
            yield return new WaitForSeconds(time);
            parentObject.GetAnim().speed = animSpeed;
        }
    }
}
