/*
 * Plays a street conversation where the player's name is spliced into the dialogue. Start spawns
 * arisu, boy1 and a mob3 actor and starts _EventStart. The coroutine first moves three actors and
 * the camera together for 2 seconds without awaiting them. It then shifts and turns the mob actor
 * and plays awaited lines with one-second gaps. Update raises nextFlg on all actors for taps
 * outside the event button. If eventEndFlg is false at the end, the scene fades out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0022 : MonoBehaviour {

    /// <summary>
    /// Keyed by the strings addActor2 returns. boy1, mob and arisu hold those keys.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    GameObject cameraObj;
    string boy1;
    string mob;
    string arisu;

    void Start () {
        // カメラ設定
        cameraObj = EventManagerScript.addCamera(new Vector3(22,0,-17));
        // アクター設定
        arisu = EventManagerScript.addActor2(actorDic,"Prefabs/Event/arisu",new Vector3(15.5f,0,-17),90);
        // boy1 loads from Prefabs/Chr, the only actor here not taken from Prefabs/Event.
        boy1 = EventManagerScript.addActor2(actorDic,"Prefabs/Chr/boy1",new Vector3(22.5f,0,-17),90);
        mob = EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob3",new Vector3(23,0,-17),270);

        // イベント開始
        StartCoroutine(_EventStart());
    }

    void Update() {
        // Only touches in the Began phase count, so holding a finger down raises the flag once.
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
        // Four 2-second movements start together. boy1 goes from x 22.5 to 19.5, mob from 23 to 20
        // and arisu from 15.5 to 18. The camera moves -3 in x, so it keeps pace with boy1 and mob.
        StartCoroutine(actorDic[boy1].walk(2f,new Vector3(-3,0,0),0f));
        StartCoroutine(actorDic[mob].walk(2f,new Vector3(-3,0,0),0f));
        StartCoroutine(actorDic[arisu].walk(2f,new Vector3(2.5f,0,0),0f));
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 2,new Vector3(-3f,0f,0)));
        // Waits the same 2 seconds the movements take, so they have finished before the mob actor
        // steps aside.
        yield return new WaitForSeconds(2f);
        // A half-unit diagonal step in 0.5 seconds takes mob to x 19.5, z -17.5. The 0.5-second
        // wait lets the step end before it turns.
        StartCoroutine(actorDic[mob].walk(0.5f,new Vector3(-0.5f,0,-0.5f),0));
        yield return new WaitForSeconds(0.5f);
        // The turn toward 270 is not awaited, so it overlaps arisu's first line.
        StartCoroutine(actorDic[mob].rotation(0.5f,270,0f));
        yield return StartCoroutine(actorDic[arisu].comv(2f, "こんにちは",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "こんにちは",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "あら、怪我をしてますね？",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "どうかしたんですか？",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "恥ずかしい話ですが",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "先ほど石に躓いて\n転んでしまいまして",false));
        yield return new WaitForSeconds(1f);
        // The player's name comes from DataManagerScript.Instance.userData.name and is read at the
        // moment this line starts.
        yield return StartCoroutine(actorDic[mob].comv(3f, "近くにいた" + DataManagerScript.Instance.userData.name + "さんに\n助けて頂いたんです",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "そうでしたか",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "大変でしたね",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "神父さんの所に行く所ですかね？",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "はい、すみませんが",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "そこまでお願いしようと思っています",false));
        yield return new WaitForSeconds(1f);
        // The name is read again here rather than cached, so each line uses whatever userData
        // holds at that moment.
        yield return StartCoroutine(actorDic[arisu].comv(2f, DataManagerScript.Instance.userData.name + "さん\nよろしくお願いしますね",false));
        yield return new WaitForSeconds(1f);


        // The fade and floor update run only when eventEndFlg is still false.
        if (!CommonManagerScript.Instance.eventEndFlg) {
            var fade = Fade.Instance;
            fade.FadeIn(1f,() => StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor()));
        }
    }

}
