/*
 * Fetches the player's mail list from the server when the mail box opens, and fills the scroll
 * content with one node per mail. Start locks the back button and starts the CheckMail coroutine.
 * The coroutine posts the user seq, waits for the reply, and copies each JSON row into the
 * MailData held by that node's receive button. It then stores the mail count in the shared user
 * data and unlocks the back button. On a failed request it removes the mail box and passes the
 * reply to the common error handler.
 */
using UnityEngine;
using LitJson;
using System.Collections;
using UnityEngine.UI;

public class MailBoxScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // メールチェック通信
        GameObject.Find("BackButton").GetComponent<Button>().interactable = false;
        // The back button stays disabled until CheckMail finishes, so the box cannot be closed
        // while the request is pending, and it is re-enabled only on success.
        StartCoroutine(CheckMail());

    }
	
	// Update is called once per frame
	void Update () {

	}

    private IEnumerator CheckMail()
    {
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/check_mail.php",
            CommonManagerScript.Instance.GetSqlVersion), form.data);

        // Suspends until the request completes, and result.text and result.error are read only
        // after this.
        yield return result;

        Debug.Log(result.text);

        // エラー判定
        if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
        {
            // Success means no transport error and a body that does not start with "ERR". The
            // length check keeps Substring from throwing on bodies shorter than three characters,
            // so a body such as "[]" counts as success.
            JsonData jsonData = JsonMapper.ToObject(result.text);
            GameObject contentObject = GameObject.Find("Content");

            for (int i = 0; i < jsonData.Count; i++)
            {
                // Node prefabs alternate by index: (i % 2) + 1 gives MailNode1 for i = 0,
                // MailNode2 for i = 1, and MailNode1 again for i = 2.
                GameObject mailNode = Instantiate(Resources.Load("Prefabs/Menu/Node/MailNode" + ((i % 2) + 1)) as GameObject);
                // MailData is a class, so this is a reference to the button component's own
                // instance, and the field writes below are what MailRcvButtonScript later posts
                // when the mail is received.
                MailRcvButtonScript.MailData mailData = mailNode.transform.FindChild("MailRcvButton").GetComponent<MailRcvButtonScript>().mailData;

                mailData.seq = jsonData[i]["SEQ"].GetInt();
                mailData.title = jsonData[i]["TITLE"].GetString();
                mailData.message = jsonData[i]["MESSAGE"].GetString();
                mailData.gold = jsonData[i]["GOLD"].GetInt();
                mailData.soul = jsonData[i]["SOUL"].GetInt();
                mailData.itemType1 = jsonData[i]["ITEM_TYPE1"].GetInt();
                mailData.itemSeq1 = jsonData[i]["ITEM_SEQ1"].GetInt();
                mailData.itemNum1 = jsonData[i]["ITEM_NUM1"].GetInt();
                mailData.itemType2 = jsonData[i]["ITEM_TYPE2"].GetInt();
                mailData.itemSeq2 = jsonData[i]["ITEM_SEQ2"].GetInt();
                mailData.itemNum2 = jsonData[i]["ITEM_NUM2"].GetInt();
                mailData.itemType3 = jsonData[i]["ITEM_TYPE3"].GetInt();
                mailData.itemSeq3 = jsonData[i]["ITEM_SEQ3"].GetInt();
                mailData.itemNum3 = jsonData[i]["ITEM_NUM3"].GetInt();
                mailData.itemType4 = jsonData[i]["ITEM_TYPE4"].GetInt();
                mailData.itemSeq4 = jsonData[i]["ITEM_SEQ4"].GetInt();
                mailData.itemNum4 = jsonData[i]["ITEM_NUM4"].GetInt();
                mailData.rcvFlg = jsonData[i]["RCV_FLG"].GetInt();
                mailData.startDate = jsonData[i]["START_DATE"].GetString();
                mailData.endDate = jsonData[i]["END_DATE"].GetString();

                mailNode.transform.FindChild("TitleText").gameObject.GetComponent<Text>().text =
                    mailData.title;
                mailNode.transform.FindChild("DetailContent").FindChild("Text").gameObject.GetComponent<Text>().text =
                    mailData.message;

                // Passing false keeps the prefab's local values instead of preserving world
                // position, so the Content layout places the node.
                mailNode.transform.SetParent(contentObject.transform, false);
            }

            Debug.Log("MailData(" + jsonData.Count + "件)取得");

            // クエスト受付のメール判定として受信しているメールの数を格納
            DataManagerScript.Instance.userData.mailCount = jsonData.Count;
            // The mailCount stored just above is what MailCounterScript shows and what
            // MailRcvButtonScript lowers after each claim.
            GameObject.Find("BackButton").GetComponent<Button>().interactable = true;
        }
        else
        {
            // Removing the box here also removes any content it holds, and the reply text goes on
            // to the shared error handler.
            Destroy(this.gameObject);
            // エラー発生
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
        }
    }
}
