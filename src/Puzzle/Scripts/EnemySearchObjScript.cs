using UnityEngine;

//雑魚敵のsearchObj(子オブジェクト)に付ける探索トリガー
//主人公か仲間が範囲に入ったら親の敵に攻撃を始めさせる
public class EnemySearchObjScript : MonoBehaviour
{
    public Character pc;

    void Start ()
    {
        if (pc == null)
        {
            pc = transform.parent.GetComponent<Character>();
        }
    }

    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
            // (a mimic sits as a chest, atkKbn -1, until the hero comes: then it wakes and leaps)
            // (an enemy still in the air after a leap comes down to the hero first, and only then leaps again)
            if (pc.atkKbn <= 0 && !pc.chrParam.backFlg && pc.chrParam.hp > 0 && pc.modelObject.activeSelf
                && pc.transform.position.y - c.transform.position.y < 1f)
            {
                if (pc.GetAnim() != null)
                {
                    pc.GetAnim().SetTrigger("Slash1");
                }

                pc.atkKbn = 1;
            }
        }
    }
}
