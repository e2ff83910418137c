/*
 * Stages a two-actor scene. Start hides the skip button, places a camera and adds ivan facing 90
 * and nekuroko facing 0, keeping the keys that addActor2 returns. _EventStart waits, turns
 * nekuroko and walks both actors in lockstep pairs. It then turns them both and hands
 * Fade.Instance.FadeIn a callback that sets eventNo 65 and eventMapNo 2 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0064 : MonoBehaviour {

    private GameObject cameraObj;
    private string ivan;
    private string nekuroko;

    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(-3f, 0f, -3f));

        //侵食兵を生成
        this.ivan = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/ivan", new Vector3(-3.5f, 0f, -3f), 90);

        //黒子を生成
        this.nekuroko = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/nekuroko", new Vector3(-2.5f, 0f, -3f), 0);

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
        // 時間待ち
        yield return new WaitForSeconds(3.0f);

        // うなづく
        yield return (StartCoroutine(this.actorDic[nekuroko].rotation(0.5f, 270, 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        // 同時に去ってる
        StartCoroutine(this.actorDic[nekuroko].walk(1f, new Vector3(-1, 0, 0), 0));
        // Each pair starts nekuroko's step without waiting and waits only on ivan's step, so the
        // two move together and the next pair begins once ivan's step ends. Over the three pairs
        // nekuroko gets offsets (-1,0,0), (0,0,1), (0,0,1) and ivan gets (0,0,1), (0,0,1),
        // (1,0,0).
        yield return (StartCoroutine(this.actorDic[ivan].walk(1f, new Vector3(0, 0, 1), 0)));
        StartCoroutine(this.actorDic[nekuroko].walk(1f, new Vector3(0, 0, 1), 0));
        yield return (StartCoroutine(this.actorDic[ivan].walk(1f, new Vector3(0, 0, 1), 0)));
        StartCoroutine(this.actorDic[nekuroko].walk(1f, new Vector3(0, 0, 1), 0));
        yield return (StartCoroutine(this.actorDic[ivan].walk(1f, new Vector3(1, 0, 0), 0)));

        // 二人ともうなづく
        StartCoroutine(this.actorDic[nekuroko].rotation(0.5f, 90, 0));
        // Only ivan's turn is awaited; nekuroko's turn runs alongside it before the 2-second wait.
        yield return (StartCoroutine(this.actorDic[ivan].rotation(0.5f, 0, 0)));


        // 時間待ち
        yield return new WaitForSeconds(2.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 65;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
