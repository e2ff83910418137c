/*
 * Runs the weapon skills of the hero and companions and keeps one manager alive across scene
 * loads. ExecuteSkill checks the user's HP, checks that a target exists for the staff shot, and
 * works out and spends the SP cost. It then branches on the skill number: a stance, a parry, the
 * BackStep coroutine or the AttackSkill coroutine. Last, it shows and returns a bubble with the
 * skill name. All state sits in the user's Character (chrParam values and stanceEffect). The
 * coroutines run on this manager rather than on the user, which is why they re-check the user
 * after each wait.
 */
using UnityEngine;
using System.Collections;

//武器スキル(主人公と仲間の必殺技)を発動するマネージャ
//スキル番号 0:武器ごとの攻撃技 1:構え 2:狩人の舞 3:狂戦士の構え 4:照準モード 5:ハネカエシ 6:バックステップ
public class SpecialMoveManagerScript : MonoBehaviour
{
    // シングルトンなインスタンス変数
    public static SpecialMoveManagerScript Instance { get; private set; }

    void Awake()
    {
        // A later copy destroys its own object and returns before touching Instance, so the first
        // manager stays the one in use.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    //武器スキル発動：SPを消費してアニメーションと当たり判定を出す
    //発動したらスキル名の吹き出しを返す(SP不足などで発動しなければnull)
    public GameObject ExecuteSkill(int weaponType, int skillNo, GameObject user, Animator anim)
    {
        // The user must carry a Character; its chrParam holds the hp, sp, cost rate and stance
        // values read and written below.
        Character chr = user.GetComponent<Character>();
        // A user at 0 HP or below gets no skill and pays no SP.
        if (chr.chrParam.hp <= 0)
        {
            return null;
        }
        //杖の弾は狙う敵がいないと撃てない
        if (skillNo == 0 && weaponType == 4 && GameObject.FindGameObjectWithTag("EnemyParent") == null)
        {
            // The staff's attack skill (skill 0, weapon 4) needs an object tagged EnemyParent, and
            // it returns here before any SP is spent.
            return null;
        }

        //消費SP(最大SPの割合、スキルコスト軽減あり)
        int rate = 30;
        // The percent of max SP to pay is 25 for the stances (1 to 4), 20 for the parry (5) and 10
        // for the back step (6). Skill 0 and any other number keep 30.
        if (skillNo >= 1 && skillNo <= 4)
        {
            rate = 25;
        }
        else if (skillNo == 5)
        {
            rate = 20;
        }
        else if (skillNo == 6)
        {
            rate = 10;
        }
        // Integer math in this order, each division truncating. For example, maxSp 150, skill 2
        // and spCostRate 20 give 150*25/100 = 37, then 37*80/100 = 29.
        int cost = chr.chrParam.maxSp * rate / 100 * (100 - chr.chrParam.spCostRate) / 100;
        // Truncation can reach 0 (maxSp 3 with rate 10 gives 0; so does spCostRate 100), so every
        // skill costs at least 1 SP.
        if (cost < 1)
        {
            cost = 1;
        }
        if (chr.chrParam.sp < cost)
        {
            return null;
        }
        // SP is taken here, before the effects start, so it stays spent even if the coroutine
        // later finds the user gone.
        chr.chrParam.AddSp(-cost);

        switch (skillNo)
        {
            // The four stances share SetStance, which clears the other three, so a character holds
            // at most one of them.
            case 1: //構え
            case 2: //狩人の舞
            case 3: //狂戦士の構え
            case 4: //照準モード
                SetStance(chr, skillNo);
                anim.SetTrigger("Stance");
                break;
            // The parry does not call SetStance, so a stance already held stays as it was.
            case 5: //ハネカエシ
                chr.chrParam.parryTime = 3;
                anim.SetBool("ParryFlg", true);
                anim.SetTrigger("Stance");
                break;
            case 6: //バックステップ
                anim.SetTrigger("Rolling");
                StartCoroutine(BackStep(chr));
                break;
            // This also catches skill 0 and any number outside 1 to 6.
            default: //武器ごとの攻撃技
                anim.SetTrigger("Skill");
                StartCoroutine(AttackSkill(weaponType, user));
                break;
        }

        //スキル名の吹き出し
        GameObject hukidasiObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Hukidasi"));
        // An object named Canvas with a child MainPanel must exist in the scene, or this line
        // throws.
        GameObject mainPanel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        hukidasiObj.transform.SetParent(mainPanel.transform);
        // SetParent keeps the world scale by changing the local scale, so it is reset here to make
        // the bubble use the canvas scaling.
        hukidasiObj.transform.localScale = new Vector3(1, 1, 1);
        hukidasiObj.transform.position = user.transform.position;
        hukidasiObj.GetComponent<HukidasiScript>().target = user.transform;
        hukidasiObj.GetComponent<UnityEngine.UI.Text>().text = CommonManagerScript.Instance.GetSkillName(weaponType, skillNo);
        // The bubble is destroyed after 2 seconds, so a caller holding the returned object must
        // check it before use.
        Destroy(hukidasiObj, 2f);
        return hukidasiObj;
    }

    //構え系：他の構えを解いてから構える
    private void SetStance(Character chr, int skillNo)
    {
        // Clearing all four first means that switching stance drops the old one. Only the chosen
        // one is set to 15.
        chr.chrParam.guardStance = 0;
        chr.chrParam.danceStance = 0;
        chr.chrParam.berserkStance = 0;
        chr.chrParam.aimStance = 0;
        switch (skillNo)
        {
            case 1: chr.chrParam.guardStance = 15; break;
            case 2: chr.chrParam.danceStance = 15; break;
            case 3: chr.chrParam.berserkStance = 15; break;
            case 4: chr.chrParam.aimStance = 15; break;
        }
        // The old effect is removed so that repeated stances don't stack effects.
        if (chr.stanceEffect != null)
        {
            Destroy(chr.stanceEffect);
        }
        chr.stanceEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/YellowBuff"));
        chr.stanceEffect.transform.position = chr.transform.position;
        // Parenting makes the effect follow the character and go away with it.
        chr.stanceEffect.transform.SetParent(chr.transform);
    }

    //バックステップ：後ろに跳んで少しの間無敵
    private IEnumerator BackStep(Character chr)
    {
        chr.chrParam.backFlg = true;
        // The backward speed is set once; whatever changes the velocity afterwards decides how far
        // the step goes.
        chr.GetComponent<Rigidbody>().velocity = -chr.transform.forward * 15f;
        yield return new WaitForSeconds(0.5f);
        // The character can be destroyed during the wait; Unity's null check catches that.
        if (chr != null)
        {
            chr.chrParam.backFlg = false;
        }
    }

    //武器ごとの攻撃技：構えてから当たり判定を出す
    private IEnumerator AttackSkill(int weaponType, GameObject user)
    {
        // The hit is held back 0.2 s after the Skill trigger, and the user may be destroyed in
        // that time.
        yield return new WaitForSeconds(0.2f);
        if (user == null)
        {
            yield break;
        }
        GameObject hitObj;
        switch (weaponType)
        {
            case 3: //槍：突進突き(貫通)
                hitObj = (GameObject)Instantiate(Resources.Load("Prefabs/Skill/SpearThrust"));
                hitObj.transform.position = user.transform.position + user.transform.forward * 1.5f;
                hitObj.transform.rotation = user.transform.rotation;
                hitObj.transform.SetParent(user.transform);
                hitObj.GetComponent<ChainHitScript>().parentObject = user;
                hitObj.GetComponent<ChainHitScript>().dmgRate = 1.5f;
                // The spear thrust is parented to the user and launched forward with it at 20.
                user.GetComponent<Rigidbody>().velocity = user.transform.forward * 20f;
                Destroy(hitObj, 0.6f);
                break;
            case 4: //杖：アルカナショット3連
                // Three shots, with dir -15, 0 and 15.
                for (int i = -1; i <= 1; i++)
                {
                    hitObj = (GameObject)Instantiate(Resources.Load("Prefabs/Skill/ArcaneShot"));
                    ShotScript2 shot = hitObj.GetComponent<ShotScript2>();
                    shot.targetTag = "EnemyParent";
                    shot.parentObject = user;
                    shot.y = -1f;
                    shot.dir = i * 15f;
                    shot.fireTime = 0.3f;
                    Destroy(hitObj, 3f);
                }
                break;
            default: //剣：十字斬り 長剣：回転斬り 双剣：乱れ斬り(範囲に連続ヒット)
                // Weapon types 0, 1 and 2 use the same index into both arrays. For example, 1
                // gives SpinSlash lasting 1 s.
                string[] names = { "CrossSlash", "SpinSlash", "DualSlash" };
                float[] times = { 0.5f, 1f, 1.5f };
                hitObj = (GameObject)Instantiate(Resources.Load("Prefabs/Skill/" + names[weaponType]));
                // Only type 1 (the spin) is centred on the user; the others sit 1.5 ahead.
                hitObj.transform.position = user.transform.position + user.transform.forward * (weaponType == 1 ? 0f : 1.5f);
                hitObj.transform.rotation = user.transform.rotation;
                hitObj.transform.SetParent(user.transform);
                hitObj.GetComponent<RangeHitScript>().parentObject = user;
                Destroy(hitObj, times[weaponType]);
                break;
        }
    }
}
