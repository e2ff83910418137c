/*
 * Shows one credit line and then moves on to the next event. After 1 second, _EventStart puts an
 * EndingText prefab from Resources under the Canvas's MainPanel and sets its TextFxUGUI text. It
 * then waits 3 seconds and hands Fade.Instance.FadeIn a callback that sets eventNo 64 and
 * eventMapNo 3 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using TextFx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Event0063 : MonoBehaviour {

    // Use this for initialization
    private void Start () {
        //スキップボタンを非表示
        GameObject.Find("SkipButton").SetActive(false);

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
        yield return new WaitForSeconds(1.0f);

        //キャンバスからメインパネル取得
        GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;

        //クレジット表示
        GameObject textObj1 = Instantiate(Resources.Load("Prefabs/Event/EndingText") as GameObject);
        textObj1.gameObject.GetComponent<TextFxUGUI>().text = "モデル一部素材利用\nセリ式ボクセル\nキャラクターズ";
        // Passing false keeps the prefab's local placement relative to MainPanel, not its world
        // position. Scale is then forced to 1.
        textObj1.transform.SetParent(canvasObj.transform, false);
        textObj1.transform.localScale = new Vector3(1f, 1f, 1f);

        // 時間待ち
        yield return new WaitForSeconds(3.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            CommonManagerScript.Instance.eventNo = 64;
            CommonManagerScript.Instance.eventMapNo = 3;
            SceneManager.LoadScene("EventScene");
        });
    }
}
