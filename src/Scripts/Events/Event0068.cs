/*
 * Plays a scene in which kurokisi walks up and turns. Start hides the skip button, places a camera
 * and adds three actors; the key held in ivan is for the sinpu prefab. _EventStart waits 2
 * seconds, then runs kurokisi's three steps one after another. It waits 4 seconds more and hands
 * Fade.Instance.FadeIn a callback that sets eventNo 69 and eventMapNo 2 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0068 : MonoBehaviour {

    private GameObject cameraObj;
    private string ivan;
    private string zombie;
    private string kurokisi;

    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(6.5f, 0f, 1f));

        this.ivan = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/sinpu", new Vector3(6.5f, 0f, 3.5f), 180);
        this.zombie = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/zombie", new Vector3(4.5f, 0f, 0.6f), 0);
        this.kurokisi = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/kurokisi", new Vector3(6.5f, 0f, -2f), 0);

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
        yield return new WaitForSeconds(2.0f);

        //耳朶死が近寄る
        yield return (StartCoroutine(this.actorDic[kurokisi].walk(2.6f, new Vector3(0, 0, 2.6f), 0)));
        // Every step here is awaited, so the x step follows the z step and the turn follows both.
        // kurokisi's start z of -2 plus 2.6 gives 0.6, which is the zombie's z.
        yield return (StartCoroutine(this.actorDic[kurokisi].walk(2f, new Vector3(1, 0, 0), 0)));
        yield return (StartCoroutine(this.actorDic[kurokisi].rotation(0.5f, 0, 0)));

        // 時間待ち
        yield return new WaitForSeconds(4.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 69;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
