/*
 * Runs the account registration panel: it shows the current account code, requires a password of
 * at least five characters, locks the controls and posts the password's SHA-256 hex digest with
 * the user sequence, account code and saved version. On a success reply it stores the hash and
 * version, closes the account box and toggles the option box. A duplicate reply re-enables input
 * with a message, and other failures go to the shared connection-error handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class RegisterAccountScript : MonoBehaviour {
    /// <summary>
    /// Set in OnClick and read again by the coroutine, so it must hold the typed text before
    /// RegisterAccount starts.
    /// </summary>
    string pass = string.Empty;

	void Start () {
        GameObject.Find("IDText").GetComponent<Text>().text = "ID   ：　" + DataManagerScript.Instance.userData.accountCd;
        GameObject.Find("InputPass").GetComponent<InputField>().text = string.Empty;
	}

	void Update () {
		
	}

    public void OnClick() {
        pass = GameObject.Find("InputPass").GetComponent<InputField>().text;
        // Example: a four-character entry such as "abcd" stops here and leaves every control
        // enabled.
        if (pass.Length < 5) {
            GameObject.Find("ErrText").GetComponent<Text>().text = "PASSは5文字以上入力してください。";
            return;
        }
        // Locking before the request stops a second click from starting another coroutine while
        // one is waiting.
        GameObject.Find("BackButton").GetComponent<Button>().interactable = false;
        GameObject.Find("RegisterButton").GetComponent<Button>().interactable = false;
        GameObject.Find("InputPass").GetComponent<InputField>().interactable = false;

        StartCoroutine(RegisterAccount());
    }

    IEnumerator RegisterAccount() {
        // This saved version is posted and, on success, copied into the user data.
        AccountData data_temp = SaveManagerScript.Load<AccountData>("AccountData");
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        form.AddField("id", DataManagerScript.Instance.userData.accountCd);
        form.AddField("pass", GetSha256(pass));
        form.AddField("version", data_temp.version);

        WWW result = new WWW(string.Format("https://game-server.example/php/inhale/{0}/register_account.php", CommonManagerScript.Instance.GetSqlVersion) ,form.data);
        yield return result;
        Debug.Log(result.text);
        if (result.text == "ERR_DUPLICATE") {
            // ボタンを押せるようにする
            GameObject.Find("BackButton").GetComponent<Button>().interactable = true;
            GameObject.Find("RegisterButton").GetComponent<Button>().interactable = true;
            GameObject.Find("InputID").GetComponent<InputField>().interactable = true;          
            GameObject.Find("InputPass").GetComponent<InputField>().interactable = true;
            GameObject.Find("ErrText").GetComponent<Text>().text = "既に存在するIDです。";
        }else if(result.error == null && (result.text.Length < 3 || result.text.Substring(0,3) != "ERR")){
            JsonData jsonObj = JsonMapper.ToObject(result.text);

            UserData userData = DataManagerScript.Instance.userData;
            userData.password = GetSha256(pass);
            userData.version = data_temp.version;
            // Only the hash is stored, and PlayerPrefs.Save then writes pending preferences to
            // disk.
            SaveManagerScript.Save<AccountData>("AccountData", new AccountData(){ accountCd = userData.accountCd, password = userData.password, version = userData.version });
            PlayerPrefs.Save();

            GameObject accObj = GameObject.Find("AccountBox(Clone)");
            if(accObj != null){
                Destroy(accObj);
            }

            // An absent option box is created under MainPanel at 1.5 scale and centred; an
            // existing one is removed and the options saved.
            GameObject obj = GameObject.Find("OptionBox(Clone)");
            if (obj == null) {
                GameObject menuObj = Instantiate((Resources.Load("Prefabs/Menu/OptionBox") as GameObject));
                GameObject canvs = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;

                menuObj.transform.SetParent(canvs.transform);
                // スケールを設定
                menuObj.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
                // ポジションを指定
                RectTransform rect_transform = menuObj.GetComponent<RectTransform>();
                rect_transform.anchoredPosition= new Vector2(0f,0f);
            }else {
                Destroy(obj);
                CommonManagerScript.Instance.SaveOption();
            }
        }else{
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
            yield break;
        }

    }

    static string GetSha256(string target) {
        SHA256 sha256 = SHA256.Create();
        byte[] targetBytes = Encoding.UTF8.GetBytes(target);
        byte[] hashedBytes = sha256.ComputeHash(targetBytes);

        StringBuilder result = new StringBuilder();
        // Each byte becomes two lowercase hex digits, so the 32-byte digest gives 64 characters,
        // e.g. byte 10 becomes 0a.
        for (int i = 0; i < hashedBytes.Length; i++) {
            //x2は16進数式のオプション
            result.AppendFormat("{0:x2}", hashedBytes[i]);
        }

        return result.ToString();
    }

}
