/*
 * Plays a dialogue-only scene with no movement: the camera and boy begin at z -15 and -16, close
 * to lisa at -14. _EventStart runs a fixed list of speech lines, mostly lisa's with one from the
 * boy, each followed by a pause. At the end it starts CommonManagerScript's UpdateEventFloor
 * instead of loading a scene directly. Update sets nextFlg on every actor in actorDic when a touch
 * begins outside the event button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0039 : MonoBehaviour
{
    GameObject cameraObj;
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    string boy;
    /// <summary>
    /// actorDic key of lisa; unlike Event0038, this scene never destroys or replaces her actor.
    /// </summary>
    string lisa;

    // Use this for initialization
    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9.0f, 0.0f, -15.0f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9.0f, 0.0f, -16.0f), 0);
        lisa = EventManagerScript.addActor(actorDic, "Prefabs/Event/lisa", new Vector3(9.0f, 0.0f, -14.0f), 180);

        StartCoroutine(_EventStart());
    }

    void Update()
    {
        if (Input.touches.Where(t => t.phase == TouchPhase.Began).Count() > 0 &&
            !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (var actor in actorDic)
            {
                actor.Value.nextFlg = true;
            }
        }
    }

    IEnumerator _EventStart()
    {
        // Only fixed pauses separate the lines, and each comv call is awaited, so a line starts
        // only after the previous call's coroutine has finished.
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "これほどまでの強さとは・・・"));
        yield return new WaitForSeconds(1.0f);

        // The \n inside the string breaks the spoken text onto two lines.
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "魔王様を守るには死を\n覚悟するしかないようですね"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[boy].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "え？"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "魔王様の身を案じる"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "わらわの心は・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "誰よりも暖かいですって？"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "な、なぜ、そんなことを\n言うのですか？"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "あなたから全く殺気が\n感じられなかったことが"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "ずっと不思議でした"));
        yield return new WaitForSeconds(1.0f);

        // Two lines in this scene get 3.0 as their duration argument; the others use 2.0.
        yield return StartCoroutine(actorDic[lisa].comv(3.0f, "単純にわらわ達の敵という\nわけではないようですね"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "いいでしょう"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(3.0f, "何の目的があるのか\n分かりませんが"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "ここは通します"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "ですが"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "魔王様に危害を加える\nようなことがあれば"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "そのときは容赦しませんからね！"));
        // The last pause is 2.0 seconds rather than 1.0, holding the final line longer before the
        // fade.
        yield return new WaitForSeconds(2.0f);

        // With eventEndFlg already set, no fade or floor update starts, and the coroutine just
        // ends.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                // UpdateEventFloor is started on this component's own coroutine runner from inside
                // the fade callback, so it relies on this object still being active when the
                // callback runs.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
    }
}
