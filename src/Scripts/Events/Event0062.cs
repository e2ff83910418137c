/*
 * Plays a short scene of three actors and then moves on to the next event. Start hides the skip
 * button, places a camera and adds three actors. It keeps the keys that addActor2 returns so
 * _EventStart can reach each actor through actorDic. _EventStart runs the moves in order, then
 * hands Fade.Instance.FadeIn a callback that sets eventNo 63 and eventMapNo 2 and reloads
 * EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using TextFx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0062 : MonoBehaviour {

    private GameObject cameraObj;
    private string mob;
    private string mera;
    private string mob3;

    /// <summary>
    /// Passed to each addActor2 call, and indexed with the keys those calls return. A key that is
    /// not present makes the indexer throw KeyNotFoundException.
    /// </summary>
    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(17.5f, 0f, -29.5f));

        //敵を追加
        this.mob = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/mob", new Vector3(17.5f, 0f, -28f), 180);
        this.mob3 = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/mob3", new Vector3(18.5f, 0f, -29f), 270);
        this.mera = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/mera", new Vector3(19.5f, 0f, -29f), 270);

        //演出開始
        StartCoroutine(this._EventStart());
    }

    // Update is called once per frame
    private void Update () {
    }

    /**
     * イベント演出
     */
    private IEnumerator _EventStart()
    {
    
        //逃げる
        StartCoroutine(this.actorDic[mera].run(4.5f, new Vector3(-4.5f, 0, 0), 0));

        //男が唖然とした後逃げ出す
        yield return (StartCoroutine(this.actorDic[mob3].run(3.5f, new Vector3(-3.5f, 0, 0), 0)));
        // An awaited StartCoroutine holds this coroutine until that move ends, so mob3's steps run
        // one after another. mera's unawaited run from above keeps going alongside them.
        yield return (StartCoroutine(this.actorDic[mob3].run(1f, new Vector3(0, 0, -1f), 0)));
        StartCoroutine(this.actorDic[mob3].run(4.5f, new Vector3(4.5f, 0, 0), 0));

        //二人とも消える
        yield return (StartCoroutine(this.actorDic[mera].run(1f, new Vector3(0, 0, -1f), 0)));
        // Neither final run is awaited, so only the 2-second wait below separates them from the
        // fade.
        StartCoroutine(this.actorDic[mera].run(4.5f, new Vector3(4.5f, 0, 0), 0));

        // 時間待ち
        yield return new WaitForSeconds(2.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 63;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
