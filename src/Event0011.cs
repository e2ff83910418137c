/*
 * Plays lady3's explanatory cutscene with the same camera and actor placement as Event0010. Start
 * fills actorDic and starts _EventStart. That coroutine plays each line in order, awaiting comv
 * and then pausing 1.5 s, so the whole list of names appears one line at a time. Update sets
 * nextFlg on every actor when a touch begins outside the event button. The end fades and, unless
 * eventEndFlg is set, starts UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.SceneManagement;

public class Event0011 : MonoBehaviour {

	GameObject cameraObj = null;

	private string boy1 = null;
	private string lady3 = null;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();  

    // Use this for initialization
    void Start () {

		//カメラ追加
		cameraObj = EventManagerScript.addCamera(new Vector3(32.0f, 0.0f, -24.0f));

		//アクター追加
		lady3 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lady3", new Vector3 (32.5f, 0.0f, -23.5f), 270);
		boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3 (30.6f, 0.0f, -23.5f), 90);

		StartCoroutine(_EventStart ());  
    }

    void Update () {
		//タッチを認識するので入れたくないところはここに記載する(TouchPanelは除外)
		int count = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        // Only touches[0] is compared with the event button, whichever touch actually began.
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
			foreach (KeyValuePair<string, ActorScript> pair in actorDic) {
				pair.Value.nextFlg = true;
			}	
		}
	}

	//=================

	IEnumerator _EventStart () {
		//イベントの最初の処理

		yield return new WaitForSeconds(2.0f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "え？六魔将の一人を倒したって？",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "「巨大な体躯 ジェームズ」？？",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "それは六魔将じゃないわね",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "魔族の中には六魔将を\n語るようなやつもいるのよね",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "ついでだから教えてあげるわ",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "六魔将は",false));
		yield return new WaitForSeconds(1.5f);

		// These six name lines pass 3.0 instead of the 2.0 used on most short lines, while the
		// pause after each line stays at 1.5 s.
		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "獄炎の轟竜 ラディルゴン",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "真紅の猛爪 メラシュリナ",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "死霊の支配者 イヴァン",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "漆黒の魔槍 レオヴォルト",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "氷嵐の女王 エルリサーナ",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "常闇の悪鬼 ルシルフル",false));
		yield return new WaitForSeconds(1.5f);

		// This short closing fragment gets the smallest duration in the sequence, 1.0.
		yield return StartCoroutine(actorDic[lady3].comv(1.0f, "の六人よ",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "こいつらを倒したときには\n教えて欲しいわ",false));
		yield return new WaitForSeconds(1.5f);

		// With eventEndFlg set, no fade or floor update happens here.
		if (!CommonManagerScript.Instance.eventEndFlg) {
            Fade.Instance.FadeIn(1.0f, delegate {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
	} 
}
