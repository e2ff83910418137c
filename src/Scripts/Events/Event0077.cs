/*
 * Shows a subtitle of dungeon tips, then either returns to town or starts a battle. After 1
 * second, _EventStart puts the SubtitleText prefab under MainPanel with an eased delay and waits
 * 13 seconds. It then hands Fade.Instance.FadeIn a callback that branches on
 * CommonManagerScript.Instance.browsingFlg.
 */
using System.Collections;
using System.Collections.Generic;
using TextFx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Event0077 : MonoBehaviour {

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
        textObj1.gameObject.GetComponent<TextFxUGUI>().text = "[迷宮攻略覚え書き]\n\n①敵の全滅で脱出ゲート出現\n\n②攻略率100%でボスゲート出現\n\n③カウント0で無敵の排除者が出現\n\n詳しいことは宿屋のヘルプ参照";
        // The 13-second wait below runs 3 seconds past this 10-second upper bound.
        textObj1.gameObject.GetComponent<TextFxUGUI>().AnimationManager.GetAnimation(0).GetAction(0).m_delay_progression.SetEased(0f, 10f);
        textObj1.transform.SetParent(canvasObj.transform, false);
        textObj1.transform.localScale = new Vector3(1f, 1f, 1f);

        // 時間待ち
        yield return new WaitForSeconds(13.0f);

        //フェードアウト
        Fade.Instance.FadeIn(1.0f, () =>
        {
            //売って復帰した時
            if (CommonManagerScript.Instance.browsingFlg)
            {
                SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.browsing;
                // Clearing the flag makes the next run of this callback take the battle branch,
                // unless the flag is set again.
                CommonManagerScript.Instance.browsingFlg = false;
                BGMManagerScript.Instance.PlayTownBGM(3f, false, true);
                SceneManager.LoadScene("MainScene");
            }
            //売った後ではない
            else
            {
                //戦闘開始
                PrepareScript.PrepareData data = new PrepareScript.PrepareData();
                // This branch saves PrepareData with firstPlayKbn 0 and flushes PlayerPrefs before
                // it starts the dungeon BGM and loads BattleScene.
                data.firstPlayKbn = 0;
                // データを保存a
                SaveManagerScript.Save<PrepareScript.PrepareData>("PrepareData", data);
                PlayerPrefs.Save();

                BGMManagerScript.Instance.PlayDungeon1BGM(3f, true);

                SceneManager.LoadScene("BattleScene");
            }
        });

    }
}
