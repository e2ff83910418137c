/*
 * Plays the follow-up scene with the same two actors. Start sets the same fixed camera as event 52
 * and places the maou (yaw 90) and the lady (yaw 270) two units apart, then starts _EventStart.
 * Update runs alongside it and, on a new touch outside the event button, sets nextFlg on every
 * actor in actorDic. The coroutine plays a fixed sequence of awaited speech lines, with one
 * out-and-back run by the lady in the middle. If eventEndFlg is still false at the end, a fade
 * starts CommonManagerScript.Instance.UpdateEventFloor rather than loading a named scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0053 : MonoBehaviour
{
    GameObject cameraObj;
    string maou;
    string lady;

    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    void Start()
    {
        // As in event 52, the position is set again and a rotation of (46, -37, 0) is applied
        // after addCamera, so the view does not depend on what addCamera sets.
        cameraObj = EventManagerScript.addCamera(new Vector3(-18, 15, -6.0f));
        cameraObj.transform.position = new Vector3(-18, 15, -6.0f);
        cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46, -37, 0));

        // Yaw 90 is the facing the maou was turned to during event 52.
        maou = EventManagerScript.addActor2(actorDic, "Prefabs/Event/maou_no_wing", new Vector3(7.5f, 0.0f, -13), 90);
        actorDic[maou].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

        // The lady stands at x 9.5, two units from the maou at 7.5.
        lady = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lady99", new Vector3(9.5f, 0.0f, -13), 270);
        actorDic[lady].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

        StartCoroutine(_EventStart());
    }

    // Update is called once per frame
    void Update()
    {
        // Same tap handling as the other event scripts: a new touch outside the event button sets
        // nextFlg on every actor in actorDic.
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
        // A 2 second lead-in runs before the first line.
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "ベルちゃん", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "どうしたの？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "私ね", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "また引っ越すことに\nなっちゃったの", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "もう会えなくなっちゃうね", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "私寂しいよ・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "そうだ！", false));
        yield return new WaitForSeconds(1f);
        // This run and the one at the return use equal and opposite vectors (-1.5 then +1.5) over
        // 3 seconds each. Both are awaited, so the lady goes out and back before the next line.
        yield return StartCoroutine(actorDic[lady].run(3.0f, new Vector3(-1.5f, 0, 0), 0.0f));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "この人形", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "ベルちゃんにあげるわ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "これ大切な物なんじゃないの？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].run(3.0f, new Vector3(1.5f, 0, 0), 0.0f));
        yield return new WaitForSeconds(1f);
        // Restores the 270 facing from Start before she speaks again.
        yield return StartCoroutine(actorDic[lady].rotation(0.5f, 270, 0.0f));
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "私の大切なお人形よ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "だから大切にしてね！", false));
        // A 3 second pause here, where most lines are followed by 1 second.
        yield return new WaitForSeconds(3f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "ベルちゃん", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "私のこと絶対に忘れないでね", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "絶対に", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "忘れないよ！", false));
        yield return new WaitForSeconds(1f);

        // When eventEndFlg is set, the scene stops here with no fade.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                // The call uses this component's StartCoroutine, so the floor update is tied to
                // this MonoBehaviour's lifetime.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
    }
}
