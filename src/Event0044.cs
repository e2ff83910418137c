/*
 * Plays a dialogue between three actors seen from a fixed overhead camera. Start builds the camera
 * and actors, keeps the keys that addActor2 returns, and launches _EventStart. That coroutine
 * awaits each actor's line and then a 1.5-second pause, so lines never overlap. Update sets
 * nextFlg on every actor when a touch begins away from the event button. If eventEndFlg is not set
 * by the end, a FadeIn is started whose callback runs UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class Event0044 : MonoBehaviour
{
    //イベント用カメラ
    GameObject cameraObj;

    //キャラ
    string lisa;
    string kurokisi;
    string rusi;

    /// <summary>
    /// Maps the keys kept in lisa, kurokisi and rusi to their ActorScript components; the script
    /// reaches actors only through this dictionary.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();


    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(-18f, 15f, -6f));
        // The position is set explicitly along with a fixed tilt of 46 degrees pitch and -37 yaw,
        // so the framing does not depend on how addCamera places the object.
        cameraObj.transform.position = new Vector3(-18f, 15f, -6f);
        cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46f, -37f, 0f));

        // lisa and kurokisi stand 3 units apart on x (7.5 and 10.5) with opposite angles, 90 and
        // 270. rusi is centred between them at x 9 and sits 1.5 units further along z.
        lisa = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lisa", new Vector3(7.5f, 0f, -13f), 90);
        kurokisi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/kurokisi", new Vector3(10.5f, 0f, -13f), 270);
        rusi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/rusi", new Vector3(9f, 0f, -11.5f), 180);

        StartCoroutine(_EventStart());
    }


    void Update()
    {
        // Counting only Began touches means a held finger does not repeat the signal every frame.
        int count = Input.touches.Count(t => t.phase == TouchPhase.Began);
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (KeyValuePair<string, ActorScript> act in actorDic)
            {
                // Every actor gets the flag, whichever one is speaking.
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
        
        // Each line is awaited before the pause that follows it, so the order of these calls is
        // the order of the conversation.
        yield return StartCoroutine(actorDic[rusi].comv(2f, "イヴァンがやられたか", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "人間ではあったものの", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(3f, "実力では我らに引けを\n取らなかったはずだ", false));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "やはり勇者の再来なのか？", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(2f, "いえ、勇者ではないようです", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "どういうことだ？", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(3f, "雪の精たちに探りを\n入れてもらいました", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lisa].comv(3f, "イヴァンが相手を「人形」と\n言っていたようです", false));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "人形・・・だと？", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "奴らいつの間にそのような力を・・・", false));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[rusi].comv(2f, "・・・", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "ルシ、何か知っているのか？", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "いや", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "奴らをどう止めるべきか\n考えていただけだ", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2f, "・・・", false));
        yield return new WaitForSeconds(1.5f);        

        // Skipped when eventEndFlg is set, and the coroutine then ends with no fade.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1f, () =>
            {
                // Started on this component, so the coroutine belongs to this MonoBehaviour, and
                // Unity stops it if this object is destroyed or deactivated.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
            
        }
    }

}
