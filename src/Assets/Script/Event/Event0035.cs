/*
 * Cutscene before the mera boss fight, built like Event0033. The camera glide and the boy's run
 * happen together for 5 seconds, and mera introduces herself. An effect spawns and mera is
 * enlarged to 1.5x under a camera shake. The fade callback sets preBossEventKbn to 3, saves the
 * record and loads BossScene, while Update sets nextFlg on the registered actors whenever a touch
 * begins away from event buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0035 : MonoBehaviour {

	/// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	/// <summary>親アクター：主人公</summary>
	string boy;
	/// <summary>アクター：メラ</summary>
	string mera;

	// Use this for initialization
	void Start () {
		cameraObj = EventManagerScript.addCamera(new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -25f));
		boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -25f), 0);
		mera = EventManagerScript.addActor(actorDic, "Prefabs/Event/mera", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -14f), 180);

		StartCoroutine (_EventStart ());
	}
	
	// Update is called once per frame
	void Update () {
		// タップ検知
		var cnt = Input.touches.Count (t => t.phase == TouchPhase.Began);
		if (cnt > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
			foreach (var actor in actorDic) {
				actor.Value.nextFlg = true;
			}
		}

	}

	private IEnumerator _EventStart()
	{
		yield return new WaitForSeconds (1f);
		// cameraMove is not yielded. The yield on the run paces both, since each lasts 5 seconds.
		StartCoroutine (EventManagerScript.cameraMove (cameraObj, 5f, new Vector3 (0f, 0f, 10f)));
		yield return StartCoroutine (actorDic [boy].run (5f, new Vector3 (0f, 0f, 9f), 0f));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[mera].comv (2f, "お前がラディを倒した奴か？", false));
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (actorDic[mera].comv (2f, "私は六魔将の一人", false));
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (actorDic[mera].comv (2f, "真紅の猛爪 メラシュリナ！！", false));
		yield return new WaitForSeconds (1f);
		// Unlike Event0033, mera is not replaced; the same actor is only scaled, so the mera key
		// stays valid for the last line.
		EventManagerScript.addActor(actorDic, "Prefabs/Event/ArcaneSphereBlast", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -14f), 0);
		actorDic [mera].gameObject.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		iTween.ShakePosition (cameraObj, iTween.Hash ("x", 0.2f, "y", 0.2f, "time", 20f));
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (actorDic[mera].comv (2f, "ここまで来たことを\n後悔させてやる！", false));
		yield return new WaitForSeconds (2f);
		if (!CommonManagerScript.Instance.eventEndFlg) {
			// The value saved here is 3. Event0032 and Event0033 write 1 and 2 in the same
			// save-then-load order.
			Fade.Instance.FadeIn (1f, () => {
				// ボス戦前イベントフラグ更新
				DataManagerScript.Instance.recData.preBossEventKbn = 3;
				// データ保存
				SaveManagerScript.Save<RecordData>("RecordData", DataManagerScript.Instance.recData);
				// 記録保存
				PlayerPrefs.Save();
				// BGM再生
				BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
				// ボスシーンへ遷移
				UnityEngine.SceneManagement.SceneManager.LoadScene("BossScene");
			});
		}
	}

}
