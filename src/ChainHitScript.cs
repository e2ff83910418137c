/*
 * Each object tagged EnemyParent that is alive and touching this area is damaged once. Its ID goes
 * into hitList, and every second for four seconds the list is cleared so that a target still
 * inside can be hit again. Damage is worked out from the parent object's stats, scaled by dmgRate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//突きや槍の効果範囲のスクリプト
//通常は複数回ヒットしないので、専用のスクリプトで
//死亡してないことが成立条件の為、Destroy処理が入るまで呼ばれ続けるのを防ぐ為
public class ChainHitScript : MonoBehaviour {
	//ヒットしているか
	[System.NonSerialized]
	public bool hitFlg = false;
	//親オブジェクト(突き槍本体)
	[System.NonSerialized]
	public GameObject parentObject;
	//貫通しているオブジェクトのIDリスト
	[System.NonSerialized]
	public List<int> hitList = new List<int> ();
	//ダメージの倍率(ヒット時など要所で消費HPが増加しダメージが落ちているので、ダメージを戻してあげる)
	[System.NonSerialized]
	public float dmgRate = 1.0f;
	// Use this for initialization
	void Start () {
		StartCoroutine (this.ClearHit ());
	}

	// Update is called once per frame
	void Update () {
	}

	//子クラスのCollider系から呼び出して使う
	protected virtual void OnTriggerStay(Collider c) {
		//死亡してないか、Destroy処理が入ったか、未ヒットか　あたた場合はdamage処理を行う
		if (c.gameObject.tag == "EnemyParent" && 
			!this.isAlreadyHit(c.gameObject.GetInstanceID()) && 
			c.gameObject.GetComponent<Character> ().chrParam.hp > 0) {
			
			// The hit point is the spot on the target's bounds closest to this area.
			Vector3 hitPos = c.ClosestPointOnBounds (transform.position);
			// The ID is recorded before damage is dealt, so the trigger calls in later frames skip
			// this target until the next clear.
			this.hitList.Add(c.gameObject.GetInstanceID());
			int dmgVal = c.gameObject.GetComponent<Character> ().chrParam.SetDamage (parentObject.GetComponent<Character> ().chrParam, dmgRate);
			c.GetComponent<Character> ().Damage (dmgVal, Vector3.zero,hitPos,0,null);
		}
	}

	//ヒットしているか
	private bool isAlreadyHit(int id) {
		return this.hitList.Contains (id);
	}

	//4秒間リストをクリアする
	public IEnumerator ClearHit() {
		// At most four clears happen, about 1, 2, 3 and 4 seconds after Start; after that, each
		// target can be hit only one more time.
		for (int cnt = 0; cnt < 4; cnt++) {
			yield return new WaitForSeconds (1f);
			this.hitList.Clear ();
		}
	}
}
