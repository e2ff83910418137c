/*
 * Runs the cutscene before a boss fight. The player character and james are spawned, the camera
 * glides forward while the player runs in, and james speaks and then grows. The fade callback
 * records preBossEventKbn = 1, saves the record and loads BossScene. Update sets nextFlg on both
 * actors on each new touch away from event buttons. _EventStart addresses each actor through the
 * addActor keys stored in boy and james.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0032 : MonoBehaviour {

	/// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	/// <summary>親アクター：主人公</summary>
	string boy;
	/// <summary>アクター：ジェームズ</summary>
	string james;
	/// <summary>アクター：魔王</summary>
	string maou;
	/// <summary>アクター：玉座</summary>
	string gyokuza;

	// Use this for initialization
	void Start () {
		// The camera and boy start at the same spot, (X_DEF, Y_DEF, -25), so the camera move and
		// the run later begin together from one point.
		cameraObj = EventManagerScript.addCamera(new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -25f));
		boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -25f), 0);
		james = EventManagerScript.addActor(actorDic, "Prefabs/Event/james", new Vector3 (9f, 0f, -14f), 180);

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
		// cameraMove is started without yield, so it runs alongside the boy's run. Both take 5
		// seconds, with z values of 10 for the camera and 9 for the boy, so they end together.
		StartCoroutine (EventManagerScript.cameraMove (cameraObj, 5f, new Vector3 (0f, 0f, 10f)));
		yield return StartCoroutine (actorDic [boy].run (5f, new Vector3 (0f, 0f, 9f), 0f));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "よく来たな", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "我こそは六魔将が1人", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "巨大な体躯 ジェームズ！！", false));
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (actorDic[boy].comv (2f, "・・・", false));
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (actorDic[james].comv (2f, "あれ？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "ビビッて無い？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "これ戦う流れ？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "まじ・・・？", false));
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (actorDic[james].comv (2f, "仕方ない", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[james].comv (2f, "我の力を見せてやろう！！", false));
		yield return new WaitForSeconds (1f);
		// iTween calls are not coroutines. The 4-second wait below is what holds the script until
		// the 4-second scale-up to 2x has played. The 20-second shake keeps going through the
		// following lines.
		iTween.ShakePosition (cameraObj, iTween.Hash ("x", 0.2f, "y", 0.2f, "time", 20f));
		iTween.ScaleTo (actorDic [james].gameObject, iTween.Hash ("x", 2f, "y", 2f, "z", 2, "time", 4));
		yield return new WaitForSeconds (4f);
		yield return StartCoroutine (actorDic[james].comv (2f, "逃げようったって\nもう遅いんだからな！", false));
		yield return new WaitForSeconds (2f);
		if (!CommonManagerScript.Instance.eventEndFlg) {
			// Order matters inside the callback. preBossEventKbn is set before Save so the saved
			// RecordData carries 1. PlayerPrefs.Save then writes PlayerPrefs to disk, and the
			// scene load comes last.
			Fade.Instance.FadeIn (1f, () => {
				// ボス戦前イベントフラグ更新
				DataManagerScript.Instance.recData.preBossEventKbn = 1;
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
