/*
 * Plays a three-actor dialogue scene using the same overhead camera pose as the neighbouring
 * scenes. Start registers lisa, kurokisi and rusi in actorDic and starts _EventStart. That
 * coroutine plays lines one at a time with 1.5-second gaps, then has two actors speak at once. A
 * touch outside the event button raises nextFlg on all actors. If eventEndFlg is still false at
 * the end, a one-second fade is followed by the floor update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0019 : MonoBehaviour {

    /// <summary>
    /// Keyed by the strings addActor2 returns. lisa, kurokisi and rusi hold those keys, and the
    /// coroutine reads them only through this dictionary.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    GameObject cameraObj;
    string lisa;
    string kurokisi;
    string rusi;

    void Start () {
        // カメラ設定
        cameraObj = EventManagerScript.addCamera(new Vector3(-18f,15f,-6f));
        // The camera position is written a second time and its rotation set by hand, so the
        // framing does not depend on addCamera's defaults.
        cameraObj.transform.position = new Vector3(-18f,15f,-6f);
        cameraObj.transform.rotation = Quaternion.Euler(new Vector3( 46f, -37f, 0f ));
        // アクター設定
        lisa = EventManagerScript.addActor2(actorDic,"Prefabs/Event/lisa",new Vector3(7.5f,0,-13),90);
        kurokisi = EventManagerScript.addActor2(actorDic,"Prefabs/Event/kurokisi",new Vector3(10.5f,0,-13),270);
        rusi = EventManagerScript.addActor2(actorDic,"Prefabs/Event/rusi",new Vector3(9f,0,-11.5f),180);

        // イベント開始
        StartCoroutine(_EventStart());
    }

    void Update() {
        // Count over Began touches makes this fire once per new tap, not every frame a finger
        // stays down.
        if (Input.touches.Count(t => t.phase == TouchPhase.Began) > 0) {
            // Taps on the event button are filtered out here so they do not also advance the
            // dialogue.
            if (!CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
                foreach(KeyValuePair<string,ActorScript> actorInfo in actorDic) {
                    actorInfo.Value.nextFlg = true;
                }
            }
        }
    }

    //　イベント開始
    IEnumerator _EventStart() {
        // 登場
        yield return new WaitForSeconds(2);
        // Every line is awaited before its pause, so the order of these calls is the playback
        // order.
        yield return StartCoroutine(actorDic[lisa].comv(2,"・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(2,"ルシルフル",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(2,"魔王様はまだ目覚めないのか？",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"目覚めてはいない",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2,"確かに重症ではあったが",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3,"いくらなんでも\n目覚めるのが遅すぎる",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3,"このままでは\n守れるものも守れんぞ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"目覚めない原因については",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"調査を進めている",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"今は耐えるしかない",false));
        yield return new WaitForSeconds(1.5f);
        // Not yielded, so lisa's line starts and the coroutine goes straight on to kurokisi's.
        // Both speak at the same time, and since both use 2 the awaited kurokisi line ends with
        // lisa's.
        StartCoroutine(actorDic[lisa].comv(2,"・・・",false));
        yield return StartCoroutine(actorDic[kurokisi].comv(2,"・・・",false));
        yield return new WaitForSeconds(1.5f);

        // Skipped when eventEndFlg is already set. Otherwise FadeIn runs for one second and its
        // callback starts UpdateEventFloor on this component.
        if (!CommonManagerScript.Instance.eventEndFlg) {
            var fade = Fade.Instance;
            fade.FadeIn(1f,() => StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor()));
        }
    }

}
