/*
 * Plays the approach and confrontation with kurokisi. The camera move and the boy's run start
 * together, and the sequence waits only on the run. kurokisi then delivers a series of lines, with
 * one reply from the boy. Before the last line an effect actor is added, kurokisi is scaled up and
 * the camera shakes; then the record is saved with value 6 and BossScene loads. Update sets
 * nextFlg on every actor in actorDic for each new touch outside the event button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0041 : MonoBehaviour
{

    GameObject cameraObj;
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    string boy;
    /// <summary>
    /// actorDic key for kurokisi, as returned by addActor.
    /// </summary>
    string kurokisi;

    // Use this for initialization
    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(9.0f, 0.0f, -25.0f));
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9.0f, 0.0f, -25.0f), 0);
        kurokisi = EventManagerScript.addActor(actorDic, "Prefabs/Event/kurokisi", new Vector3(9.0f, 0.0f, -14.0f), 180);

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

        // Not awaited, so the camera travels while the boy runs. The two vectors differ in z, 10
        // for the camera against 9 for the boy, and both calls get 5.0.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 5.0f, new Vector3(0.0f, 0.0f, 10.0f)));
        yield return StartCoroutine(actorDic[boy].run(5.0f, new Vector3(0.0f, 0.0f, 9.0f)));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "来たか"));
        // This pause is 0.5 seconds; the other pauses between lines are 1.0, and the pause after
        // the final line is 2.0.
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(actorDic[kurokisi].comv(3.0f, "なぜお前はそうまでして\n魔王様の所へ行こうとする？"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "人間では無いのだろう？"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "人間とは私利私欲のために"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "他者を傷つけ、自然を破壊し"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "我ら、魔族をずっと苦してきた存在"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "なぜそんな奴らの味方をする？"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[boy].comv(2.0f, "・・・"));
        yield return new WaitForSeconds(1.0f);
        // The boy's single reply sits between two of kurokisi's lines, and each is awaited in
        // turn.
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "それは違うだと・・・？"));
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "どうやら貴様とは\n分かり合えぬようだ"));
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "もはや言葉はいるまい"));
        yield return new WaitForSeconds(1.0f);

        // スフィア
        EventManagerScript.addActor(actorDic, "Prefabs/Event/ArcaneSphereBlast", new Vector3(9.0f, 0.0f, -14.0f), 0);
        // 少し大きくする
        actorDic[kurokisi].gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        // 揺らす
        iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.2f, "y", 0.2f, "time", 20f));
        // The effect, the 1.5 scale and the 20-second shake set just above stay active through
        // this line and the closing pause, because the shake time exceeds the 2-second wait.
        yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "来い！！"));
        yield return new WaitForSeconds(2.0f);

        // When eventEndFlg is set, nothing is saved and the scene stays.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                // Stores 6 in preBossEventKbn and flushes it to storage before switching to the
                // boss music and BossScene.
                DataManagerScript.Instance.recData.preBossEventKbn = 6;
                SaveManagerScript.Save("RecordData", DataManagerScript.Instance.recData);
                PlayerPrefs.Save();

                BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
                SceneManager.LoadScene("BossScene");
            });
        }
    }
}
