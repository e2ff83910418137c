/*
 * Human makes a Character use the Animator on its own object and handles enemy death: the Animator
 * is fetched before the base Start runs, and after each base Update an object tagged EnemyParent
 * with hp at or below zero runs Death. Death changes the shared DataManagerScript and
 * CommonManagerScript state, spawns a drop and an effect, and then destroys the object.
 */
using UnityEngine;

//人型キャラクター(主人公・仲間・人型の敵やボス)の基底クラス
public class Human : Character
{
    //魔王フラグ
    [System.NonSerialized]
    public bool maouFlg = false;

    // Use this for initialization
    protected override void Start()
    {
        //アニメーター取得(TownPlayerと同じく本体に付いている)
        anim = GetComponent<Animator>();

        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        //敵の死亡処理(主人公はEndManager、仲間はCompanionScriptが扱う)
        if (tag == "EnemyParent" && chrParam.hp <= 0 && !deathFlg)
        {
            Death();
        }
    }

    //死んだ
    private void Death()
    {
        //経験値取得
        DataManagerScript.Instance.getData.exp += 5 * DataManagerScript.Instance.userData.escapeLayer;

        //消滅ゲージ解消
        int minus = (int)(100000f / (45 + DataManagerScript.Instance.userData.escapeLayer * 3));
        // The index is escapeLayer - 1, so escapeLayer must be at least 1. For example,
        // escapeLayer 5 gives exp +25 and minus (int)(100000 / 60) = 1666.
        DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] += minus;
        // The gauge is capped at 100000.
        if (DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] > 100000)
        {
            DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1] = 100000;
        }

        // Destroy takes effect only at the end of the frame, and this flag stops Update from
        // running Death a second time.
        deathFlg = true;

        // Only one drop is made, and a recovery drop takes precedence over a boss drop.
        if (recoverDropFlg)
        {
            //回復アイテムドロップ
            CommonManagerScript.Instance.GetRecover(this.gameObject);
        }
        else if (bossFlg)
        {
            //ボス報酬の処理
            GameObject bossDrop = Instantiate((GameObject)Resources.Load("Prefabs/Etc/BossDrop"));
            bossDrop.transform.position = this.gameObject.transform.position;
        }
        else
        {
            //アイテムドロップ
            CommonManagerScript.Instance.GetItem(chrParam, this.gameObject, 0);
        }

        //エフェクト
        GameObject effect = Instantiate((GameObject)Resources.Load("Prefabs/Effect/DeathEffect"));
        effect.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
        Destroy(effect, 2f);

        //敵消滅
        Destroy(this.gameObject);

        //魔王(第一形態)：イベント57の後に第二形態とのボス戦
        if (maouFlg)
        {
            CommonManagerScript.Instance.maouScdFlg = true;
            CommonManagerScript.Instance.eventNo = 57;
            CommonManagerScript.Instance.eventMapNo = 13;
            // The callback runs after this object is destroyed, so it touches only the singletons.
            // EventScene's manager starts the script for eventNo.
            Fade.Instance.FadeIn(1.0f, () => {
                BGMManagerScript.Instance.StopBGM();
                UnityEngine.SceneManagement.SceneManager.LoadScene("EventScene");
            });
        }
    }
}
