/*
 * Plays a dialogue scene on the same set as Event0012: the same camera pose and the same six
 * actors, though only mera, rusi and radi speak. Start fills actorDic and then runs _EventStart,
 * which waits for each comv line to finish before pausing and moving on. Update sets nextFlg on
 * all actors when a new touch lands outside the event button. When the script ends, a fade leads
 * into UpdateEventFloor unless eventEndFlg is set.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Event0013 : MonoBehaviour {

	GameObject cameraObj;

	string radi;
	string mera;
	string ivan;
	string lisa;
	string kurokisi;
	string rusi;

	/// <summary>
	/// Filled once in Start; both Update and _EventStart depend on its entries.
	/// </summary>
	Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	void Start () {

		cameraObj = EventManagerScript.addCamera (new Vector3 (-18.0f, 15.0f, -6.0f));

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
		int tc = (from t in Input.touches where t.phase == TouchPhase.Began select t).Count ();
		// Every registered actor is flagged, not only the one speaking, because this class does
		// not track who is speaking.
		if (tc > 0 && CommonManagerScript.Instance.IsEventButton (Input.touches [0].position) == false) {
			foreach (KeyValuePair<string, ActorScript> kvp in actorDic) {
				kvp.Value.nextFlg = true;
			}
		}
	}

	IEnumerator _EventStart() {
		// Ten lines, each followed by a 1.5 s gap, give 15 s of gaps plus this 2 s lead-in, for 17
		// s of fixed waiting.
		yield return new WaitForSeconds(2f);

		yield return StartCoroutine (actorDic [mera].comv (2f, "人間達が9層を突破したらしいわよ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "魔王の御所までは\nまだまだあるとは言え"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "この速度は脅威だな"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [radi].comv (3f, "ルシルフルよ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [radi].comv (3f, "遠回しに言わずとも良い"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [radi].comv (2f, "命じてくれ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [radi].comv (2f, "準備はいつでも出来ておる"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "すまない、ラディルゴン"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "奴らを止めてくれ"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [radi].comv (2f, "よし、出陣だ！！"));

		yield return new WaitForSeconds(1.5f);

		// The fade is skipped entirely when eventEndFlg is already true, so UpdateEventFloor is
		// then not started from here.
		if (CommonManagerScript.Instance.eventEndFlg == false) {				
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});		
		}
	}

}
