/*
 * Cutscene with three actors after the mera battle. The boy and mera face each other, radi runs in
 * from the side, and the two bosses talk while turning toward each other and toward the boy.
 * Several steps are started without yield, so a turn or a speech bubble overlaps the next awaited
 * step. Update sets nextFlg on all three actors on each new touch outside event buttons. The
 * script ends with a one-second fade into UpdateEventFloor unless eventEndFlg is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0036 : MonoBehaviour {

	/// <summary>カメラオブジェクト</summary>
	GameObject cameraObj;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	/// <summary>親アクター：主人公</summary>
	string boy;
	/// <summary>アクター：ラディ</summary>
	string radi;
	/// <summary>アクター：メラ</summary>
	string mera;

	// Use this for initialization
	void Start () {
		cameraObj = EventManagerScript.addCamera(new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -15f));
		boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -16f), 0);
		mera = EventManagerScript.addActor(actorDic, "Prefabs/Event/mera", new Vector3 (CommonManagerScript.X_DEF, CommonManagerScript.Y_DEF, -14f), 180);
		// radi starts at x 2, away from the X_DEF column that the boy and mera share, and is
		// spawned with 0 rather than 180.
		radi = EventManagerScript.addActor(actorDic, "Prefabs/Event/radi_no_wing", new Vector3 (2f, CommonManagerScript.Y_DEF, -14f), 0);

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
		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (actorDic[mera].comv (2f, "くっ・・・強い", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[mera].comv (3f, "だけどあんた勇者って\n感じじゃないな？", false));
		// The run is awaited, so radi finishes its 3-second move before it speaks.
		yield return StartCoroutine (actorDic[radi].run (3f, new Vector3 (5f, CommonManagerScript.Y_DEF, 0f), 0f));
		// This line is not yielded. radi's one-word line plays while mera's half-second turn to
		// 270 is awaited on the next line.
		StartCoroutine (actorDic [radi].comv (2f, "メラ", false));
		yield return StartCoroutine (actorDic [mera].rotation (0.5f, 270, 0f));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[mera].comv (1.5f, "ラディ！", false));
		yield return new WaitForSeconds (0.5f);
		yield return StartCoroutine (actorDic[mera].comv (1.5f, "生きていたのか！", false));
		yield return new WaitForSeconds (1f);
		// This turn back to 180 is started but not awaited, so mera turns while her next line
		// plays.
		StartCoroutine (actorDic [mera].rotation (0.5f, 180, 0f));
		yield return StartCoroutine (actorDic [mera].comv (3f, "よし！二人いれば\nこいつを倒せるぞ！", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [mera].comv (2f, "私はまだやれる！", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [radi].comv (2f, "・・・", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [radi].comv (2f, "ここは引くぞ", false));
		// No pause comes before this turn; mera turns to 270 as soon as radi's line ends.
		yield return StartCoroutine (actorDic [mera].rotation (0.5f, 270, 0f));
		yield return StartCoroutine (actorDic[mera].comv (2f, "なぜだ！？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [mera].comv (3f, "私たちが引いたら\n魔王様はどうなる！？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [radi].comv (2f, "気になることがあるのだ", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [radi].comv (2f, "ワシらは人間について\n良く知る必要がある", false));
		yield return new WaitForSeconds (1f);
		// radi turns to 135 before addressing the boy. mera's turn back to 180 follows, with a
		// 1-second pause before her last line.
		yield return StartCoroutine (actorDic [radi].rotation (0.5f, 135, 0f));
		yield return StartCoroutine (actorDic [radi].comv (2f, "お主もそれで良いな？", false));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic [mera].rotation (0.5f, 180, 0f));
		yield return new WaitForSeconds (1f);
		yield return StartCoroutine (actorDic[mera].comv (3f, "ちっ貴様、次は無いと思えよ！", false));
		yield return new WaitForSeconds (2f);
		// As in the other events, the fade and floor update are skipped when eventEndFlg is true.
		if (!CommonManagerScript.Instance.eventEndFlg) {
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
