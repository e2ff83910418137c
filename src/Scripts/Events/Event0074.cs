/*
 * Plays a scene of two actors parting, seen from the same raised camera pose that is set after
 * addCamera. Start hides the skip button and adds maou from the maou_no_wing prefab and lady, both
 * facing 270. _EventStart starts maou's run, waits 5 seconds, turns lady and walks the two apart.
 * It then hands Fade.Instance.FadeIn a callback that sets eventNo 75 and eventMapNo 2 and reloads
 * EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0074 : MonoBehaviour {

    private GameObject cameraObj;
    private string maou;
    private string lady;

    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(-18f, 15f, -6f));

        this.cameraObj.transform.position = new Vector3(-18f, 15f, -6f);
        this.cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46f, -37f, 0f));

        this.maou = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/maou_no_wing", new Vector3(11.5f, 0f, -13f), 270);
        this.lady = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/lady99", new Vector3(7.5f, 0f, -13f), 270);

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
    

        // This run is not awaited, so the 5-second wait below is what holds back the next step.
        StartCoroutine(this.actorDic[maou].run(4f, new Vector3(-2, 0, 0), 0));

        // 時間待ち
        yield return new WaitForSeconds(5.0f);

        // 女も振り返って行く
        yield return (StartCoroutine(this.actorDic[lady].rotation(0.5f, 90, 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        StartCoroutine(this.actorDic[maou].walk(1f, new Vector3(-0.5f, 0, 0), 0));
        // maou's -0.5 and lady's +0.5 x walks start together, and only lady's walk is awaited.
        yield return (StartCoroutine(this.actorDic[lady].walk(1f, new Vector3(0.5f, 0f, 0), 0)));

        // 時間待ち
        yield return new WaitForSeconds(1.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 75;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
