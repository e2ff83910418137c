/*
 * Plays a two-actor dialogue in which james and zombie take turns through their comv coroutines,
 * with a 1 s pause after each line. Update flags both actors' nextFlg on a new touch that is
 * outside the event button. The closing exchange runs two lines at once before the fade into
 * UpdateEventFloor.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Event0014 : MonoBehaviour {

	GameObject cameraObj;

	string james;
	string zombie;

	Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	void Start () {

		// The camera x of 9.5 is the midpoint of the actors' x values, (9 + 10) / 2, and the
		// camera shares their z of -13.
		cameraObj = EventManagerScript.addCamera (new Vector3 (9.5f, 0.0f, -13.0f));

		james = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/james", new Vector3 (9.0f, 0.0f, -13.0f), 135);
		// The two actors are passed 135 and 225, values that sit 45 either side of 180.
		zombie = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/zombie", new Vector3 (10.0f, 0.0f, -13.0f), 225);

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

		yield return StartCoroutine (actorDic [james].comv (2f, "はぁ"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [zombie].comv (2f, "どうした？"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [james].comv (2f, "いやー"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [james].comv (3f, "人間って野蛮だなと思ってさ"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [james].comv (3f, "なんでやつら魔族と見るや\n襲ってくるのかなぁ"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [zombie].comv (3f, "人間とは言え\n怪我させちゃったり"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [zombie].comv (3f, "殺しちゃったりしたら\nやっぱ気分悪いよな"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [james].comv (3f, "でも降りかかる火の粉は\n払わないといけないしな"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [zombie].comv (2f, "魔王様のこと\nあーだこーだ言えないな"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [james].comv (2f, "確かにな"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [zombie].comv (3f, "まぁこんなこと上に\n聞かれたら大変だし"));

		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine (actorDic [zombie].comv (3f, "下っ端は本当大変だわ"));

		yield return new WaitForSeconds(1.0f);
		// This coroutine is started without yield, so it runs at the same time as the next one.
		// The scene waits only for james's line, and zombie's may still be running when the pause
		// begins.
		StartCoroutine (actorDic [zombie].comv (2f, "はぁ"));

		yield return StartCoroutine (actorDic [james].comv (2f, "はぁ"));
		yield return new WaitForSeconds(1.0f);

		// With 2 s of lead-in, twelve 1 s gaps and the final 1 s wait, the fixed waits total 15 s
		// before this check.
		if (CommonManagerScript.Instance.eventEndFlg == false) {				
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
