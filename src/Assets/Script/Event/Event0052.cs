/*
 * Plays a scripted two-actor scene. Start places a fixed camera and two actors, then starts the
 * _EventStart coroutine, which runs the whole timeline of moves, turns and speech lines one after
 * another. Update runs alongside it every frame. When a new touch begins outside the event button,
 * Update sets nextFlg on every actor in actorDic. Actors are reached only through the string keys
 * that EventManagerScript.addActor2 returns, so each one must be registered before it is looked
 * up. When the timeline ends and CommonManagerScript.Instance.eventEndFlg is still false, a fade
 * leads into event 53 on map 9 by reloading EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0052 : MonoBehaviour
{
    GameObject cameraObj;
    string maou;
    string lady;

    /// <summary>
    /// Maps the key returned by each addActor2 call to its ActorScript. Update walks every entry,
    /// so the dolls added partway through the scene also get nextFlg.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    void Start()
    {
        // addCamera is given a position, and the next two lines set position and rotation again.
        // Whatever addCamera applies, the view ends at (-18, 15, -6), tilted 46 degrees about x
        // and turned -37 degrees about y.
        cameraObj = EventManagerScript.addCamera(new Vector3(-18, 15, -6.0f));
        cameraObj.transform.position = new Vector3(-18, 15, -6.0f);
        cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46, -37, 0));

        // The returned string is the only handle to the actor, which is why it is kept in a field
        // for _EventStart to index actorDic. Both actors start at yaw 270, four units apart on x
        // (7.5 and 11.5).
        maou = EventManagerScript.addActor2(actorDic, "Prefabs/Event/maou_no_wing", new Vector3(7.5f, 0.0f, -13), 270);
        actorDic[maou].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

        lady = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lady99", new Vector3(11.5f, 0.0f, -13), 270);
        actorDic[lady].transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

        // Started last, so both keys are already in actorDic before the coroutine's first lookup.
        StartCoroutine(_EventStart());
    }

    // Update is called once per frame
    void Update()
    {
        // Counts the touches whose phase is Began this frame. The button test below then checks
        // only Input.touches[0], the first touch in the list.
        int touchdown = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        // A touch on the event button region is excluded, so pressing it does not also set nextFlg
        // on the actors.
        if (touchdown > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (var a in actorDic)
            {
                // Every registered actor gets the flag, not only the one currently speaking.
                a.Value.nextFlg = true;
            }
        }
    }

    private IEnumerator _EventStart()
    {
        // This run is not awaited. It lasts 4 seconds inside the fixed 5 second wait below, so it
        // has finished about a second before the first line starts.
        StartCoroutine(actorDic[lady].run(4.0f, new Vector3(-2, 0, 0), 0.0f));
        yield return new WaitForSeconds(5f);
        // Each comv is awaited through yield return StartCoroutine, so lines play strictly in
        // order. The 1 second waits add fixed pauses on top of however long each comv takes.
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "そんなところで何してるの？", false));
        // Turns the maou from the 270 set in Start to 90 before it answers.
        yield return StartCoroutine(actorDic[maou].rotation(0.5f, 90, 0.0f));
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(actorDic[maou].comv(2.0f, "・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "私ね", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "最近この辺りに\n引っ越してきたばかりで", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "友達がいないの", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "良かったら一緒に遊ばない？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "いいよ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "やったぁ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "じゃあ人形ごっこね！", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "人形ごっこ？", false));
        yield return new WaitForSeconds(1f);
        // The awaited run with (-1, 0, 0), then the one with (1, 0, 0) below, frame the placing of
        // the first doll. The lady is then turned back to 270.
        yield return StartCoroutine(actorDic[lady].run(2f, new Vector3(-1, 0, 0), 0.0f));

        yield return new WaitForSeconds(1f);
        // The dolls are registered in actorDic while the coroutine is running, so from here on
        // Update also sets nextFlg on them. They are scaled to 0.5, against 0.75 for the two
        // characters.
        string doll1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3(8f, 0.0f, -13), 90);
        actorDic[doll1].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        yield return StartCoroutine(actorDic[lady].run(2f, new Vector3(1, 0, 0), 0.0f));
        yield return StartCoroutine(actorDic[lady].rotation(0.5f, 270, 0.0f));
        string doll2 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/lady1", new Vector3(9f, 0.0f, -13), 270);
        actorDic[doll2].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        yield return StartCoroutine(actorDic[lady].comv(2.0f, "この人形使って遊ぶのよ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "私がママで", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "あなたがパパね", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "君は僕が怖くないの？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "どうして？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "だって僕は魔族だし・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "魔族？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "そんなの関係ないわ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "だって", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "あなたはもう友達でしょ？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lady].comv(2.0f, "さぁ遊びましょ！", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[maou].comv(2.0f, "うん！", false));
        yield return new WaitForSeconds(1f);

        // When eventEndFlg is already set, no transition starts and the coroutine simply ends.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            // The scene change lives in the callback passed to FadeIn. It records event 53 and map
            // 9 on the shared manager and then reloads EventScene, which reads them.
            Fade.Instance.FadeIn(1.0f, () =>
            {
                CommonManagerScript.Instance.eventNo = 53;
                CommonManagerScript.Instance.eventMapNo = 9;
                SceneManager.LoadScene("EventScene");
            });
        }
    }
}
