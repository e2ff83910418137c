/*
 * Plays a dialogue-only scene in which the camera, boy and kurokisi start close together.
 * _EventStart awaits each of kurokisi's lines and the boy's single reply in turn, with fixed
 * pauses between them. No actor moves, is scaled or is replaced. When the lines end and
 * eventEndFlg is not set, a fade begins, and its callback starts UpdateEventFloor on
 * CommonManagerScript. Update sets nextFlg on every actor in actorDic for a touch that begins
 * outside the event button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0042 : MonoBehaviour
{
    GameObject cameraObj;
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    string boy;
    /// <summary>
    /// actorDic key for kurokisi; boy and kurokisi are the only two keys ever added here.
    /// </summary>
    string kurokisi;

    // Use this for initialization
    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9.0f, 0.0f, -15.0f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9.0f, 0.0f, -16.0f), 0);
        kurokisi = EventManagerScript.addActor(actorDic, "Prefabs/Event/kurokisi", new Vector3(9.0f, 0.0f, -14.0f), 180);

        StartCoroutine(_EventStart());
    }

    void Update()
    {
        // Input.touches is filtered for the Began phase, so a held touch sets the flags only in
        // the frame it starts.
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
        // The opening pause is 1.5 seconds, after which every line is awaited before its own
        // pause.
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "この力・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "なるほど"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "そういうことか"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "姿、形が変わっても私には分かる"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "あなたは「魔王様」ですね？"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[boy].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "ですが"));
        yield return new WaitForSeconds(1.0f);
        // In this file the 3.0 duration is used only for the two strings that contain a line
        // break; all others use 2.0.
        yield return StartCoroutine(actorDic[kurokisi].comv(3.0f, "なぜ意識が人形に\n宿っているのでしょう？"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "まさか・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "ルシに限ってそんなことは・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "だが、勇者との戦いの後"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(3.0f, "魔王様を迷宮へと\n運んだのは・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "・・・ルシだ"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "私には何が正しいのか分かりません"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "結末は魔王様に委ねるしかないようです"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "先へ進み、決着を付けてください"));
        // The final pause is 2.0 seconds, double the pause between earlier lines.
        yield return new WaitForSeconds(2.0f);

        // Nothing further happens if eventEndFlg is already set.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                // The floor-update coroutine runs on this MonoBehaviour and is started from the
                // fade callback.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
    }
}
