/*
 * Drives a summoned melee enemy. Start sets speed before base.Start, loads enemy master seq 4 at
 * full hp, and points the child AtkCollider's Hit at PlayerParent. Each unpaused Update enables
 * the weapon collider only during Attack1, and halts when the skeleton is dead or panicking.
 * Otherwise it faces the nearer living player or companion and runs toward it beyond atkRange.
 * Within range it stops and triggers one attack, and atkKbn blocks the next one for 2 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

// イヴァンが呼び出す骸骨（Prefabs/Monster/SummonSkelton）。近い方の主人公・仲間に駆け寄って斬りかかる。
// SP2 でイヴァンに PanicFlg を立てられると動きを止め、そのまま爆発させられる。
public class SummonSkelton : Human
{
	private GameObject playerObj;
	private GameObject cmpObj;

	// 武器コライダー（子の AtkCollider の Hit）
	private Collider atkCollider;

	// 攻撃を始める距離
	private float atkRange = 3.0f;

	protected override void Start ()
	{
		speed = 6.0f;

		base.Start ();

		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 4).SingleOrDefault());
		chrParam.hp = chrParam.maxHp;
		atkKbn = 0;

		playerObj = GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");

		Hit hit = transform.FindChild("AtkCollider").GetComponent<Hit>();
		hit.parentObject = this;
		hit.targetTag = "PlayerParent";
		atkCollider = hit.GetComponent<Collider>();
		atkCollider.enabled = false;
	}

	protected override void Update ()
	{
		if (Time.timeScale == 0) return;

		base.Update ();

		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		atkCollider.enabled = info.IsName("Attack1") && chrParam.hp > 0;

		// 倒れた・パニック中は何もしない
		if (chrParam.hp <= 0 || anim.GetBool("PanicFlg"))
		{
			SetRun(false);
			Stop();
			return;
		}

		GameObject target = GetTarget();
		// While Attack1 plays, the skeleton neither turns nor runs; its velocity was already
		// zeroed by Stop when the attack began.
		if (target == null || info.IsName("Attack1"))
		{
			SetRun(false);
			return;
		}

		Vector3 diff = target.transform.position - transform.position;
		diff.y = 0;
		// Atan2(x, z) gives yaw measured from +z, so a target straight along +x gives 90 degrees.
		transform.eulerAngles = new Vector3(0, Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg, 0);

		if (diff.magnitude > atkRange)
		{
			if (moveFlg)
			{
				SetRun(true);
				Rigidbody rb = GetComponent<Rigidbody>();
				// The y velocity is kept so that gravity still acts while running.
				rb.velocity = new Vector3(transform.forward.x * speed, rb.velocity.y, transform.forward.z * speed);
			}
			else
			{
				SetRun(false);
			}
		}
		else
		{
			// 間合いに入ったら足を止める
			SetRun(false);
			Stop();
			// atkKbn 0 means ready to attack; _AttackEnd sets it back to 0 two seconds after the
			// trigger.
			if (atkKbn == 0)
			{
				anim.SetTrigger("Attack1");
				atkKbn = 1;
				StartCoroutine(_AttackEnd(2.0f));
			}
		}
	}

	// 走りモーションの切り替え（変わる時だけ）
	private void SetRun(bool flg)
	{
		// The parameter is written only when it changes, not on every frame.
		if (anim.GetBool("Run") != flg) anim.SetBool("Run", flg);
	}

	private void Stop()
	{
		Rigidbody rb = GetComponent<Rigidbody>();
		rb.velocity = new Vector3(0, rb.velocity.y, 0);
	}

	// 近い方の生きている主人公・仲間
	private GameObject GetTarget()
	{
		GameObject target = null;
		if (playerObj != null && playerObj.GetComponent<Character>().chrParam.hp > 0)
		{
			target = playerObj;
		}
		if (cmpObj != null && cmpObj.GetComponent<Character>().chrParam.hp > 0)
		{
			// The companion becomes the target only when strictly closer, so on a tie the player
			// stays the target.
			if (target == null || Vector3.Distance(cmpObj.transform.position, transform.position) < Vector3.Distance(target.transform.position, transform.position))
			{
				target = cmpObj;
			}
		}
		return target;
	}

	// 攻撃後の間合い
	private IEnumerator _AttackEnd(float time)
	{
		yield return new WaitForSeconds(time);
		atkKbn = 0;
	}
}
