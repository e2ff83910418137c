/*
 * Plays a short scene where two actors whisper, notice boy1 approaching and run off. Start spawns
 * the actors and starts _EventStart, which mixes awaited lines with turns, runs and a walk started
 * without waiting. Update raises nextFlg on all actors for taps outside the event button. The
 * closing fade and floor update depend on eventEndFlg.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0024 : MonoBehaviour {

    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    GameObject cameraObj;
    string boy1;
    string mob;
    string arisu;

    void Start () {
        // カメラ設定
        cameraObj = EventManagerScript.addCamera(new Vector3(8,0,-19));
        // アクター設定
        arisu = EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob2",new Vector3(9f,0,-17.5f),270);
        // boy1 starts at z -22, 4.5 units behind the pair at z -17.5.
        boy1 = EventManagerScript.addActor2(actorDic,"Prefabs/Chr/boy1",new Vector3(8,0,-22),90);
        mob = EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob3",new Vector3(8,0,-17.5f),90);

        // イベント開始
        StartCoroutine(_EventStart());
    }

    void Update() {
        // Fires once per new tap, counted by touches in the Began phase.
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
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "ヒソヒソ",false));
        // boy1's 3-second walk of +3 in z (to z -19) is not awaited, so it runs while the second
        // whisper plays.
        StartCoroutine(actorDic[boy1].walk(3f,new Vector3(0,0,3),0f));
        yield return StartCoroutine(actorDic[mob].comv(2f, "ヒソヒソ",false));
        // Both turns start together over 0.5 seconds, alongside the two shouts.
        StartCoroutine(actorDic[mob].rotation(0.5f,180,0f));
        StartCoroutine(actorDic[arisu].rotation(0.5f,225,0f));
        // Only this shout passes true as comv's last argument, along with the one after it. The
        // mob shout is not awaited, so it plays alongside arisu's awaited one.
        StartCoroutine(actorDic[mob].comv(2f, "！",true));
        yield return StartCoroutine(actorDic[arisu].comv(2f, "！",true));
        StartCoroutine(actorDic[mob].run(2f,new Vector3(0,0,4),0f));
        StartCoroutine(actorDic[arisu].run(2f,new Vector3(4f,0,0),0f));
        // The 2-second wait matches the 2-second runs, so both have finished before boy1 speaks.
        yield return new WaitForSeconds(2f);        
        yield return StartCoroutine(actorDic[boy1].comv(3f, "・・・",false));
        yield return new WaitForSeconds(1f);

        // The fade and floor update are skipped when eventEndFlg is already set.
        if (!CommonManagerScript.Instance.eventEndFlg) {
            var fade = Fade.Instance;
            fade.FadeIn(1f,() => StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor()));
        }
    }

}
