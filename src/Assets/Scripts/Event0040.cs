/*
 * Plays a short scene in which james speaks four lines and then runs off while the boy answers. It
 * then fades and loads EventScene, set to event 11 on map 3. Update sets nextFlg on every actor in
 * actorDic when a touch begins outside the event button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0040 : MonoBehaviour
{
    GameObject cameraObj;
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    string boy;
    /// <summary>
    /// actorDic key for james; together with boy, these are the only two keys added.
    /// </summary>
    string james;

    // Use this for initialization
    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9.0f, 0.0f, -15.0f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9.0f, 0.0f, -16.0f), 0);
        james = EventManagerScript.addActor(actorDic, "Prefabs/Event/james", new Vector3(9.0f, 0.0f, -14.0f), 180);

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
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[james].comv(2.0f, "ヒィッ"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[james].comv(2.0f, "こいつ六魔将の肩書に"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[james].comv(2.0f, "全くビビッてねぇ！"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[james].comv(2.0f, "こんなの相手にしてられるかよ！"));
        // Started without yield, so the run continues through the 1-second pause and the boy's
        // line that follows it.
        StartCoroutine(actorDic[james].run(2.0f, new Vector3(0.0f, 0.0f, 5.0f)));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[boy].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(2.0f);

        // If eventEndFlg is set, the fade and scene change are skipped.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                BGMManagerScript.Instance.PlayEventBGM1(3.0f);
                // eventNo and eventMapNo are written after the music call and before LoadScene is
                // called.
                CommonManagerScript.Instance.eventNo = 11;
                CommonManagerScript.Instance.eventMapNo = 3;
                SceneManager.LoadScene("EventScene");
            });
        }
    }
}
