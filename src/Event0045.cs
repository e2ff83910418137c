/*
 * Runs another three-actor conversation under a fixed overhead camera. Start places the camera and
 * the actors lisa, kurokisi and rusi, stores their keys, and starts _EventStart. That coroutine
 * awaits every line and a 1.5-second pause in strict order. Update sets nextFlg on all actors when
 * a touch begins away from the event button. Unless eventEndFlg is set, the script ends in a
 * FadeIn whose callback starts UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class Event0045 : MonoBehaviour
{
    //イベント用カメラ
    GameObject cameraObj;

    //キャラ
    string lisa;
    string kurokisi;
    string rusi;

    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();


    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(-18f, 15f, -6f));
        // The camera position is applied again here together with the rotation Euler(46, -37, 0),
        // which fixes the view for the whole scene.
        cameraObj.transform.position = new Vector3(-18f, 15f, -6f);
        cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46f, -37f, 0f));

        // The two actors with opposite angles, 90 and 270, stand 3 units apart on x, and rusi is
        // placed midway at x 9.
        lisa = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lisa", new Vector3(7.5f, 0f, -13f), 90);
        kurokisi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/kurokisi", new Vector3(10.5f, 0f, -13f), 270);
        rusi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/rusi", new Vector3(9f, 0f, -11.5f), 180);

        StartCoroutine(_EventStart());
    }


    void Update()
    {
        int count = Input.touches.Count(t => t.phase == TouchPhase.Began);
        // Only a touch in its Began phase counts, and taps on the event button are excluded.
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (KeyValuePair<string, ActorScript> act in actorDic)
            {
                act.Value.nextFlg = true;
            }
        }
    }



    /// <summary>
    /// 会話
    /// </summary>
    IEnumerator _EventStart()
    {
        //開始前ウエイト
        yield return new WaitForSeconds(2f);
        
        // Awaiting each line keeps the conversation in the order written; the 1.5-second waits add
        // a gap between lines.
        yield return StartCoroutine(actorDic[rusi].comv(3f, "奴らまた魔王様の御所に\n近づいているようだな", false));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[lisa].comv(2f, "もう我慢出来ません", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(3f, "わらわが直接奴らを止めます！", false));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "それなら俺も行こう", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "いやレオはここに残れ", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "魔王様の御所を手薄にすることが\n奴らの狙いかもしれん", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "そう・・・だな", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3f, "リサ、例の人形には\n注意するんだぞ", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(2f, "承知しました", false));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[rusi].comv(2f, "・・・", false));
        yield return new WaitForSeconds(1.5f);

        // With eventEndFlg set, none of the ending runs.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1f, () =>
            {
                // This coroutine runs on this component and stops if this object is destroyed or
                // deactivated.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });

        }
    }

}
