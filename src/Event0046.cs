/*
 * Plays a short scene in which three actors walk in while the camera follows, then talk. Start
 * spawns the camera and the actors arisu, boy1 and mob, and launches _EventStart. That coroutine
 * first fires the walks and the camera move in parallel, then waits out their shared 2-second
 * duration before the dialogue. The dialogue is awaited line by line, and some lines include the
 * player's name from userData. Update sets nextFlg on every actor when a touch begins away from
 * the event button. Unless eventEndFlg is set, the scene ends with a FadeIn whose callback starts
 * UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class Event0046 : MonoBehaviour
{
    //イベント用カメラ
    GameObject cameraObj;

    //キャラ
    string boy1;
    string mob;
    string arisu;

    /// <summary>
    /// Actors are reached only through the keys stored in boy1, mob and arisu.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();


    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(22f, 0f, -17f));
        arisu = EventManagerScript.addActor2(actorDic, "Prefabs/Event/arisu", new Vector3(15.5f, 0f, -17f), 90);
        boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3(22.5f, 0f, -17f), 90);
        // mob starts only 0.5 units from boy1 on x, with the opposite angle (270 against 90).
        mob = EventManagerScript.addActor2(actorDic, "Prefabs/Event/sannzoku", new Vector3(23f, 0f, -17f), 270);

        StartCoroutine(_EventStart());
    }


    void Update()
    {
        int count = Input.touches.Count(t => t.phase == TouchPhase.Began);
        // Counting only Began touches makes each tap signal once; taps on the event button are
        // ignored.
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
        // These walks are started without yield, so all three run at the same time. boy1 and mob
        // get identical offsets and durations, so they move as a pair.
        StartCoroutine(actorDic[boy1].walk(2f, new Vector3(-3f, 0f, 0f), 0f));
        StartCoroutine(actorDic[mob].walk(2f, new Vector3(-3f, 0f, 0f), 0f));
        StartCoroutine(actorDic[arisu].walk(2f, new Vector3(2.5f, 0f, 0f), 0f));

        // Given the same 2f and x offset as boy1 and mob, so the camera keeps pace with them.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 2f, new Vector3(-3f, 0f, 0f)));

        // Matches the 2f walk duration, so the next step starts only after that group motion has
        // had its full time.
        yield return new WaitForSeconds(2f);
        // mob steps half a unit on both x and z, and the 0.5-second wait below matches this walk.
        StartCoroutine(actorDic[mob].walk(0.5f, new Vector3(-0.5f, 0f, -0.5f), 0f));
        yield return new WaitForSeconds(0.5f);

        // Not awaited, so mob is still turning while the first line below begins.
        StartCoroutine(actorDic[mob].rotation(0.5f, 270, 0f));

        // The player's name is read from userData at this moment and joined into the line.
        yield return StartCoroutine(actorDic[arisu].comv(2f, "あ、" + DataManagerScript.Instance.userData.name + "さん", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[arisu].comv(2f, "その方は・・・", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[mob].comv(2f, "ああ、俺は山賊だ", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[arisu].comv(2f, "な、なぜそんな人と\n一緒にいるんですか！？", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[mob].comv(2f, "魔族に襲われたんだよ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "こいつにはそのときに\n助けてもらった", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(2f, "俺はいいって言ったんだが", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "こいつが無理やり\n連れて来やがった", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[arisu].comv(3f, "山賊と言っても\nこの頃は人を襲うより", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(3f, "魔族を襲うことの\n方が多いと聞きます", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "そっちの方が稼げるだけさ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "それに人に嫌われたら\n生きにくいからな", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[arisu].comv(3f, "とにかく神父さんの\n所に行ってください", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mob].comv(3f, "本意じゃないが\nそうさせてもらう", false));
        yield return new WaitForSeconds(1f);


        // If eventEndFlg is set, the coroutine ends without any fade.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1f, () =>
            {
                // Runs on this component, so Unity stops it if this object is destroyed or
                // deactivated.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });

        }
    }

}
