/*
 * Plays a cutscene in which the boy runs in while the camera follows, and lisa speaks a sequence
 * of lines. Her actor is then swapped for a second prefab, together with an effect and a camera
 * shake. After that the record is saved and BossScene loads. Update sets nextFlg on every actor in
 * actorDic on each fresh touch outside the event button, including the replacement and the effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0038 : MonoBehaviour
{

    GameObject cameraObj;
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    string boy;
    /// <summary>
    /// Holds the actorDic key of the current lisa actor; it is overwritten when the second prefab
    /// replaces the first.
    /// </summary>
    string lisa;

    // Use this for initialization
    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9.0f, 0.0f, -25.0f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9.0f, 0.0f, -25.0f), 0);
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
        yield return new WaitForSeconds(1.0f);

        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 5.0f, new Vector3(0.0f, 0.0f, 10.0f)));
        // The camera coroutine is not awaited, so it moves during the run; this pause starts once
        // the run has finished.
        yield return StartCoroutine(actorDic[boy].run(5.0f, new Vector3(0.0f, 0.0f, 9.0f)));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "来ましたね"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "わらわは六魔将の一人"));
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "氷嵐の女王 エルリサーナ！！"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "魔王様は氷のように冷たいわらわにも"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "分け隔てなく接してくれたお方"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "ここを通すわけにはいかない！"));
        yield return new WaitForSeconds(1.0f);

        // スフィア
        EventManagerScript.addActor(actorDic, "Prefabs/Event/ArcaneSphereBlast", new Vector3(9.0f, 0.0f, -14.0f), 0);
        // destroy is called through the old key before lisa is reassigned on the next line;
        // swapping the two lines would look up the new lisa2 actor instead.
        actorDic[lisa].destroy(0);
        lisa = EventManagerScript.addActor(actorDic, "Prefabs/Event/lisa2", new Vector3(9.0f, 0.0f, -14.0f), 180);
        // 少し大きくする
        actorDic[lisa].gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // 揺らす
        iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 20f));
        yield return StartCoroutine(actorDic[lisa].comv(2.0f, "わらわの力で氷漬けにしてくれよう！"));
        yield return new WaitForSeconds(2.0f);

        // Skipped entirely when eventEndFlg is set, which leaves the current scene in place.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                // Records 5 and persists it through SaveManagerScript and PlayerPrefs.Save. It
                // then starts the boss music with 3.0 and loads BossScene.
                DataManagerScript.Instance.recData.preBossEventKbn = 5;
                SaveManagerScript.Save("RecordData", DataManagerScript.Instance.recData);
                PlayerPrefs.Save();

                BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
                SceneManager.LoadScene("BossScene");
            });
        }
    }
}
