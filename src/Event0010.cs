/*
 * Plays a one-speaker cutscene. Start places the camera and two actors in actorDic and starts
 * _EventStart, which shows lady3's lines one at a time. Each line is awaited and followed by a 1.5
 * s pause, and the first line is built from the player's name. Update sets nextFlg on every actor
 * on a new touch outside the event button. The end fades and, unless eventEndFlg is set, starts
 * UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.SceneManagement;

public class Event0010 : MonoBehaviour {

	GameObject cameraObj = null;

	private string boy1 = null;
	private string lady3 = null;

	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();  

    // Use this for initialization
    void Start () {

		//カメラ追加
		cameraObj = EventManagerScript.addCamera(new Vector3(32.0f, 0.0f, -24.0f));

		//アクター追加
		lady3 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lady3", new Vector3 (32.5f, 0.0f, -23.5f), 270);
		boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3 (30.6f, 0.0f, -23.5f), 90);

		StartCoroutine(_EventStart ());  
    }

    void Update () {
		//タッチを認識するので入れたくないところはここに記載する(TouchPanelは除外)
		int count = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        // The button test uses the position of touches[0] only.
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

		// The player's name is joined to fixed text, and the \n splits it onto two lines.
		yield return StartCoroutine(actorDic[lady3].comv(2.0f, DataManagerScript.Instance.userData.name + "さん\n聞いたわよ",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "今度は本当に六魔将の一人",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "獄炎の轟竜 ラディルゴンを",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "倒したんだってね！",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "これで魔王に一歩近づいたわね！",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(2.0f, "皆の士気も上がっているわ",false));
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(actorDic[lady3].comv(3.0f, "これからも迷宮の攻略よろしくね！",false));
		yield return new WaitForSeconds(1.5f);

		// The floor update runs from the fade callback, on this component.
		if (!CommonManagerScript.Instance.eventEndFlg) {
            Fade.Instance.FadeIn(1.0f, delegate {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
	} 
}
