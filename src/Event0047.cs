/*
 * Plays a scene in which the player and a second actor walk in with the camera and then talk with
 * arisu. Start spawns the camera and the three actors, keeping their keys, and starts _EventStart.
 * The opening walks, the camera move and mob's short step and turn are started in parallel and
 * timed only by fixed waits. Every line of dialogue after them is awaited, and two lines insert
 * the player's name. Update raises nextFlg on all actors for each new touch away from the event
 * button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class Event0047 : MonoBehaviour
{
    //イベント用カメラ
    GameObject cameraObj;

    //キャラ
    string boy1;
    string mob;
    string arisu;

    /// <summary>
    /// Actors are looked up by the string keys that addActor2 returned in Start.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();


    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(22f, 0f, -17f));
        arisu = EventManagerScript.addActor2(actorDic, "Prefabs/Event/arisu", new Vector3(15.5f, 0f, -17f), 90);
        boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3(22.5f, 0f, -17f), 90);
        // Placed 0.5 units beyond boy1 on x with the opposite angle, 270 against 90.
        mob = EventManagerScript.addActor2(actorDic, "Prefabs/Event/syouninn4", new Vector3(23f, 0f, -17f), 270);

        StartCoroutine(_EventStart());
    }


    void Update()
    {
        // Only touches that began this frame count, so holding a finger triggers nothing further.
        int count = Input.touches.Count(t => t.phase == TouchPhase.Began);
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
        // Without yield these three walks overlap; boy1 and mob share the same 2f duration and
        // offset.
        StartCoroutine(actorDic[boy1].walk(2f, new Vector3(-3f, 0f, 0f), 0f));
        StartCoroutine(actorDic[mob].walk(2f, new Vector3(-3f, 0f, 0f), 0f));
        StartCoroutine(actorDic[arisu].walk(2f, new Vector3(2.5f, 0f, 0f), 0f));

        // Uses the same 2f and -3 x offset as the pair of walks, so the view follows them.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 2f, new Vector3(-3f, 0f, 0f)));

        // Fixed wait equal to the walk time; no walk is awaited directly.
        yield return new WaitForSeconds(2f);
        StartCoroutine(actorDic[mob].walk(0.5f, new Vector3(-0.5f, 0f, -0.5f), 0f));
        yield return new WaitForSeconds(0.5f);

        // Left running while arisu's first line starts.
        StartCoroutine(actorDic[mob].rotation(0.5f, 270, 0f));

        yield return StartCoroutine(actorDic[arisu].comv(2f, "あ、" + DataManagerScript.Instance.userData.name + "さん", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[mob].comv(2f, "いやー焦ったわ", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[mob].comv(2f, "物資搬送中に", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "魔族に襲われて", false));
        yield return new WaitForSeconds(1f);
        // The name is read from userData when this line is built, so it reflects the current saved
        // player name.
        yield return StartCoroutine(actorDic[mob].comv(2f, DataManagerScript.Instance.userData.name + "に助けてもらったの", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(2f, "そうだったんですか", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "以前は山賊だけ警戒してりゃ\n良かったんだけどねー", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "山賊は物資は取るけど\n命までは取らなかったから", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "最近は本当に命がけ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(3f, "嫌な時代になりましたね・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(3f, "神父さんに早く\n見てもらってください", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "そうさせてもらうわ", false));
        yield return new WaitForSeconds(1f);

        // The whole ending is skipped if eventEndFlg is already set.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1f, () =>
            {
                // Started on this component, so it stops if this object is destroyed or
                // deactivated.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });

        }
    }

}
