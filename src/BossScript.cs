/*
 * Makes the Character on this object a boss at Start. Each stat is multiplied by its rate and
 * truncated to an int, HP and SP are refilled to the new maxima, and boss flags are set both here
 * and on the shared manager.
 */
using UnityEngine;

public class BossScript : MonoBehaviour {

	public float hpRate = 1f;
	public float spRate = 1f;
	public float atkRate = 1f;
	public float defRate = 1f;
	public float accRate = 1f;
	public float evaRate = 1f;

	void Awake(){

	}

	// Use this for initialization
	void Start () {
		var param = GetComponent<Character> ().chrParam;
		// For example, maxHp 150 with hpRate 1.5 gives 225, and 101 with 0.5 gives 50 after
		// truncation.
		param.maxHp = (int)((float)param.maxHp * hpRate);
		param.hp = param.maxHp;

		param.maxSp = (int)((float)param.maxSp * spRate);
		param.sp = param.maxSp;

		param.atk = (int)((float)param.atk * atkRate);
		param.def = (int)((float)param.def * defRate);
		param.acc = (int)((float)param.acc * accRate);
		param.eva = (int)((float)param.eva * evaRate);

		//強靭度を見えなくする
		var chrScript = GetComponent<Character> ();
		chrScript.superArmorFlg = true;
		chrScript.bossFlg = true;

		CommonManagerScript.Instance.bossFlg = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestroy(){
		// When the boss is destroyed, the object named GoalObj is hidden if it is found.
		var goalObj = GameObject.Find ("GoalObj");
		if (goalObj != null) {
			goalObj.SetActive (false);
		}
	}
}
