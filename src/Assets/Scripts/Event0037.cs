/*
 * Runs a cutscene. Start spawns a camera and two actors into actorDic, then launches _EventStart.
 * That coroutine walks the boy forward, plays ivan's speech lines, adds an effect and a camera
 * shake, and finally saves a record value and loads BossScene. While the sequence plays, Update
 * sets nextFlg on every registered actor whenever a new touch lands outside the event button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0037 : MonoBehaviour
{

    GameObject cameraObj;
    /// <summary>
    /// Keys are the strings returned by addActor, and boy and ivan hold those keys. Every actor
    /// added here, including the later effect whose key is discarded, is visited by Update.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    string boy;
    string ivan;

    // Use this for initialization
    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9.0f, 0.0f, -25.0f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9.0f, 0.0f, -25.0f), 0);
        ivan = EventManagerScript.addActor(actorDic, "Prefabs/Event/ivan", new Vector3(9.0f, 0.0f, -14.0f), 180);

        StartCoroutine(_EventStart());
    }

    void Update()
    {
        // Only touches in the Began phase count, so holding a finger down does not keep re-raising
        // the flag.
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
        yield return new WaitForSeconds(1.0f);

        // Started without yield, so the camera move runs in parallel with the boy's run, and only
        // the run is awaited; both are given 5.0 as their first argument.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 5.0f, new Vector3(0.0f, 0.0f, 10.0f)));
        yield return StartCoroutine(actorDic[boy].run(5.0f, new Vector3(0.0f, 0.0f, 9.0f)));
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(actorDic[ivan].comv(2.0f, "来たか"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[ivan].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[ivan].comv(2.0f, "貴様、人間ではないな？"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[ivan].comv(2.0f, "この感じ、人形か？"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[boy].comv(2.0f, "・・・")); 
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[ivan].comv(3.0f, "私を探している\n人がいるだと？")); 
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[ivan].comv(3.0f, "そんなやつが\nいるわけがない！"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[ivan].comv(2.0f, "私の家族たちは"));
        yield return new WaitForSeconds(1.0f);

        // スフィア
        EventManagerScript.addActor(actorDic, "Prefabs/Event/ArcaneSphereBlast", new Vector3(9.0f, 0.0f, -14.0f), 0);
        // 少し大きくする
        actorDic[ivan].gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // 揺らす
        iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 20f));
        // The effect, the 1.5 scale and the 20-second shake are set up just before this final
        // line, so they play while it is spoken; the shake outlasts the 2-second wait that
        // follows.
        yield return StartCoroutine(actorDic[ivan].comv(2.0f, "人間に皆殺しに\nされたんだからな！！"));
        yield return new WaitForSeconds(2.0f);

        // When eventEndFlg is already set, the coroutine ends here with no fade, save or scene
        // change.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                // Writes 4 into the record, saves it under "RecordData" and flushes PlayerPrefs,
                // all before the music change and LoadScene.
                DataManagerScript.Instance.recData.preBossEventKbn = 4;
                SaveManagerScript.Save("RecordData", DataManagerScript.Instance.recData);
                PlayerPrefs.Save();

                BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
                SceneManager.LoadScene("BossScene");
            });
        }
    }
}
