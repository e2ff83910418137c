/*
 * Plays a scripted dialogue scene with a fixed camera and six actors. Start fills actorDic and
 * then launches _EventStart, which has one actor's comv coroutine show each line in turn, with a
 * pause after each. Update runs alongside and, on a new touch that is not on the event button,
 * sets nextFlg on every actor. After the last line a one-second fade starts, and its callback runs
 * UpdateEventFloor, unless eventEndFlg is already set.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Event0012 : MonoBehaviour {

	GameObject cameraObj;

	string radi;
	string mera;
	string ivan;
	string lisa;
	string kurokisi;
	string rusi;

	/// <summary>
	/// Keyed by the strings addActor2 returns, which the name fields hold. Looking up a key that
	/// was never added throws KeyNotFoundException, so Start must run before the coroutine reads
	/// from it.
	/// </summary>
	Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	void Start () {

		cameraObj = EventManagerScript.addCamera (new Vector3 (-18.0f, 15.0f, -6.0f));

		// The position given to addCamera is set again here, along with the rotation, so the view
		// does not depend on how addCamera orients the camera.
		cameraObj.transform.position = new Vector3(-18.0f, 15.0f, -6.0f);
		cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46.0f, -37.0f, 0.0f));

		radi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/radi_no_wing", new Vector3 (9.0f, 0.0f, -15.5f), 0);
		mera = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/mera", new Vector3 (7.5f, 0.0f, -14.0f), 90);
		ivan = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/ivan", new Vector3 (10.5f, 0.0f, -14.0f), 270);
		lisa = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/lisa", new Vector3 (7.5f, 0.0f, -13.0f), 90);
		kurokisi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/kurokisi", new Vector3 (10.5f, 0.0f, -13.0f), 270);
		rusi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/rusi", new Vector3 (9.0f, 0.0f, -11.5f), 180);

		StartCoroutine (_EventStart ());
	}

	void Update () {
		// Counts only touches that began this frame, but the button test uses the position of
		// touches[0].
		int tc = (from t in Input.touches where t.phase == TouchPhase.Began select t).Count ();
		if (tc > 0 && CommonManagerScript.Instance.IsEventButton (Input.touches [0].position) == false) {
			foreach (KeyValuePair<string, ActorScript> kvp in actorDic) {
				kvp.Value.nextFlg = true;
			}
		}
	}

	IEnumerator _EventStart() {
		// Each yield return StartCoroutine waits for that line's coroutine to finish. The 2 s
		// lead-in plus sixteen 1.5 s gaps make 26 s of fixed waits, not counting the lines
		// themselves.
		yield return new WaitForSeconds(2f);

		yield return StartCoroutine (actorDic [radi].comv (3f, "日増しに魔王様への\n不満が高まっているぞ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [mera].comv (2f, "魔王様はまだ未熟"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [mera].comv (3f, "勇者との戦いは\n早すぎたのよ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [lisa].comv (3f, "あの戦いで六魔将に手出しを\nしないように言ったのは"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [lisa].comv (3f, "ルシルフル、お主じゃったな"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [lisa].comv (2f, "この責任どう取るおつもりか"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "どうもこうも無い"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "全ては魔王様のためにだ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "確かに致命傷を負ってしまったが"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "結果だけ見れば勇者を倒したのだ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "この経験は次の勇者\nとの戦いに役立つ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "魔王様を守っている今、\n内部分裂だけは避けねばならぬ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [kurokisi].comv (3f, "不満を言っているやつは\n殺してしまうしかない"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [kurokisi].comv (2f, "というわけだな？"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "そういうことだ"));

		yield return new WaitForSeconds(1.5f);	

		// If eventEndFlg is already true, the coroutine just ends without a fade. UpdateEventFloor
		// runs on this component, so destroying it stops that coroutine.
		if (CommonManagerScript.Instance.eventEndFlg == false) {				
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
