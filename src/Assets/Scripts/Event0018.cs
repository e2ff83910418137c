/*
 * Plays a scripted dialogue scene. Start places a camera at a fixed angle, spawns four actors
 * through EventManagerScript and starts the _EventStart coroutine. The coroutine plays each line
 * and waits for it to finish, with a 1.5-second pause between lines. Meanwhile Update sets nextFlg
 * on every registered actor whenever a new touch lands outside the event button. When the script
 * runs out and CommonManagerScript's eventEndFlg is still false, a one-second fade runs and the
 * floor update coroutine starts after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0018 : MonoBehaviour {

    /// <summary>
    /// Maps the key returned by addActor2 to that actor's ActorScript. The string fields below hold
    /// those keys, so every actorDic[...] lookup in the coroutine needs Start to have filled them
    /// first.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    GameObject cameraObj;
    string ivan;
    string lisa;
    string kurokisi;
    string rusi;

    void Start () {
        // カメラ設定
        cameraObj = EventManagerScript.addCamera(new Vector3(-18f,15f,-6f));
        // Sets the position again after addCamera, then fixes the rotation at pitch 46 and yaw
        // -37, so this scene always gets the same overhead view whatever addCamera applies.
        cameraObj.transform.position = new Vector3(-18f,15f,-6f);
        cameraObj.transform.rotation = Quaternion.Euler(new Vector3( 46f, -37f, 0f ));
        // アクター設定
        ivan = EventManagerScript.addActor2(actorDic,"Prefabs/Event/ivan",new Vector3(10.5f,0,-14),270);
        lisa = EventManagerScript.addActor2(actorDic,"Prefabs/Event/lisa",new Vector3(7.5f,0,-13),90);
        kurokisi = EventManagerScript.addActor2(actorDic,"Prefabs/Event/kurokisi",new Vector3(10.5f,0,-13),270);
        rusi = EventManagerScript.addActor2(actorDic,"Prefabs/Event/rusi",new Vector3(9f,0,-11.5f),180);

        // イベント開始
        StartCoroutine(_EventStart());
    }

    void Update() {
        // Runs on any frame where at least one touch is in its Began phase. The position of
        // touches[0] is checked with IsEventButton so that a tap on the event button does not also
        // flag the actors.
        if (Input.touches.Count(t => t.phase == TouchPhase.Began) > 0) {
            if (!CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
                foreach(KeyValuePair<string,ActorScript> actorInfo in actorDic) {
                    // Every actor gets the flag, not only the current speaker.
                    actorInfo.Value.nextFlg = true;
                }
            }
        }
    }

    //　イベント開始
    IEnumerator _EventStart() {
        // 登場
        yield return new WaitForSeconds(2);
        // Yielding on the nested StartCoroutine blocks until that comv call finishes. The
        // following WaitForSeconds therefore counts from the end of the line, not from its start.
        yield return StartCoroutine(actorDic[rusi].comv(2,"・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"六魔将のうち2人もやられた以上",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"もう戦力を失うわけにはいかないぞ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(2,"全て分かっている",false));
        yield return new WaitForSeconds(1.5f);
        // Lines with a newline are given 3 instead of 2 as comv's first argument.
        yield return StartCoroutine(actorDic[ivan].comv(3,"人間である俺に奴らを\n倒せと言うのだろう？",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2,"・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(2,"問題ない",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(2,"俺が片付けて来よう",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3,"お前を六魔将にした\n魔王様の考えも",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3,"お前の考えも\n俺には分からん",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3,"だがお前の強さだけは\n俺も認めている",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2,"頼んだぞ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(2,"ああ、任せておけ",false));
        yield return new WaitForSeconds(1.5f);

        // The fade and floor update happen only while eventEndFlg is false. The lambda starts
        // UpdateEventFloor on this component once the one-second fade calls back.
        if (!CommonManagerScript.Instance.eventEndFlg) {
            var fade = Fade.Instance;
            fade.FadeIn(1f,() => StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor()));
        }
    }

}
