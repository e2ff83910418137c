/*
 * Plays a scene of three actors setting off in a staggered line. Start hides the skip button,
 * places a camera and adds arec from the yuusya prefab, james, and diana from the yuusya2 prefab,
 * all facing 135. _EventStart runs them together and has arec turn back and forth. It then sends
 * arec off while the other two follow half a second apart, and hands Fade.Instance.FadeIn a
 * callback that sets eventNo 73 and eventMapNo 2 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0072 : MonoBehaviour {

    private GameObject cameraObj;
    private string arec;
    private string diana;
    private string james;

    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(9.5f, 0f, -13f));

        this.arec = EventManagerScript.addActor2(this.actorDic, "Prefabs/Chr/yuusya", new Vector3(5f, 0f, -13f), 135);
        this.james = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/james", new Vector3(4.5f, 0f, -13f), 135);
        this.diana = EventManagerScript.addActor2(this.actorDic, "Prefabs/Chr/yuusya2", new Vector3(4f, 0f, -13f), 135);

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
        // 先行する
        StartCoroutine(this.actorDic[james].run(4.5f, new Vector3(4.5f, 0, 0), 0));
        StartCoroutine(this.actorDic[diana].run(4.5f, new Vector3(4.5f, 0, 0), 0));
        // Only arec's run is awaited; the other two started on the same frame and run alongside.
        yield return (StartCoroutine(this.actorDic[arec].run(4.5f, new Vector3(4.5f, 0, 0), 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        // Three awaited 0.25 turns, to 0, 90 and back to 0, are each followed by a 1-second pause.
        yield return (StartCoroutine(this.actorDic[arec].rotation(0.25f, 0, 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        yield return (StartCoroutine(this.actorDic[arec].rotation(0.25f, 90, 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        yield return (StartCoroutine(this.actorDic[arec].rotation(0.25f, 0, 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        StartCoroutine(this.actorDic[arec].run(5f, new Vector3(0,0,5f), 0));

        // 時間をずらして追いかける
        StartCoroutine(this.actorDic[diana].run(1f, new Vector3(1, 0,0), 0));
        // Each actor's start x plus its x offsets sums to 9.5: arec 5+4.5, james 4.5+4.5+0.5 and
        // diana 4+4.5+1. The two 0.5-second waits below start james's z run and then diana's z run
        // one after the other.
        StartCoroutine(this.actorDic[james].run(0.5f, new Vector3(0.5f, 0,0), 0));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(this.actorDic[james].run(4.5f, new Vector3(0, 0, 4.5f), 0));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(this.actorDic[diana].run(4f, new Vector3(0, 0, 4f), 0));


        // 時間待ち
        yield return new WaitForSeconds(2.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 73;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
