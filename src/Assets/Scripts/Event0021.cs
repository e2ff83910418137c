/*
 * Plays a single-actor scene. Start spawns one actor and starts _EventStart. The coroutine runs
 * the actor in, turns it back and forth, plays five lines and then sends it off. As in the other
 * scenes, Update raises nextFlg for taps outside the event button, and the closing fade and floor
 * update depend on eventEndFlg being false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0021 : MonoBehaviour {

    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    GameObject cameraObj;
    /// <summary>
    /// Holds the dictionary key for the one actor, spawned from the nekuroko prefab.
    /// </summary>
    string viora;

    void Start () {
        // カメラ設定
        cameraObj = EventManagerScript.addCamera(new Vector3(9.5f,0,-13));
        // アクター設定
        viora = EventManagerScript.addActor2(actorDic,"Prefabs/Event/nekuroko",new Vector3(5f,0,-13),135);

        // イベント開始
        StartCoroutine(_EventStart());
    }

    void Update() {
        // Reacts only to touches that began this frame.
        if (Input.touches.Count(t => t.phase == TouchPhase.Began) > 0) {
            if (!CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
                foreach(KeyValuePair<string,ActorScript> actorInfo in actorDic) {
                    actorInfo.Value.nextFlg = true;
                }
            }
        }
    }

    //　イベント開始
    IEnumerator _EventStart() {
        // Awaited, so the turns start only after the 3-second run finishes.
        yield return StartCoroutine(actorDic[viora].run(3f,new Vector3(4.5f,0,0),0f));
        yield return new WaitForSeconds(1f);
        // Turns to 0, then 90, then back to 0 over 0.25 seconds each. A one-second pause follows
        // each turn.
        yield return StartCoroutine(actorDic[viora].rotation(0.25f,0,0));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[viora].rotation(0.25f,90,0));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[viora].rotation(0.25f,0,0));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[viora].comv(2f, "お兄様・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[viora].comv(2f, "ここにいるのですね？",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[viora].comv(2f, "どうしてこんな危険な場所に・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[viora].comv(2f, "怖いけど・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[viora].comv(2f, "私には進むしか道は無いのです",false));
        yield return new WaitForSeconds(1.5f);
        // Not awaited. The final run of +5 in z is still under way when the one-second wait ends
        // and the fade check runs.
        StartCoroutine(actorDic[viora].run(3f,new Vector3(0f,0f,5f),0f));
        yield return new WaitForSeconds(1f);

        // When eventEndFlg is false, a one-second FadeIn runs and its callback starts
        // UpdateEventFloor on this component.
        if (!CommonManagerScript.Instance.eventEndFlg) {
            var fade = Fade.Instance;
            fade.FadeIn(1f,() => StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor()));
        }
    }

}
