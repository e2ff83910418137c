/*
 * Plays a scripted cutscene. Start spawns a camera and four actors, storing each actor in actorDic
 * under the string that addActor2 returns, and then launches _EventStart. That coroutine runs the
 * dialogue in a fixed order, mixing awaited lines with walks, turns and runs that overlap them.
 * Every frame, Update raises nextFlg on every actor when a new touch lands outside the event
 * button. At the end, unless eventEndFlg is set, it fades and starts UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.SceneManagement;

public class Event0006 : MonoBehaviour {

	GameObject cameraObj = null;

	private string james = null;
	private string zombie = null;
	private string radi = null;
	private string mera = null;

	/// <summary>
	/// Every actorDic lookup in the coroutine depends on the keys that addActor2 returned in Start,
	/// and Update walks all entries.
	/// </summary>
	private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();  

    // Use this for initialization
    void Start () {

		//カメラ追加
		cameraObj = EventManagerScript.addCamera(new Vector3(9.5f, 0.0f, -13.0f));

		//アクター追加
		james = EventManagerScript.addActor2(actorDic, "Prefabs/Event/james", new Vector3 (9.0f, 0.0f, -13.0f), 135);
		zombie = EventManagerScript.addActor2(actorDic, "Prefabs/Event/zombie", new Vector3 (10.0f, 0.0f, -13.0f), 225);
		radi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/radi_no_wing", new Vector3 (9.0f, 0, -7.5f), 180);
		mera = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mera", new Vector3 (10.0f, 0, -7.5f), 180);

		// StartCoroutine runs the body up to its first yield right away, so it comes after all
		// actors are in actorDic.
		StartCoroutine(_EventStart ());  
    }

    void Update () {
		//タッチを認識するので入れたくないところはここに記載する(TouchPanelは除外)
		int count = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        // Only touches[0] is tested against the event button, so with several fingers down the
        // test uses whichever touch is listed first, not necessarily the one that began.
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
			// The flag is raised on every actor, not just the speaker, and nothing in this class
			// resets it.
			foreach (KeyValuePair<string, ActorScript> pair in actorDic) {
				pair.Value.nextFlg = true;
			}	
		}
	}

	//=================

	IEnumerator _EventStart () {
		//イベントの最初の処理

		yield return new WaitForSeconds(2.0f);

		yield return StartCoroutine(actorDic[zombie].comv(2.0f, "おい、知ってるか",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[james].comv(2.0f, "なんだ？",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[zombie].comv(2.0f, "魔王様が人間にやられたらしいぞ",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[james].comv(2.0f, "なんだって！",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[zombie].comv(3.0f, "噂によると勇者に\nやられたらしいよ",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[zombie].comv(3.0f, "勇者って人間なのに\nそんな強いのかな？",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[james].comv(3.0f, "魔王様が油断した\nだけなんじゃねーの？",false));
		yield return new WaitForSeconds(1.0f);

		// These walks are not awaited, so both actors move during their 3.0 duration while the
		// zombie's next two lines play.
		StartCoroutine(actorDic[radi].walk(3.0f,new Vector3(0,0,-4.0f),0.0f));
		StartCoroutine(actorDic[mera].walk(3.0f,new Vector3(0,0,-4.0f),0.0f));

		yield return StartCoroutine(actorDic[zombie].comv(2.0f, "精神面に問題があるんだよな",false));
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(actorDic[zombie].comv(2.0f, "この前言ってたアレもさ・・・",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[radi].comv(2.0f, "魔王様がなんだって？",false));
		yield return new WaitForSeconds(0.5f);

		// Both turns run in parallel, and the 0.25 s wait equals the 0.25 passed to rotation.
		StartCoroutine(actorDic[james].rotation (0.25f,0,0.0f));
		StartCoroutine(actorDic[zombie].rotation (0.25f,0,0.0f));
		yield return new WaitForSeconds(0.25f);

		yield return StartCoroutine(actorDic[james].comv(1.5f, "ラディルゴン様！",false));
		yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(actorDic[zombie].comv(1.5f, "メラシュリナ様！",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[mera].comv(3.0f, "魔王様を悪く言う奴は\n私が許さないわよ！",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[zombie].comv(3.0f, "お助けください！\n悪気はないのです！",false));
		yield return new WaitForSeconds(1.0f);

		// This line is not awaited, so the sequence moves on after a fixed 2.0 s rather than when
		// the line's coroutine ends.
		StartCoroutine(actorDic[radi].comv(1.5f, "フンッ散れ！",false));
		yield return new WaitForSeconds(2.0f);

		StartCoroutine(actorDic[james].comv(1.5f, "ヒィ！",false));
		StartCoroutine(actorDic[zombie].comv(1.5f, "ヒィ！",false));
		// Four coroutines start together, with james and zombie given opposite x vectors (-10 and
		// +10); the 3.0 s wait below matches the run duration.
		StartCoroutine(actorDic[james].run(3.0f,new Vector3(-10.0f,0,0),0.0f));
		StartCoroutine(actorDic[zombie].run(3.0f,new Vector3(10.0f,0,0),0.0f));
		yield return new WaitForSeconds(3.0f);

		yield return StartCoroutine(actorDic[mera].comv(2.0f, "いつ目覚めるのかしらね",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[radi].comv(2.0f, "わからん",false));
		yield return new WaitForSeconds(1.0f);

		yield return StartCoroutine(actorDic[radi].comv(3.0f, "わからんが目覚めるまで\nお守りするだけだ",false));
		yield return new WaitForSeconds(1.0f);

		// If eventEndFlg is already set, the coroutine ends here; otherwise the floor update
		// starts only when FadeIn invokes the callback, and it runs on this component.
		if (!CommonManagerScript.Instance.eventEndFlg) {
            Fade.Instance.FadeIn(1.0f, delegate {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
	} 
}
