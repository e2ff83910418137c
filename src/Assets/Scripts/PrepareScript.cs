/*
 * Waits on the title screen for a live touch, removes the title objects, then branches. Without
 * saved prepare data it shows the first-play box after one second. Otherwise CheckVersion posts
 * the saved account to the server. The reply leads to LoadScene, to the first-play box, or to the
 * shared connection-error handler. touchFlg makes this branch run only once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// タイトル画面のタップ待ちとバージョンチェックを行う
/// </summary>
public class PrepareScript : MonoBehaviour
{
    /// <summary>
    /// Set on the first handled touch and never cleared, so later touches are ignored for the life
    /// of this component.
    /// </summary>
    private bool touchFlg;
    public GameObject titleObj;
    public GameObject touchToStartText;


	// Use this for initialization
	void Start () {

    }

	// Update is called once per frame
	void Update () {

        // 画面をタップ中にアプリを中断すると
        // フリックしているのと同じ状態になっているため
        // タップ終了状態を取得するように調整
        var activeCount = Input.touches.Count(t => {
            return t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
        });
        if (activeCount >= 1 && !touchFlg) {
            // タップさせないようにフラグを上げる
            touchFlg = true;

            // タイトルオブジェクト削除
            Destroy(titleObj);
            Destroy(touchToStartText);

            // タップでプリペアデータを取得する
            PrepareData data = SaveManagerScript.Load<PrepareData>("PrepareData");
            if (data == null) {
                // アカウントが存在しない場合はロゴテキストを破棄し、チュートリアルを出す
                Destroy(GameObject.Find("LogoText"));
                // Invoke finds the method by its string name, so this literal must match
                // firstPlayFunc exactly.
                Invoke("firstPlayFunc", 1f);
            } else {
                // ロードシーン遷移
                StartCoroutine(CheckVersion());
            }
        }
    }

    /*
     * 初回起動
     * */
    public void firstPlayFunc() {

        var gameObject = Instantiate(Resources.Load("Prefabs/Menu/FirstPlayBox") as GameObject);
        // Needs a Canvas with a MainPanel child; the instantiated box is parented under MainPanel.
        var parent = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        gameObject.transform.SetParent(parent.transform);
        gameObject.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        // 位置調整
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        // Put the box at its anchor point inside MainPanel, after reparenting.
        rect.anchoredPosition = new Vector2(0, 0);

    }

    // バージョンチェック
    IEnumerator CheckVersion() {

        // Waiting one frame lets the title objects destroyed this frame actually go away before
        // the lookup.
        yield return null;

        // アカウント情報取得
        var data_temp = SaveManagerScript.Load<AccountData>("AccountData");
        if(data_temp == null)
        {
            // アカウントが存在しない場合はロゴテキストを破棄し、チュートリアルを出す
            Debug.Log("バージョンチェック（ユーザー情報未存在）");
            Destroy(GameObject.Find("LogoText"));
            firstPlayFunc();
        }
        else
        {
            //----------データベースに接続----------//
            // WWWフォームインスタンスを生成
            WWWForm form = new WWWForm();
            form.AddField("accountCd", data_temp.accountCd);
            form.AddField("password1", data_temp.password);
            // The server receives both the stored password and its lowercase hex SHA-256.
            form.AddField("password2", GetSha256(data_temp.password));
            form.AddField("version",   data_temp.version);

            // WWWにURLとフォームを渡してPOST通信開始
            WWW result = new WWW(string.Format("https://game-api.example/php/inhale/{0}/check_version2.php"
                , CommonManagerScript.Instance.GetSqlVersion), form.data);

            // POSTの終了を待つ
            yield return result;
            Debug.Log(result.text);

            // 取得した結果を表示
            if (result.text ==　"[]" || (result.error == null && result.text.Substring(0, 3) != "ERR")) {
                // プレイヤーデータ取得（JSON変換）
                JsonData jsonData = JsonMapper.ToObject(result.text);
                // A non-empty array means the account exists. For example, "[]" parses to zero
                // elements and leads to the first-play box.
                if(jsonData.Count > 0)
                {
                    // ロードシーンへ
                    Debug.Log("バージョンチェック（ユーザー情報存在）");
                    SceneManager.LoadScene("LoadScene");
                }
                else
                {
                    // ユーザー未作成の場合はロゴテキストを破棄し、チュートリアルを出す
                    Debug.Log("バージョンチェック（ユーザー情報未存在）");
                    Destroy(GameObject.Find("LogoText"));
                    firstPlayFunc();
                }
            } else {
                // 最新のインフォメーションを表示して強制終了
                CommonManagerScript.Instance.connectErrFunc(result.text, null);
                yield break;
            }

        }

    }

    /// <summary>
    /// ハッシュ値取得処理
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    private static string GetSha256(string target)
    {
        // SHA-256ハッシュ化
        var sha256 = System.Security.Cryptography.SHA256.Create();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(target);
        byte[] hash = sha256.ComputeHash(bytes);

        // 16進数文字に変換
        var vs = new System.Text.StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // x2 writes two lowercase hex digits per byte, so the 32-byte digest becomes 64
            // characters.
            vs.AppendFormat("{0:x2}", hash[i]);
        }
        return vs.ToString();
    }

    // セーブ用クラス
    [System.SerializableAttribute]
    public class PrepareData {

        // 初回プレイフラグ
        public int firstPlayKbn;
        
    }

}
