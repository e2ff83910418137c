/*
 * Plays a fixed two-character dialogue cutscene. Start places a camera, spawns two actors into
 * actorDic and keeps the keys that come back, then launches _EventStart. _EventStart steps through
 * movement, turns and speech lines one at a time by yielding on each actor coroutine. Update runs
 * every frame alongside it and, on a new touch that is not on an event button, sets nextFlg on
 * every actor in actorDic. When the script finishes and eventEndFlg is still false, a one-second
 * fade leads into UpdateEventFloor.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0029 : MonoBehaviour {

	/// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;

	/// <summary>
	/// Maps the keys returned by addActor2 to the spawned actors. rusi and kurokisi hold those
	/// keys, so every actorDic lookup in _EventStart relies on Start having run first.
	/// </summary>
	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	/// <summary>アクター：ルシ</summary>
	string rusi;
	/// <summary>アクター：黒騎士</summary>
	string kurokisi;

	// Use this for initialization
	void Start () {
		// After creation, position and rotation are set explicitly here, so the opening framing is
		// fixed by these values: a 46 degree downward tilt turned -37 degrees.
		cameraObj = EventManagerScript.addCamera(new Vector3 (-18f, 15f, -6f));
		cameraObj.transform.position = new Vector3 (-18f, 15f, -6f);
		cameraObj.transform.rotation = Quaternion.Euler (new Vector3 (46f, -37f, 0f));

		// Both actors stand at x 9, four units apart on z (-13 and -17). kurokisi is spawned with
		// 180 and rusi with 0.
		rusi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/rusi", new Vector3 (9f, 0f, -13f), 0);
		kurokisi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/kurokisi", new Vector3 (9f, 0f, -17f), 180);

		StartCoroutine (_EventStart ());
	}
	
	// Update is called once per frame
	void Update () {
		// タップ検知
		var cnt = Input.touches.Count (t => t.phase == TouchPhase.Began);
		// cnt counts the touches that began this frame, but the button check tests only the first
		// touch's position. The flag is then set on all actors, not just the one speaking.
		if (cnt > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
			foreach (var actor in actorDic) {
				actor.Value.nextFlg = true;
			}
		}

	}

	private IEnumerator _EventStart()
	{
		// Each step is yielded, so the next one starts only after the current actor coroutine
		// ends. The fixed pauses between lines add up to 34 seconds on top of the speech time: one
		// 1-second wait and twenty-two 1.5-second waits.
		yield return StartCoroutine (actorDic[kurokisi].walk (4f, new Vector3 (0f, 0f, 2.5f), 0f));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[kurokisi].comv (2f, "ルシ、目覚めたか？", false));
		yield return new WaitForSeconds (1.5f);
		// rusi turns to 180, the angle kurokisi was spawned with, before its first line.
		yield return StartCoroutine (actorDic[rusi].rotation (0.5f, 180, 0f));
		yield return StartCoroutine (actorDic[rusi].comv (2f, "レオヴォルト・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "俺は・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (2f, "何も言うな", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (2f, "もう大丈夫だ", false));
		yield return new WaitForSeconds (1.5f);
		// Texts split over two lines with \n are given 3 instead of 2 as their first argument.
		yield return StartCoroutine (actorDic[kurokisi].comv (3f, "魔王様は俺たちが\n思うよりずっと強い", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (3f, "なぜなら六魔将全員が\n生きているのだから", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (3f, "殺気立った相手を生かすのは\n殺すより難しい", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (3f, "魔王様は我ら全員に\nそれをやってのけたのだ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "そうだな・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (2f, "それより", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (3f, "お前に憑りついていた\n「アレ」は一体何なんだ？", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "「闇」", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (3f, "いにしえよりこの世の\n全ての命を奪ってきた存在だ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (2f, "闇・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "奴を倒すには魔族だけでは無理だ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "憎しみが奴の力の根源なのだ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "人間と魔族、憎しみを忘れ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "力を合わせ無ければ", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[rusi].comv (2f, "奴を討つことは出来ないだろう・・・", false));
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[kurokisi].comv (2f, "・・・", false));
		yield return new WaitForSeconds (1.5f);
		// The closing fade and floor update run only when eventEndFlg is false; otherwise the
		// coroutine simply ends here.
		if (!CommonManagerScript.Instance.eventEndFlg) {
			// UpdateEventFloor is started inside the fade's completion callback through this
			// component's StartCoroutine, so it begins only when FadeIn invokes that callback.
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
