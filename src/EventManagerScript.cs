/*
 * Runs the event scene. Start clears eventEndFlg, uncovers the screen over one second, and
 * attaches the type named Event plus the four-digit eventNo. If no such type exists, it calls
 * EndEvent after one second. EndEvent acts only once: it covers the screen, then NextScene picks
 * where to go from the event number. Boss-preceding events record their index and open BossScene,
 * first-play events save the next PrepareData stage or chain to another event, and the rest return
 * to town or the floor. The static helpers spawn cameras, actors and effects for event scripts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントシーンの管理（EventSceneのオブジェクト）
/// CommonManagerScript.eventNo のイベントスクリプト EventNNNN を開始する
/// スキップ、スクリプトのないイベントは EndEvent で各イベントの最後と同じ遷移をする
/// </summary>
public class EventManagerScript : MonoBehaviour {

	/// <summary>
	/// Set on every Awake without a duplicate check, so it points at the most recent event scene's
	/// manager.
	/// </summary>
	public static EventManagerScript Instance { get; private set; }

	//ボス戦前イベント（順に preBossEventKbn 1～8）
	private static readonly int[] BOSS_EVENT = { 32, 33, 35, 37, 38, 41, 43, 56 };

	void Awake () {
		Instance = this;
	}

	void Start () {
		CommonManagerScript.Instance.eventEndFlg = false;
		Fade.Instance.FadeOut (1.0f);

		// The "0000" format zero-pads, so eventNo 8 becomes Event0008.
		string scriptName = "Event" + CommonManagerScript.Instance.eventNo.ToString ("0000");
		// With a bare name, Type.GetType searches only the calling assembly and mscorlib, so an
		// event class must sit in this assembly with no namespace.
		Type type = Type.GetType (scriptName);
		if (type != null) {
			gameObject.AddComponent (type);
		} else {
			//スクリプトのないイベント(1～5, 78～80)は続きへ進める
			Debug.Log ("イベントスクリプトがありません: " + scriptName);
			// EndEvent is invoked by name; the one-second delay matches the fade-out started
			// above.
			Invoke ("EndEvent", 1.0f);
		}
	}

	//カメラ追加（posを後ろ上から見る）
	public static GameObject addCamera (Vector3 pos) {
		GameObject cameraObj = Instantiate (Resources.Load ("Prefabs/Camera/EventCamera") as GameObject);
		// The camera sits 2.5 up and 6 back on z from pos, pitched down 15 degrees; for example,
		// pos (0,0,0) puts it at (0,2.5,-6).
		cameraObj.transform.position = pos + new Vector3 (0.0f, 2.5f, -6.0f);
		cameraObj.transform.rotation = Quaternion.Euler (15.0f, 0.0f, 0.0f);
		return cameraObj;
	}

	//アクター追加（プレハブの大きさのまま：ボス、エフェクト）
	public static string addActor (Dictionary<string, ActorScript> actorDic, string path, Vector3 pos, int yAngle) {
		return add (actorDic, path, pos, yAngle, 0);
	}

	//アクター追加（人物：等身大にそろえる）
	public static string addActor2 (Dictionary<string, ActorScript> actorDic, string path, Vector3 pos, int yAngle) {
		return add (actorDic, path, pos, yAngle, 1);
	}

	//アクター追加（途中から現れる：0から等身大へ大きくなる）
	public static string addActor3 (Dictionary<string, ActorScript> actorDic, string path, Vector3 pos, int yAngle) {
		return add (actorDic, path, pos, yAngle, 2);
	}

	private static string add (Dictionary<string, ActorScript> actorDic, string path, Vector3 pos, int yAngle, int kbn) {
		GameObject obj = Instantiate (Resources.Load (path) as GameObject);
		obj.transform.position = pos;
		obj.transform.rotation = Quaternion.Euler (0, yAngle, 0);
		// kbn 0 keeps the prefab's scale, 1 forces scale 1, and 2 also forces 1 here before being
		// zeroed below to grow.
		if (kbn > 0) {
			obj.transform.localScale = new Vector3 (1, 1, 1);
		}
		// An ActorScript already on the prefab is reused; otherwise one is added, so every
		// dictionary entry has one.
		ActorScript actor = obj.GetComponent<ActorScript> ();
		if (actor == null) {
			actor = obj.AddComponent<ActorScript> ();
		}
		if (kbn == 2) {
			obj.transform.localScale = Vector3.zero;
			// grow runs on the actor component and also checks target for null each frame.
			actor.StartCoroutine (grow (obj.transform, 0.5f));
		}

		//キーは名前＋連番
		string key = obj.name;
		// A first Obj(Clone) keeps its name, a second becomes Obj(Clone)1, a third Obj(Clone)2;
		// callers must use the returned key.
		for (int i = 1; actorDic.ContainsKey (key); i++) {
			key = obj.name + i;
		}
		actorDic.Add (key, actor);
		return key;
	}

	private static IEnumerator grow (Transform target, float time) {
		float t = 0;
		while (t < time && target != null) {
			t += Time.deltaTime;
			// Scale is t/time capped at 1. With time 0.5 and 0.1-second frames it goes 0.2, 0.4
			// and so on, and the last write is exactly 1 unless the target was destroyed.
			target.localScale = Vector3.one * Mathf.Min (t / time, 1f);
			yield return null;
		}
	}

	//エフェクト追加（しばらくして消える）
	public static void addEffect (string path, Vector3 pos) {
		GameObject obj = Instantiate (Resources.Load (path) as GameObject);
		obj.transform.position = pos;
		// The effect is destroyed after 3 seconds, however long it plays.
		Destroy (obj, 3.0f);
	}

	//カメラをtime秒でdeltaだけ動かす
	public static IEnumerator cameraMove (GameObject cameraObj, float time, Vector3 delta) {
		Vector3 start = cameraObj.transform.position;
		float t = 0;
		while (t < time && cameraObj != null) {
			t += Time.deltaTime;
			// The move is linear from the start captured at the first call. The last frame clamps
			// to start+delta, so repeated calls add their deltas.
			cameraObj.transform.position = start + delta * Mathf.Min (t / time, 1f);
			yield return null;
		}
	}

	/// <summary>
	/// イベント終了（スキップボタン、スクリプトのないイベント）
	/// eventEndFlg を立て（イベント側の終了処理は動かない）、イベントの最後と同じ遷移をする
	/// </summary>
	public void EndEvent () {
		// A second call, such as a repeated skip press, returns here and never starts another
		// transition.
		if (CommonManagerScript.Instance.eventEndFlg) {
			return;
		}
		CommonManagerScript.Instance.eventEndFlg = true;
		// NextScene runs only after the fade-in has fully covered the screen.
		Fade.Instance.FadeIn (1.0f, () => {
			NextScene (CommonManagerScript.Instance.eventNo);
		});
	}

	private void NextScene (int no) {
		CommonManagerScript cm = CommonManagerScript.Instance;
		BGMManagerScript bgm = BGMManagerScript.Instance;

		//ボス戦前イベント → ボス戦
		int boss = Array.IndexOf (BOSS_EVENT, no) + 1;
		if (boss > 0) {
			DataManagerScript.Instance.recData.preBossEventKbn = boss;
			// The record is saved and flushed before BossScene loads.
			SaveManagerScript.Save<RecordData> ("RecordData", DataManagerScript.Instance.recData);
			PlayerPrefs.Save ();
			bgm.PlayRokumaBGM (3.0f, true);
			SceneManager.LoadScene ("BossScene");
			return;
		}
		//宿屋で閲覧中のスクリプトのないイベント → 街
		if (cm.browsingFlg && (no <= 5 || no >= 78)) {
			ToTown ();
			return;
		}

		// The opening chain runs 76 to event 2, 2 to 3, 3 to 4, 4 to 5, and 5 to 77; 77 then
		// enters the battle and saves stage 0, while event 1 leads to the tutorial.
		switch (no) {
		//初回プレイ（LoadObjScriptの firstPlayKbn の順）: 1 → チュートリアル
		case 1:
			SavePrepare (2);
			cm.hp = 500;
			cm.sp = 500;
			bgm.PlayDungeon1BGM (3.0f, true);
			SceneManager.LoadScene ("TutorialScene");
			break;
		case 2:
			SavePrepare (5);
			NextEvent (3, 2);
			break;
		case 3:
			SavePrepare (6);
			bgm.PlayEventBGM1 (3.0f, true);
			NextEvent (4, 3);
			break;
		case 4:
			NextEvent (5, 3);
			break;
		case 5:
			NextEvent (77, 2);
			break;
		case 8:
			// Outside browsing, event 8 stops the BGM and shows EvalBox instead of changing scene.
			if (!cm.browsingFlg) {
				//評価画面
				bgm.StopBGM ();
				GameObject evalPrefab = Instantiate (Resources.Load ("Prefabs/Menu/EvalBox") as GameObject);
				GameObject evalParent = GameObject.Find ("EvalCanvas").transform.FindChild ("MainPanel").gameObject;
				evalPrefab.transform.SetParent (evalParent.transform);
				evalPrefab.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
				evalPrefab.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0.0f, 0.0f);
			} else {
				ToTown ();
			}
			break;
		case 34:
			bgm.PlayEventBGM1 (3.0f, true);
			NextEvent (10, 3);
			break;
		case 40:
			bgm.PlayEventBGM1 (3.0f);
			NextEvent (11, 3);
			break;
		case 52:
			// Event 52 goes straight on to event 53 on map 9.
			NextEvent (53, 9);
			break;
		case 57:
			bgm.PlayMaouBGM (3.0f, true);
			SceneManager.LoadScene ("BossScene");
			break;
		case 76:
			SavePrepare (4);
			bgm.PlayEventBGM2 (3.0f, true);
			NextEvent (2, 1);
			break;
		case 77:
			if (cm.browsingFlg) {
				ToTown ();
			} else {
				SavePrepare (0);
				bgm.PlayDungeon1BGM (3.0f, true);
				SceneManager.LoadScene ("BattleScene");
			}
			break;
		case 78:
			ToTown ();
			break;
		//初回プレイの続き（ResultBackScriptの firstPlayKbn 8 → 79、LoadObjScriptの 9 → 80）：次の段階を保存して街へ
		case 79:
			SavePrepare (9);
			ToTown ();
			break;
		case 80:
			SavePrepare (0);
			ToTown ();
			break;
		default:
			//フロアのイベント → 迷宮へ戻る（閲覧中は街）
			CommonManagerScript.Instance.StartCoroutine (cm.UpdateEventFloor ());
			break;
		}
	}

	private void SavePrepare (int kbn) {
		// Saved and flushed at once, so the stage is written before the scene changes.
		SaveManagerScript.Save<PrepareScript.PrepareData> ("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = kbn });
		PlayerPrefs.Save ();
	}

	private void NextEvent (int eventNo, int mapNo) {
		// Both values are set before EventScene reloads, because the new manager's Start reads
		// eventNo.
		CommonManagerScript.Instance.eventNo = eventNo;
		CommonManagerScript.Instance.eventMapNo = mapNo;
		SceneManager.LoadScene ("EventScene");
	}

	private void ToTown () {
		if (CommonManagerScript.Instance.browsingFlg) {
			// The flag is cleared here, so browsing does not carry on past this return to town.
			SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.browsing;
			CommonManagerScript.Instance.browsingFlg = false;
		}
		BGMManagerScript.Instance.PlayTownBGM (3.0f, false, true);
		SceneManager.LoadScene ("MainScene");
	}
}
