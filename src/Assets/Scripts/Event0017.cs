/*
 * Plays a two-actor dialogue between kurokisi and ivan, with a 1 s gap after each line. It ends
 * with ivan starting a walk that the script does not wait for. Update sets nextFlg on both actors
 * on a new touch outside the event button. One second after the walk starts, a fade into
 * UpdateEventFloor begins unless eventEndFlg is set.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Event0017 : MonoBehaviour {

	GameObject cameraObj;

	string kurokisi;
	string ivan;

	Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	void Start () {

		// As with the two actors below, the camera x of 9.5 lies halfway between x = 9 and x = 10
		// at z = -13.
		cameraObj = EventManagerScript.addCamera (new Vector3 (9.5f, 0.0f, -13.0f));

		kurokisi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/kurokisi", new Vector3 (9.0f, 0.0f, -13.0f), 90);
		// Both actors are passed 90, unlike the opposed values used for paired speakers elsewhere.
		ivan = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/ivan", new Vector3 (10.0f, 0.0f, -13.0f), 90);

		StartCoroutine (_EventStart ());
	}

	void Update () {
		int tc = (from t in Input.touches where t.phase == TouchPhase.Began select t).Count ();
		if (tc > 0 && CommonManagerScript.Instance.IsEventButton (Input.touches [0].position) == false) {
			foreach (KeyValuePair<string, ActorScript> kvp in actorDic) {
				kvp.Value.nextFlg = true;
			}
		}
	}

	IEnumerator _EventStart() {
		// Fourteen lines with a 1 s gap after each, plus this 2 s lead-in and the 1 s wait after
		// the walk, add up to 17 s of fixed waiting.
		yield return new WaitForSeconds(2f);

		yield return StartCoroutine (actorDic [kurokisi].comv (2f, "おい"));

		yield return new WaitForSeconds(1f);

		yield return StartCoroutine (actorDic [ivan].comv (2f, "なんだ？"));

		yield return new WaitForSeconds(1f);

		yield return StartCoroutine (actorDic [kurokisi].comv (2f, "俺には魔王様の考えが読めん"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [kurokisi].comv (2f, "なぜお前が六魔将なのだ"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "俺は魔王様に恩があり"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "人間など滅びれば良い"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "そう思っている"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "それで十分ではないのか？"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [kurokisi].comv (3f, "お前も人間だろう？"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "・・・"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "魔王様を思うなら俺のことより"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "ルシルフルに注意をしておけ"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [kurokisi].comv (2f, "ルシルフルだと？"));

		yield return new WaitForSeconds(1f);
		yield return StartCoroutine (actorDic [ivan].comv (2f, "・・・"));

		yield return new WaitForSeconds(1f);
		// The walk is started without yield, so the scene does not wait for it. Only 1 s passes
		// before the end check, and the walk, given 3f, may still be running when the fade begins.
		StartCoroutine (actorDic [ivan].walk (3f, new Vector3 (3f, 0f, 0f), 0f));

		yield return new WaitForSeconds(1f);

		// If eventEndFlg is already true, the coroutine ends right after the walk starts.
		if (CommonManagerScript.Instance.eventEndFlg == false) {				
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
