/*
 * Plays a three-actor cutscene. Start places the camera and the actors, keeps each actor in
 * actorDic under the key from addActor2, and starts _EventStart. The coroutine plays lines
 * strictly one after another; each comv call is awaited and followed by a 1 s pause, and two of
 * the lines come from the player's stored name. Meanwhile, Update sets nextFlg on every actor on a
 * new touch outside the event button. The sequence ends by fading and, unless eventEndFlg is set,
 * starting UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.SceneManagement;

public class Event0007 : MonoBehaviour {

	GameObject cameraObj = null;

	private string boy1 = null;
	private string shonin4 = null;
	private string arisu = null;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();  

    // Use this for initialization
    void Start () {

		//カメラ追加
		cameraObj = EventManagerScript.addCamera(new Vector3(-2.5f, 0.0f, -4.5f));

		//アクター追加
		boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3 (-3.5f, 0.0f, -4.0f), 135);
		shonin4 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/syouninn4", new Vector3 (-1.5f, 0.0f, -4.0f), 225);
		arisu = EventManagerScript.addActor2(actorDic, "Prefabs/Event/arisu", new Vector3 (-2.5f, 0.0f, -5.5f), 0);

		// This must follow the addActor2 calls, because the coroutine indexes actorDic once it
		// passes its first wait.
		StartCoroutine(_EventStart ());  
    }

    void Update () {
		//タッチを認識するので入れたくないところはここに記載する(TouchPanelは除外)
		int count = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        // Only the first listed touch is checked against the event button, even if another touch
        // is the one that began.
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

		yield return new WaitForSeconds(2.0f);

		yield return StartCoroutine(actorDic[arisu].comv(1.5f, "ええ！？",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(4.0f, "暴虐の魔王ベルゼアスを\n知らないですって！？",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[shonin4].comv(4.0f, "私は別の大陸から来たので\nこの辺のことには疎くてですね・・・",false));
		yield return new WaitForSeconds(1.0f);

		// The text shown is userData.name alone, with nothing added to it.
		yield return StartCoroutine(actorDic[arisu].comv(2.0f, DataManagerScript.Instance.userData.name,false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "あなたもきっと忘れているわよね",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "ベルゼアスは私たちが住むこの大陸で",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "破壊や殺人など暴虐の\n限りをし尽くした魔王よ",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "とても、とても恐ろしい存在なのだけれど",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "先日勇者アレク様が\n命を賭して戦い",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "致命傷を与えたため",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(4.0f, "この村の近くの迷宮に\n身を隠すこととなったのよ",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "勇者様の戦いを無駄にしないためにも",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "みんな必死で迷宮を攻略しているの",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[shonin4].comv(3.0f, "なるほど",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[shonin4].comv(3.0f, "私も出来る限り協力しましょう",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[arisu].comv(3.0f, "そうしてもらえると助かるわ",false));
		yield return new WaitForSeconds(1.0f);

		// The name is joined to fixed text, and the \n puts the rest on a second line.
		yield return StartCoroutine(actorDic[arisu].comv(3.0f, DataManagerScript.Instance.userData.name + "も\n攻略がんばってね",false));
		yield return new WaitForSeconds(1.0f);

		// The floor update starts from the fade callback only when eventEndFlg is false.
		if (!CommonManagerScript.Instance.eventEndFlg) {
            Fade.Instance.FadeIn(1.0f, delegate {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
	} 
}
