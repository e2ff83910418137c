/*
 * Plays a dialogue scene. Start sets up the camera, adds maou, kurokisi and rusi to actorDic, and
 * launches _EventStart. The coroutine runs mostly one step at a time: each line, turn and walk is
 * awaited and followed by a fixed pause, and only the opening walk overlaps other steps. Update
 * sets nextFlg on every actor for a new touch outside the event button. The scene ends with a fade
 * unless eventEndFlg is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0027 : MonoBehaviour {
  private GameObject cameraObj;
  // アクター
  private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
  private string maou;
  private string kurokisi;
  private string rusi;

  // Use this for initialization
  void Start () {
    // カメラ作成
    cameraObj = EventManagerScript.addCamera(new Vector3(-18.0f, 15.0f, -6.0f));
    // Assigns the same vector that was given to addCamera and then sets a fixed tilt, the same
    // framing as Event0026.
    cameraObj.transform.position = new Vector3(-18.0f, 15.0f, -6.0f);
    cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46.0f, -37.0f, 0.0f));

    // 人物作成
    maou = EventManagerScript.addActor2(actorDic, "Prefabs/Event/maou_no_wing_aura", new Vector3(9.0f, 0.2f, -12.0f), 180);
    kurokisi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/kurokisi", new Vector3(9.0f, 0.0f, -17.0f), 0);
    rusi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/rusi", new Vector3(9.0f, 0.0f, -13.0f), 0);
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
    // kurokisi's 4.0 s walk is not awaited; the 3 s wait covers most of it before rusi's first
    // line.
    StartCoroutine(actorDic[kurokisi].walk(4.0f, new Vector3(0.0f, 0.0f, 3.0f), 0));
    yield return new WaitForSeconds(3);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "レオヴォルトか", false));
    yield return new WaitForSeconds(1.5f);
    // Awaited, so rusi finishes turning to 180 before the next line; a later step turns rusi back
    // to 0.
    yield return StartCoroutine(actorDic[rusi].rotation(0.5f, 180, 0f));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "例えお前でも", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(3.0f, "ここに来ることは\n禁じてあったはずだが？", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "ルシよ、正直に答えてくれ", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "お前は一体何を企んでいる？", false));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "・・・", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "お前なら言葉は\nいらないと思っていたが", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "私の勘違いであったか？", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "「全ては魔王様のために」", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "そうだろう？", false));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "・・・", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "その言葉信じていいんだな？", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "疑ってすまなかった", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "私が奴らを必ず止めよう", false));
    yield return new WaitForSeconds(1.5f);
    // Awaited, unlike the opening walk, so rusi's next lines begin only after this 4.0 s walk
    // ends. Its z of -4.0 is opposite in sign to the opening walk's 3.0.
    yield return StartCoroutine(actorDic[kurokisi].walk(4.0f, new Vector3(0.0f, 0.0f, -4.0f), 0));
    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "・・・", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "レオヴォルト", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "勘の良い奴よ", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].rotation(0.5f, 0, 0));
    yield return new WaitForSeconds(1.5f);
    // This line is given 4.0 where the others use 2.0 or 3.0, and a 3 s pause follows it instead
    // of 1.5 s.
    yield return StartCoroutine(actorDic[rusi].comv(4.0f, "だが、私の計画は誰にも\n邪魔はさせん", false));
    yield return new WaitForSeconds(3f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "この妙なオーラさえ無ければ", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[rusi].comv(2.0f, "何も問題は無かったのだがな", false));
    yield return new WaitForSeconds(2f);

    // The fade's callback starts UpdateEventFloor only when eventEndFlg was unset at this point.
    if (!CommonManagerScript.Instance.eventEndFlg) {
      Fade.Instance.FadeIn(1.0f, () => {
        StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
      });
    }
  }
}
