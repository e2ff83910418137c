/*
 * Fills the quest list for one quest category when its menu button is clicked. OnClick destroys
 * every object tagged MenuButton and sets the DetailText under the Menu-tagged object to a message
 * for the category. It then instantiates the prefab once per quest entry under the object named
 * Content, stamping each QuestButtonScript with questType and a 1-based questNo. It ends by
 * switching the Menu object's MenuScript into the Detail state. The prefab must carry a
 * QuestButtonScript and a child named Text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class QuestMenuButtonScript : MonoBehaviour {

    /// <summary>
    /// Each value selects one branch of the switch in OnClick and is copied onto every button that
    /// branch creates.
    /// </summary>
    public enum QuestType {
        capture = 0,    //捕獲クエスト
        sub = 1,        //サブクエスト
        sp  = 2,        //特殊クエスト
        multi   =3      //マルチクエスト
    }


    /// <summary>
    /// Assigned in the inspector; every entry in the list is a copy of it.
    /// </summary>
    [SerializeField]private GameObject prefab;
    /// <summary>
    /// Set per button in the inspector; it decides which list OnClick builds.
    /// </summary>
    public QuestType questType;


    //===========================================
    // クリック時の動作を設定
    //===========================================
    public void OnClick () {
        //===========================================
        // 画面遷移に伴ってオブジェクトを初期化
        //===========================================
        GameObject[] destroyObject = GameObject.FindGameObjectsWithTag("MenuButton");
        // Unity defers Destroy to the end of the frame, so OnClick still runs to the end even if
        // this button is among the destroyed objects.
        foreach (GameObject obj in destroyObject) {
            Destroy(obj);
        }
        GameObject content = GameObject.Find("Content");

        switch(questType){
            case QuestType.capture:
                // menuオブジェクトのDetailTextを取得してテキスト変更
                Text text1 = GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>();
                text1.text = "「インヘイルの攻略は\n　まだまだ始まったばかり。\n　余裕があるときに\n　攻略を進めてね。」";
                // Ten floor entries: at i = 0 the button gets questNo 1 and the label 第1層攻略, and
                // at i = 9 it gets questNo 10.
                for(int i = 0; i < 10; i++){
                    GameObject obj = Instantiate(prefab);
                    obj.GetComponent<QuestButtonScript>().questType = questType;
                    obj.GetComponent<QuestButtonScript>().questNo = i + 1;
                    GameObject text = obj.transform.FindChild("Text").gameObject;
                    text.GetComponent<Text>().text = "第" + (i + 1) + "層攻略";
                    // Passing false keeps the prefab's local layout values instead of preserving
                    // its world position, so it is laid out as a child of Content.
                    obj.transform.SetParent(content.transform,false);
                }
                break;
            case QuestType.sub:
                // menuオブジェクトのDetailTextを取得してテキスト変更
                Text text2 = GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>();
                text2.text = "「依頼者がいるため、\n　達成したら報酬が出る\n　クエストよ。余裕があるときに\n　みんなの頼みを聞いて\n　あげてね。」";

                // Four fixed entries with questNo 1 to 4, each with hand-written request text.
                GameObject sub = Instantiate(prefab);
                sub.GetComponent<QuestButtonScript>().questType = questType;
                sub.GetComponent<QuestButtonScript>().questNo = 1;
                GameObject text1_1 = sub.transform.FindChild("Text").gameObject;
                text1_1.GetComponent<Text>().text = "依頼人:コジロー\n種類:納品\n対象:鉄鉱石×5\n場所:1層付近\n報酬:200G";
                sub.transform.SetParent(content.transform,false);

                GameObject sub2 = Instantiate(prefab);
                sub2.GetComponent<QuestButtonScript>().questType = questType;
                sub2.GetComponent<QuestButtonScript>().questNo = 2;
                GameObject text2_1 = sub2.transform.FindChild("Text").gameObject;
                text2_1.GetComponent<Text>().text = "依頼人:アリス\n種類:救出\n対象:アルフレッド\n場所:2層付近\n報酬:500G";
                sub2.transform.SetParent(content.transform,false);

                GameObject sub3 = Instantiate(prefab);
                sub3.GetComponent<QuestButtonScript>().questType = questType;
                sub3.GetComponent<QuestButtonScript>().questNo = 3;
                GameObject text3_1 = sub3.transform.FindChild("Text").gameObject;
                text3_1.GetComponent<Text>().text = "依頼人:？？？\n種類:討伐\n対象:ジェームズ×10\n場所:5層付近\n報酬:1000G";
                sub3.transform.SetParent(content.transform,false);

                GameObject sub4 = Instantiate(prefab);
                sub4.GetComponent<QuestButtonScript>().questType = questType;
                sub4.GetComponent<QuestButtonScript>().questNo = 4;
                GameObject text4 = sub4.transform.FindChild("Text").gameObject;
                text4.GetComponent<Text>().text = "依頼人:？？？\n種類:防衛\n対象:地質調査機器\n場所:7層付近\n報酬:銀行石×10";
                sub4.transform.SetParent(content.transform,false);
                break;
            case QuestType.sp:
                // menuオブジェクトのDetailTextを取得してテキスト変更
                Text text3 = GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>();
                text3.text = "「特定のタイミングじゃないと\n　開かない層のクエストよ\n　優先してこなすといいわ。」";

                // A single entry with questNo 1.
                GameObject sp = Instantiate(prefab);
                sp.GetComponent<QuestButtonScript>().questType = questType;
                sp.GetComponent<QuestButtonScript>().questNo = 1;
                GameObject text1_2 = sp.transform.FindChild("Text").gameObject;
                text1_2.GetComponent<Text>().text = "層:月の層\nドロップ:月の欠片";
                sp.transform.SetParent(content.transform,false);
                break;
            case QuestType.multi:
                // menuオブジェクトのDetailTextを取得してテキスト変更
                Text text4_1 = GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>();
                // Creates no buttons, so Content stays empty after the destroy loop.
                text4_1.text = "「一人では攻略困難な\n　クエストよでも今は特に\n　何も無いみたいね。」";
                break;

        }

        // Runs after every branch, including the one that creates no buttons.
        GameObject menuObject = GameObject.FindGameObjectWithTag("Menu");
        menuObject.GetComponent<MenuScript>().state = MenuScript.StateType.Detail;
    }
}
