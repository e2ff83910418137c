/*
 * Builds the end-of-run result screen and then commits the run's rewards. Start shows the EXP,
 * gold and soul points earned and animates the user's experience gauge through ExpLogic and
 * _GaugeLogic. It then credits gold and soul to the user, lists obtained items, weapons and
 * accessories under the "Content" object, and starts a chain of coroutines. UpdateResult computes
 * new levels and posts them, with records and dungeon layers, to the server; only on success does
 * it apply them locally, merge items and run GetWeaponData and then GetAccData. updateCompFlg
 * becomes true only when that last step succeeds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ResultInitScript : MonoBehaviour
{
    /// <summary>
    /// Full gauge width in UI units; every bar width is the share of exp over targetExp scaled to
    /// this value.
    /// </summary>
    private const int WIDTH = 300;
    /// <summary>
    /// Left anchor of the yellow bar; it is placed at this x plus the green width, so it starts
    /// where the green bar ends.
    /// </summary>
    private const int GAUGE_POINT_X = -123;
    private const int GAUGE_POINT_Y = -15;
    private const int GAUGE_H = 10;

    /// <summary>
    /// Set to true only at the end of a successful GetAccData, i.e. after the whole server update
    /// chain has finished.
    /// </summary>
    [HideInInspector]
    public bool updateCompFlg=false;
    /// <summary>
    /// Set in UpdateResult when a boss run ended in escape at or beyond the event layer; nothing in
    /// this class resets it.
    /// </summary>
    [HideInInspector]
    public bool eventFlg=false;
	
	void Start ()
	{
        // Parent for the reward rows; the empty check near the end of Start counts its children.
        GameObject content = GameObject.Find("Content");
        // When the run did not end in escape, the EXP reward is halved in place with integer
        // truncation (7 becomes 3). This must happen first, because the label, the gauge and
        // UpdateResult all read the same getData.exp afterwards.
        if (!CommonManagerScript.Instance.escapeFlg)
        {
            DataManagerScript.Instance.getData.exp = (int)(DataManagerScript.Instance.getData.exp / 2);
        }
        GameObject.Find("GetExp").GetComponent<Text>().text = DataManagerScript.Instance.getData.exp + " EXP";
        GameObject.Find("GetGold").GetComponent<Text>().text = DataManagerScript.Instance.getData.gold + " Gold";
        GameObject.Find("GetSoul").GetComponent<Text>().text = DataManagerScript.Instance.getData.soul + " SS";

        // Only the user's gauge is animated from Start.
        ExpLogic("UserResult");

        // Gold is credited only on escape; soul is credited in both cases. Both totals are capped,
        // e.g. 999999990 + 20 becomes 999999999.
        if (DataManagerScript.Instance.getData.gold > 0 && CommonManagerScript.Instance.escapeFlg)
        {
            DataManagerScript.Instance.userData.gold += (int)DataManagerScript.Instance.getData.gold;
            if (DataManagerScript.Instance.userData.gold > 999999999)
            {
                DataManagerScript.Instance.userData.gold = 999999999;
            }
        }
        if (DataManagerScript.Instance.getData.soul > 0)
        {
            DataManagerScript.Instance.userData.soul += (int)DataManagerScript.Instance.getData.soul;
            if (DataManagerScript.Instance.userData.soul > 999999999)
            {
                DataManagerScript.Instance.userData.soul = 999999999;
            }
        }

        // Merges entries sharing seq and type for display, summing num and taking the greatest
        // name: two entries of seq 3, type 1 with num 2 and 1 become one row "× 3". Only this
        // display list is merged; UpdateResult sends the unmerged getData.itemList.
        List<Item> itemList = DataManagerScript.Instance.getData.itemList.GroupBy(sum => new { sum.seq, sum.type }).Select(sum_g => new { sum_g.Key.seq, sum_g.Key.type, num = sum_g.Sum(m => m.num), name = sum_g.Max(m => m.name) }).Select(j=>new Item(){seq=j.seq,type=j.type,num=j.num,name=j.name }).ToList();
        // Item, weapon and accessory rows are created only on escape.
        if (CommonManagerScript.Instance.escapeFlg)
        {
            foreach (Item item in itemList)
            {
                GameObject cloneItem = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Node/Item")) as GameObject;
                cloneItem.transform.FindChild("Text").gameObject.GetComponent<Text>().text = item.name + " × " + item.num;
                cloneItem.transform.SetParent(content.transform, false);
            }
            foreach (Weapon wep in DataManagerScript.Instance.getData.weaponList)
            {
                GameObject cloneItem = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Node/Item")) as GameObject;
                cloneItem.transform.FindChild("Text").gameObject.GetComponent<Text>().text = wep.name;
                // Weapon and accessory rows are tinted by rarity through GetRareColor.
                cloneItem.transform.FindChild("Text").gameObject.GetComponent<Text>().color=CommonManagerScript.Instance.GetRareColor(wep.rare);
                cloneItem.transform.SetParent(content.transform, false);
            }
            foreach (Acc acc in DataManagerScript.Instance.getData.accList)
            {
                GameObject cloneItem = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Node/Item")) as GameObject;
                cloneItem.transform.FindChild("Text").gameObject.GetComponent<Text>().text = acc.name;
                cloneItem.transform.FindChild("Text").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(acc.rare);
                cloneItem.transform.SetParent(content.transform, false);
            }
        }
        // If no row was added (no escape, or all lists empty), a single placeholder row is shown
        // instead.
        if (content.transform.childCount == 0)
        {
            GameObject cloneItem = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Node/Item")) as GameObject;
            cloneItem.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "獲得無し";
            cloneItem.transform.SetParent(content.transform, false);
        }

        // The server update starts only after the on-screen result has been built.
        StartCoroutine(UpdateResult());
	}
    /// <summary>
    /// Finds the panel by name and reads its Lv, Name, Exp and AddExp children. It fills in level
    /// and name, sizes the green bar to the current exp share and places a zero-width yellow bar at
    /// its end, then starts _GaugeLogic. For exp 30 and targetExp 120, greenW = 300*30/120 = 75.
    /// targetExp must be non-zero.
    /// </summary>
    private void ExpLogic(string name)
    {
        GameObject resultData = GameObject.Find(name);
        GameObject lvText = resultData.transform.FindChild("Lv").gameObject;
        GameObject nameText = resultData.transform.FindChild("Name").gameObject;
        GameObject expObj = resultData.transform.FindChild("Exp").gameObject;
        RectTransform greenRect = expObj.GetComponent<RectTransform>();
        GameObject addExpObj = resultData.transform.FindChild("AddExp").gameObject;
        RectTransform yellowRect = addExpObj.GetComponent<RectTransform>();

        if (name == "SoulResult")
        {
            // SingleOrDefault returns null when no soul matches, and the next line would then
            // throw; more than one match throws too.
            SoulData soulData = DataManagerScript.Instance.soulData.Where(soul => soul.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault();
            lvText.GetComponent<Text>().text = "Lv " + soulData.lv;
            nameText.GetComponent<Text>().text = soulData.name;
            int greenW = (int)(WIDTH * soulData.exp) / soulData.targetExp;
            greenRect.sizeDelta = new Vector2(greenW, GAUGE_H);
            yellowRect.localPosition = new Vector3(GAUGE_POINT_X + greenW, GAUGE_POINT_Y, 0);
            yellowRect.sizeDelta = new Vector2((int)(0 / soulData.targetExp), GAUGE_H);

            // Started by name with a GaugeData holding copies of lv, targetExp and exp, so the
            // animation never changes the source data.
            StartCoroutine("_GaugeLogic", new GaugeData { targetExp = soulData.targetExp, exp = soulData.exp, greenRect = greenRect, yellowRect = yellowRect, lv = soulData.lv, lvObj = lvText });
        }
        else if (name == "UserResult")
        {
            UserData userData = DataManagerScript.Instance.userData;
            lvText.GetComponent<Text>().text = "Lv " + userData.lv;
            nameText.GetComponent<Text>().text = userData.name;
            int greenW = (int)(WIDTH * userData.exp) / userData.targetExp;
            greenRect.sizeDelta = new Vector2(greenW, GAUGE_H);
            yellowRect.localPosition = new Vector3(GAUGE_POINT_X + greenW, GAUGE_POINT_Y, 0);
            yellowRect.sizeDelta = new Vector2((int)(0 / userData.targetExp), GAUGE_H);

            StartCoroutine("_GaugeLogic", new GaugeData { targetExp = userData.targetExp, exp = userData.exp, greenRect = greenRect, yellowRect = yellowRect, lv = userData.lv, lvObj = lvText });
        }
        else if (name == "WeaponResult")
        {
            // The weapon is taken from the first entry of soulData, not from the soul selected by
            // soulSeq.
            WeaponData weaponData = DataManagerScript.Instance.weaponData.Where(acc => acc.seq == DataManagerScript.Instance.soulData[0].weaponSeq).SingleOrDefault();
            lvText.GetComponent<Text>().text = "Lv " + weaponData.lv;
            nameText.GetComponent<Text>().text = weaponData.name;
            int greenW = (int)(WIDTH * weaponData.exp) / weaponData.targetExp;
            greenRect.sizeDelta = new Vector2(greenW, GAUGE_H);
            yellowRect.localPosition = new Vector3(GAUGE_POINT_X + greenW, GAUGE_POINT_Y, 0);
            yellowRect.sizeDelta = new Vector2((int)(0 / weaponData.targetExp), GAUGE_H);

            StartCoroutine("_GaugeLogic", new GaugeData { targetExp = weaponData.targetExp, exp = weaponData.exp, greenRect = greenRect, yellowRect = yellowRect, lv = weaponData.lv, lvObj = lvText });
        }
        else if (name == "AccResult")
        {
        }
    }
    /// <summary>
    /// Animates the earned EXP over about 100 frames. Each frame the yellow bar grows by one
    /// hundredth of getData.exp. When it fills the space left by the green bar, the gauge empties,
    /// lv rises and the level label is rewritten. This is display only: levels are stored by
    /// UpdateResult.
    /// </summary>
    public IEnumerator _GaugeLogic(GaugeData data)
    {
        float width = 0;
        float getExp = 0;
        // Per-frame step; when getData.exp is 0 the loop below never runs.
        float v = DataManagerScript.Instance.getData.exp / 100f;
        int greenW = (int)(WIDTH * data.exp) / data.targetExp;

        // For 50 EXP the step is 0.5 and the loop runs about 100 frames; float rounding may add
        // one more.
        while(DataManagerScript.Instance.getData.exp > getExp)
        {
            getExp += v;
            width += v;
            data.yellowRect.localPosition = new Vector3(GAUGE_POINT_X + greenW, GAUGE_POINT_Y, 0);
            float yellowW = (WIDTH * width) / data.targetExp;
            data.yellowRect.sizeDelta = new Vector2(yellowW, GAUGE_H);
            // With targetExp 120 and greenW 75, the level-up fires once yellowW reaches 225, i.e.
            // after 90 EXP. After it, greenW is 0, so the yellow bar restarts from the left edge.
            if (yellowW >= WIDTH - greenW)
            {
                greenW = 0;
                width = 0;
                data.greenRect.sizeDelta = new Vector2(greenW, GAUGE_H);
                data.lv++;
                // The next target grows by lv*(lv-1)/2: reaching level 5 adds 5*4*0.5 = 10.
                data.targetExp = data.targetExp + (int)(data.lv * (data.lv - 1) * 0.5f);
                data.lvObj.GetComponent<Text>().text = "Lv " + data.lv;
            }
            yield return null;
        }
    }
	// Update is called once per frame
	void Update ()
	{
        
	}
    /// <summary>
    /// リザルト更新
    /// </summary>
    private IEnumerator UpdateResult()
    {
        // Builds one form carrying the whole result. Local user and soul levels change only after
        // the server accepts it.
        var form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        form.AddField("escapeFlg", CommonManagerScript.Instance.escapeFlg ? 1 : 0);
        form.AddField("escapeLayer", DataManagerScript.Instance.userData.escapeLayer);
        // Boss runs only count for the event when the player escaped at or below the event layer.
        if(CommonManagerScript.Instance.bossFlg && CommonManagerScript.Instance.escapeFlg &&
            DataManagerScript.Instance.userData.escapeLayer >= DataManagerScript.Instance.userData.eventLayer)
        {
            eventFlg = true;
        }

        UserData userData = DataManagerScript.Instance.userData;
        int lv = userData.lv;
        // Level-up loop. For lv 2, stored exp 100 plus 50 earned and targetExp 120: since 120 <
        // 150, lv becomes 3, exp becomes 30 and targetExp becomes 120 + 3 = 123, and the loop
        // stops. Exp equal to targetExp does not level up.
        int exp = userData.exp + (int)DataManagerScript.Instance.getData.exp;
        int targetExp = userData.targetExp;
        while (targetExp < exp)
        {
            lv++;
            exp = exp - targetExp;
            targetExp = targetExp + (int)(lv * (lv - 1) * 0.5f);
        }
        form.AddField("userLv", lv);
        form.AddField("userTargetExp", targetExp);
        form.AddField("userExp", exp);
        form.AddField("userGold", (int)DataManagerScript.Instance.getData.gold);
        form.AddField("userSoul", (int)DataManagerScript.Instance.getData.soul);
        // A negative cmpNum means there is no companion, and then no cmpSeq field is sent.
        if (CommonManagerScript.Instance.cmpNum >= 0)
        {
            form.AddField("cmpSeq", DataManagerScript.Instance.comData[CommonManagerScript.Instance.cmpNum].soulData.seq);
        }

        SoulData soulData = DataManagerScript.Instance.soulData.Where(m => m.seq == userData.soulSeq).SingleOrDefault();
        int SsLv = soulData.lv;
        // The soul gains the same EXP amount and uses the same level-up rule as the user.
        int SsExp = soulData.exp + (int)DataManagerScript.Instance.getData.exp;
        int SsTargetExp = soulData.targetExp;
        while (SsTargetExp < SsExp)
        {
            SsLv++;
            SsExp = SsExp - SsTargetExp;
            SsTargetExp = SsTargetExp + (int)(SsLv * (SsLv - 1) * 0.5f);
        }
        form.AddField("soulLv", SsLv);
        form.AddField("soulTargetExp", SsTargetExp);
        form.AddField("soulExp", SsExp);
        
        // Death is marked on the local soul right away, before the server has answered.
        if (!CommonManagerScript.Instance.escapeFlg)
        {
            form.AddField("dieFlg", 1);
            soulData.dieFlg = 1;
        }
        else
        {
            form.AddField("dieFlg", 0);
        }
        // The weapon's new level is only sent. The local weapon list is cleared and reloaded from
        // the server after success.
        WeaponData weaponData = DataManagerScript.Instance.weaponData.Where(m => m.seq == DataManagerScript.Instance.soulData[0].weaponSeq).SingleOrDefault();
        int wLv = weaponData.lv;
        int wExp = weaponData.exp + (int)DataManagerScript.Instance.getData.exp;
        int wTargetExp = weaponData.targetExp;
        while (wTargetExp < wExp)
        {
            wLv++;
            wExp = wExp - wTargetExp;
            wTargetExp = wTargetExp + (int)(wLv * (wLv - 1) * 0.5f);
        }
        form.AddField("weaponLv", wLv);
        form.AddField("weaponTargetExp", wTargetExp);
        form.AddField("weaponExp", wExp);
        // Items are sent unmerged, with fields numbered from 1 (itemType_1, itemSeq_1, ...) and a
        // count first.
        form.AddField("itemCount", DataManagerScript.Instance.getData.itemList.Count());
        int itemNo=0;
        foreach (Item data in DataManagerScript.Instance.getData.itemList)
        {
            itemNo++;
            form.AddField("itemType_" + itemNo, data.type);
            form.AddField("itemSeq_" + itemNo, data.seq);
            form.AddField("itemNum_" + itemNo, data.num);
            form.AddField("itemName_" + itemNo, data.name);
        }
        form.AddField("weaponCount", DataManagerScript.Instance.getData.weaponList.Count());
        for (int i = 0; i < DataManagerScript.Instance.getData.weaponList.Count(); i++)
        {
            Weapon data=DataManagerScript.Instance.getData.weaponList[i];
            // SetWeaponData adds the fields for weapon number i+1 to the form. Each rarity-4
            // weapon or accessory adds one to getLegend while it is below 99999.
            CommonManagerScript.Instance.SetWeaponData(i+1, data.seq, data.rare, form);
            if (data.rare == 4 && DataManagerScript.Instance.recData.getLegend < 99999)
            {
                DataManagerScript.Instance.recData.getLegend += 1;
            }
        }
        form.AddField("accCount", DataManagerScript.Instance.getData.accList.Count());
        for (int i = 0; i < DataManagerScript.Instance.getData.accList.Count(); i++)
        {
            Acc data = DataManagerScript.Instance.getData.accList[i];
            CommonManagerScript.Instance.SetAccData(i + 1, data.seq, data.rare, form);
            if (data.rare == 4 && DataManagerScript.Instance.recData.getLegend < 99999)
            {
                DataManagerScript.Instance.recData.getLegend += 1;
            }
        }

        // Records are updated here. maxGold compares against userData.gold, which Start has
        // already credited.
        if (DataManagerScript.Instance.userData.escapeLayer > DataManagerScript.Instance.recData.maxFloor)
        {
            DataManagerScript.Instance.recData.maxFloor = DataManagerScript.Instance.userData.escapeLayer;
        }
        if (!CommonManagerScript.Instance.escapeFlg)
        {
            if (DataManagerScript.Instance.recData.dieNum < 999999999)
            {
                DataManagerScript.Instance.recData.dieNum++;
            }
        }
        if (DataManagerScript.Instance.recData.maxGold < DataManagerScript.Instance.userData.gold)
        {
            DataManagerScript.Instance.recData.maxGold = DataManagerScript.Instance.userData.gold;
        }

        // Records are saved locally before the request, so they are kept even if the upload fails.
        SaveManagerScript.Save("RecordData", DataManagerScript.Instance.recData);
        PlayerPrefs.Save();
        form.AddField("playTime", DataManagerScript.Instance.recData.playTime);
        form.AddField("maxFloor", DataManagerScript.Instance.recData.maxFloor);
        form.AddField("dieNum", DataManagerScript.Instance.recData.dieNum);
        form.AddField("maxGold", DataManagerScript.Instance.recData.maxGold);
        form.AddField("killEnemyNum", DataManagerScript.Instance.recData.killEnemyNum);
        form.AddField("getLegend", DataManagerScript.Instance.recData.getLegend);
        // dungeonData.layer needs at least 50 entries; they are sent as layer1 to layer50.
        form.AddField("layer1", DataManagerScript.Instance.dungeonData.layer[0]);
        form.AddField("layer2", DataManagerScript.Instance.dungeonData.layer[1]);
        form.AddField("layer3", DataManagerScript.Instance.dungeonData.layer[2]);
        form.AddField("layer4", DataManagerScript.Instance.dungeonData.layer[3]);
        form.AddField("layer5", DataManagerScript.Instance.dungeonData.layer[4]);
        form.AddField("layer6", DataManagerScript.Instance.dungeonData.layer[5]);
        form.AddField("layer7", DataManagerScript.Instance.dungeonData.layer[6]);
        form.AddField("layer8", DataManagerScript.Instance.dungeonData.layer[7]);
        form.AddField("layer9", DataManagerScript.Instance.dungeonData.layer[8]);
        form.AddField("layer10", DataManagerScript.Instance.dungeonData.layer[9]);
        form.AddField("layer11", DataManagerScript.Instance.dungeonData.layer[10]);
        form.AddField("layer12", DataManagerScript.Instance.dungeonData.layer[11]);
        form.AddField("layer13", DataManagerScript.Instance.dungeonData.layer[12]);
        form.AddField("layer14", DataManagerScript.Instance.dungeonData.layer[13]);
        form.AddField("layer15", DataManagerScript.Instance.dungeonData.layer[14]);
        form.AddField("layer16", DataManagerScript.Instance.dungeonData.layer[15]);
        form.AddField("layer17", DataManagerScript.Instance.dungeonData.layer[16]);
        form.AddField("layer18", DataManagerScript.Instance.dungeonData.layer[17]);
        form.AddField("layer19", DataManagerScript.Instance.dungeonData.layer[18]);
        form.AddField("layer20", DataManagerScript.Instance.dungeonData.layer[19]);
        form.AddField("layer21", DataManagerScript.Instance.dungeonData.layer[20]);
        form.AddField("layer22", DataManagerScript.Instance.dungeonData.layer[21]);
        form.AddField("layer23", DataManagerScript.Instance.dungeonData.layer[22]);
        form.AddField("layer24", DataManagerScript.Instance.dungeonData.layer[23]);
        form.AddField("layer25", DataManagerScript.Instance.dungeonData.layer[24]);
        form.AddField("layer26", DataManagerScript.Instance.dungeonData.layer[25]);
        form.AddField("layer27", DataManagerScript.Instance.dungeonData.layer[26]);
        form.AddField("layer28", DataManagerScript.Instance.dungeonData.layer[27]);
        form.AddField("layer29", DataManagerScript.Instance.dungeonData.layer[28]);
        form.AddField("layer30", DataManagerScript.Instance.dungeonData.layer[29]);
        form.AddField("layer31", DataManagerScript.Instance.dungeonData.layer[30]);
        form.AddField("layer32", DataManagerScript.Instance.dungeonData.layer[31]);
        form.AddField("layer33", DataManagerScript.Instance.dungeonData.layer[32]);
        form.AddField("layer34", DataManagerScript.Instance.dungeonData.layer[33]);
        form.AddField("layer35", DataManagerScript.Instance.dungeonData.layer[34]);
        form.AddField("layer36", DataManagerScript.Instance.dungeonData.layer[35]);
        form.AddField("layer37", DataManagerScript.Instance.dungeonData.layer[36]);
        form.AddField("layer38", DataManagerScript.Instance.dungeonData.layer[37]);
        form.AddField("layer39", DataManagerScript.Instance.dungeonData.layer[38]);
        form.AddField("layer40", DataManagerScript.Instance.dungeonData.layer[39]);
        form.AddField("layer41", DataManagerScript.Instance.dungeonData.layer[40]);
        form.AddField("layer42", DataManagerScript.Instance.dungeonData.layer[41]);
        form.AddField("layer43", DataManagerScript.Instance.dungeonData.layer[42]);
        form.AddField("layer44", DataManagerScript.Instance.dungeonData.layer[43]);
        form.AddField("layer45", DataManagerScript.Instance.dungeonData.layer[44]);
        form.AddField("layer46", DataManagerScript.Instance.dungeonData.layer[45]);
        form.AddField("layer47", DataManagerScript.Instance.dungeonData.layer[46]);
        form.AddField("layer48", DataManagerScript.Instance.dungeonData.layer[47]);
        form.AddField("layer49", DataManagerScript.Instance.dungeonData.layer[48]);
        form.AddField("layer50", DataManagerScript.Instance.dungeonData.layer[49]);

        // Posts to a server path chosen by GetSqlVersion, then waits for the reply.
        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/update_result2.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result;
        Debug.Log(result.text);
        // Only on success are the computed user and soul levels written back to the shared data.
        if (result.error == null)
        {
            userData.lv = lv;
            userData.targetExp = targetExp;
            userData.exp = exp;
            soulData.lv = SsLv;
            soulData.targetExp = SsTargetExp;
            soulData.exp = SsExp;
            // A reply starting with "DATE" carries the companion soul's wait time in the text
            // after those four characters.
            if (result.text.Substring(0, 4) == "DATE" && CommonManagerScript.Instance.cmpNum >= 0)
            {
                DataManagerScript.Instance.comData[CommonManagerScript.Instance.cmpNum].soulData.waitTime = result.text.Substring(4);
                Debug.Log("Soul WaitTime = " + result.text.Substring(4));
            }

            // Collects inventory entries created in this pass. They are added to itemData only
            // after the loop.
            List<ItemData> itemList = new List<ItemData>();
            //アイテム更新
            foreach(Item output in DataManagerScript.Instance.getData.itemList)
            {
                // First looks in the existing inventory, then among entries created in this pass,
                // so repeated drops of one item add up in a single entry.
                ItemData item = DataManagerScript.Instance.itemData.Where(m => (m.itemType==output.type) && (m.itemSeq==output.seq)).SingleOrDefault();
                if (item == null)
                {
                    item=itemList.Where(m => (m.itemType==output.type) && (m.itemSeq==output.seq)).SingleOrDefault();
                }
                if (item == null)
                {
                    item = new ItemData();
                    // A new entry gets one more than the highest seq in the inventory and in this
                    // pass: with an existing maximum of 7 and one new entry at 8, the next is 9.
                    // sortNo gets the same value.
                    int sortNo=0;
                    if (DataManagerScript.Instance.itemData.Count > 0)
                    {
                        sortNo = DataManagerScript.Instance.itemData.Max(m => m.seq);
                    }
                    sortNo = Mathf.Max(sortNo, itemList.Count > 0 ? itemList.Max(m => m.seq) : 0);
                    item.seq = sortNo + 1;
                    item.itemType = output.type;
                    item.itemSeq = output.seq;
                    item.itemNum = output.num;
                    // The name comes from the item master and is null when no master row matches.
                    item.name = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == output.type && m.seq == output.seq).Select(m => m.name).SingleOrDefault();
                    item.sortNo=sortNo+1;
                    itemList.Add(item);
                }
                else
                {
                    item.itemNum += output.num;
                }
            }
            DataManagerScript.Instance.itemData.AddRange(itemList);
            itemList.Clear();

            // Weapons and accessories are cleared before the reload below.
            DataManagerScript.Instance.weaponData.Clear();
            DataManagerScript.Instance.accData.Clear();
            // After saveKbn is reset to 0, getData is saved.
            DataManagerScript.Instance.getData.saveKbn = 0;

            SaveManagerScript.Save("GetData", DataManagerScript.Instance.getData);

            // Continues the chain: weapons, then accessories, then updateCompFlg.
            StartCoroutine(GetWeaponData());
        }
        else
        {
            // On failure nothing is applied locally, the error handler runs and the chain stops,
            // so updateCompFlg stays false.
            Debug.Log(result.text + result.error.ToString());
            CommonManagerScript.Instance.connectErrFunc(result.text);
        }
    }
	/// <summary>
	/// Reloads the weapon list. An empty "[]" reply or any reply without an error that does not
	/// start with "ERR" is passed raw to SetWeaponData, and then GetAccData starts. Otherwise the
	/// error handler runs and the chain ends.
	/// </summary>
	private IEnumerator GetWeaponData()
	{
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_weapon.php",CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		
		if ((result.text == "[]") || ((result.error == null) && (result.text.Substring(0, 3) != "ERR")))
		{
			LoadObjScript.Instance.SetWeaponData(result.text);
		}
		else
		{
			CommonManagerScript.Instance.connectErrFunc(result.text);
			yield break;
		}

        StartCoroutine(GetAccData());
	}
    /// <summary>
    /// Final step of the chain: accepts the same kinds of reply as GetWeaponData, loads accessories
    /// and marks the update complete.
    /// </summary>
    private IEnumerator GetAccData()
    {
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_acc.php",CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result;

        if ((result.text == "[]") || ((result.error == null) && (result.text.Substring(0, 3) != "ERR")))
        {
            LoadObjScript.Instance.SetAccData(result.text);

            updateCompFlg = true;
            Debug.Log("Result更新完了");
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result.text);
        }
    }
}

/// <summary>
/// State for one gauge animation. _GaugeLogic changes lv and targetExp on level-up and writes to
/// the two bars and the level label.
/// </summary>
public class GaugeData
{
    public GameObject lvObj;
    public int lv;
    public int targetExp;
    public int exp;
    public RectTransform greenRect;
    public RectTransform yellowRect;
}
