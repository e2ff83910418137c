/*
 * Plays a one-actor monologue. Start places the camera with the same position and tilt as
 * Event0029 and spawns rusi. _EventStart then yields through each speech line in turn, while
 * Update sets nextFlg whenever a touch begins outside an event button. The script ends with a
 * one-second fade into UpdateEventFloor unless eventEndFlg is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0031 : MonoBehaviour {

	/// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	/// <summary>アクター：ルシ</summary>
	string rusi;

	// Use this for initialization
	void Start () {
		cameraObj = EventManagerScript.addCamera(new Vector3 (-18f, 15f, -6f));
		cameraObj.transform.position = new Vector3 (-18f, 15f, -6f);
		cameraObj.transform.rotation = Quaternion.Euler (new Vector3 (46f, -37f, 0f));

		// rusi is spawned at z -11.5 with 180. It is the only entry in actorDic, so taps handled
		// in Update reach just this actor.
		rusi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/rusi", new Vector3 (9f, 0f, -11.5f), 180);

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
		// A 2-second lead-in precedes the first line. After that, each of the nine lines is
		// followed by a 1.5-second wait, giving 13.5 seconds of fixed pauses beyond the lead-in.
		yield return new WaitForSeconds (2f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "ふふふ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "ついに我だけとなってしまったか", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "六魔将とは本当に使えぬ奴らよ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "だが", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "あと少し、あと少しで", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "ワレの計カクがジョウ就", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "ジョウジュ・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "ジョウジュ？", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "コノ体ではモウ限界か・・・", false));
		yield return new WaitForSeconds (1.5f);
		// The ending follows the same rule as the other events: nothing further happens when
		// eventEndFlg is true.
		if (!CommonManagerScript.Instance.eventEndFlg) {
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
