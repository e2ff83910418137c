/*
 * Runs a four-mode shop menu for equipment: buying stock weapons, selling owned weapons, crafting
 * a weapon from a blueprint item and its materials, and reforging an owned weapon for soul stones.
 * The base controller's step methods form a wizard. step1 builds the mode buttons and fills
 * mnType. step2 lists the entries for the chosen mode and caches them in the parallel lists. step3
 * records which entry is selected. decide calls step4, which opens a yes/no confirmation. step5
 * either goes back to the list or starts a coroutine that posts the request to the server and,
 * only after a successful reply, updates local data and closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class BSMenuControllerScript : MenuControllerScript
{
	/// <summary>
	/// Modes offered on the first screen; the value stored in mnType for a button index selects
	/// which branch every later step runs.
	/// </summary>
	public enum MenuType
	{
		buy = 0
		, sell
		, create
		, reforge
	}
	/// <summary>
	/// Maps each first-screen button index to its mode; step1 fills it, and step2 through decide
	/// index it with the stored step1Idx, so step1 must run before them.
	/// </summary>
	[HideInInspector]
	public MenuType[] mnType = new MenuType[4];

	/// <summary>
	/// Index of the mode button chosen in step1; back and the "no" answer reuse it to rebuild the
	/// same list.
	/// </summary>
	[HideInInspector]
	public int step1Idx;
	[HideInInspector]
	public int step2Idx;
	/// <summary>
	/// Entry index passed to step4 and read by the four coroutines to find the chosen entry in the
	/// cached lists; for selling it is -1 and unused.
	/// </summary>
	[HideInInspector]
	public int step3Idx;
	[HideInInspector]
	public int step4Idx;

	/// <summary>
	/// Entry caches rebuilt by step2 in the same order as the on-screen buttons, so a button's idx
	/// indexes straight into them; each mode clears and refills only the lists it uses.
	/// </summary>
	[HideInInspector]
	List<WeaponMaster> weaponMaster = new List<WeaponMaster>();
	List<WeaponData> weaponData = new List<WeaponData>();

	/// <summary>
	/// Blueprint item rows and their master rows for the create mode, kept parallel with
	/// weaponMaster, which there holds the weapon each blueprint produces.
	/// </summary>
	List<ItemMaster> itemMaster = new List<ItemMaster>();
	List<ItemData> itemData = new List<ItemData>();

	[HideInInspector]
	List<int> gold = new List<int>();
	[HideInInspector]
	List<int> soul = new List<int>();

	/// <summary>
	/// Meaning of the two confirmation buttons built in step4; step5 reads confirmType[idx] to tell
	/// a cancel from a confirm.
	/// </summary>
	public enum ConfirmType
	{
		no = 0
		, yes
	}

	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];

	/// <summary>
	/// Currently selected entry in the buy list; step2 resets it to 0 so the first row starts
	/// selected.
	/// </summary>
	int buyIdx = -1;
	/// <summary>
	/// One flag per row of the sell list, set true when that row is marked; the marked rows are
	/// summed into sellMoney and sent as the list of weapons to sell.
	/// </summary>
	List<bool> sellIdx = new List<bool>();

	/// <summary>
	/// Selected blueprint and selected weapon for the create and reforge lists; step2 resets both
	/// to 0 to match the first row being preselected.
	/// </summary>
	int createIdx = -1;
	int reforgeIdx = -1;
	/// <summary>
	/// Decide and cancel buttons, looked up once in step1 from this object's children and cached,
	/// since step2 and step4 show and hide them.
	/// </summary>
	GameObject decideButtonObj;
	GameObject cancelButtonObj;

	/// <summary>
	/// Price label and the running sale total; sellMoney is recomputed from sellIdx on every toggle
	/// in step3 and later sent to the server and added to gold.
	/// </summary>
	GameObject moneyObj;
	int sellMoney;

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}


	/// <summary>
	/// Resets the menu to the four mode buttons in a two-column grid and hides the price label and
	/// the decide and cancel buttons, which only the list screens use.
	/// </summary>
	public override void step1()
	{
		state = MenuState.step1;
		// Old buttons are destroyed by tag before new ones are added, so every screen starts from
		// an empty content grid.
		GameObject[] menuButtonObjs = GameObject.FindGameObjectsWithTag("MenuButton");

		foreach(GameObject menuButtonObj in menuButtonObjs) {
			Destroy(menuButtonObj);
		}

		GameObject contentObj = GameObject.Find("Content");

		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);

		// Shows the player's current gold and soul stones from the shared user data.
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("SubText").GetComponent<Text>().text = "所持 G:" + DataManagerScript.Instance.userData.gold + "\n所持SS:" + DataManagerScript.Instance.userData.soul;
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「設計図を持っていたら\n　新たな装備が作れますよ。\n　装備への付呪の際も\n　お声かけください。」";

		// Each mode button gets idx 0 to 3 matching its slot in mnType; a Step1ButtonScript
		// presumably passes this idx back into step2.
		GameObject step1Button1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button"));
		mnType[0] = MenuType.buy;
		step1Button1.GetComponent<Step1ButtonScript>().idx = 0;
		step1Button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備の購入";
		step1Button1.transform.SetParent(contentObj.transform, false);

		GameObject step1Button2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button"));
		mnType[1] = MenuType.sell;
		step1Button2.GetComponent<Step1ButtonScript>().idx = 1;
		step1Button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備の売却";
		step1Button2.transform.SetParent(contentObj.transform, false);

		GameObject step1Button3 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button"));
		mnType[2] = MenuType.create;
		step1Button3.GetComponent<Step1ButtonScript>().idx = 2;
		step1Button3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "設計図から作成";
		step1Button3.transform.SetParent(contentObj.transform, false);

		GameObject step1Button4 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button"));
		mnType[3] = MenuType.reforge;
		step1Button4.GetComponent<Step1ButtonScript>().idx = 3;
		step1Button4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備の再鍛錬";
		step1Button4.transform.SetParent(contentObj.transform, false);

		// Lookup happens only when the cache is empty, so later calls reuse the children found on
		// the first call.
		if (decideButtonObj == null) {
			decideButtonObj = transform.FindChild("DecideButton").gameObject;
			cancelButtonObj = transform.FindChild("CancelButton").gameObject;
			moneyObj = transform.FindChild("MoneyText").gameObject;
		}

		decideButtonObj.SetActive(false);
		cancelButtonObj.SetActive(false);
		moneyObj.SetActive(false);
	}

	/// <summary>
	/// Builds the one-column list for the chosen mode, fills the matching caches, and shows the
	/// price label and decide/cancel buttons; finally puts MenuScript into its Detail state.
	/// </summary>
	public override void step2(int idx)
	{
		state = MenuState.step2;
		step1Idx = idx;
		GameObject[] menuButtonObjs = GameObject.FindGameObjectsWithTag("MenuButton");

		foreach(GameObject menuButtonObj in menuButtonObjs) {
			Destroy(menuButtonObj);
		}

		GameObject contentObj = GameObject.Find("Content");
		GameObject step2Button;

		string itemName1 = string.Empty;
		string itemName2 = string.Empty;
		string itemName3 = string.Empty;
		string itemName4 = string.Empty;

		int i;

		// Each branch resizes the grid, clears the detail text, queries the shared data, then
		// creates one button per result with idx equal to its position in the caches.
		switch(mnType[idx]) {
		case MenuType.buy:
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;
			// Buy list: only master weapons with storeFlg set, ordered by sortNo.
			var queryBuy =
				from wm in DataManagerScript.Instance.masterData.weaponMaster
				where wm.storeFlg == true
				orderby wm.sortNo
				select new { wm };

			// Materializes the query once so the loop below and the LINQ joins do not run again
			// per enumeration.
			queryBuy = queryBuy.ToList();

			i = 0;
			weaponMaster.Clear();
			gold.Clear();
			soul.Clear();
			// Row 0 is preselected; in the buy, create and reforge lists a selected row is shown
			// by being non-interactable, so the first button is disabled here to match.
			buyIdx = 0;

			foreach(var stsObj in queryBuy) {
				step2Button = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button"));
				weaponMaster.Add(stsObj.wm);

				gold.Add(stsObj.wm.gold);
				soul.Add(stsObj.wm.soul);

				step2Button.GetComponent<Step2ButtonScript>().idx = i;
				step2Button.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/" + stsObj.wm.fileName);
				step2Button.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = stsObj.wm.name;
				step2Button.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetStoreWeaponParamText(stsObj.wm);

				step2Button.transform.SetParent(contentObj.transform, false);

				if (i == 0) {
					step2Button.GetComponent<Button>().interactable = false;
				}
				i++;
			}

			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "購　入";
			// The label starts at the price of the preselected row 0, so the shown price matches
			// buyIdx before any click.
			moneyObj.GetComponent<Text>().text = "購入価格 " + weaponMaster[0].gold + "G";

			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);

			break;
		case MenuType.sell:
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 150);
			// Sell list: owned weapons joined to their master rows, leaving out any weapon whose
			// seq appears as weaponSeq in soulData, so those weapons cannot be offered for sale.
			var querySell =
				from wd in DataManagerScript.Instance.weaponData
				join wm in DataManagerScript.Instance.masterData.weaponMaster
				on wd.weaponSeq equals wm.seq
				where !DataManagerScript.Instance.soulData.Any(c=>wd.seq == c.weaponSeq)
				orderby wd.sortNo
				select new { wd, wm };

			querySell = querySell.ToList();

			i = 0;
			weaponData.Clear();
			weaponMaster.Clear();
			gold.Clear();
			soul.Clear();
			// sellIdx gets one false per row below, so every row starts unmarked and the total
			// starts at 0G.
			sellIdx.Clear();

			foreach(var stsObj in querySell) {
				step2Button = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button"));
				weaponData.Add(stsObj.wd);
				weaponMaster.Add(stsObj.wm);
				sellIdx.Add(false);

				step2Button.GetComponent<Step2ButtonScript>().idx = i;
				step2Button.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/" + stsObj.wm.fileName);
				step2Button.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = stsObj.wm.name;
				step2Button.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(stsObj.wd.rare);
				// Parameter text adds the names of both equipped skills, the first marked with an
				// up arrow and the second with a down arrow.
				step2Button.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetWeaponParamText(stsObj.wd) + "\n" + CommonManagerScript.Instance.GetSkillName(stsObj.wd.weaponType, stsObj.wd.equipSkill1) + "(↑)" + "\n" + CommonManagerScript.Instance.GetSkillName(stsObj.wd.weaponType, stsObj.wd.equipSkill2) + "(↓)" ;

				step2Button.transform.SetParent(contentObj.transform, false);

				i++;
			}

			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "売　却";
			moneyObj.GetComponent<Text>().text = "売却価格 0G";

			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		case MenuType.create:
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);
			// Create list: owned items joined on both type and seq to the item master, restricted
			// to type 3 blueprints, then joined on compSeq to the weapon the blueprint produces.
			var querySmi =
				from id in DataManagerScript.Instance.itemData
				join im in DataManagerScript.Instance.masterData.itemMaster
				on new { Type = id.itemType, Seq = id.itemSeq } equals new { Type = im.type, Seq = im.seq }
				join wm in DataManagerScript.Instance.masterData.weaponMaster
				on im.compSeq equals wm.seq
				where im.type == 3
				orderby id.sortNo
				select new { id, im, wm };

			querySmi = querySmi.ToList();

			i = 0;
			itemData.Clear();
			itemMaster.Clear();
			weaponMaster.Clear();
			createIdx = 0;

			foreach(var stsObj in querySmi) {
				step2Button = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button"));
				itemData.Add(stsObj.id);
				itemMaster.Add(stsObj.im);
				weaponMaster.Add(stsObj.wm);

				// Material names come from type 1 master items; SingleOrDefault gives null when no
				// material matches the seq and throws if more than one row matches.
				itemName1 = DataManagerScript.Instance.masterData.itemMaster.Where(m=>m.type == 1 && stsObj.im.materialSeq1 == m.seq).Select(m => m.name).SingleOrDefault();
				itemName2 = DataManagerScript.Instance.masterData.itemMaster.Where(m=>m.type == 1 && stsObj.im.materialSeq2 == m.seq).Select(m => m.name).SingleOrDefault();
				itemName3 = DataManagerScript.Instance.masterData.itemMaster.Where(m=>m.type == 1 && stsObj.im.materialSeq3 == m.seq).Select(m => m.name).SingleOrDefault();

				// A count suffix is added only for materials the blueprint actually requires, so a
				// blueprint needing 3 of its first material shows that name followed by ×3.
				if (stsObj.im.materialNum1 > 0) {
					itemName1 += "×" + stsObj.im.materialNum1;
				}

				// itemMaster[i] is the row just added for this button, so it is the same object as
				// stsObj.im.
				if (itemMaster[i].materialNum2 > 0) {
					itemName2 += "×" + stsObj.im.materialNum2;
				}

				if (itemMaster[i].materialNum3 > 0) {
					itemName3 += "×" + stsObj.im.materialNum3;
				}

				step2Button.GetComponent<Step2ButtonScript>().idx = i;
				step2Button.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/" + stsObj.wm.fileName);
				step2Button.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetCreateWeaponParamText(stsObj.wm, itemName1, itemName2, itemName3);
				step2Button.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = stsObj.wm.name;

				step2Button.transform.SetParent(contentObj.transform, false);

				if (i == 0) {
					step2Button.GetComponent<Button>().interactable = false;
				}
				i++;
			}

			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "作　成";
			// Crafting always costs a flat 500 gold, the same amount step4 checks and CreateWeapon
			// sends and deducts.
			moneyObj.GetComponent<Text>().text = "作成価格 500G";

			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);

			break;
		case MenuType.reforge:
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = string.Empty;
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 120);
			// Reforge list: every owned weapon joined to its master row, without the soul filter
			// the sell list uses.
			var queryR =
				from wd in DataManagerScript.Instance.weaponData
				join wm in DataManagerScript.Instance.masterData.weaponMaster
				on wd.weaponSeq equals wm.seq
				orderby wd.sortNo
				select new { wd, wm };

			queryR = queryR.ToList();

			i = 0;
			weaponData.Clear();
			weaponMaster.Clear();
			gold.Clear();
			soul.Clear();
			reforgeIdx = 0;

			foreach(var stsObj in queryR) {
				step2Button = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide3Step2Button"));
				weaponData.Add(stsObj.wd);
				weaponMaster.Add(stsObj.wm);

				step2Button.GetComponent<Step2ButtonScript>().idx = i;
				step2Button.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("Sprite/" + stsObj.wm.fileName);
				step2Button.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = stsObj.wm.name;
				step2Button.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(stsObj.wd.rare);
				step2Button.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = CommonManagerScript.Instance.GetWeaponParamText(stsObj.wd);

				step2Button.transform.SetParent(contentObj.transform, false);

				if (i == 0) {
					step2Button.GetComponent<Button>().interactable = false;
				}
				i++;
			}

			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "再鍛錬";
			// Price label starts at the reforge cost of row 0, for example 50 SS when that
			// weapon's rare is 3.
			moneyObj.GetComponent<Text>().text = "再鍛錬価格 " + GetReforgeValue(weaponData[0].rare) + "SS";

			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);

			break;
		}

		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		menuObj.GetComponent<MenuScript>().state = MenuScript.StateType.Detail;
	}

	/// <summary>
	/// Handles a click on a list row: for buy, create and reforge it moves the single selection and
	/// updates the price; for sell it toggles the row's mark and recomputes the total.
	/// </summary>
	public override void step3(int idx)
	{
		switch(mnType[step1Idx]) {
		case MenuType.buy:
			buyIdx = idx;
			GameObject[] menuButtonObjs1 = GameObject.FindGameObjectsWithTag("MenuButton");

			foreach(GameObject mbObj in menuButtonObjs1) {
				// The clicked row is disabled and all others re-enabled, so exactly one row at a
				// time carries the selected look.
				if (mbObj.GetComponent<Step2ButtonScript>().idx == idx) {
					mbObj.GetComponent<Button>().interactable = false;
				}
				else {
					mbObj.GetComponent<Button>().interactable = true;
				}
			}

			GameObject.Find("MoneyText").GetComponent<Text>().text = "購入価格 " + weaponMaster[idx].gold + "G";
			break;
		case MenuType.sell:
			sellMoney = 0;

			// Finds the clicked row's button among the tagged buttons by its stored idx, to
			// recolor it.
			Button button = GameObject.FindGameObjectsWithTag("MenuButton").First(m => m.GetComponent<Step2ButtonScript>().idx == idx).GetComponent<Button>();

			// A marked row is unmarked by resetting all of its button colors to white.
			if (sellIdx[idx]) {
				Debug.Log("売却解除");
				ColorBlock colorState = button.colors;
				colorState.normalColor = Color.white;
				colorState.highlightedColor = Color.white;
				colorState.pressedColor = Color.white;
				colorState.disabledColor = Color.white;
				button.colors = colorState;
				sellIdx[idx] = false;
			}
			else {
				// At most 10 rows can be marked; an 11th mark is refused and a warning prefab is
				// shown, with the Find check keeping a second copy from being created while one
				// exists.
				if (sellIdx.Where(m=>m == true).Count() >= 10) {
					if (GameObject.Find("StopText(Clone)") == null) {
						GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
						GameObject infoObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StopText"));
						RectTransform txtRect = infoObj.GetComponent<RectTransform>();
						infoObj.transform.SetParent(mainPanelObj.transform, false);
						infoObj.transform.localScale = new Vector3(1, 1, 1);
					}
				}
				else {
					Debug.Log("売却選択");
					// Marking sets every color state to red so the mark stays visible whether or
					// not the button is hovered or pressed.
					ColorBlock colorState = button.colors;
					colorState.normalColor = Color.red;
					colorState.highlightedColor = Color.red;
					colorState.pressedColor = Color.red;
					colorState.disabledColor = Color.red;
					button.colors = colorState;
					sellIdx[idx] = true;
				}
			}

			// The total is rebuilt from scratch on each toggle; with two marked weapons worth 30
			// and 70 gold it becomes 100.
			for(int i = 0; i < sellIdx.Count(); i++) {
				if (sellIdx[i]) {
					sellMoney += weaponData[i].gold;
				}
			}
			GameObject.Find("MoneyText").GetComponent<Text>().text = "売却価格 " + sellMoney + "G";

			break;
		case MenuType.create:
			createIdx = idx;
			GameObject[] menuButtonObjs2 = GameObject.FindGameObjectsWithTag("MenuButton");

			foreach(GameObject mbObj in menuButtonObjs2) {
				if (mbObj.GetComponent<Step2ButtonScript>().idx == idx) {
					mbObj.GetComponent<Button>().interactable = false;
				}
				else {
					mbObj.GetComponent<Button>().interactable = true;
				}
			}

			GameObject.Find("MoneyText").GetComponent<Text>().text = "作成価格 500G";
			break;
		case MenuType.reforge:
			reforgeIdx = idx;
			GameObject[] menuButtonObjs3 = GameObject.FindGameObjectsWithTag("MenuButton");

			foreach(GameObject mbObj in menuButtonObjs3) {
				if (mbObj.GetComponent<Step2ButtonScript>().idx == idx) {
					mbObj.GetComponent<Button>().interactable = false;
				}
				else {
					mbObj.GetComponent<Button>().interactable = true;
				}
			}

			// Price follows the newly selected weapon's rare through GetReforgeValue.
			GameObject.Find("MoneyText").GetComponent<Text>().text = "再鍛錬価格 " + GetReforgeValue(weaponData[idx].rare) + "SS";
			break;
		}
	}

	/// <summary>
	/// Replaces the list with a two-button no/yes confirmation, writing either the question or the
	/// reason it cannot proceed; the yes button is disabled whenever the player lacks the cost or
	/// materials.
	/// </summary>
	public override void step4(int idx)
	{
		// The base enum's step3 value marks this confirmation screen, which back maps to the list
		// again.
		state = MenuState.step3;
		step3Idx = idx;
		GameObject[] menuButtonObjs = GameObject.FindGameObjectsWithTag("MenuButton");

		foreach(GameObject menuButtonObj in menuButtonObjs) {
			Destroy(menuButtonObj);
		}

		GameObject contentObj = GameObject.Find("Content");

		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
		string materialName1 = string.Empty;
		string materialName2 = string.Empty;
		string materialName3 = string.Empty;
		int materialNum1 = 0;
		int materialNum2 = 0;
		int materialNum3 = 0;
		int nowMoney = 0;

		// Price label and decide/cancel are hidden because the confirmation screen uses its own
		// two buttons.
		moneyObj.SetActive(false);
		decideButtonObj.SetActive(false);
		cancelButtonObj.SetActive(false);

		GameObject step4Button1;
		GameObject step4Button2;

		switch(mnType[step1Idx]) {
		case MenuType.buy:
			nowMoney = DataManagerScript.Instance.userData.gold;

			// Affordability compares current gold with the list price; equal gold is enough.
			if (nowMoney < weaponMaster[idx].gold) {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「購入するにはゴールドが\n　足らないようですね。」";
			}
			else {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「" + weaponMaster[idx].name + "を\n　" + weaponMaster[idx].gold + "Gで購入しますか？」";
			}

			step4Button1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step4Button1.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step4Button1.transform.SetParent(contentObj.transform, false);

			step4Button2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step4Button2.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			// The same check disables yes, so the purchase coroutine cannot start without enough
			// gold.
			if (nowMoney < weaponMaster[idx].gold) {
				step4Button2.GetComponent<Button>().interactable = false;
			}
			step4Button2.transform.SetParent(contentObj.transform, false);
			break;
		case MenuType.sell:
			// Selling needs no check here because decide only calls step4 when at least one row is
			// marked.
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「選択したアイテムを\n　" + sellMoney + "Gで売却しますか？」";

			step4Button1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step4Button1.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step4Button1.transform.SetParent(contentObj.transform, false);

			step4Button2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step4Button2.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			step4Button2.transform.SetParent(contentObj.transform, false);
			break;
		case MenuType.create:
			nowMoney = DataManagerScript.Instance.userData.gold;

			materialName1 = DataManagerScript.Instance.masterData.itemMaster.Where(m=>m.type == 1 && itemMaster[idx].materialSeq1 == m.seq).Select(m => m.name).SingleOrDefault();
			materialName2 = DataManagerScript.Instance.masterData.itemMaster.Where(m=>m.type == 1 && itemMaster[idx].materialSeq2 == m.seq).Select(m => m.name).SingleOrDefault();
			materialName3 = DataManagerScript.Instance.masterData.itemMaster.Where(m=>m.type == 1 && itemMaster[idx].materialSeq3 == m.seq).Select(m => m.name).SingleOrDefault();

			// Owned counts of each required type 1 material; a material the player does not hold
			// gives SingleOrDefault's default of 0.
			materialNum1 = DataManagerScript.Instance.itemData.Where(id=>id.itemType == 1 && id.itemSeq == itemMaster[idx].materialSeq1).Select(id=>id.itemNum).SingleOrDefault();
			materialNum2 = DataManagerScript.Instance.itemData.Where(id=>id.itemType == 1 && id.itemSeq == itemMaster[idx].materialSeq2).Select(id=>id.itemNum).SingleOrDefault();
			materialNum3 = DataManagerScript.Instance.itemData.Where(id=>id.itemType == 1 && id.itemSeq == itemMaster[idx].materialSeq3).Select(id=>id.itemNum).SingleOrDefault();

			// Materials are checked before gold, so a player short on both sees the shortage
			// message, not the gold message.
			if (materialNum1 >= itemMaster[idx].materialNum1 && materialNum2 >= itemMaster[idx].materialNum2 && materialNum3 >= itemMaster[idx].materialNum3) {
				if (nowMoney < 500) {
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「作成するにはゴールドが\n　足らないようですね。」";
				}
				else {
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「" + weaponMaster[idx].name + "を\n　作成しますか？」";
				}
			}
			else {
				// Each missing material adds its own line with the shortfall, for example owning 1
				// of a required 4 reports 3 missing.
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「素材が不足していますね。」";
				if (materialNum1 < itemMaster[idx].materialNum1) {
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text += "\n　" + materialName1 + "が" + (itemMaster[idx].materialNum1 - materialNum1) + "個不足";
				}
				if (materialNum2 < itemMaster[idx].materialNum2) {
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text += "\n　" + materialName2 + "が" + (itemMaster[idx].materialNum2 - materialNum2) + "個不足";
				}
				if (materialNum3 < itemMaster[idx].materialNum3) {
					GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text += "\n　" + materialName3 + "が" + (itemMaster[idx].materialNum3 - materialNum3) + "個不足";
				}
			}

			step4Button1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step4Button1.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step4Button1.transform.SetParent(contentObj.transform, false);

			step4Button2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step4Button2.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			// yes is disabled if gold is under 500 or any material count is short, matching both
			// messages above.
			if (nowMoney < 500 || materialNum1 < itemMaster[idx].materialNum1 || materialNum2 < itemMaster[idx].materialNum2 || materialNum3 < itemMaster[idx].materialNum3) {
				step4Button2.GetComponent<Button>().interactable = false;
			}
			step4Button2.transform.SetParent(contentObj.transform, false);

			break;
		case MenuType.reforge:
			// Soul stones are compared against the rare-based reforge cost; equal stones are
			// enough.
			if (DataManagerScript.Instance.userData.soul < GetReforgeValue(weaponData[idx].rare)) {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「再鍛錬するにはソウル石が\n　足らないようですね。」";
			}
			else {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「" + weaponMaster[idx].name + "を\n　" + GetReforgeValue(weaponData[idx].rare) + "SSで再鍛錬しますか？」";
			}

			step4Button1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step4Button1.GetComponent<Step4ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step4Button1.transform.SetParent(contentObj.transform, false);

			step4Button2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button"));
			step4Button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step4Button2.GetComponent<Step4ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			if (DataManagerScript.Instance.userData.soul < GetReforgeValue(weaponData[idx].rare)) {
				step4Button2.GetComponent<Button>().interactable = false;
			}
			step4Button2.transform.SetParent(contentObj.transform, false);
			break;
		}
	}

	/// <summary>
	/// Processes the confirmation choice: "no" rebuilds the list for the same mode, "yes" locks the
	/// menu and starts the coroutine for the current mode.
	/// </summary>
	public override void step5(int idx)
	{
		state = MenuState.step5;
		step4Idx = idx;
		GameObject menuObj =  GameObject.FindGameObjectWithTag("Menu");

		if (confirmType[idx] == ConfirmType.no) {
			step2(step1Idx);
		}
		else {
			// All menu buttons and the back button are disabled before the request starts, so no
			// second request or navigation can begin while it is running.
			GameObject[] step4ButtonObjs = GameObject.FindGameObjectsWithTag("MenuButton");

			foreach(GameObject step4ButtonObj in step4ButtonObjs) {
				step4ButtonObj.GetComponent<Button>().interactable = false;
			}

			GameObject backButtonObj = GameObject.FindGameObjectWithTag("BackButton");
			backButtonObj.GetComponent<Button>().interactable = false;

			switch(mnType[step1Idx]) {
			case MenuType.buy:
				StartCoroutine(BuyWeapon());
				break;
			case MenuType.sell:
				StartCoroutine(SellWeapon());
				break;
			case MenuType.create:
				StartCoroutine(CreateWeapon());
				break;
			case MenuType.reforge:
				StartCoroutine(ReforgeWeapon());
				break;
			}
		}
	}

	/// <summary>
	/// Not used by this menu; the empty overrides satisfy the base controller.
	/// </summary>
	public override void step6(int idx)
	{
	}

	public override void step7(int idx)
	{
	}

	public override void step8(int idx)
	{
	}


	/// <summary>
	/// Called by the decide button; moves from the list to the confirmation for the current
	/// selection, passing the selected index except in sell mode.
	/// </summary>
	public override void decide(int type)
	{
		switch(mnType[step1Idx]) {
		case MenuType.buy:
			step4(buyIdx);
			break;
		case MenuType.sell:
			// With no row marked a warning is shown and the confirmation is not opened.
			if (sellIdx.Where(m=>m == true).Count() == 0) {
				GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
				GameObject infoObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StopText"));
				infoObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "１つ以上選択してください";
				RectTransform txtRect = infoObj.GetComponent<RectTransform>();
				infoObj.transform.SetParent(mainPanelObj.transform, false);
				infoObj.transform.localScale = new Vector3(1, 1, 1);
			}
			else {
				// Sell works on all marked rows, so no single index is passed and step3Idx becomes
				// -1.
				step4(-1);
			}
			break;
		case MenuType.create:
			// The guard keeps an empty blueprint list from opening a confirmation for a row that
			// does not exist.
			if (itemMaster.Count > 0) step4(createIdx);
			break;
		case MenuType.reforge:
			step4(reforgeIdx);
			break;
		}
	}

	/// <summary>
	/// Steps one screen back; from the mode screen it closes the whole menu and returns control to
	/// the player.
	/// </summary>
	public override void back()
	{
		switch(state) {
		case MenuState.step1:
			// Closing destroys the menu and the zoom camera clone, clears the player's menuFlg and
			// shows the ad banner again.
			GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
			GameObject zoomCameraObj = GameObject.Find("ZoomCamera(Clone)");

			Destroy(menuObj);
			Destroy(zoomCameraObj);

			GameObject playerObj = GameObject.Find("Player");
			playerObj.GetComponent<TownPlayer>().menuFlg = false;

			AdMobManagerScript.Instance.ShowBanner();
			break;
		case MenuState.step2:
			step1();
			break;
		// Both confirmation states and the finished state return to the list of the same mode,
		// which step2 rebuilds from current data.
		case MenuState.step3:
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
	/// Posts a purchase of the chosen stock weapon with all of its master stats, then on success
	/// loads the returned weapon data, deducts the price locally, shows a result message and closes
	/// the menu.
	/// </summary>
	IEnumerator BuyWeapon()
	{
		WWWForm form = new WWWForm();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		// step3Idx holds the buyIdx that decide passed to step4, so it indexes the buy list cache.
		form.AddField ("weaponSeq", weaponMaster[step3Idx].seq);
		form.AddField("weaponType", weaponMaster[step3Idx].weaponType);
		form.AddField ("buyType", 0);
		form.AddField ("money", weaponMaster[step3Idx].gold);
		form.AddField("name", weaponMaster[step3Idx].name);
		form.AddField("hp", weaponMaster[step3Idx].hp);
		form.AddField("sp", weaponMaster[step3Idx].sp);
		form.AddField("atk", weaponMaster[step3Idx].atk);
		form.AddField("def", weaponMaster[step3Idx].def);
		form.AddField("acc", weaponMaster[step3Idx].acc);
		form.AddField("eva", weaponMaster[step3Idx].eva);
		form.AddField("spAbility1", weaponMaster[step3Idx].uqAbility1);
		form.AddField("spValue1_1", weaponMaster[step3Idx].uqValue1_1);
		form.AddField("spValue1_2", weaponMaster[step3Idx].uqValue1_2);
		form.AddField("spValue1_3", weaponMaster[step3Idx].uqValue1_3);
		form.AddField("spAbility2", weaponMaster[step3Idx].uqAbility2);
		form.AddField("spValue2_1", weaponMaster[step3Idx].uqValue2_1);
		form.AddField("spValue2_2", weaponMaster[step3Idx].uqValue2_2);
		form.AddField("spValue2_3", weaponMaster[step3Idx].uqValue2_3);
		form.AddField("spAbility3", weaponMaster[step3Idx].uqAbility3);
		form.AddField("spValue3_1", weaponMaster[step3Idx].uqValue3_1);
		form.AddField("spValue3_2", weaponMaster[step3Idx].uqValue3_2);
		form.AddField("spValue3_3", weaponMaster[step3Idx].uqValue3_3);
		form.AddField("gold", weaponMaster[step3Idx].gold);

		// Two equip skills are drawn from decideSkill, redrawing the second until it differs from
		// the first, so a bought weapon never carries the same skill twice.
		int equipSkill1 = CommonManagerScript.Instance.decideSkill();
		int equipSkill2 = 0;
		do {
			equipSkill2 = CommonManagerScript.Instance.decideSkill();
		}while(equipSkill1 == equipSkill2);

		form.AddField("equipSkill1", equipSkill1);
		form.AddField("equipSkill2", equipSkill2);

		// The endpoint path includes the version from GetSqlVersion; the coroutine waits for the
		// reply before continuing.
		WWW query = new WWW(string.Format("http://game-api.example/php/inhale/{0}/buy_weapon.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return query;
		Debug.Log(query.text);
		// A transport error or a reply starting with ERR is passed to connectErrFunc and the
		// coroutine ends before any local data is changed.
		if (query.error != null || (query.text.Length >= 3 && query.text.Substring(0, 3) == "ERR")) {
			CommonManagerScript.Instance.connectErrFunc(query.text, null);
			yield break;
		}
		Debug.Log("購入完了");
		// The reply body is handed to LoadObjScript to update the owned weapon data.
		LoadObjScript.Instance.SetWeaponData(query.text);

		GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
		GameObject infoObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText"));
		infoObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text
			= weaponMaster[step3Idx].name + "を\n購入しました！";
		RectTransform txtRect = infoObj.GetComponent<RectTransform>();
		infoObj.transform.SetParent(mainPanelObj.transform, false);
		infoObj.transform.localScale = new Vector3(1, 1, 1);

		// Local gold is reduced only after the server accepted the purchase.
		DataManagerScript.Instance.userData.gold -= weaponMaster[step3Idx].gold;

		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		Destroy(GameObject.Find("ZoomCamera(Clone)"));
		Destroy(menuObj);

		GameObject playerObj = GameObject.Find("Player");
		playerObj.GetComponent<TownPlayer>().menuFlg = false;
	}

	/// <summary>
	/// Posts the marked weapons as a comma-separated list of their seq values with the sale total,
	/// then on success removes them from the owned list, adds the total to gold and closes the
	/// menu.
	/// </summary>
	IEnumerator SellWeapon()
	{
		WWWForm form = new WWWForm();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		string seq = string.Empty;
		// The comma goes before every seq except the first, so marked weapons with seq 12 and 40
		// give the string 12,40.
		for(int i = 0; i < sellIdx.Count(); i++) {
			if (sellIdx[i]) {
				if (seq != string.Empty) {
					seq += ",";
				}
				seq += weaponData[i].seq;
			}
		}
		Debug.Log(seq);
		form.AddField ("seq", seq);
		form.AddField ("money", sellMoney);

		WWW query = new WWW(string.Format("http://game-api.example/php/inhale/{0}/sell_weapon.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return query;
		if (query.error != null || (query.text.Length >= 3 && query.text.Substring(0, 3) == "ERR")) {
			CommonManagerScript.Instance.connectErrFunc(query.text, null);
			yield break;
		}
		Debug.Log("売却完了");

		// Removal goes through the cached weaponData rows, which are the same objects step2 read
		// from the shared list.
		for(int i = 0; i < sellIdx.Count(); i++) {
			if (sellIdx[i]) {
				DataManagerScript.Instance.weaponData.Remove(weaponData[i]);
			}
		}

		GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
		GameObject infoObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText"));
		infoObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text
		= sellMoney + "Gで売却しました！";
		RectTransform txtRect = infoObj.GetComponent<RectTransform>();
		infoObj.transform.SetParent(mainPanelObj.transform, false);
		infoObj.transform.localScale = new Vector3(1, 1, 1);

		DataManagerScript.Instance.userData.gold += sellMoney;

		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		Destroy(GameObject.Find("ZoomCamera(Clone)"));
		Destroy(menuObj);

		GameObject playerObj = GameObject.Find("Player");
		playerObj.GetComponent<TownPlayer>().menuFlg = false;
	}

	/// <summary>
	/// Posts a craft from the chosen blueprint: consumes one blueprint, the required materials and
	/// 500 gold, and receives the new weapon; local counts change only after a successful reply.
	/// </summary>
	IEnumerator CreateWeapon()
	{
		// Owned entries of the three materials, or null when the player holds none of one.
		ItemData mat1 = DataManagerScript.Instance.itemData.Where(id=>id.itemType == 1 && id.itemSeq == itemMaster[step3Idx].materialSeq1).SingleOrDefault();
		ItemData mat2 = DataManagerScript.Instance.itemData.Where(id=>id.itemType == 1 && id.itemSeq == itemMaster[step3Idx].materialSeq2).SingleOrDefault();
		ItemData mat3 = DataManagerScript.Instance.itemData.Where(id=>id.itemType == 1 && id.itemSeq == itemMaster[step3Idx].materialSeq3).SingleOrDefault();

		WWWForm form = new WWWForm();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("itemSeq", itemData[step3Idx].itemSeq);
		// Sends the blueprint count the player will have after crafting, one less than now.
		form.AddField ("itemNum", (itemData[step3Idx].itemNum - 1));

		// The crafted weapon is requested with rare fixed at 4, and the result message uses this
		// orange color.
		int rare = 4;
		Color color = new Color(1,0.65f,0);

		// escapeLayer is set to recData.maxFloor only for the SetWeaponData call and then
		// restored, so the player's own value is the same afterwards.
		int saveLayer = DataManagerScript.Instance.userData.escapeLayer;
		DataManagerScript.Instance.userData.escapeLayer = DataManagerScript.Instance.recData.maxFloor;
		CommonManagerScript.Instance.SetWeaponData(1, itemMaster[step3Idx].compSeq, rare, form);
		DataManagerScript.Instance.userData.escapeLayer = saveLayer;

		form.AddField ("compSeq", itemMaster[step3Idx].compSeq);
		if (mat1 != null) {
			form.AddField ("materialType1", mat1.itemType);
			form.AddField ("materialSeq1", mat1.itemSeq);
			// Each material is sent as its remaining count after use, for example 5 owned minus 3
			// required sends 2.
			form.AddField ("materialNum1", mat1.itemNum - itemMaster[step3Idx].materialNum1);
		} else {
			// A material the player does not hold is sent as type, seq and count 0.
			form.AddField ("materialType1", 0);
			form.AddField ("materialSeq1", 0);
			form.AddField ("materialNum1", 0);
		}
		if (mat2 != null) {
			form.AddField ("materialType2", mat2.itemType);
			form.AddField ("materialSeq2", mat2.itemSeq);
			form.AddField ("materialNum2", mat2.itemNum - itemMaster[step3Idx].materialNum2);
		} else {
			form.AddField ("materialType2", 0);
			form.AddField ("materialSeq2", 0);
			form.AddField ("materialNum2", 0);
		}

		if (mat3 != null) {
			form.AddField ("materialType3", mat3.itemType);
			form.AddField ("materialSeq3", mat3.itemSeq);
			form.AddField ("materialNum3", mat3.itemNum - itemMaster[step3Idx].materialNum3);
		} else {
			form.AddField ("materialType3", 0);
			form.AddField ("materialSeq3", 0);
			form.AddField ("materialNum3", 0);
		}
		form.AddField ("money", 500);

		WWW query = new WWW(string.Format("http://game-api.example/php/inhale/{0}/create_weapon.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return query;
		Debug.Log(query.text);
		// On failure nothing local is touched, so blueprint, materials and gold stay as they were.
		if (query.error != null || (query.text.Length >= 3 && query.text.Substring(0, 3) == "ERR")) {
			CommonManagerScript.Instance.connectErrFunc(query.text, null);
			yield break;
		}
		Debug.Log("作成完了");
		LoadObjScript.Instance.SetWeaponData(query.text);

		// Owned rows whose count drops to 0 or below are removed from the shared item list,
		// matching what the server was told.
		itemData[step3Idx].itemNum--;
		if (itemData[step3Idx].itemNum <= 0) {
			DataManagerScript.Instance.itemData.Remove(itemData[step3Idx]);
		}
		if (mat1 != null) {
			mat1.itemNum -= itemMaster[step3Idx].materialNum1;
			if (mat1.itemNum <= 0) {
				DataManagerScript.Instance.itemData.Remove(mat1);
			}
		}
		if (mat2 != null) {
			mat2.itemNum -= itemMaster[step3Idx].materialNum2;
			if (mat2.itemNum <= 0) {
				DataManagerScript.Instance.itemData.Remove(mat2);
			}
		}
		if (mat3 != null) {
			mat3.itemNum -= itemMaster[step3Idx].materialNum3;
			if (mat3.itemNum <= 0) {
				DataManagerScript.Instance.itemData.Remove(mat3);
			}
		}
		// Deducts the same flat 500 gold that step4 required.
		DataManagerScript.Instance.userData.gold -= 500;

		GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
		GameObject infoObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText"));
		infoObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text
		= weaponMaster[step3Idx].name + "を作成しました！";
		((TextFx.TextFxUGUI)infoObj.gameObject.GetComponent<TextFx.TextFxUGUI>()).color = color;
		RectTransform txtRect = infoObj.GetComponent<RectTransform>();
		infoObj.transform.SetParent(mainPanelObj.transform, false);
		infoObj.transform.localScale = new Vector3(1, 1, 1);

		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		Destroy(GameObject.Find("ZoomCamera(Clone)"));
		Destroy(menuObj);

		GameObject playerObj = GameObject.Find("Player");
		playerObj.GetComponent<TownPlayer>().menuFlg = false;
	}

	/// <summary>
	/// Posts a reforge of the chosen owned weapon at its current rare with the soul stone cost,
	/// then reloads all owned weapon data from the reply and deducts the cost.
	/// </summary>
	IEnumerator ReforgeWeapon()
	{
		WWWForm form = new WWWForm();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField("seq", weaponData[step3Idx].seq);
		// Fills the form from the weapon's master seq and rare through SetWeaponData, with seq
		// identifying which owned weapon is replaced.
		CommonManagerScript.Instance.SetWeaponData(1, weaponData[step3Idx].weaponSeq, weaponData[step3Idx].rare, form);
		form.AddField("money", GetReforgeValue(weaponData[step3Idx].rare));

		WWW query = new WWW(string.Format("http://game-api.example/php/inhale/{0}/reforge_weapon.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return query;
		Debug.Log(query.text);
		if (query.error != null || (query.text.Length >= 3 && query.text.Substring(0, 3) == "ERR")) {
			CommonManagerScript.Instance.connectErrFunc(query.text, null);
			yield break;
		}
		Debug.Log("作成完了");
		// The shared weapon list is emptied and rebuilt from the reply, so it holds only what the
		// server returned.
		DataManagerScript.Instance.weaponData.Clear();
		LoadObjScript.Instance.SetWeaponData(query.text);
		// The cost is read from the cached weaponData row, which is no longer in the shared list
		// after the Clear above but still holds the rare it had before the reforge.
		DataManagerScript.Instance.userData.soul -= GetReforgeValue(weaponData[step3Idx].rare);

		GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
		GameObject infoObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText"));
		infoObj.gameObject.GetComponent<TextFx.TextFxUGUI>().text
		= weaponData[step3Idx].name + "を再鍛錬しました！";
		RectTransform txtRect = infoObj.GetComponent<RectTransform>();
		infoObj.transform.SetParent(mainPanelObj.transform, false);
		infoObj.transform.localScale = new Vector3(1, 1, 1);

		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		Destroy(GameObject.Find("ZoomCamera(Clone)"));
		Destroy(menuObj);

		GameObject playerObj = GameObject.Find("Player");
		playerObj.GetComponent<TownPlayer>().menuFlg = false;

		// Refreshes status through SetStatus after the weapon data has been replaced.
		CommonManagerScript.Instance.SetStatus();
	}

	/// <summary>
	/// Builds a string of cnt star characters, for example 3 gives three stars; 0 or a negative
	/// count gives an empty string.
	/// </summary>
	string GetRareName(int cnt)
	{
		string rareName = string.Empty;

		for(int i = 0; i < cnt; i++) {
			rareName += "★";
		}

		return rareName;
	}

	/// <summary>
	/// Soul stone cost of a reforge by rare: 1 costs 10, 2 costs 20, 3 costs 50, 4 costs 100, and
	/// any other value falls through to the default of 1.
	/// </summary>
	int GetReforgeValue(int rare)
	{
		int mon = 1;

		switch(rare) {
		case 1:
			mon = 10;
			break;
		case 2:
			mon = 20;
			break;
		case 3:
			mon = 50;
			break;
		case 4:
			mon = 100;
			break;
		}

		return mon;
	}
}
