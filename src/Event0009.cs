/*
 * Plays a short cutscene. Start adds the camera and three actors to actorDic and starts
 * _EventStart. The coroutine opens with four moves running in parallel and shifts the mob
 * slightly. It then plays awaited lines with 1 s gaps, two of which insert the player's name.
 * Update raises nextFlg on every actor on a new touch outside the event button. The scene ends
 * with a fade and, unless eventEndFlg is set, UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.SceneManagement;

public class Event0009 : MonoBehaviour {

	GameObject cameraObj = null;

	private string boy1 = null;
	private string mob = null;
	private string arisu = null;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();  

    // Use this for initialization
    void Start () {

		//カメラ追加
		cameraObj = EventManagerScript.addCamera(new Vector3(22.0f, 0.0f, -17.0f));

		//アクター追加
		arisu = EventManagerScript.addActor2(actorDic, "Prefabs/Event/arisu", new Vector3 (15.5f, 0.0f, -17.0f), 90);
		boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3 (22.5f, 0.0f, -17.0f), 90);
		// boy1 and mob start 0.5 apart on x with opposite facing values, 90 and 270.
		mob = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mob", new Vector3 (23.0f, 0.0f, -17.0f), 270);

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

		StartCoroutine(actorDic[boy1].walk(2.0f,new Vector3(-3.0f,0,0),0.0f));
		StartCoroutine(actorDic[mob].walk(2.0f,new Vector3(-3.0f,0,0),0.0f));
		StartCoroutine(actorDic[arisu].walk(2.0f,new Vector3(2.5f,0,0),0.0f));
		StartCoroutine(EventManagerScript.cameraMove(cameraObj, 2.0f, new Vector3(-3.0f,0.0f,0.0f)));

		yield return new WaitForSeconds(2.0f);

		// This step is not awaited, but the 0.5 s wait that follows equals its duration.
		StartCoroutine(actorDic[mob].walk(0.5f,new Vector3(-0.5f,0,-0.5f),0.0f));
		yield return new WaitForSeconds(0.5f);

		// The turn is not awaited, so it overlaps arisu's first line.
		StartCoroutine(actorDic[mob].rotation(0.5f,270,0.0f));

		yield return StartCoroutine(actorDic[arisu].comv(2.0f, "あら、お二人さん",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(2.0f, "珍しい組み合わせね",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[mob].comv(2.0f, DataManagerScript.Instance.userData.name + "さんには先ほど",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[mob].comv(3.0f, "魔族に襲われていた所を\n助けて頂いたんです",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(2.0f, DataManagerScript.Instance.userData.name + "さん\nありがとうございます",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(2.0f, "じゃあこれから神父さんの所へ？",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[mob].comv(2.0f, "そうですね、怪我をしたので",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[mob].comv(2.0f, "少し診てもらおうかと思っています",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(2.0f, "早く治るといいわね",false));
		yield return new WaitForSeconds(1.0f);

		// Nothing follows if eventEndFlg is set.
		if (!CommonManagerScript.Instance.eventEndFlg) {
            Fade.Instance.FadeIn(1.0f, delegate {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
	} 
}
