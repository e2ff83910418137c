/*
 * Applies one melee hit from a golem's arm: OnTriggerEnter damages a player-side object touched
 * while golemObj's animator plays Attack1 between 30% and 80% of its normalized time, and Update
 * clears hitFlg whenever that state is not playing. Because hitFlg is one flag for all targets, a
 * swing damages at most one object.
 */
using UnityEngine;

/// <summary>
/// マップ1のゴーレム腕スクリプト.
/// 腕の当たり判定用.
/// </summary>
public class GolemHandScript : MonoBehaviour
{
    /// <summary>攻撃の当たり判定を1度ヒットさせてから判定をオフにする為に使う.</summary>
    private bool hitFlg;

    // オブジェクト
    /// <summary>セットするゴーレムオブジェクト.</summary>
    public SummonGolem golemObj;

    /// <summary>セットするカメラオブジェクト.</summary>
    private GameObject cameraObject;

    /// <summary>
    /// ゲームオブジェクトの初期化用の処理.
    /// </summary>
    private void Start()
    {
        // 架空の親のカメラオブジェクトを格納
        this.cameraObject = GameObject.Find("ParentCameraObject");
    }

    /// <summary>
    /// ゲームオブジェクトの更新用の処理.
    /// </summary>
    private void Update()
    {
        // 攻撃アニメ以外だったら処理を実行
        if (!this.golemObj.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
        {
            if (this.hitFlg)
            {
                this.hitFlg = false;
            }
        }
    }

	/// <summary>
	/// トリガーの当たり判定を実行.
	/// </summary>
	/// <param name="c">当たり判定cコライダー</param>
    protected virtual void OnTriggerEnter(Collider c)
    {
		// タグがプレイヤー側だったら処理を実行
        if (c.gameObject.tag == "PlayerParent" || c.gameObject.tag == "CompanionParent")
        {
			// 攻撃アニメだったら処理を実行
            if (this.golemObj.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1"))
            {
                // normalizedTime is the played fraction of the state, so with a 1-second clip
                // contact counts from 0.3 s to 0.8 s; victims at 0 hp or less are skipped.
                if (this.golemObj.anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.3f)
                {
                    if (this.golemObj.anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.8f && c.gameObject.GetComponent<Character>().chrParam.hp > 0)
                    {
                        if (!this.hitFlg)
                        {
							// ポジションを格納
                            Vector3 hitPosition = c.ClosestPointOnBounds(transform.position);
                            
							// ヒットフラグをONにする
							this.hitFlg = true;
						
							// 角度を計算して回転させて格納
							float relativex = c.gameObject.transform.position.x - gameObject.transform.position.x;
							float relativez = c.gameObject.transform.position.z - gameObject.transform.position.z;
							var rot = Mathf.Atan2(relativez, relativex);
							var qua = new Quaternion();
							// Yaw 90 minus the arm-to-victim angle turns forward toward the
							// victim, so the push of length 20 points away from the arm; a victim
							// along +z gives rot 90 and yaw 0.
							qua.eulerAngles = new Vector3(0, -rot * Mathf.Rad2Deg + 90, 0);
							
							Character person = c.gameObject.GetComponent<Character>();
							
							// ダメージ計算
							int damage = person.chrParam.SetDamage(this.golemObj.chrParam, 1.0f);

							c.gameObject.GetComponent<Character>().Damage(damage, qua * Vector3.forward * 20, hitPosition, 0, null);
                        }
                    }
                }
            }
        }
    }
}
