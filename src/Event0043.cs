/*
 * Plays a scripted scene with an event camera and two actors. Start spawns them into actorDic and
 * launches _EventStart, which runs each step in order by awaiting the nested coroutines one at a
 * time. Update runs alongside it and sets nextFlg on every actor when a new touch begins away from
 * the event button. Unless eventEndFlg is set when the script finishes, a FadeIn is started whose
 * callback saves preBossEventKbn as 7 and loads BossScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class Event0043 : MonoBehaviour
{
    //イベント用カメラ
    GameObject cameraObj;

    //キャラ
    string boy;
    string rusi;

    /// <summary>
    /// Holds each spawned actor under the string key that addActor returns; boy and rusi keep only
    /// those keys, so every actor lookup below goes through this dictionary.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();


    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9f, 0f, -25f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9f, 0f, -25f), 0);
        rusi = EventManagerScript.addActor(actorDic, "Prefabs/Event/rusi", new Vector3(9f, 0f, -14f), 180);
                
        StartCoroutine(_EventStart());
    }


    void Update()
    {
        // Only touches in their Began phase count, so a finger held down signals once rather than
        // on every frame.
        int count = Input.touches.Count(t => t.phase == TouchPhase.Began);
        // Taps that land on the event button are left out, so pressing it does not also set
        // nextFlg.
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (KeyValuePair<string, ActorScript> act in actorDic)
            {
                // The flag is raised on all registered actors at once, not just on the one
                // currently speaking.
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
        yield return new WaitForSeconds(1f);

        // Not awaited, so the camera move runs alongside the run below; both are given the same 5f
        // value.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 5f, new Vector3(0f, 0f, 10f)));
        // yield return on StartCoroutine suspends this coroutine until the nested one finishes,
        // which keeps every later step behind the previous one.
        yield return StartCoroutine(actorDic[boy].run(5f, new Vector3(0f, 0f, 9f), 0));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[rusi].comv(2f, "よくぞここまで辿り着きました", false));
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "私には最初から分かっていましたよ", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[rusi].comv(2f, "「魔王様」", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "勇者との戦いの後", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "弱ったあなたの魂を分離し", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "体を入手することは出来ましたが", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "ずっと乗り移ることが出来ていなかった", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "でもそれもあと少しのこと", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(3f, "離れた魂の行方など気にも\n留めていませんでしたが", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "まサかこノようなこトになルトハ", false));
        yield return new WaitForSeconds(1f);

        // Starts a 20-second shake of 0.1 on x and y that is not awaited, so the following lines
        // play while it runs.
        iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.1f, "y", 0.1f, "time", 20f));
        yield return StartCoroutine(actorDic[rusi].comv(2f, "コノようナ・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "アガ、ウグ・・・", false));
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "マオウサマ・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "オニゲクダさい・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2f, "ニゲ・・・", false));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[rusi].comv(2f, "てもらっては困るのだよ", false));
        yield return new WaitForSeconds(1f);

        // Spawned at the coordinates rusi was given in Start; the returned key is discarded, so
        // nothing below looks this actor up.
        EventManagerScript.addActor(actorDic, "Prefabs/Event/ArcaneSphereBlast", new Vector3(9f, 0f, -14f), 0);

        // Enlarges rusi to 1.5 times on every axis for the rest of the scene.
        actorDic[rusi].gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // A second shake with twice the amount, 0.2 on x and y.
        iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 20f));

        yield return StartCoroutine(actorDic[rusi].comv(2f, "ここで魂ごと消滅させていかねばな！！", false));
        yield return new WaitForSeconds(2f);

        // When eventEndFlg is already set, the coroutine simply ends here with no fade, no save
        // and no scene load.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1f, () =>
            {
                // The record is changed and saved before the scene load, so the new value is
                // written before this scene is replaced. PlayerPrefs.Save then flushes any pending
                // PlayerPrefs writes to disk.
                DataManagerScript.Instance.recData.preBossEventKbn = 7;
                SaveManagerScript.Save<RecordData>("RecordData", DataManagerScript.Instance.recData);
                PlayerPrefs.Save();
                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                // Loading by name in single mode unloads the current scene, this component
                // included.
                UnityEngine.SceneManagement.SceneManager.LoadScene("BossScene");
            });

        }
    }

}
