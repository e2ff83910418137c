/*
 * Plays a scene in which one character speaks, is removed with death, and is replaced by a shadow
 * actor. A maou actor then appears with blast effects, turns, casts a fire effect and finally
 * vanishes. Start uses addCamera with only a position and registers two actors with addActor.
 * Update sets nextFlg on every actor in actorDic when a new touch begins outside the event button.
 * Short-lived effects are destroyed on a timer, and the first two blasts are also removed from
 * actorDic at once. The shadow, the fire, the third blast and the maou are destroyed but their
 * keys stay. The scene ends by starting UpdateEventFloor after a fade, unless eventEndFlg is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0054 : MonoBehaviour
{
    GameObject cameraObj;
    string boy;
    string rusi;

    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    void Start()
    {
        // Only a position is passed. Unlike events 52 and 53, no position or rotation is applied
        // afterwards.
        cameraObj = EventManagerScript.addCamera(new Vector3(9, 0.0f, -15));
        
        // The boy and rusi face each other: yaw 0 at z -16 and yaw 180 at z -14.
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9, 0.0f, -16), 0);

        rusi = EventManagerScript.addActor(actorDic, "Prefabs/Event/rusi", new Vector3(9, 0.0f, -14), 180);


        StartCoroutine(_EventStart());
    }

    // Update is called once per frame
    void Update()
    {
        // Same tap handling as the other event scripts, reaching every actor registered at that
        // moment.
        int touchdown = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        if (touchdown > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (var a in actorDic)
            {
                a.Value.nextFlg = true;
            }
        }
    }

    private IEnumerator _EventStart()
    {
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "ぐっ、ワレガ・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "コンナ不完全な存在ニ！！", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "フフフ・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "ダガ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "トキハミチタ！", false));
        yield return new WaitForSeconds(1f);

        // death(0) is yielded directly rather than through StartCoroutine. Unity waits on a
        // yielded enumerator or Coroutine in the same way, so the timeline holds until it
        // finishes.
        yield return actorDic[rusi].death(0);
        yield return new WaitForSeconds(0.5f);

        // The shadow is placed on rusi's spot with the same 180 facing.
        string rusi_shadow = EventManagerScript.addActor(actorDic, "Prefabs/Event/rusi_shadow", new Vector3(9, 0.0f, -14), 180);
        yield return new WaitForSeconds(1f);
        // This line is not awaited and passes true where the other lines pass false. The 1 second
        // wait runs alongside it.
        StartCoroutine(actorDic[rusi_shadow].comv(2.0f, "コイ！", true));
        yield return new WaitForSeconds(1f);


        // Uses addActor3. The maou stands at z -14.5, half a unit from the shadow at -14, and the
        // blast is spawned on the same spot.
        string maou = EventManagerScript.addActor3(actorDic, "Prefabs/Event/maou_no_wing", new Vector3(9, 0.0f, -14.5f), 180);
        string shadowBlast = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(9, 0.0f, -14.5f), 0);
        // The GameObject is scheduled for destruction in 2 seconds, and its key is removed at
        // once. The 2 second wait below lets the effect play out.
        Destroy(actorDic[shadowBlast].gameObject, 2f);
        actorDic.Remove(shadowBlast);
        yield return new WaitForSeconds(2f);

        // Yielded directly, so the 1 second move by (0, 0, -0.5) completes before the next wait.
        yield return actorDic[rusi_shadow].run(1f, new Vector3(0, 0, -0.5f), 0f);

        yield return new WaitForSeconds(2f);
        // The shadow's GameObject is destroyed, while its key remains in actorDic.
        Destroy(actorDic[rusi_shadow].gameObject);

        string shadowBlast2 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(9, 0.0f, -14.5f), 0);
        Destroy(actorDic[shadowBlast2].gameObject, 2f);
        actorDic.Remove(shadowBlast2);

        yield return new WaitForSeconds(2f);
        // Three yielded turns, to 90, then 270, then back to 180 (the facing it was created with),
        // with half-second pauses between them.
        yield return actorDic[maou].rotation(1.0f, 90, 0.0f);
        yield return new WaitForSeconds(0.5f);
        yield return actorDic[maou].rotation(1.0f, 270, 0.0f);
        yield return new WaitForSeconds(0.5f);
        yield return actorDic[maou].rotation(1.0f, 180, 0.0f);
        
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "ハハハハハハ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "ついニこのトキがキタゾ！！", false));
        yield return new WaitForSeconds(2f);

        // The shout runs unawaited while the Cast trigger fires on the actor's animator. The fire
        // effect is spawned 0.25 seconds later at height 1.
        StartCoroutine(actorDic[maou].comv(1.5f, "ハァァァァ！！", true));
        actorDic[maou].anim.SetTrigger("Cast");
        yield return new WaitForSeconds(0.25f);
        string fire = EventManagerScript.addActor(actorDic, "Prefabs/Effect/Shoot_fire", new Vector3(9, 1f, -14.5f), 0);
        // Replaces the yaw of 0 passed to addActor with 190.
        actorDic[fire].transform.rotation = Quaternion.Euler(0, 190, 0);

        Destroy(actorDic[fire].gameObject, 2f);
        yield return new WaitForSeconds(2f);

        yield return StartCoroutine(actorDic[maou].comv(2.0f, "ムっ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "なじむニはまだカカルか", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "命拾いシタな", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "ダガ、お前は必ずコロス", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "この世にマオウは", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "二人もいらぬのダ！！", false));
        yield return new WaitForSeconds(1f);

        // A third blast appears at the maou's spot, and the maou is destroyed at once. The blast
        // lasts 2 seconds, matching the wait below.
        string shadowBlast3 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(9, 0.0f, -14.5f), 0);
        Destroy(actorDic[shadowBlast3].gameObject, 2f);
        Destroy(actorDic[maou].gameObject);
        yield return new WaitForSeconds(2f);

        // When eventEndFlg is set, the scene stops with no fade.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
    }
}
