/*
 * Uses the pillar's hit logic, with Awake setting damage rate 1.5, knockback 30 and type 2. Start
 * shakes ParentCameraObject for 0.5 seconds.
 */
using UnityEngine;

// イヴァンのSP2：召喚した骸骨の自爆。爆風に触れた主人公たちにダメージを与えて吹き飛ばす（当たり方は黒騎士の光の柱と同じ）
public class SummonExplosionScript : pillarDamageScript
{
	void Awake ()
	{
		rate = 1.5f;
		knockRate = 30f;
		dmgType = 2;
	}

	void Start ()
	{
		iTween.ShakePosition(GameObject.Find("ParentCameraObject"), iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
	}
}
