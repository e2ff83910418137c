/*
 * Claims one mail's rewards. MailBoxScript fills mailData for each node. OnClick disables the back
 * button and every receive button, then RcvItem posts the mail's seq, gold, soul and four item
 * slots to the server. On success it reloads item data from the reply, adds gold and soul to the
 * user data, replaces the mail box with a result box and lowers the shared mail count. On failure
 * it removes the mail box and calls the common error handler.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

public class MailRcvButtonScript : MonoBehaviour {

    public GameObject nodeObj;
    /// <summary>
    /// NonSerialized keeps Unity from serializing this field, so each component keeps the instance
    /// created here, which MailBoxScript then fills.
    /// </summary>
    [System.NonSerialized]public MailData mailData = new MailData();

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnClick()
    {
        GameObject.Find("BackButton").GetComponent<Button>().interactable = false;
        // All receive buttons are locked, not just this one, so a second claim cannot start while
        // this request is pending. None are re-enabled here, since both outcomes destroy the mail
        // box.
        GameObject[] buttons = GameObject.FindGameObjectsWithTag("RcvMailButton");
        foreach(GameObject obj in buttons)
        {
            obj.GetComponent<Button>().interactable = false;
        }
        StartCoroutine(RcvItem());
    }

    private IEnumerator RcvItem()
    {
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        form.AddField("mailSeq", mailData.seq);
        form.AddField("gold", mailData.gold);
        form.AddField("soul", mailData.soul);
        form.AddField("itemType1", mailData.itemType1);
        form.AddField("itemSeq1", mailData.itemSeq1);
        form.AddField("itemNum1", mailData.itemNum1);
        form.AddField("itemType2", mailData.itemType2);
        form.AddField("itemSeq2", mailData.itemSeq2);
        form.AddField("itemNum2", mailData.itemNum2);
        form.AddField("itemType3", mailData.itemType3);
        form.AddField("itemSeq3", mailData.itemSeq3);
        form.AddField("itemNum3", mailData.itemNum3);
        form.AddField("itemType4", mailData.itemType4);
        form.AddField("itemSeq4", mailData.itemSeq4);
        form.AddField("itemNum4", mailData.itemNum4);

        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/rcv_item.php",
            CommonManagerScript.Instance.GetSqlVersion), form.data);

        yield return result;

        Debug.Log(result.text);

        // エラー判定
        if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
        {
            // The item list is cleared and rebuilt from the reply text, while gold and soul are
            // added locally from the mail's own values.
            DataManagerScript.Instance.itemData.Clear();
            LoadObjScript.Instance.SetItemData(result.text);
            DataManagerScript.Instance.userData.gold += mailData.gold;
            DataManagerScript.Instance.userData.soul += mailData.soul;

            Destroy(GameObject.Find("MailBox(Clone)"));
            GameObject menuObj = Instantiate(Resources.Load("Prefabs/Menu/MailRcvBox") as GameObject);

            // Only mails whose title matches the fixed login bonus title get a message written,
            // and the result box text is otherwise left as the prefab has it.
            if(mailData.title == "ログインボーナス")
            {
                if(mailData.gold > 0)
                {
                    menuObj.transform.Find("ScrollView/Content/Text").GetComponent<Text>().text
                    = mailData.gold + "Gを受け取りました。";
                }
                else if(mailData.soul > 0)
                {
                    menuObj.transform.Find("ScrollView/Content/Text").GetComponent<Text>().text
                    = mailData.soul + "SSを受け取りました。";
                }
                else
                {
                    // Falls back to item slot 1 when gold and soul are both zero. The name comes
                    // from the item master row matching its type and seq, and SingleOrDefault
                    // yields null when none matches, which concatenates as an empty name.
                    menuObj.transform.Find("ScrollView/Content/Text").GetComponent<Text>().text
                        = DataManagerScript.Instance.masterData.itemMaster.Where(im => im.type == mailData.itemType1 &&
                        im.seq == mailData.itemSeq1).Select(im => im.name).SingleOrDefault() +
                        "×" + mailData.itemNum1 + "を受け取りました。";
                }
            }

            // クエスト受付のメール判定として数を減らす
            if (DataManagerScript.Instance.userData.mailCount > 0)
            {
                // The guard keeps the count from going below zero; for example, a count of 1
                // becomes 0 and the badge hides.
                DataManagerScript.Instance.userData.mailCount -= 1;
            }

            GameObject canvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            menuObj.transform.SetParent(canvas.transform);
            // The result box is scaled to 1.5 and centered on the main panel.
            menuObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            RectTransform rect_transform = menuObj.GetComponent<RectTransform>();
            rect_transform.anchoredPosition = new Vector2(0.0f, 0.0f);
        }
        else
        {
            Destroy(GameObject.Find("MailBox(Clone)"));
            // エラー発生
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
        }
    }

    /// <summary>
    /// Plain holder for one mail row, where each of the four item slots carries a type, a seq and a
    /// count.
    /// </summary>
    public class MailData
    {
	    public int seq;
        public string title;
        public string message;
        public int gold;
        public int soul;
        public int itemType1;
        public int itemSeq1;
        public int itemNum1;
        public int itemType2;
        public int itemSeq2;
        public int itemNum2;
        public int itemType3;
        public int itemSeq3;
        public int itemNum3;
        public int itemType4;
        public int itemSeq4;
        public int itemNum4;
        public int rcvFlg;
        public string startDate;
        public string endDate;
    }
}
