/*
 * Plays a scene of one actor walking up to another. Start hides the skip button, places a camera
 * and adds arisu plus the actor loaded from the lisa prefab, whose key is kept in mera.
 * _EventStart walks arisu in two awaited legs, then turns mera and waits 2 seconds. It then hands
 * Fade.Instance.FadeIn a callback that sets eventNo 67 and eventMapNo 2 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0066 : MonoBehaviour {

    private GameObject cameraObj;
    private string mera;
    private string arisu;

    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(19f, 0, -19.5f));

        //敵を追加
        this.arisu = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/arisu", new Vector3(22.5f, 0, -17f), 90);
        this.mera = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/lisa", new Vector3(19f, 0, -20.5f), 270);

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

        // 今いるメラを誘いに森に入って行く
        yield return (StartCoroutine(this.actorDic[arisu].walk(3.5f, new Vector3(-3.5f, 0, 0), 0)));
        // arisu's start x of 22.5 plus the -3.5 offset gives 19, which is mera's start x. This z
        // leg starts only after that x leg ends.
        yield return (StartCoroutine(this.actorDic[arisu].walk(2f, new Vector3(0, 0, -2), 0)));

        // 振り返る
        StartCoroutine(this.actorDic[mera].rotation(0.5f, 0, 0));

        // 時間待ち
        yield return new WaitForSeconds(2.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 67;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
