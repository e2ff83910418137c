/*
 * Cutscene after the radi battle. The boy and radi stand close together at z -16 and -14, with the
 * camera at -15 just in front of the boy. radi speaks while the boy answers only with silence. The
 * fade callback then switches the BGM, sets the next event number and map, and loads EventScene.
 * Update sets nextFlg on both actors on each touch that begins outside an event button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0034 : MonoBehaviour {

	/// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	/// <summary>親アクター：主人公</summary>
	string boy;
	/// <summary>アクター：ラディ</summary>
	string radi;

	// Use this for initialization
	void Start () {
		cameraObj = EventManagerScript.addCamera(new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -15f));
		boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -16f), 0);
		radi = EventManagerScript.addActor(actorDic, "Prefabs/Event/radi_no_wing", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -14f), 180);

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
		// There is no movement in this event; it is speech only, with a 1-second gap after every
		// line.
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[radi].comv (2f, "何ということだ・・・", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[radi].comv (2f, "このワシを倒すとは・・・", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[radi].comv (2f, "さぁトドメを刺せ！", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[boy].comv (2f, "・・・", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[radi].comv (2f, "どうしたのだ！", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[radi].comv (3f, "トドメを刺さないと\n言うのか・・・？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[radi].comv (2f, "・・・", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[radi].comv (3f, "ワシを生かしたこと\n後悔するでないぞ", false));
		yield return new WaitForSeconds (1f);
		if (!CommonManagerScript.Instance.eventEndFlg) {
			Fade.Instance.FadeIn (1f, () => {
				// BGM再生
				BGMManagerScript.Instance.PlayEventBGM1(3f, true);
				// 次のイベントを開始
				CommonManagerScript.Instance.eventNo = 10;
				// eventNo (10) and eventMapNo (3) are both set before LoadScene, so they are
				// already in place when EventScene starts. Unlike the pre-boss endings, no record
				// is saved here.
				CommonManagerScript.Instance.eventMapNo = 3;
				UnityEngine.SceneManagement.SceneManager.LoadScene("EventScene");
			});
		}
	}

}
