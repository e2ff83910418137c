/*
 * Shows a subtitle and restarts the event chain at event 2. After 1 second, _EventStart puts the
 * SubtitleText prefab under MainPanel with new text and an eased delay, then waits 7 seconds. It
 * then hands Fade.Instance.FadeIn a callback that saves PrepareData with firstPlayKbn 4, starts
 * the event BGM, sets eventNo 2 and eventMapNo 1 and reloads EventScene.
 */
using System.Collections;
using System.Collections.Generic;
using TextFx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Event0076 : MonoBehaviour {

    // Use this for initialization
    private void Start () {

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
        GameObject textObj1 = Instantiate(Resources.Load("Prefabs/Event/SubtitleText") as GameObject);
        textObj1.gameObject.GetComponent<TextFxUGUI>().text = "　　　アレクとディアナは\n\n　　　順調に経験を重ね\n\n　　　ついにその時が訪れた";
        // Sets the delay progression of the first action of the first animation to an eased range
        // from 0 to 3. The 7-second wait below runs 4 seconds past that bound.
        textObj1.gameObject.GetComponent<TextFxUGUI>().AnimationManager.GetAnimation(0).GetAction(0).m_delay_progression.SetEased(0f, 3f);
        textObj1.transform.SetParent(canvasObj.transform, false);
        textObj1.transform.localScale = new Vector3(1f, 1f, 1f);

        // 時間待ち
        yield return new WaitForSeconds(7.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            PrepareScript.PrepareData data = new PrepareScript.PrepareData();
            data.firstPlayKbn = 4;
            // データを保存a
            SaveManagerScript.Save<PrepareScript.PrepareData>("PrepareData", data);
            // PlayerPrefs.Save writes pending preference changes to disk before the scene changes.
            PlayerPrefs.Save();

            BGMManagerScript.Instance.PlayEventBGM2(3.0f, true);
            CommonManagerScript.Instance.eventNo = 2;
            CommonManagerScript.Instance.eventMapNo = 1;
            SceneManager.LoadScene("EventScene");
        });
    }
}
