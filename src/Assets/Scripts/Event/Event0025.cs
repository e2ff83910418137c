/*
 * Plays a scripted scene. Start creates a camera and six actors through EventManagerScript, stores
 * each actor in actorDic under the string key that addActor2 returns, and launches _EventStart.
 * The coroutine waits on each step started with yield return StartCoroutine, while steps started
 * with a plain StartCoroutine run alongside the steps after them. Meanwhile Update sets nextFlg on
 * every actor when a new touch begins outside the event button. The scene ends with a fade unless
 * CommonManagerScript.Instance.eventEndFlg is already set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0025 : MonoBehaviour {
  private GameObject cameraObj;
  // アクター
  private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
  /// <summary>
  /// Each of these holds the key addActor2 returned, and each is assigned before _EventStart
  /// starts.
  /// </summary>
  private string boy1;
  private string mob1;
  private string mob2;
  private string mob3;
  private string arisu;
  private string sinpu;

  // Use this for initialization
  void Start () {
    // カメラ作成
    cameraObj = EventManagerScript.addCamera(new Vector3(14.0f, 0.0f, -21.0f));

    // 人物作成
    arisu = EventManagerScript.addActor2(actorDic, "Prefabs/Event/arisu", new Vector3(14.0f, 0.0f, -19.5f), 180);
    mob1 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mob", new Vector3(13.5f, 0.0f, -19.5f), 180);
    mob2 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mob2", new Vector3(15.0f, 0.0f, -19.5f), 180);
    mob3 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/mob3", new Vector3(14.5f, 0.0f, -19.5f), 180);
    sinpu = EventManagerScript.addActor2(actorDic, "Prefabs/Event/sinpu", new Vector3(14.0f, 0.0f, -20.5f), 180);
    boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3(14.0f, 0.0f, -21.5f), 0);
    // Started only after all six actors are added, so every lookup in the coroutine finds its
    // actor.
    StartCoroutine(_EventStart());
  }
  
  // Update is called once per frame
  void Update () {
    // Counts touches that began this frame. Input.touches is empty without a touchscreen, so tc
    // stays 0 and mouse clicks do nothing here.
    int tc = Input.touches.Count(t => t.phase == TouchPhase.Began);

    // The event-button test checks only the position of touches[0]; a touch over the button sets
    // no flag.
    if (tc > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
      foreach (var pair in actorDic)
      {
        // Set on every actor at once, not just the one speaking; this method never clears it.
        pair.Value.nextFlg = true;
      }
    }
  }

  private IEnumerator _EventStart() {
    yield return new WaitForSeconds(2);

    // The line is built when this step runs, from DataManagerScript.Instance.userData.name plus a
    // suffix.
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, DataManagerScript.Instance.userData.name+"さん", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "すみません、皆さんもう限界です", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "あなたが魔王だという\n噂が広まっています", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "真実を教えてください", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "あなたは魔王なのですか？", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[boy1].comv(2.0f, "・・・", false));
    yield return new WaitForSeconds(1.5f);

    // These reactions start together and none is awaited except sinpu's, the last one; any that
    // lasts longer runs on into the 1.5 s wait.
    StartCoroutine(actorDic[arisu].comv(2.0f, "！", false));
    StartCoroutine(actorDic[mob1].comv(2.0f, "！", false));
    StartCoroutine(actorDic[mob2].comv(2.0f, "！", false));
    StartCoroutine(actorDic[mob3].comv(2.0f, "！", false));
    StartCoroutine(actorDic[arisu].comv(2.0f, "！", false));
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "！", false));
    yield return new WaitForSeconds(1.5f);

    StartCoroutine(actorDic[mob1].comv(2.0f, "ヒィ", false));
    // sinpu's turn to 0 runs alongside both lines, and the coroutine resumes when mob3's line
    // ends.
    StartCoroutine(actorDic[sinpu].rotation(0.5f, 0, 0.0f));
    yield return StartCoroutine(actorDic[mob3].comv(2.0f, "ヒィ", false));

    // mob1 and arisu move at the same time, and only mob3's 0.5 s run is awaited. After it, arisu
    // turns and mob3 starts a second run while mob2 speaks.
    StartCoroutine(actorDic[mob1].run(1.0f, new Vector3(0.0f, 0.0f, 4.0f), 0.0f));
    StartCoroutine(actorDic[arisu].run(0.5f, new Vector3(-0.5f, 0.0f, -0.5f), 0.0f));
    yield return StartCoroutine(actorDic[mob3].run(0.5f, new Vector3(-1.0f, 0.0f, 0.0f), 0.0f));
    StartCoroutine(actorDic[arisu].rotation(0.5f, 45, 0.0f));
    StartCoroutine(actorDic[mob3].run(1.0f, new Vector3(0.0f, 0.0f, 4.0f), 0.0f));

    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "足が・・・震えて", false));
    StartCoroutine(actorDic[arisu].rotation(0.5f, 180, 0.0f));
    StartCoroutine(actorDic[sinpu].rotation(0.5f, 180, 0.0f));
    // mob2's 2.0 s run outlasts the 0.5 s wait, so the next line is spoken while mob2 is still
    // moving.
    StartCoroutine(actorDic[mob2].run(2.0f, new Vector3(-1.5f, 0.0f, 0.0f), 0.0f));
    yield return new WaitForSeconds(0.5f);

    yield return StartCoroutine(actorDic[mob2].comv(2.0f, "ヒィ", true));

    // Not awaited; only 1.5 s of this 4.0 s run passes before sinpu speaks.
    StartCoroutine(actorDic[mob2].run(4.0f, new Vector3(0.0f, 0.0f, 4.0f), 0.0f));
    yield return new WaitForSeconds(1.5f);

    // シンプ
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "やはり魔王だったのですか・・・", false));
    yield return new WaitForSeconds(1.5f);
    // アリス
    yield return StartCoroutine(actorDic[arisu].comv(2.0f, "あ、あなたの目的は・・・", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[arisu].comv(2.0f, "一体何なんですか！", false));
    yield return new WaitForSeconds(1.5f);

    // 主人公　黙る
    yield return StartCoroutine(actorDic[boy1].comv(2.0f, "・・・", false));
    yield return new WaitForSeconds(1.5f);

    // シンプ
    StartCoroutine(actorDic[sinpu].comv(2.0f, "平和だって！？", false));
    yield return StartCoroutine(actorDic[arisu].comv(2.0f, "！？", false));
    yield return new WaitForSeconds(1.5f);

    // シンプ
    yield return StartCoroutine(actorDic[sinpu].comv(3.0f, "そんなの誰が信じられる\nって言うんだ・・・", false));
    yield return new WaitForSeconds(1.5f);
    // アリス
    yield return StartCoroutine(actorDic[arisu].comv(2.0f, "あの暴虐の魔王が", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[arisu].comv(2.0f, "・・・平和？", false));
    yield return new WaitForSeconds(1.5f);

    // シンプ
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, DataManagerScript.Instance.userData.name+"さん", false));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "人々はあなたの言葉を", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(3.0f, "受け入れることは\n出来ないでしょう", false));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[sinpu].comv(3.0f, "ですが", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(3.0f, "あなたが本気でそう\n言っているのならば", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "しばらくの滞在を許します", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "監視は付けさせて頂きますので", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[sinpu].comv(2.0f, "そのつもりでいてください", false));
    yield return new WaitForSeconds(1.5f);

    // When eventEndFlg is already set, nothing more happens. Otherwise the callback of the 1 s
    // fade starts UpdateEventFloor as a coroutine on this component.
    if (!CommonManagerScript.Instance.eventEndFlg) {
      Fade.Instance.FadeIn(1.0f, () => {
        StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
      });
    }
  }
}
