/*
 * Plays a scene from a raised camera. Start places the camera, then sets its position and rotation
 * explicitly and adds a treasure box and three characters. _EventStart starts three moves
 * together, waits 3 seconds, starts shonin's cast and waits 4 seconds. It then hands
 * Fade.Instance.FadeIn a callback that sets eventNo 71 and eventMapNo 2 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0070 : MonoBehaviour {

    private GameObject cameraObj;
    private string radi;
    private string mob2;
    private string rusi;
    private string shonin;

    private Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

        //カメラアクター追加
        this.cameraObj = EventManagerScript.addCamera(new Vector3(-18f, 15f, -6f));

        this.cameraObj.transform.position = new Vector3(-18f, 15f, -6f);
        // Set after addCamera, so this Euler(46, -37, 0) replaces whatever rotation addCamera gave
        // the camera.
        this.cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46f, -37f, 0f));


        // Written as 0f - 16f, the z is -16. This puts the box at height 0.2 between sannzoku at z
        // -15.5 and rusi at z -16.5.
        this.radi = EventManagerScript.addActor2(this.actorDic, "Prefabs/Object/treasure_box", new Vector3(9f, 0.2f, 0f - 16f), 270);
        this.mob2 = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/sannzoku", new Vector3(9f, 0f, 0f -15.5f), 0);
        this.rusi = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/rusi", new Vector3(9f, 0f, 0f -16.5f), 0);
        this.shonin = EventManagerScript.addActor2(this.actorDic, "Prefabs/Event/syouninn4", new Vector3(9f, 0f, 0f -12f), 180);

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
        //盗賊four回収
        StartCoroutine(this.actorDic[mob2].walk(18f, new Vector3(0f, 0f, 4f), 0));
        // The box uses move instead of walk, with the same 18 and z offset 4 as the two walkers.
        // None of the three is awaited, so they all start on the same frame.
        StartCoroutine(this.actorDic[radi].move(18f, new Vector3(0, 0, 4f), 0));
        StartCoroutine(this.actorDic[rusi].walk(18f, new Vector3(0, 0, 4f), 0));

        // 時間待ち
        yield return new WaitForSeconds(3.0f);

        // 詠唱
        StartCoroutine(this.actorDic[shonin].cast(0));

        // 時間待ち
        yield return new WaitForSeconds(4.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 71;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        });

        yield break;
    }
}
