/*
 * Plays a short effect-heavy scene. Start creates a camera, moves and tilts it, places kurokisi,
 * and starts _EventStart. The coroutine shakes the camera with iTween and spawns a timed run of
 * blast effects at the actor's spot. The actor then speaks three awaited lines before the closing
 * fade, which is skipped when eventEndFlg is set. Update sets nextFlg on the actor when a new
 * touch begins outside the event button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0028 : MonoBehaviour {
  private GameObject cameraObj;
  // アクター
  private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
  private string kurokisi;

  // Use this for initialization
  void Start () {
    // カメラ作成
    cameraObj = EventManagerScript.addCamera(new Vector3(-18.0f, 15.0f, -6.0f));
    // Replaces the vector passed to addCamera with a different one; this is where the camera ends
    // up.
    cameraObj.transform.position = new Vector3(-22.0f, 10.0f, 2.0f);
    cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46.0f, -38.0f, 0.0f));

    kurokisi = EventManagerScript.addActor2(actorDic, "Prefabs/Event/kurokisi", new Vector3(9.0f, 0.0f, -13.0f), 180);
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
    // The 6.5 s shake is not awaited. It runs over all the blasts and ends 1.6 s into the 3 s
    // pause after the last effect.
    iTween.ShakePosition(cameraObj, iTween.Hash("x", .2f, "y", .2f, "time", 6.5f));

    // The first blast comes at 0.5 s and the rest follow 0.4 s apart, eleven in all, up to 4.5 s.
    // Each spawns at (9, 0, -13), the actor's position.
    yield return new WaitForSeconds(0.5f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    EventManagerScript.addEffect("Prefabs/Event/ShadowSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));
    yield return new WaitForSeconds(0.4f);
    // At 4.9 s the shout and a different blast start together. The shout is not awaited, and a
    // fixed 3 s wait follows.
    StartCoroutine(actorDic[kurokisi].comv(1.0f, "ハッ！！！", false));
    EventManagerScript.addEffect("Prefabs/Event/ArcaneSphereBlast", new Vector3(9.0f, 0.0f, -13.0f));

    yield return new WaitForSeconds(3.0f);
    
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "来るなら来い・・・", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "俺は・・・", false));
    yield return new WaitForSeconds(1.5f);
    yield return StartCoroutine(actorDic[kurokisi].comv(2.0f, "誰にも負けん！！", false));
    yield return new WaitForSeconds(1.5f);

    // Skipped when eventEndFlg is set; otherwise the 1 s fade's callback starts UpdateEventFloor
    // on this component.
    if (!CommonManagerScript.Instance.eventEndFlg) {
      Fade.Instance.FadeIn(1.0f, () => {
        StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
      });
    }
  }
}
