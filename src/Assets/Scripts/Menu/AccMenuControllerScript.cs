/*
 * Runs an accessory shop menu with four modes: buying from the store list, selling owned
 * accessories, creating one from a blueprint item, and reforging an owned accessory. Navigation
 * follows the base class's numbered steps. step1 builds the mode buttons, step2 builds the list
 * for the chosen mode and fills parallel lists of master and owned rows, step3 records or toggles
 * the picked row, decide opens step4's yes/no confirmation, and step5 either rebuilds the list or
 * starts a coroutine. Each coroutine posts a form, and only after a non-error reply updates the
 * shared data in DataManagerScript, shows a result text and closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TextFx;
using LitJson;

/// <summary>
/// Buttons report back only an integer idx. The arrays and lists below turn that idx into a mode, a
/// confirm answer or a row of data, so they must be filled before the matching buttons can be
/// pressed.
/// </summary>
public class AccMenuControllerScript : MenuControllerScript {
	/// <summary>
	/// Index of the mode button picked in step1. step3, step4, step5 and decide read the mode
	/// through mnType[step1Idx], and the "no" and back paths pass it to step2 again to rebuild the
	/// same list.
	/// </summary>
	[HideInInspector]public int step1Idx;
	/// <summary>
	/// Maps each step1 button idx 0 to 3 to its mode. It is filled in step1 in the same order the
	/// buttons are created, so the two must stay in step.
	/// </summary>
	[HideInInspector]public MenuType[] mnType = new MenuType[4];
	/// <summary>
	/// Master rows of the list on screen, indexed by each row's Step2ButtonScript idx. Every mode
	/// of step2 clears and refills it, so an index is only valid for the list it was built with.
	/// </summary>
	[HideInInspector]private List<AccMaster> accMaster = new List<AccMaster>();
	/// <summary>
	/// Owned accessory rows for the sell and reforge lists, parallel to accMaster row for row.
	/// </summary>
	private List<AccData> accData = new List<AccData>();
	/// <summary>
	/// For create mode, itemMaster and itemData hold each row's blueprint master entry and owned
	/// blueprint entry, parallel to accMaster, which holds the accessory the blueprint produces.
	/// </summary>
	private List<ItemMaster> itemMaster = new List<ItemMaster>();
	private List<ItemData> itemData = new List<ItemData>();
	[HideInInspector]public int step2Idx;
	/// <summary>
	/// Filled with each row's prices only while the buy list is built; the other modes just clear
	/// them.
	/// </summary>
	[HideInInspector]private List<int> gold = new List<int>();
	[HideInInspector]private List<int> soul = new List<int>();
	[HideInInspector]public int step3Idx;
	/// <summary>
	/// Maps the two step4 buttons: idx 0 is no and idx 1 is yes. step5 reads it with the pressed
	/// button's idx.
	/// </summary>
	[HideInInspector]public ConfirmType[] confirmType = new ConfirmType[2];
	[HideInInspector]public int step4Idx;
	/// <summary>
	/// Cached from this object's children on the first step1 call. step2 and step4 show or hide
	/// them, so step1 must run before either.
	/// </summary>
	GameObject decideButtonObj;
	GameObject cancelButtonObj;
	GameObject moneyObj;
	/// <summary>
	/// buyIdx, createIdx and reforgeIdx hold the picked row of their mode. They are -1 until step2
	/// builds that list and resets them to 0, and step3 replaces them when another row is clicked.
	/// </summary>
	int buyIdx = -1;
	/// <summary>
	/// Total gold of every flagged sell row. step3 rebuilds it from zero on each click, and step4's
	/// text and SellWeapon read it.
	/// </summary>
	int sellMoney;
	/// <summary>
	/// One flag per sell row, parallel to accData. step3 lets at most 10 be true at once.
	/// </summary>
	private List<bool> sellIdx = new List<bool>();
	int createIdx = -1;
	int reforgeIdx = -1;
	
	public enum MenuType {
		buy,
		sell,
		create,
		reforge
	}
	public enum ConfirmType {
		no,
		yes
	}

	void Start(){
	}

	void Update(){
	}

	/// <summary>
	/// Shows the four mode buttons and the player's gold and soul totals. It is also the screen
	/// back() returns to from step2.
	/// </summary>
	public override void step1(){
		state = MenuState.step1;

		// Every earlier button tagged MenuButton is destroyed before building, so old lists never
		// stay next to new ones; step2 and step4 open with the same clear.
		GameObject[] menuButtons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject menuButton in menuButtons) {
			Destroy(menuButton);
		}
		
		GameObject contentObj = GameObject.Find("Content");
		// Two columns of 180x120 cells lay the four mode buttons out as two rows of two.
		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180f,120f);

		//所持金表示
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("SubText").GetComponent<Text>().text = "所持 G:"+DataManagerScript.Instance.userData.gold+"\n"+"所持SS:"+DataManagerScript.Instance.userData.soul;
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「設計図を持っていたら\n　新たな装備が作れますよ。\n　装備への付呪の際も\n　お声かけください。」";

		//１つ目のボタンをプレハブを元に生成
		GameObject prefab1 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		// mnType[0] must match the idx 0 set just below; the order of these four blocks decides
		// which mode each button triggers.
		mnType[0] = MenuType.buy;
		//ID設定
		prefab1.GetComponent<Step1ButtonScript>().idx = 0;
		//表示文章を変えます
		prefab1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装身具の購入";
		//Canvasの子として登録
		prefab1.transform.SetParent(contentObj.transform, false);
		
		
		//２つ目のボタンをプレハブを元に生成
		GameObject prefab2 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[1] = MenuType.sell;
		//ID設定
		prefab2.GetComponent<Step1ButtonScript>().idx = 1;
		//表示文章を変えます
		prefab2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装身具の売却";
		//Canvasの子として登録
		prefab2.transform.SetParent(contentObj.transform, false);
		
		//３つ目のボタンをプレハブを元に生成
		GameObject prefab3 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[2] = MenuType.create;
		//ID設定
		prefab3.GetComponent<Step1ButtonScript>().idx = 2;
		//表示文章を変えます
		prefab3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "設計図から作成";
		//Canvasの子として登録
		prefab3.transform.SetParent(contentObj.transform, false);

		//４つ目のボタンをプレハブを元に生成
		GameObject prefab4 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[3] = MenuType.reforge;
		//ID設定
		prefab4.GetComponent<Step1ButtonScript>().idx = 3;
		//表示文章を変えます
		prefab4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装身具の再鍛錬";
		//Canvasの子として登録
		prefab4.transform.SetParent(contentObj.transform, false);

		// The null check means the three child lookups run only on the first call; later calls
		// reuse the cached objects.
		if(decideButtonObj==null){
			decideButtonObj = transform.FindChild("DecideButton").gameObject;
			cancelButtonObj = transform.FindChild("CancelButton").gameObject;
			moneyObj = transform.FindChild("MoneyText").gameObject;
		}
		
		// Decide, cancel and the price text stay hidden on the mode screen; step2 turns them back
		// on.
		decideButtonObj.SetActive(false);
		cancelButtonObj.SetActive(false);
		moneyObj.SetActive(false);
	}
	/// <summary>
	/// Builds the row list for the chosen mode and fills the parallel lists that step3, step4 and
	/// the coroutines index by row idx. The "no" path and back() also call it, which resets every
	/// selection of that mode.
	/// </summary>
	public override void step2(int idx){
		state = MenuState.step2;
		step1Idx = idx;
		
		GameObject[] menuButtons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject menuButton in menuButtons) {
			Destroy(menuButton);
		}
		
		GameObject contentObj = GameObject.Find("Content");
		string materialName1 = string.Empty;
		string materialName2 = string.Empty;
		string materialName3 = string.Empty;
		string typeName = string.Empty;

		// Each case sets a single 360-wide column and empties the detail text before building its
		// rows.
		switch(mnType[idx]){
		case MenuType.buy:
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360f,120f);
			
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;

			// Only store entries with storeFlg set are listed, ordered by sortNo.
			var accMasterMaxLst = (from am in DataManagerScript.Instance.masterData.accMaster where (am.storeFlg==true) orderby am.sortNo select new {am=am}).ToList();
			
			int idx1 = 0;
			accMaster.Clear();
			gold.Clear();
			soul.Clear();
			// buyIdx starts at 0 because the first row is preselected below.
			buyIdx = 0;
			foreach (var aml in accMasterMaxLst){
				GameObject prefab = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button") as GameObject);
				
				accMaster.Add(aml.am);
				gold.Add(aml.am.gold);
				soul.Add(aml.am.soul);
				
				//ID設定
				prefab.GetComponent<Step2ButtonScript>().idx = idx1;
				
				//画像
				prefab.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/"+aml.am.fileName);
				//名称
				prefab.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = aml.am.name;
				//パラメーター
				prefab.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetStoreAccParamText(aml.am);
				
				//Canvasの子として登録
				prefab.transform.SetParent(contentObj.transform, false);

				// A disabled button marks the current pick. Row 0 starts disabled to match buyIdx
				// 0, and step3 moves the disabled state to whichever row is clicked.
				if(idx1==0)
					prefab.GetComponent<Button>().interactable = false;
				
				idx1 ++;
			}
			
			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "購　入";
			// Reads accMaster[0], so the buy screen expects at least one store entry.
			moneyObj.GetComponent<Text>().text = "購入価格 "+accMaster[0].gold+"G";

			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		case MenuType.sell:
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360f,120f);
			
			// Joins owned accessories to their master rows on accSeq. It drops any whose seq
			// appears as acc1Seq or acc2Seq in any soulData entry, then orders by sortNo.
			var accDataMaxLst = (from a in (from ad in DataManagerScript.Instance.accData join am in DataManagerScript.Instance.masterData.accMaster on ad.accSeq equals am.seq select new {ad=ad,am=am}) where DataManagerScript.Instance.soulData.All(c => a.ad.seq != c.acc1Seq && a.ad.seq != c.acc2Seq) orderby a.ad.sortNo select new {ad=a.ad,am=a.am}).ToList();

			int idx2 = 0;
			accData.Clear();
			accMaster.Clear();
			gold.Clear();
			soul.Clear();
			// sellIdx is refilled with false for each row, so every flag resets whenever this list
			// is rebuilt, including after a "no" in step5.
			sellIdx.Clear();
			foreach (var am in accDataMaxLst){
				GameObject prefab = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button") as GameObject);
				
				accData.Add(am.ad);
				accMaster.Add(am.am);
				sellIdx.Add(false);
				
				//ID設定
				prefab.GetComponent<Step2ButtonScript>().idx = idx2;
				
				//画像
				prefab.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/"+am.am.fileName);
				//名称
				prefab.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = am.am.name;
				// Name color comes from the owned row's rarity.
				prefab.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(am.ad.rare);
				//パラメーター
				prefab.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetAccParamText(am.ad);
				
				//Canvasの子として登録
				prefab.transform.SetParent(contentObj.transform, false);
				
				idx2 ++;
			}
			
			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "売　却";
			// Starts at 0G because no row is flagged yet; step3 updates it.
			moneyObj.GetComponent<Text>().text = "売却価格 0G";
			
			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
			
		case MenuType.create:
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;

			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360f,120f);

			// Joins owned items to itemMaster on the pair (itemType, itemSeq) = (type, seq), then
			// to accMaster on the blueprint's compSeq. It keeps itemMaster type 5 only and orders
			// by the owned item's sortNo, so each row carries the owned entry, the blueprint
			// master and the accessory produced.
			var acItMaxLst = (from ii in (from id in (from id in DataManagerScript.Instance.itemData join im in DataManagerScript.Instance.masterData.itemMaster on new {a = id.itemType,b = id.itemSeq} equals new {a = im.type,b = im.seq} select new {id = id,im=im}) join am in DataManagerScript.Instance.masterData.accMaster on id.im.compSeq equals am.seq select new {id = id, am = am}) where ii.id.im.type == 5 orderby ii.id.id.sortNo select new {id=ii.id.id,im=ii.id.im,am=ii.am}).ToList();

			int idx3 = 0;
			itemData.Clear();
			itemMaster.Clear();
			accMaster.Clear();
			createIdx = 0;
			foreach (var acIt in acItMaxLst){
				GameObject prefab = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button") as GameObject);
				
				itemData.Add(acIt.id);
				itemMaster.Add(acIt.im);
				accMaster.Add(acIt.am);
				
				// Each material name comes from the type 1 item whose seq matches. SingleOrDefault
				// gives null when none matches and throws if more than one does.
				materialName1 = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == 1 && acIt.im.materialSeq1 == m.seq).Select(m => m.name).SingleOrDefault();
				materialName2 = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == 1 && acIt.im.materialSeq2 == m.seq).Select(m => m.name).SingleOrDefault();
				materialName3 = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == 1 && acIt.im.materialSeq3 == m.seq).Select(m => m.name).SingleOrDefault();
				
				// The count is added only when positive. For example, a material named X with
				// materialNum1 3 shows as "X×3", and a count of 0 leaves the name alone.
				if(acIt.im.materialNum1 > 0){
					materialName1 = materialName1+"×"+acIt.im.materialNum1;
				}
				if(acIt.im.materialNum2 > 0){
					materialName2 = materialName2+"×"+acIt.im.materialNum2;
				}
				if(acIt.im.materialNum3 > 0){
					materialName3 = materialName3+"×"+acIt.im.materialNum3;
				}
				
				
				//ID設定
				prefab.GetComponent<Step2ButtonScript>().idx = idx3;
				
				//画像
				prefab.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/"+acIt.am.fileName);

				//パラメーター
				prefab.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetCreateAccParamText(acIt.am,materialName1,materialName2,materialName3);
				
				//名称
				prefab.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = acIt.am.name;
				
				//Canvasの子として登録
				prefab.transform.SetParent(contentObj.transform, false);
				
				// As in buy mode, row 0 starts disabled to match createIdx 0.
				if(idx3==0)
					prefab.GetComponent<Button>().interactable = false;
				
				idx3 ++;
			}


			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "作　成";
			// Creation costs a fixed 500G, the same amount step3 shows, step4 checks and CreateAcc
			// sends and deducts.
			moneyObj.GetComponent<Text>().text = "作成価格 500G";

			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		case MenuType.reforge:
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;

			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360f,120f);

			// Unlike the sell list, every owned accessory is listed here, whatever soulData refers
			// to.
			var accDataReforgeMaxLst = (from a in (from ad in DataManagerScript.Instance.accData join am in DataManagerScript.Instance.masterData.accMaster on ad.accSeq equals am.seq select new {ad=ad,am=am}) orderby a.ad.sortNo select new {ad=a.ad,am=a.am}).ToList();
			
			int idx4 = 0;
			accData.Clear();
			accMaster.Clear();
			gold.Clear();
			soul.Clear();
			reforgeIdx = 0;
			foreach (var am in accDataReforgeMaxLst){
				GameObject prefab = Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button") as GameObject);
				
				accData.Add(am.ad);
				accMaster.Add(am.am);
				
				//ID設定
				prefab.GetComponent<Step2ButtonScript>().idx = idx4;
					
				//画像
				prefab.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/"+am.am.fileName);
				//名称
				prefab.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = am.am.name;
				prefab.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(am.ad.rare);
				//パラメーター
				prefab.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetAccParamText(am.ad);
					
				//Canvasの子として登録
				prefab.transform.SetParent(contentObj.transform, false);
					
				// Row 0 starts disabled to match reforgeIdx 0.
				if(idx4==0)
					prefab.GetComponent<Button>().interactable = false;
				
				idx4 ++;
			}
			
			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "再鍛錬";
			// Guarded by Count so an empty list shows 0SS. For example, a first row of rare 3
			// shows "再鍛錬価格 50SS".
			moneyObj.GetComponent<Text>().text = "再鍛錬価格 "+(accData.Count > 0 ? GetReforgeValue(accData[0].rare) : 0)+"SS";
			
			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		}
		
		// Whatever the mode, the menu object's MenuScript is switched to its Detail state.
		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		menuObj.GetComponent<MenuScript>().state = MenuScript.StateType.Detail;
	}
	/// <summary>
	/// Reacts to a row click without rebuilding the list or changing state, so state stays at step2
	/// while rows are picked.
	/// </summary>
	public override void step3(int idx){
		switch(mnType[step1Idx]){
		case MenuType.buy:
			buyIdx = idx;
			
			// The clicked row becomes the only disabled button, the marker of the current pick;
			// every other row is enabled again.
			foreach (GameObject obj in GameObject.FindGameObjectsWithTag("MenuButton")){
				if(obj.GetComponent<Step2ButtonScript>().idx==idx){
					obj.GetComponent<Button>().interactable = false;
				}else{
					obj.GetComponent<Button>().interactable = true;
				}
			}
			
			// Shows the clicked row's price from accMaster.
			GameObject.Find("MoneyText").GetComponent<Text>().text = "購入価格 "+accMaster[idx].gold+"G";
			break;
		case MenuType.sell:
			// Reset here and rebuilt from all flags below, so the total never drifts across
			// toggles.
			sellMoney = 0;

			// First throws if no MenuButton carries this idx.
			Button button = GameObject.FindGameObjectsWithTag("MenuButton").First(o => o.GetComponent<Step2ButtonScript>().idx == idx).GetComponent<Button>();

			// Clicking a flagged row unflags it and sets all four button colors back to white.
			if(sellIdx[idx]){
				Debug.Log("売却解除");
				ColorBlock cb = button.colors;
				cb.normalColor = Color.white;
				cb.highlightedColor = Color.white;
				cb.pressedColor = Color.white;
				cb.disabledColor = Color.white;
				button.colors = cb;
				sellIdx[idx] = false;
			}else if(sellIdx.Where(m => m == true).Count() >= 10){
				if(GameObject.Find("StopText(Clone)")==null){
					GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
					GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/StopText") as GameObject);
					RectTransform rect = resultObj.GetComponent<RectTransform>();
					resultObj.transform.SetParent(canvasObj.transform,false);
					resultObj.transform.localScale = new Vector3(1f,1f,1f);
				}
			}else{
				Debug.Log("売却選択");
				// Red is set for every button state, disabled included, so a flagged row looks the
				// same however it is drawn.
				ColorBlock cb = button.colors;
				cb.normalColor = Color.red;
				cb.highlightedColor = Color.red;
				cb.pressedColor = Color.red;
				cb.disabledColor = Color.red;
				button.colors = cb;
				sellIdx[idx] = true;
			}

			// For example, rows 0 and 2 flagged with gold 100 and 250 give sellMoney 350.
			for(int i = 0; i < sellIdx.Count(); i++){
				if(sellIdx[i]){
					sellMoney += accData[i].gold;
				}
			}
			
			GameObject.Find("MoneyText").GetComponent<Text>().text = "売却価格 "+sellMoney+"G";
			break;
		case MenuType.create:
			createIdx = idx;
			
			foreach (GameObject obj in GameObject.FindGameObjectsWithTag("MenuButton")){
				if(obj.GetComponent<Step2ButtonScript>().idx==idx){
					obj.GetComponent<Button>().interactable = false;
				}else{
					obj.GetComponent<Button>().interactable = true;
				}
			}
			
			// The creation price is the same for every row, so only the marker moves.
			GameObject.Find("MoneyText").GetComponent<Text>().text = "作成価格 500G";
			break;
		case MenuType.reforge:
			reforgeIdx = idx;
			
			foreach (GameObject obj in GameObject.FindGameObjectsWithTag("MenuButton")){
				if(obj.GetComponent<Step2ButtonScript>().idx==idx){
					obj.GetComponent<Button>().interactable = false;
				}else{
					obj.GetComponent<Button>().interactable = true;
				}
			}
			// Price from the row's rarity, for example rare 2 gives 20SS.
			GameObject.Find("MoneyText").GetComponent<Text>().text = "再鍛錬価格 "+GetReforgeValue(accData[idx].rare)+"SS";
			
			break;
		}
	}
	/// <summary>
	/// Replaces the list with a yes/no pair and a detail text. idx is the picked row, or -1 for
	/// sell, and is kept in step3Idx for the coroutine started in step5.
	/// </summary>
	public override void step4(int idx){
		state = MenuState.step4;
		step3Idx = idx;
		
		GameObject[] menuButtons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject menuButton in menuButtons) {
			Destroy(menuButton);
		}
		
		GameObject contentObj = GameObject.Find("Content");
		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180f,120f);
		
		string materialName1 = string.Empty;
		string materialName2 = string.Empty;
		string materialName3 = string.Empty;
		int materialNum1 = 0;
		int materialNum2 = 0;
		int materialNum3 = 0;
		
		//決定にかかわらず無効
		moneyObj.SetActive(false);
		decideButtonObj.SetActive(false);
		cancelButtonObj.SetActive(false);

		int money = 0;
		
		switch(mnType[step1Idx]){
		case MenuType.buy:
		
			money = DataManagerScript.Instance.userData.gold;
			
			// Compares the player's gold with the row's price to pick the message.
			if(money < accMaster[idx].gold){
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「購入するにはゴールドが\n　足らないようですね。」";
			}else{
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「"+accMaster[idx].name+"を\n　"+accMaster[idx].gold+"Gで購入しますか？」";
			}

			//１つ目のボタンをプレハブを元に生成
			GameObject prefab1 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			prefab1.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			//Canvasの子として登録
			prefab1.transform.SetParent(contentObj.transform, false);
			
			//２つ目のボタンをプレハブを元に生成
			GameObject prefab2 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			prefab2.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			// When gold is short "yes" is disabled, while "no" always stays enabled.
			if(money < accMaster[idx].gold)
				prefab2.GetComponent<Button>().interactable = false;
			//Canvasの子として登録
			prefab2.transform.SetParent(contentObj.transform, false);
			break;
		case MenuType.sell:
			// Selling has no cost to check, so "yes" is always enabled.
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「選択したアイテムを\n　"+sellMoney+"Gで売却しますか？」";
			
			//１つ目のボタンをプレハブを元に生成
			GameObject prefab3 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			prefab3.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			//Canvasの子として登録
			prefab3.transform.SetParent(contentObj.transform, false);
			
			//２つ目のボタンをプレハブを元に生成
			GameObject prefab4 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			prefab4.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			//Canvasの子として登録
			prefab4.transform.SetParent(contentObj.transform, false);
			break;
		case MenuType.create:
		
			money = DataManagerScript.Instance.userData.gold;
			
			// Same material-name lookup as in step2, now for the chosen blueprint only.
			materialName1 = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == 1 && itemMaster[idx].materialSeq1 == m.seq).Select(m => m.name).SingleOrDefault();
			materialName2 = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == 1 && itemMaster[idx].materialSeq2 == m.seq).Select(m => m.name).SingleOrDefault();
			materialName3 = DataManagerScript.Instance.masterData.itemMaster.Where(m => m.type == 1 && itemMaster[idx].materialSeq3 == m.seq).Select(m => m.name).SingleOrDefault();

			// Owned count of each material, 0 when the player has none.
			materialNum1 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 1 && id.itemSeq == itemMaster[idx].materialSeq1).Select(id => id.itemNum).SingleOrDefault();
			materialNum2 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 1 && id.itemSeq == itemMaster[idx].materialSeq2).Select(id => id.itemNum).SingleOrDefault();
			materialNum3 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 1 && id.itemSeq == itemMaster[idx].materialSeq3).Select(id => id.itemNum).SingleOrDefault();
			
			// Any shortfall lists each short material. For example, needing 3 and owning 1 adds a
			// line "X が2個不足".
			if(materialNum1 < itemMaster[idx].materialNum1 || materialNum2 < itemMaster[idx].materialNum2 || materialNum3 < itemMaster[idx].materialNum3){

				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「素材が不足していますね。」";
				if(materialNum1 < itemMaster[idx].materialNum1){
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text += "\n　"+materialName1+"が"+(itemMaster[idx].materialNum1-materialNum1)+"個不足";
				}
				if(materialNum2 < itemMaster[idx].materialNum2){
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text += "\n　"+materialName2+"が"+(itemMaster[idx].materialNum2-materialNum2)+"個不足";
				}
				if(materialNum3 < itemMaster[idx].materialNum3){
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text += "\n　"+materialName3+"が"+(itemMaster[idx].materialNum3-materialNum3)+"個不足";
				}
			}else{
				// Gold is checked only when materials suffice, but the "yes" check below covers
				// both conditions.
				if(money < 500){
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「作成するにはゴールドが\n　足らないようですね。」";
				}else{
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「"+accMaster[idx].name+"を\n　作成しますか？」";
				}
			}
			
			//１つ目のボタンをプレハブを元に生成
			GameObject prefab7 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab7.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			prefab7.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			//Canvasの子として登録
			prefab7.transform.SetParent(contentObj.transform, false);
			
			//２つ目のボタンをプレハブを元に生成
			GameObject prefab8 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab8.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			prefab8.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			// "yes" is enabled only with at least 500G and every material count met.
			if(money < 500 || materialNum1 < itemMaster[idx].materialNum1 || materialNum2 < itemMaster[idx].materialNum2 || materialNum3 < itemMaster[idx].materialNum3)
				prefab8.GetComponent<Button>().interactable = false;
			//Canvasの子として登録
			prefab8.transform.SetParent(contentObj.transform, false);
			break;
		case MenuType.reforge:
			
			// The player's soul is compared with GetReforgeValue of the row's rarity.
			if(DataManagerScript.Instance.userData.soul < GetReforgeValue(accData[idx].rare)){
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「再鍛錬するにはソウル石が\n　足らないようですね。」";
			}else{
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「"+accMaster[idx].name+"を\n　"+GetReforgeValue(accData[idx].rare)+"SSで再鍛錬しますか？」";
			}

			//１つ目のボタンをプレハブを元に生成
			GameObject prefab9 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab9.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			prefab9.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			//Canvasの子として登録
			prefab9.transform.SetParent(contentObj.transform, false);
			
			//２つ目のボタンをプレハブを元に生成
			GameObject prefab10 = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			prefab10.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			prefab10.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			if(DataManagerScript.Instance.userData.soul < GetReforgeValue(accData[idx].rare))
				prefab10.GetComponent<Button>().interactable = false;
			//Canvasの子として登録
			prefab10.transform.SetParent(contentObj.transform, false);
			break;
		}
	}
	/// <summary>
	/// Handles the confirm answer. "no" goes back to step2, which rebuilds the list and resets that
	/// mode's pick or sell flags.
	/// </summary>
	public override void step5(int idx){
		state = MenuState.step5;
        step4Idx = idx;

		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");

		if(confirmType[idx]==ConfirmType.no){
            step2(step1Idx);
        }else{
			GameObject[] menuButtons = GameObject.FindGameObjectsWithTag("MenuButton");
			foreach (GameObject menuButton in menuButtons) {
				// On "yes" every menu button and the back button are disabled, so nothing can be
				// pressed while the request runs.
				menuButton.GetComponent<Button>().interactable = false;
			}

			GameObject backButton = GameObject.FindGameObjectWithTag("BackButton");
			backButton.GetComponent<Button>().interactable = false;

			switch(mnType[step1Idx]){
			case MenuType.buy:
				StartCoroutine(BuyWeapon());
				break;
			case MenuType.sell:
				StartCoroutine(SellWeapon());
				break;
			case MenuType.create:
				StartCoroutine(CreateAcc());
				break;
			case MenuType.reforge:
				StartCoroutine(ReforgeAcc());
				break;
			}

		}
	}
	public override void step6(int idx){
	}
	public override void step7(int idx){
	}
	public override void step8(int idx){
	}
	/// <summary>
	/// Called by the decide button and opens step4 for the current pick.
	/// </summary>
	public override void decide(int type){
		switch(mnType[step1Idx]){
		case MenuType.buy:
			// buyIdx is passed without a range check.
			step4(buyIdx);
			break;
		case MenuType.sell:
			// With no flagged row a StopText message is shown instead of step4. Otherwise step4
			// gets -1, since the sell confirmation reads sellIdx rather than one row.
			if(sellIdx.Where(m => m == true).Count() == 0){
				GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
				GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/StopText") as GameObject);
				resultObj.gameObject.GetComponent<TextFxUGUI>().text = "１つ以上選択してください";
				RectTransform rect = resultObj.GetComponent<RectTransform>();
				resultObj.transform.SetParent(canvasObj.transform,false);
				resultObj.transform.localScale = new Vector3(1f,1f,1f);
			}else{
				step4(-1);
			}
			break;
		case MenuType.create:
			// Create and reforge open step4 only when their index lies within the current list.
			if(createIdx >= 0 && createIdx < itemMaster.Count)
				step4(createIdx);
			break;
		case MenuType.reforge:
			if(reforgeIdx >= 0 && reforgeIdx < accData.Count)
				step4(reforgeIdx);
			break;
		}
	}
	/// <summary>
	/// Goes up one screen based on state.
	/// </summary>
	public override void back(){
		GameObject menuObj;
		GameObject zoomCamera;
		
		switch(state) {
		case MenuState.step1:
			// From the mode screen, back closes the menu. It destroys the menu and zoom camera,
			// clears the player's menuFlg and shows the banner again.
			menuObj = GameObject.FindGameObjectWithTag("Menu");
			
			zoomCamera = GameObject.Find("ZoomCamera(Clone)");
			Destroy(menuObj);
			Destroy(zoomCamera);
			
			GameObject playerObj = GameObject.Find("Player");
			playerObj.GetComponent<TownPlayer>().menuFlg = false;
			
			AdMobManagerScript.Instance.ShowBanner();
			
			break;
		case MenuState.step2:
			step1();
			break;
		// step3 never sets state, so step3 through step5 all return to the list of the current
		// mode.
		case MenuState.step3:
			step2(step1Idx);
			break;
		case MenuState.step4:
			step2(step1Idx);
			break;
		case MenuState.step5:
			step2(step1Idx);
			break;
		case MenuState.step6:
			break;
		case MenuState.step7:
			break;
		case MenuState.step8:
			break;
		}
	}

	/// <summary>
	/// Buys the store row chosen in step4, read through step3Idx.
	/// </summary>
	IEnumerator BuyWeapon(){
		WWWForm form = new WWWForm();
		
		form.AddField("userSeq",DataManagerScript.Instance.userData.seq);
		// All values come from the master row, so the server receives the store entry's stats as
		// listed.
		form.AddField("accSeq",accMaster[step3Idx].seq);
		form.AddField("buyType",0);
		form.AddField("money",accMaster[step3Idx].gold);
		form.AddField("name",accMaster[step3Idx].name);
		form.AddField("hp",accMaster[step3Idx].hp);
		form.AddField("sp",accMaster[step3Idx].sp);
		form.AddField("atk",accMaster[step3Idx].atk);
		form.AddField("def",accMaster[step3Idx].def);
		form.AddField("acc",accMaster[step3Idx].acc);
		form.AddField("eva",accMaster[step3Idx].eva);
		// Unique ability fields uqAbility and uqValue are sent under the names spAbility and
		// spValue.
		form.AddField("spAbility1",accMaster[step3Idx].uqAbility1);
		form.AddField("spValue1_1",accMaster[step3Idx].uqValue1_1);
		form.AddField("spValue1_2",accMaster[step3Idx].uqValue1_2);
		form.AddField("spValue1_3",accMaster[step3Idx].uqValue1_3);
		form.AddField("spAbility2",accMaster[step3Idx].uqAbility2);
		form.AddField("spValue2_1",accMaster[step3Idx].uqValue2_1);
		form.AddField("spValue2_2",accMaster[step3Idx].uqValue2_2);
		form.AddField("spValue2_3",accMaster[step3Idx].uqValue2_3);
		form.AddField("spAbility3",accMaster[step3Idx].uqAbility3);
		form.AddField("spValue3_1",accMaster[step3Idx].uqValue3_1);
		form.AddField("spValue3_2",accMaster[step3Idx].uqValue3_2);
		form.AddField("spValue3_3",accMaster[step3Idx].uqValue3_3);
		
		// The price is sent twice, as money and as gold.
		form.AddField("gold",accMaster[step3Idx].gold);

		
		// The request path includes CommonManagerScript's GetSqlVersion; yield waits for the
		// response.
		WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/buy_acc.php",CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		
		Debug.Log(result.text);
		
		// The length check keeps Substring(0,3) within the text. On a transport error or a reply
		// starting with ERR, connectErrFunc gets the text and the coroutine stops with no local
		// change.
		if(result.error != null || (result.text.Length > 2 && result.text.Substring(0,3) == "ERR")){
			CommonManagerScript.Instance.connectErrFunc(result.text);
			yield break;
		}else{
			Debug.Log("購入完了");
			
			// The reply text is handed to LoadObjScript.SetAccData.
			LoadObjScript.Instance.SetAccData(result.text);
			
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFxUGUI>().text = accMaster[step3Idx].name+"を\n購入しました！";
			RectTransform rect = resultObj.GetComponent<RectTransform>();
			resultObj.transform.SetParent(canvasObj.transform,false);
			resultObj.transform.localScale = new Vector3(1f,1f,1f);

			// Local gold is deducted only after the server accepted the purchase.
			DataManagerScript.Instance.userData.gold -= (int)accMaster[step3Idx].gold;

			// Closes the menu the same way back() does from step1, except that the banner is not
			// shown.
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			Destroy(GameObject.Find("ZoomCamera(Clone)"));
			Destroy(menu);

			//町プレイヤー
			GameObject playerObj = GameObject.Find("Player");
			playerObj.GetComponent<TownPlayer>().menuFlg = false;
		}
	}

	/// <summary>
	/// Sells every flagged row in one request and credits sellMoney.
	/// </summary>
	IEnumerator SellWeapon(){
		WWWForm form = new WWWForm();
		
		form.AddField("userSeq",DataManagerScript.Instance.userData.seq);

		string seq = string.Empty;
		// Builds a comma-separated list of the flagged rows' seq. For example, seq 12 and 40 give
		// "12,40".
		for(int i = 0; i < sellIdx.Count(); i++){
			if(sellIdx[i]){
				if(seq != string.Empty)
					seq += ",";
				seq += accData[i].seq;
			}
		}
		form.AddField("seq",seq);
		form.AddField("money",sellMoney);
		
		WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/sell_acc.php",CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		
		if(result.error != null || (result.text.Length > 2 && result.text.Substring(0,3) == "ERR")){
			CommonManagerScript.Instance.connectErrFunc(result.text);
			yield break;
		}else{
			Debug.Log("売却完了");

			// Each flagged row's accData entry is removed from DataManagerScript's list only after
			// success.
			for(int i = 0; i < sellIdx.Count(); i++){
				if(sellIdx[i]){
					DataManagerScript.Instance.accData.Remove(accData[i]);
				}
			}

			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFxUGUI>().text = sellMoney+"Gで売却しました！";
			RectTransform rect = resultObj.GetComponent<RectTransform>();
			resultObj.transform.SetParent(canvasObj.transform,false);
			resultObj.transform.localScale = new Vector3(1f,1f,1f);
			
			// Gold is credited with the same total shown on the confirmation.
			DataManagerScript.Instance.userData.gold += (int)sellMoney;
			
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			Destroy(GameObject.Find("ZoomCamera(Clone)"));
			Destroy(menu);
			
			//町プレイヤー
			GameObject playerObj = GameObject.Find("Player");
			playerObj.GetComponent<TownPlayer>().menuFlg = false;
		}
	}

	/// <summary>
	/// Creates the accessory of the chosen blueprint, spending one blueprint, its materials and
	/// 500G.
	/// </summary>
	IEnumerator CreateAcc(){
		// Each material's owned entry, or null when the player has none or the blueprint names
		// none.
		ItemData mat1 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 1 && id.itemSeq == itemMaster[step3Idx].materialSeq1).SingleOrDefault();
		ItemData mat2 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 1 && id.itemSeq == itemMaster[step3Idx].materialSeq2).SingleOrDefault();
		ItemData mat3 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 1 && id.itemSeq == itemMaster[step3Idx].materialSeq3).SingleOrDefault();
		
		WWWForm form = new WWWForm();
		
		form.AddField("userSeq",DataManagerScript.Instance.userData.seq);
		
		//作成に使うアイテムを減らします
		form.AddField("itemSeq",itemData[step3Idx].itemSeq);
		// Sends the blueprint count left after using one. For example, owning 2 sends 1.
		form.AddField("itemNum",itemData[step3Idx].itemNum-1);
		
		//成功はそのままデータを送ります
		
		int getPrb = Random.Range(0,100);
		// Created accessories get fixed rarity 4; color is only the result text color.
		int rare = 4;
		Color color = new Color(1f,0.65f,0f);
		// escapeLayer is set to recData.maxFloor for the SetAccData call and restored right after,
		// so the player's own value is back before the request is sent.
		int saveLayer = DataManagerScript.Instance.userData.escapeLayer;
		DataManagerScript.Instance.userData.escapeLayer = DataManagerScript.Instance.recData.maxFloor;
		CommonManagerScript.Instance.SetAccData(1,itemMaster[step3Idx].compSeq,rare,form);
		DataManagerScript.Instance.userData.escapeLayer = saveLayer;
		
		form.AddField("compSeq",itemMaster[step3Idx].compSeq);
		
		if(mat1!=null){
			form.AddField("materialType1",mat1.itemType);
			form.AddField("materialSeq1",mat1.itemSeq);
			// Sends the count left after use. For example, owning 5 with 3 needed sends 2.
			form.AddField("materialNum1",mat1.itemNum-itemMaster[step3Idx].materialNum1);
		}else{
			// A missing material is sent as type, seq and count 0.
			form.AddField("materialType1",0);
			form.AddField("materialSeq1",0);
			form.AddField("materialNum1",0);
		}
		
		if(mat2!=null){
			form.AddField("materialType2",mat2.itemType);
			form.AddField("materialSeq2",mat2.itemSeq);
			form.AddField("materialNum2",mat2.itemNum-itemMaster[step3Idx].materialNum2);
		}else{
			form.AddField("materialType2",0);
			form.AddField("materialSeq2",0);
			form.AddField("materialNum2",0);
		}
		
		if(mat3!=null){
			form.AddField("materialType3",mat3.itemType);
			form.AddField("materialSeq3",mat3.itemSeq);
			form.AddField("materialNum3",mat3.itemNum-itemMaster[step3Idx].materialNum3);
		}else{
			form.AddField("materialType3",0);
			form.AddField("materialSeq3",0);
			form.AddField("materialNum3",0);
		}
		
		form.AddField("money",500);
		
		WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/create_acc.php",CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		
		Debug.Log(result.text);
		
		if(result.error != null || (result.text.Length > 2 && result.text.Substring(0,3) == "ERR")){
			CommonManagerScript.Instance.connectErrFunc(result.text);
			yield break;
		}else{
			Debug.Log("作成完了");

			// The reply text is handed to LoadObjScript.SetAccData.
			LoadObjScript.Instance.SetAccData(result.text);
			
			//データを減らします
			itemData[step3Idx].itemNum --;
			if(itemData[step3Idx].itemNum <= 0){
				DataManagerScript.Instance.itemData.Remove(itemData[step3Idx]);
			}

			if(mat1!=null){
				mat1.itemNum -= itemMaster[step3Idx].materialNum1;
				if(mat1.itemNum <= 0){
					DataManagerScript.Instance.itemData.Remove(mat1);
				}
			}
			if(mat2!=null){
				mat2.itemNum -= itemMaster[step3Idx].materialNum2;
				if(mat2.itemNum <= 0){
					DataManagerScript.Instance.itemData.Remove(mat2);
				}
			}
			if(mat3!=null){
				mat3.itemNum -= itemMaster[step3Idx].materialNum3;
				if(mat3.itemNum <= 0){
					DataManagerScript.Instance.itemData.Remove(mat3);
				}
			}
			
			// The fixed 500G cost is deducted locally.
			DataManagerScript.Instance.userData.gold -= 500;
			
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFxUGUI>().text = accMaster[step3Idx].name+"を作成しました！";
			// Result text is shown in orange.
			resultObj.gameObject.GetComponent<TextFxUGUI>().color = color;
			RectTransform rect = resultObj.GetComponent<RectTransform>();
			resultObj.transform.SetParent(canvasObj.transform,false);
			resultObj.transform.localScale = new Vector3(1f,1f,1f);
			
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			Destroy(GameObject.Find("ZoomCamera(Clone)"));
			Destroy(menu);
			
			//町プレイヤー
			GameObject playerObj = GameObject.Find("Player");
			playerObj.GetComponent<TownPlayer>().menuFlg = false;
		}
	}

	/// <summary>
	/// Reforges the chosen owned accessory for the soul price of its rarity.
	/// </summary>
	IEnumerator ReforgeAcc(){
	
		WWWForm form = new WWWForm();
		
		form.AddField("userSeq",DataManagerScript.Instance.userData.seq);
		
		form.AddField("seq",accData[step3Idx].seq);
		
		// Passes the row's master seq and its current rarity into SetAccData to fill the form.
		CommonManagerScript.Instance.SetAccData(1,accData[step3Idx].accSeq,accData[step3Idx].rare,form);

		form.AddField("money",GetReforgeValue(accData[step3Idx].rare));
		
		WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/reforge_acc.php",CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		
		Debug.Log(result.text);
		
		if(result.error != null || (result.text.Length > 2 && result.text.Substring(0,3) == "ERR")){
			CommonManagerScript.Instance.connectErrFunc(result.text);
			yield break;
		}else{
			Debug.Log("再鍛錬完了");
			
			// The shared list is cleared so that SetAccData rebuilds it from the reply. The local
			// accData list is a separate List, so accData[step3Idx] stays readable for the soul
			// deduction and result name below.
			DataManagerScript.Instance.accData.Clear();
			LoadObjScript.Instance.SetAccData(result.text);
			
			//データを減らします
			DataManagerScript.Instance.userData.soul -= GetReforgeValue(accData[step3Idx].rare);
			
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject resultObj = Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFxUGUI>().text = accData[step3Idx].name+"を再鍛錬しました！";
			RectTransform rect = resultObj.GetComponent<RectTransform>();
			resultObj.transform.SetParent(canvasObj.transform,false);
			resultObj.transform.localScale = new Vector3(1f,1f,1f);
			
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			Destroy(GameObject.Find("ZoomCamera(Clone)"));
			Destroy(menu);
			
			//町プレイヤー
			GameObject playerObj = GameObject.Find("Player");
			playerObj.GetComponent<TownPlayer>().menuFlg = false;

			// SetStatus is called last, once the shared accessory data has been reloaded.
			CommonManagerScript.Instance.SetStatus();
		}
	}

	/// <summary>
	/// Returns one star per count, for example 3 gives "★★★"; 0 or less returns an empty string.
	/// </summary>
	private string GetRareName(int cnt){
		string rareName = string.Empty;
		for(int i = 0; i < cnt; i++){
			rareName = rareName+"★";
		}
		return rareName;
	}

	/// <summary>
	/// Soul price of a reforge by rarity: 1 costs 5, 2 costs 20, 3 costs 50 and 4 costs 100. Any
	/// other rarity falls through to 1.
	/// </summary>
	private int GetReforgeValue(int rare){
		int value = 1;
		switch(rare){
		case 1:
			value = 5;
			break;
		case 2:
			value = 20;
			break;
		case 3:
			value = 50;
			break;
		case 4:
			value = 100;
			break;
		}

		return value;
	}
}
