/*
 * Plays a three-actor scene. Start creates the camera, sets its position and angle directly, adds
 * radi, mob2 and mob3 to actorDic, and starts _EventStart. The coroutine chains speech, walking,
 * running, turning and a death call, waiting on steps started with yield return StartCoroutine
 * while plain StartCoroutine calls overlap them. Update sets nextFlg on every actor when a new
 * touch begins outside the event button. The scene closes with a fade unless eventEndFlg is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0026 : MonoBehaviour {
  private GameObject cameraObj;
  // アクター
  private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
  private string radi;
  private string mob2;
  private string mob3;

  // Use this for initialization
  void Start () {
    // カメラ作成
    cameraObj = EventManagerScript.addCamera(new Vector3(-18.0f, 15.0f, -6.0f));
    // Assigned after addCamera, so the camera ends at this vector whatever addCamera did with it;
    // the tilt is set only here.
    cameraObj.transform.position = new Vector3(-18.0f, 15.0f, -6.0f);
    cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46.0f, -37.0f, 0.0f));


    // 人物作成
    radi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/radi_no_wing", new Vector3(9.0f, 0.0f, -16.0f), 0);
    mob2 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mob2", new Vector3(8.5f, 0.0f, -13.0f), 90);
    mob3 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mob3", new Vector3(9.5f, 0.0f, -13.0f), 270);
    StartCoroutine(_EventStart());
  }
  
  // Update is called once per frame
  void Update () {
    int tc = Input.touches.Count(t => t.phase == TouchPhase.Began);

    if (tc > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
      foreach (var pair in actorDic)
      {
        pair.Value.nextFlg = true;
      }
    }
  }

  private IEnumerator _EventStart() {
    // radi's 6.0 s walk is not awaited, so the 2 s wait and the first line happen while radi is
    // still walking.
    StartCoroutine(actorDic[radi].walk(6.0f, new Vector3(0.0f, 0.0f, 1.0f), 0.0f));
    yield return new WaitForSeconds(2);
    yield return StartCoroutine(actorDic[radi].comv(2.0f, "ぐっ思ったより傷が深いか・・・", true));
    yield return new WaitForSeconds(2);
    // Not awaited, so death(0) begins while this line is on screen.
    StartCoroutine(actorDic[radi].comv(2.0f, "もう・・・ダメだ", false));
    // The value from death is yielded directly, not passed through StartCoroutine like the other
    // steps.
    yield return actorDic[radi].death(0);
    yield return new WaitForSeconds(1f);

    // Both turn and both react at once; only mob3's line is waited on.
    StartCoroutine(actorDic[mob2].rotation(0.25f, 180, 0.0f));
    StartCoroutine(actorDic[mob3].rotation(0.25f, 180, 0.0f));
    StartCoroutine(actorDic[mob2].comv(2.0f, "！", false));
    yield return StartCoroutine(actorDic[mob3].comv(2.0f, "！", false));
    yield return new WaitForSeconds(0.5f);

    StartCoroutine(actorDic[mob2].comv(2.0f, "おい、あんた、大丈夫か！？", false));
    // mob2 speaks while running, and the coroutine waits for the 1.5 s run. Then mob2 turns and
    // mob3 walks during the 2 s wait.
    yield return StartCoroutine(actorDic[mob2].run(1.5f, new Vector3(0.5f, 0.0f, -1.5f), 0.0f));
    StartCoroutine(actorDic[mob2].rotation(0.25f, 180, 0.0f));
    StartCoroutine(actorDic[mob3].walk(2.0f, new Vector3(0.0f, 0.0f, -1.5f), 0.0f));
    yield return new WaitForSeconds(2);

    // 軒桐
    yield return StartCoroutine(actorDic[radi].comv(2.0f, "触るな、人間", false));
    yield return new WaitForSeconds(1f);
    yield return StartCoroutine(actorDic[radi].comv(2.0f, "ワシを誰だと思っている", false));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "そんなの知らねぇよ！", false));
    yield return new WaitForSeconds(1f);

    // モブ
    yield return StartCoroutine(actorDic[mob2].comv(3.0f, "俺は怪我してる奴は\n放っておけねぇんだ", false));
    yield return new WaitForSeconds(1f);

    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "家まで運ぶぞ", false));
    yield return new WaitForSeconds(1.5f);

    // mob3's run overlaps mob2's first run; each run and turn after that is awaited in order.
    StartCoroutine(actorDic[mob3].run(1.0f, new Vector3(-0.5f, 0.0f, -0.2f), 0.0f));
    yield return StartCoroutine(actorDic[mob2].run(1.0f, new Vector3(-0.5f, 0.0f, -0.6f), 0.0f));
    yield return StartCoroutine(actorDic[mob3].rotation(0.25f, 180, 0.0f));
    yield return StartCoroutine(actorDic[mob2].run(1.0f, new Vector3(0.5f, 0.0f, -0.4f), 0.0f));
    yield return StartCoroutine(actorDic[mob2].rotation(0.25f, 0, 0.0f));
    yield return new WaitForSeconds(1.5f);

    // 軒桐
    StartCoroutine(actorDic[radi].move(0.5f, new Vector3(0.0f, 0.2f, 0.0f), 0.0f));
    yield return StartCoroutine(actorDic[radi].comv(2.0f, "人間、ワシは魔族だぞ？", false));
    yield return new WaitForSeconds(1.5f);

    // The three 18.0 s motions start together and none is awaited, so every line below is spoken
    // while they are under way.
    StartCoroutine(actorDic[mob2].walk(18.0f, new Vector3(0.0f, 0.0f, 4.0f), 0.0f));
    StartCoroutine(actorDic[radi].move(18.0f, new Vector3(0.0f, 0.0f, 4.0f), 0.0f));
    StartCoroutine(actorDic[mob3].walk(18.0f, new Vector3(0.0f, 0.0f, 4.0f), 0.0f));

    // モブ
    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "そんなの見りゃ分かる", true));
    yield return new WaitForSeconds(1.5f);

    // 軒桐
    yield return StartCoroutine(actorDic[radi].comv(2.0f, "ならばなぜそんなことをする？", true));
    yield return new WaitForSeconds(1.5f);

    // モブ  モブ
    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "なぜってそりゃ", true));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "俺が人間だからだ", true));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "・・・", true));
    yield return new WaitForSeconds(1.5f);

    // With eventEndFlg unset, the fade's callback starts UpdateEventFloor on this component; with
    // it set, the scene simply stops here.
    if (!CommonManagerScript.Instance.eventEndFlg) {
      Fade.Instance.FadeIn(1.0f, () => {
        StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
      });
    }
  }
}
