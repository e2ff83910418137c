/*
 * Plays a cutscene that ends either in an evaluation box or in a return to MainScene. Start spawns
 * the camera and two actors and starts _EventStart. That coroutine first sets nekuroko running and
 * the camera moving together, then steps through awaited lines, two instant camera cuts and a
 * chain of turns. Update raises nextFlg on every actor on a new touch outside the event button.
 * After the last line, unless eventEndFlg is set, a fade runs and its callback branches on
 * browsingFlg.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.SceneManagement; //sceneを切り替える処理が入っているのでusingする

public class Event0008 : MonoBehaviour {

	GameObject cameraObj = null;

	private string boy1 = null;
	private string nekuroko = null;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();  

    // Use this for initialization
    void Start () {

		//カメラ追加
		cameraObj = EventManagerScript.addCamera(new Vector3(24.0f, 0.0f, -28.5f));

		//アクター追加
		boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3 (15.5f, 0.0f, -28.5f), 90);
		nekuroko = EventManagerScript.addActor2(actorDic, "Prefabs/Event/nekuroko", new Vector3 (25.0f, 0.0f, -28.5f), 270);

		StartCoroutine(_EventStart ());  
    }

    void Update () {
		//タッチを認識するので入れたくないところはここに記載する(TouchPanelは除外)
		int count = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
			foreach (KeyValuePair<string, ActorScript> pair in actorDic) {
				pair.Value.nextFlg = true;
			}	
		}
	}

	//=================

	IEnumerator _EventStart () {
		//イベントの最初の処理

		StartCoroutine(actorDic[nekuroko].run(5.0f,new Vector3(-8.0f,0,0),0.0f));
		// The camera gets the same 5.0 duration and the same (-8, 0, 0) vector as the run, and
		// both start without yield. The 2.0 s wait therefore lets the first line begin while both
		// are still in progress.
		StartCoroutine(EventManagerScript.cameraMove(cameraObj, 5.0f, new Vector3(-8.0f,0.0f,0.0f)));

		yield return new WaitForSeconds(2.0f);

		// Only these first two lines pass true, and they run back to back with no wait between
		// them.
		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "お兄様…",true));
		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "一体どこへ行って\nしまわれたのですか…",true));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "あら？あなたは？",false));
		yield return new WaitForSeconds(3.0f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, DataManagerScript.Instance.userData.name + "さんと\n言うのですね",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[nekuroko].comv(3.0f, "私はネクロマンサーの\nヴィオラと申します",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "私と同じような恰好の\n男の人を探しているんですが",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "何か知らないでしょうか？",false));
		yield return new WaitForSeconds(1.0f);

		// Setting position and rotation directly cuts to this view within one frame instead of
		// moving the camera there.
		cameraObj.transform.position = new Vector3(7.2f, 3.0f, -69.0f);
		cameraObj.transform.rotation = Quaternion.Euler (new Vector3 (17, 66, 0));
		yield return new WaitForSeconds(1.0f);

		// Four awaited turns of 0.5 each run in the order 180, 90, 0, 270, taking 2.0 s in all
		// before the 1.0 s pause.
		yield return StartCoroutine(actorDic[nekuroko].rotation(0.5f,180,0.0f));
		yield return StartCoroutine(actorDic[nekuroko].rotation(0.5f,90,0.0f));
		yield return StartCoroutine(actorDic[nekuroko].rotation(0.5f,0,0.0f));
		yield return StartCoroutine(actorDic[nekuroko].rotation(0.5f,270,0.0f));
		yield return new WaitForSeconds(1.0f);

		cameraObj.transform.position = new Vector3(7.2f, 16.0f, -77.2f);
		cameraObj.transform.rotation = Quaternion.Euler (new Vector3 (55, -0.75f, 0));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[boy1].comv(2.0f, "・・・",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "そうですか・・・",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "分かりました",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[nekuroko].comv(2.0f, "では何かご縁があればまた",false));
		yield return new WaitForSeconds(1.5f);

		if (!CommonManagerScript.Instance.eventEndFlg) {
            // Unlike the other endings, this callback never calls UpdateEventFloor.
            Fade.Instance.FadeIn(1.0f, delegate {
                //フェードが終わったら実行する処理

				if (!CommonManagerScript.Instance.browsingFlg) {
					//BGMを止める
					BGMManagerScript.Instance.StopBGM ();

					//評価画面追加
					GameObject evalPrefab = Instantiate (Resources.Load ("Prefabs/Menu/EvalBox") as GameObject);
					// GameObject.Find returns null when no active EvalCanvas exists, and FindChild
					// searches only direct children, so the canvas and its MainPanel must be
					// present at this point.
					GameObject evalParent = GameObject.Find ("EvalCanvas").transform.FindChild ("MainPanel").gameObject;
					evalPrefab.transform.SetParent (evalParent.transform);
					// SetParent keeps the world position by default, so scale and anchoredPosition
					// are set afterwards to size the box at 1.5 and place it on its anchors.
					evalPrefab.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
					RectTransform rectTrans = evalPrefab.GetComponent<RectTransform> ();
					rectTrans.anchoredPosition = new Vector2 (0.0f, 0.0f);
				} else {
					//街に戻る
					SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.browsing;
					// The flag tested above is cleared here, after sceneType is set and before
					// LoadScene replaces the scene.
					CommonManagerScript.Instance.browsingFlg = false;

					//BGMを再生する
					BGMManagerScript.Instance.PlayTownBGM (3.0f, false, true);
					SceneManager.LoadScene ("MainScene");
				}
            });
        }
	}
}
