/*
 * Plays a monologue for a single actor: nekuroko speaks nine lines in sequence through comv. A
 * touch outside the event button sets nextFlg on that actor. After the last line, a fade starts
 * UpdateEventFloor unless eventEndFlg is set.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Event0015 : MonoBehaviour {

	GameObject cameraObj;

	string nekuroko;

	Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	void Start () {

		// The camera is created at exactly the actor's position below.
		cameraObj = EventManagerScript.addCamera (new Vector3 (16.0f, 0.0f, -28.5f));

		nekuroko = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/nekuroko", new Vector3 (16.0f, 0.0f, -28.5f), 180);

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
		yield return new WaitForSeconds(2f);

		yield return StartCoroutine (actorDic [nekuroko].comv (2f, "お兄様・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (2f, "確かにこの村付近から"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (3f, "お兄様の反応があるのに\nどこにもいない・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (2f, "一体どこに行って\nしまったのでしょうか・・・"));

		// This is the only gap of 3 s instead of 1.5 s, giving 8 × 1.5 + 3 = 15 s of gaps plus the
		// 2 s lead-in.
		yield return new WaitForSeconds(3f);

		yield return StartCoroutine (actorDic [nekuroko].comv (2f, "もしや迷宮にいるのでしょうか・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (1.5f, "・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (2f, "許されなくてもいい"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (3f, "それでも私はお兄様に\n会わなければいけない"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [nekuroko].comv (2f, "例え何があったとしても"));

		yield return new WaitForSeconds(1.5f);

		// When eventEndFlg is true, the scene ends here with no fade or floor update.
		if (CommonManagerScript.Instance.eventEndFlg == false) {
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
