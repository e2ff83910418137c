/*
 * Runs a multi-step town menu with four actions: extracting soul items from weapons or
 * accessories, feeding items into a soul to raise its stats, starting and finishing timed skill
 * development in slots, and assigning skills to a weapon's up or down flick. Each stepN method
 * destroys the buttons tagged "MenuButton", rebuilds the Content grid for the next screen and
 * stores the chosen index in a stepNIdx field. back() maps the current MenuState to the method
 * that rebuilds the previous screen. Parallel lists such as weaponData, gold and extractIdx are
 * filled in the same order as the buttons, so a button's idx is also its index into them.
 * decideKbn tells decide() and the later steps whether the player is still picking a target, is in
 * a list, or is answering a confirmation. The final actions run as coroutines that post a form to
 * a server script, reload shared item data from the reply, adjust local gold or soul and close the
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SoulMenuControllerScript_bak : MenuControllerScript {

	/// <summary>
	/// step1 writes one of these into mnType for each top-level button, and every later step
	/// switches on mnType[step1Idx] to decide which screen to build.
	/// </summary>
	public enum MenuType {
		extract,
		combine,
		develop,
		equip,
	};

	/// <summary>
	/// BuyEquip checks this to decide whether a purchase is taken from the player's gold or from
	/// their soul balance.
	/// </summary>
	public enum BuyType {
		gold,
		soul,
	};

	/// <summary>
	/// Every confirmation screen builds "no" at button idx 0 and "yes" at idx 1 and writes the same
	/// order into confirmType, so the clicked idx looks up the answer directly.
	/// </summary>
	public enum ConfirmType {
		no,
		yes
	}

	private int updateKbn;

	/// <summary>
	/// Each field holds the argument of the step that followed the choice: step2 stores step1Idx,
	/// step3 stores step2Idx, and so on, so back() and the coroutines can rebuild or act on earlier
	/// choices.
	/// </summary>
	[HideInInspector]
	public int step1Idx,	//メニュー種別
				step2Idx,
				step3Idx,
				step4Idx,
				step5Idx,
				step6Idx;

	/// <summary>
	/// Indexed by the idx of the top-level buttons that step1 creates; all four entries are
	/// rewritten on every call to step1.
	/// </summary>
	[HideInInspector]
	public MenuType[] mnType = new MenuType[4];
	
	/// <summary>
	/// Master and user records, kept in the same order as the buttons on the current screen; each
	/// is cleared and refilled whenever its list is rebuilt.
	/// </summary>
	[HideInInspector]
	private List<WeaponMaster> weaponMaster = new List<WeaponMaster>();
	private List<WeaponData> weaponData = new List<WeaponData>();
	
	private List<AccMaster> accMaster = new List<AccMaster>();
	private List<AccData> accData = new List<AccData>();

	private List<SoulMaster> soulMaster = new List<SoulMaster>();
	private List<SoulData> soulData = new List<SoulData>();

	private List<ItemMaster> itemMaster = new List<ItemMaster>();
	private List<ItemData> itemData = new List<ItemData>();

	/// <summary>
	/// Per-button gold and soul values copied from the weapon or accessory master records, filled
	/// in step with weaponData or accData.
	/// </summary>
	[HideInInspector]
	private List<int> gold = new List<int>();
	
	[HideInInspector]
	private List<int> soul = new List<int>();

	/// <summary>
	/// BuyEquip reads these three arrays and soulName by step3Idx.
	/// </summary>
	[HideInInspector]
	public BuyType[] buyType = new BuyType[2];
	[HideInInspector]
	public int[] soulSeq = new int[2];
	[HideInInspector]
	public int[] money = new int[2];
	[HideInInspector]
	public string[] soulName = new string[2];

	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];

	/// <summary>
	/// Looked up once from this object's children in step1; later steps only toggle them, so step1
	/// must have run before any other step.
	/// </summary>
	[HideInInspector]
	private GameObject decideButtonObj, cancelButtonObj, moneyObj;

	/// <summary>
	/// 0 while the player picks a soul, slot or weapon in the step2 list; 1 once step4 has built
	/// the item, skill or flick list; 2 while develop shows the "pay SS to finish early"
	/// confirmation. Update refreshes slot timers only at 0.
	/// </summary>
	private int decideKbn;

	/// <summary>
	/// Price of the pending action. It is in gold for extraction, combining and starting
	/// development, and in soul for LevelUpSkill's early finish.
	/// </summary>
	private int exeMoney;

	/// <summary>
	/// -1 until the matching step2, step4 or step5 screen preselects index 0 or the player picks
	/// another entry.
	/// </summary>
	private int soulIdx = -1;
	private int slotIdx = -1;
	private int skillIdx = -1;
	private int equipIdx = -1;

	/// <summary>
	/// One flag per listed weapon or accessory, true when it is marked for extraction; step4 allows
	/// at most 10 true flags.
	/// </summary>
	private List<bool> extractIdx = new List<bool>();

	/// <summary>
	/// One flag per item button built by step4's combine list; decide and CombineSoul count and
	/// read the true entries.
	/// </summary>
	private List<bool> combineIdx = new List<bool>();
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Only on the develop slot screen (decideKbn 0) are the three slot buttons refreshed every
		// frame, so the countdown ticks without rebuilding the screen.
		if(step1Idx >= 0 && mnType[step1Idx] == MenuType.develop && decideKbn == 0) {

			//スキル1開発
			GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");

			// Type-7 items whose updUser is "DEVELOP1" occupy slot 1. SingleOrDefault gives null
			// for a free slot and throws if two records match.
			ItemData it1 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP1").SingleOrDefault();
			if(it1 != null) {
				// updDate is read by fixed character positions: year at 0–3, month at 5–6, day at
				// 8–9, hour at 11–12, minute at 14–15 and second at 17–18.
				System.DateTime dt1 = new System.DateTime(System.Convert.ToInt32(it1.updDate.Substring(0,4)),
													System.Convert.ToInt32(it1.updDate.Substring(5,2)),
													System.Convert.ToInt32(it1.updDate.Substring(8,2)),
													System.Convert.ToInt32(it1.updDate.Substring(11,2)),
													System.Convert.ToInt32(it1.updDate.Substring(14,2)),
													System.Convert.ToInt32(it1.updDate.Substring(17,2)));
				// Development takes itemNum × itemNum × 600 seconds, counted from updDate.
				// Example: itemNum 2 gives 2400 s; 100 s after updDate, sabun is 2300 seconds
				// left.
				System.TimeSpan ts = System.DateTime.Now - dt1;

				//出来上がるまでにかかる時間(秒）
				int sabun = it1.itemNum * it1.itemNum * 600 - (int)ts.TotalSeconds;
				
				// Zero or negative remaining time means development has finished; the label then
				// shows the next level as done.
				if(sabun <= 0) {
					//完了
					objArray[0].transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					it1.name + "[LV" + (it1.itemNum + 1) + "]\n" +
					"※開発完了";
				}else {
					// Seconds are split into h:m:s. Example: 3725 gives mm 62 and ss 5, then hh 1
					// and mm 2, displayed as 01:02:05.
					int mm = sabun / 60;
					int ss = sabun % 60;
					int hh = mm / 60;
					mm = mm % 60;
					
					// The early-finish price is the remaining seconds divided by 100 with integer
					// division, so 2300 s costs 23 SS and anything under 100 s costs 0.
					objArray[0].transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					it1.name + "[LV" + (it1.itemNum + 1) + "]を開発中\n" + 
					"残り " + string.Format("{0:D2}:{1:D2}:{2:D2}", hh, mm, ss) + "\n" +
					"※" + (sabun/100) + "SSで短縮可能" ;
				}


			}

			//スキル2開発
			ItemData it2 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP2").SingleOrDefault();
			// Same countdown for slot 2's record, written into the second tagged button.
			if(it2 != null) {
				System.DateTime dt2 = new System.DateTime(System.Convert.ToInt32(it2.updDate.Substring(0,4)),
				                                          System.Convert.ToInt32(it2.updDate.Substring(5,2)),
				                                          System.Convert.ToInt32(it2.updDate.Substring(8,2)),
				                                          System.Convert.ToInt32(it2.updDate.Substring(11,2)),
				                                          System.Convert.ToInt32(it2.updDate.Substring(14,2)),
				                                          System.Convert.ToInt32(it2.updDate.Substring(17,2)));
				System.TimeSpan ts = System.DateTime.Now - dt2;
				
				//出来上がるまでにかかる時間(秒）
				int sabun = it2.itemNum * it2.itemNum * 600 - (int)ts.TotalSeconds;
				
				if(sabun <= 0) {
					//完了
					objArray[1].transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					it2.name + "[LV" + (it2.itemNum + 1) + "]\n" +
					"※開発完了";
				}else {
					int mm = sabun / 60;
					int ss = sabun % 60;
					int hh = mm / 60;
					mm = mm % 60;
					
					objArray[1].transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					it2.name + "[LV" + (it2.itemNum + 1) + "]を開発中\n" + 
					"残り " + string.Format("{0:D2}:{1:D2}:{2:D2}", hh, mm, ss) + "\n" +
					"※" + (sabun/100) + "SSで短縮可能" ;
				}
				
				
			}

			//スキル3開発
			ItemData it3 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP3").SingleOrDefault();
			// Same countdown for slot 3's record, written into the third tagged button.
			if(it3 != null) {
				System.DateTime dt3 = new System.DateTime(System.Convert.ToInt32(it3.updDate.Substring(0,4)),
				                                          System.Convert.ToInt32(it3.updDate.Substring(5,2)),
				                                          System.Convert.ToInt32(it3.updDate.Substring(8,2)),
				                                          System.Convert.ToInt32(it3.updDate.Substring(11,2)),
				                                          System.Convert.ToInt32(it3.updDate.Substring(14,2)),
				                                          System.Convert.ToInt32(it3.updDate.Substring(17,2)));
				System.TimeSpan ts = System.DateTime.Now - dt3;
				
				//出来上がるまでにかかる時間(秒）
				int sabun = it3.itemNum * it3.itemNum * 600 - (int)ts.TotalSeconds;
				
				if(sabun <= 0) {
					//完了
					objArray[2].transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					it3.name + "[LV" + (it3.itemNum + 1) + "]\n" +
					"※開発完了";
				}else {
					int mm = sabun / 60;
					int ss = sabun % 60;
					int hh = mm / 60;
					mm = mm % 60;
					
					objArray[2].transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					it3.name + "[LV" + (it3.itemNum + 1) + "]を開発中\n" + 
					"残り " + string.Format("{0:D2}:{1:D2}:{2:D2}", hh, mm, ss) + "\n" +
					"※" + (sabun/100) + "SSで短縮可能" ;
				}
				
				
			}
		}
	}

	/// <summary>
	/// Builds the top-level screen with four actions in a two-column grid, shows the player's gold
	/// and soul, and hides the decide, cancel and money controls.
	/// </summary>
	public override void step1() {
		state = MenuState.step1;

		//既存のオブジェクト削除
		GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");
		// Destroy only takes effect at the end of the frame, so the old buttons still exist while
		// the new ones are added below.
		foreach(GameObject o in objArray ) {
			Destroy(o);
		}

		// Every screen reuses this GridLayoutGroup and resets its column count and cell size,
		// because the previous screen may have changed them.
		GameObject con = GameObject.Find("Content");
		//GridLayoutの初期化
		con.GetComponent<GridLayoutGroup>().constraintCount = 2;
		con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);

		//所持金表示
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("SubText").GetComponent<Text>().text =
			"所持 G:" + DataManagerScript.Instance.userData.gold + "\n" +
			"所持SS:" + DataManagerScript.Instance.userData.soul;


		// The detail text is shop-keeper flavour text for the top screen.
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
			"「設計図を持っていたら\n" +
			"　新たなソウルが作れますよ。\n" +
			"　ソウルの調整の際も\n" +
			"　お声かけください。」";

		//項目１
		GameObject btn1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		// The button idx and the mnType slot use the same number, which is how step2 turns a
		// clicked idx into an action.
		mnType[0] = MenuType.extract;
		btn1.GetComponent<Step1ButtonScript>().idx = 0;
		btn1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ソウルの抽出";
		btn1.transform.SetParent(con.transform, false);
		
		//項目２
		GameObject btn2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[1] = MenuType.combine;
		btn2.GetComponent<Step1ButtonScript>().idx = 1;
		btn2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ソウルの合成";
		btn2.transform.SetParent(con.transform, false);
		
		//項目3
		GameObject btn3 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[2] = MenuType.develop;
		btn3.GetComponent<Step1ButtonScript>().idx = 2;
		btn3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "スキルの開発";
		btn3.transform.SetParent(con.transform, false);

		//項目4
		GameObject btn4 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[3] = MenuType.equip;
		btn4.GetComponent<Step1ButtonScript>().idx = 3;
		btn4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "スキルの装備";
		btn4.transform.SetParent(con.transform, false);

		//決定ボタンとかは非表示
		if(decideButtonObj == null) {
			// The controls are cached only on the first call, while decideButtonObj is still null;
			// later calls reuse the cached objects.
			decideButtonObj = transform.FindChild("DecideButton").gameObject;
			cancelButtonObj = transform.FindChild("CancelButton").gameObject;
			moneyObj = transform.FindChild("MoneyText").gameObject;
		}

		// The top screen acts on button clicks alone, so the shared decide, cancel and money
		// controls stay hidden.
		decideButtonObj.SetActive(false);
		cancelButtonObj.SetActive(false);
		moneyObj.SetActive(false);
	}

	/// <summary>
	/// Records the chosen top-level action and builds its first screen: the weapon/accessory
	/// choice, the soul list, the slot list or the weapon list.
	/// </summary>
	public override void step2(int idx) {
		state = MenuState.step2;

		step1Idx = idx;

		//既存のオブジェクト削除
		GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach(GameObject o in objArray ) {
			Destroy(o);
		}

		GameObject con = GameObject.Find("Content");

		// idx is the top-level button index, so mnType[idx] here is the same as mnType[step1Idx]
		// in the later steps.
		switch(mnType[idx]) {
		case MenuType.extract:
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 2;
			// Two 180×120 cells per row, matching the two-choice screens elsewhere.
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);

			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
				"「武器と装身具どちらから\n" +
				"　ソウルを抽出しますか？」";

			//項目１
			GameObject ext1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			// idx 0 means weapons and 1 means accessories; step3 branches on this value and stores
			// it in step2Idx, which picks weaponData or accData everywhere after.
			ext1.GetComponent<Step2ButtonScript>().idx = 0;
			ext1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "武器から抽出";
			ext1.transform.SetParent(con.transform, false);
			
			//項目２
			GameObject ext2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			ext2.GetComponent<Step2ButtonScript>().idx = 1;
			ext2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装身具から抽出";
			ext2.transform.SetParent(con.transform, false);

			// Choosing the source moves straight to step3, so no decide button is needed here.
			decideButtonObj.SetActive(false);
			cancelButtonObj.SetActive(false);
			moneyObj.SetActive(false);
			break;
		case MenuType.combine:
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 1;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);

			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
				"「合成するソウルを選択してください」";
			
			// Pairs each owned soul with its master record by soulSeq and sorts the pairs by the
			// player's sortNo; souls with no master record drop out of the inner join.
			var tempCombine = from sd in DataManagerScript.Instance.soulData  
				join sm in DataManagerScript.Instance.masterData.soulMaster
					on sd.soulSeq equals sm.seq
				orderby sd.sortNo
				select new{sd, sm};

			var combineResultData = tempCombine.Select(a => new {a.sd, a.sm}).ToList();

			// Inside this case the local int counter hides the combineIdx list field, so the list
			// itself is not touched here.
			int combineIdx = 0;
			decideKbn = 0;

			// soulData and soulMaster are rebuilt in button order, so a button's idx can index
			// them in step4 and CombineSoul.
			soulData.Clear();
			soulMaster.Clear();
			gold.Clear();
			soul.Clear();
			
			// The first soul starts out selected: soulIdx is 0 and its button is disabled, which
			// is how this menu marks the current choice.
			soulIdx = 0;
			
			foreach(var c in combineResultData) {

				GameObject comObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/WideStep2Button") as GameObject);
				
				soulData.Add(c.sd);
				soulMaster.Add(c.sm);
				
				comObj.GetComponent<Step2ButtonScript>().idx = combineIdx;
				comObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite =
					Resources.Load<Sprite>("Sprite/" + c.sm.fileName);
				comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.sm.name;
				comObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					CommonManagerScript.Instance.GetSoulParamText(c.sm, c.sd);

				comObj.transform.SetParent(con.transform, false);

				// A disabled button marks the current selection; step3 moves this mark when
				// another soul is clicked.
				if(combineIdx == 0) {
					comObj.GetComponent<Button>().interactable = false;
				}
				combineIdx++;
			}

			// With decideKbn 0, the decide button sends soulIdx on to step4.
			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "選　択";

			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			moneyObj.SetActive(false);
			break;

		case MenuType.develop:
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 1;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);


			//開発スロットの表示
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
				string.Empty;

			// Only slot 1 is looked up; the text set here is replaced on the next frame by
			// Update's countdown.
			ItemData pd1 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP1").SingleOrDefault();

			decideKbn = 0;
			//項目１
			GameObject ds1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide2Step2Button") as GameObject);
			ds1.GetComponent<Step2ButtonScript>().idx = 0;
			ds1.transform.FindChild("NameText").gameObject.GetComponent<Text>().text ="スロット1";
			// No DEVELOP1 record means slot 1 is free to start a new development.
			if(pd1 == null) {
				ds1.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = "※開発可能";
			}else {
				// A zero countdown is shown first and is overwritten by Update on the next frame
				// while decideKbn is 0.
				ds1.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text = pd1.name + "[LV" + (pd1.itemNum + 1) + "]を開発中\n" +
				"残り 00:00:00\n" +
				"※0SSで短縮可能";
			}
			
			ds1.transform.SetParent(con.transform, false);

			// Slot 1 starts out selected, matching its disabled button.
			slotIdx = 0;
			ds1.GetComponent<Button>().interactable = false;
			
			//項目２
			GameObject ds2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide2Step2Button") as GameObject);
			ds2.GetComponent<Step2ButtonScript>().idx = 1;
			ds2.transform.FindChild("NameText").gameObject.GetComponent<Text>().text ="スロット2";
			// Slots 2 and 3 only show their soul unlock cost here; selecting them leads to step4
			// like slot 1.
			ds2.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text ="※250ソウルで使用可能になります";
			ds2.transform.SetParent(con.transform, false);
			
			//項目3
			GameObject ds3 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide2Step2Button") as GameObject);
			ds3.GetComponent<Step2ButtonScript>().idx = 2;
			ds3.transform.FindChild("NameText").gameObject.GetComponent<Text>().text ="スロット3";
			ds3.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text ="※500ソウルで使用可能になります";
			ds3.transform.SetParent(con.transform, false);

			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "選　択";

			
			
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			moneyObj.SetActive(false);
			
			
			break;
		// Lists weapons so the player can pick which one gets skills assigned.
		case MenuType.equip:
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			//詳細をクリア
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
				string.Empty;

			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 1;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);

			
			// Keeps only weapons whose seq is not the weaponSeq of any soul, sorted by sortNo; the
			// same filter is used for the extraction list.
			var tempEquip = from wd in DataManagerScript.Instance.weaponData  
				join wm in DataManagerScript.Instance.masterData.weaponMaster
					on wd.weaponSeq equals wm.seq
					where ! DataManagerScript.Instance.soulData.Any(c => wd.seq == c.weaponSeq)
					orderby wd.sortNo
					select new{wd, wm};
			
			var equipResultData = tempEquip.
				Select(a => new {a.wd, a.wm}).ToList();
			
			int equipIdx2 = 0;
			weaponMaster.Clear();
			weaponData.Clear();
			gold.Clear();
			soul.Clear();

			// The first weapon starts out selected; EquipSkill later uses weaponData[equipIdx].
			equipIdx = 0;
			
			foreach(var c in equipResultData) {
				
				GameObject extObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/WideStep2Button") as GameObject);
				
				weaponMaster.Add(c.wm);
				weaponData.Add(c.wd);
				gold.Add(c.wm.gold);
				soul.Add(c.wm.soul);
				extractIdx.Add(false);

				
				extObj.GetComponent<Step2ButtonScript>().idx = equipIdx2;
				extObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite =
					Resources.Load<Sprite>("Sprite/" + c.wm.fileName);
				extObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.wm.name;
				extObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(c.wd.rare);
				extObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					CommonManagerScript.Instance.GetWeaponParamText(c.wd);
				
				extObj.transform.SetParent(con.transform, false);
				
				// Disabled means selected, as in the other step2 lists.
				if(equipIdx2 == 0) {
					extObj.GetComponent<Button>().interactable = false;
				}
				equipIdx2++;
			}
			


			
			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "選　択";
			// The money text is reused as an instruction line on this screen.
			moneyObj.GetComponent<Text>().text = "装備する武器を選択してください";

			
			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		}

		// Every step2 screen puts the shared menu into its Detail state after the buttons are
		// built.
		GameObject menu = GameObject.FindGameObjectWithTag("Menu");
		menu.GetComponent<MenuScript>().state = MenuScript.StateType.Detail;
	}

	/// <summary>
	/// For extract, builds the weapon or accessory list picked in step2. For combine, develop and
	/// equip, it only moves the selection mark within the step2 list and records the index.
	/// </summary>
	public override void step3(int idx) {
		state = MenuState.step3;
		step2Idx = idx;

		// step1Idx was stored by step2, so this repeats step2's action choice.
		switch(mnType[step1Idx]) {
		case MenuType.extract:
			//既存のオブジェクト削除
			GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			GameObject con = GameObject.Find("Content");
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
					string.Empty;


			// idx 0 lists weapons; any other value lists accessories.
			if(idx == 0) {

				//GridLayoutの初期化
				con.GetComponent<GridLayoutGroup>().constraintCount = 1;
				con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,150);

				// Same filter as the equip weapon list: weapons attached to a soul cannot be
				// extracted.
				var tempItem1 = from wd in DataManagerScript.Instance.weaponData  
				join wm in DataManagerScript.Instance.masterData.weaponMaster
						on wd.weaponSeq equals wm.seq
						where ! DataManagerScript.Instance.soulData.Any(c => wd.seq == c.weaponSeq)
						orderby wd.sortNo
						select new{wd, wm};

				var resultData = tempItem1.
								Select(a => new {a.wd, a.wm}).ToList();

				
				int itemIdx = 0;
				weaponMaster.Clear();
				weaponData.Clear();
				gold.Clear();
				soul.Clear();

				// Flags are cleared and re-added one per button so extractIdx[i] always lines up
				// with weaponData[i] or accData[i].
				extractIdx.Clear();
				
				foreach(var c in resultData) {
					
					GameObject extObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/WideStep3Button") as GameObject);
					
					weaponMaster.Add(c.wm);
					weaponData.Add(c.wd);
					gold.Add(c.wm.gold);
					soul.Add(c.wm.soul);
					extractIdx.Add(false);
					
					
					// The Step3 button idx is the list index that step4 uses to toggle extractIdx.
					extObj.GetComponent<Step3ButtonScript>().idx = itemIdx;
					extObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite =
						Resources.Load<Sprite>("Sprite/" + c.wm.fileName);
					extObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.wm.name;
					extObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(c.wd.rare);
					// Each card also shows the weapon's two equipped skills, marked (↑) and (↓)
					// for equipSkill1 and equipSkill2, the slots EquipSkill writes for the up and
					// down flick.
					extObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
						CommonManagerScript.Instance.GetWeaponParamText(c.wd) + "\n" +
						CommonManagerScript.Instance.GetSkillName(c.wd.weaponType, c.wd.equipSkill1) + "(↑)\n" +
							CommonManagerScript.Instance.GetSkillName(c.wd.weaponType, c.wd.equipSkill2) + "(↓)";

					extObj.transform.SetParent(con.transform, false);
					
					itemIdx++;
				}
				
				// Nothing is selected yet, so the price starts at 0G; step4 recomputes it on every
				// toggle.
				decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "抽　出";
				moneyObj.GetComponent<Text>().text = "抽出価格 0G";
			}else {
				//GridLayoutの初期化
				con.GetComponent<GridLayoutGroup>().constraintCount = 1;
				con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);
				
				// An accessory is hidden if any soul uses it as acc1Seq or acc2Seq.
				var tempItem2 = from ad in DataManagerScript.Instance.accData  
								join am in DataManagerScript.Instance.masterData.accMaster
								on ad.accSeq equals am.seq
								where ! DataManagerScript.Instance.soulData.Any(c => ad.seq == c.acc1Seq ||
						                                                            ad.seq == c.acc2Seq)
								orderby ad.sortNo
								select new{ad, am};
				
				var resultData = tempItem2.Select(a => new {a.ad, a.am}).ToList();
				
				int itemIdx = 0;
				accMaster.Clear();
				accData.Clear();
				
				gold.Clear();
				soul.Clear();
				
				extractIdx.Clear();
				
				foreach(var c in resultData) {
					
					GameObject extObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/WideStep3Button") as GameObject);
					
					accMaster.Add(c.am);
					accData.Add(c.ad);
					gold.Add(c.am.gold);
					soul.Add(c.am.soul);
					extractIdx.Add(false);
					
					
					extObj.GetComponent<Step3ButtonScript>().idx = itemIdx;
					extObj.transform.FindChild("Image").gameObject.GetComponent<Image>().sprite =
						Resources.Load<Sprite>("Sprite/" + c.am.fileName);
					extObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.am.name;
					extObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(c.ad.rare);
					extObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
						CommonManagerScript.Instance.GetAccParamText(c.ad);
					
					extObj.transform.SetParent(con.transform, false);
					
					itemIdx++;
				}
				
				decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "抽　出";
				moneyObj.GetComponent<Text>().text = "抽出価格 0G";
			}
			
			// These controls are shown for both the weapon and the accessory list.
			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		case MenuType.combine:
			// Moves the selection to the clicked soul: that button becomes disabled and all others
			// enabled. decide later passes soulIdx to step4.
			soulIdx = idx;

			GameObject[] objArray2 = GameObject.FindGameObjectsWithTag("MenuButton");

			foreach(GameObject o in objArray2) {
				if(o.GetComponent<Step2ButtonScript>().idx == idx) {
					o.GetComponent<Button>().interactable = false;
				}else {
					o.GetComponent<Button>().interactable = true;
				}
			}
			


			break;
		case MenuType.develop:
			// Same selection move among the slot buttons; decide passes slotIdx to step4.
			slotIdx = idx;

			objArray2 = GameObject.FindGameObjectsWithTag("MenuButton");
			
			foreach(GameObject o in objArray2) {
				if(o.GetComponent<Step2ButtonScript>().idx == idx) {
					o.GetComponent<Button>().interactable = false;
				}else {
					o.GetComponent<Button>().interactable = true;
				}
			}
			
			
			break;
		case MenuType.equip:
			// Same selection move among the weapons; decide passes equipIdx to step4.
			equipIdx = idx;
			objArray2 = GameObject.FindGameObjectsWithTag("MenuButton");
			
			foreach(GameObject o in objArray2) {
				if(o.GetComponent<Step2ButtonScript>().idx == idx) {
					o.GetComponent<Button>().interactable = false;
				}else {
					o.GetComponent<Button>().interactable = true;
				}
			}
			break;
		}

	}

	/// <summary>
	/// For extract it toggles one item and reprices. For combine it lists type-6 items. For develop
	/// it finishes, offers to shorten, or lists skills for the chosen slot. For equip it offers the
	/// two flick directions.
	/// </summary>
	public override void step4(int idx) {
		// State stays at step3, so back() from any of these screens returns to the step2 list.
		state = MenuState.step3;

		step3Idx = idx;
		switch(mnType[step1Idx]) {
		case MenuType.extract:

			GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");
			GameObject con = GameObject.Find("Content");

			// The price is rebuilt from scratch below, after the toggle.
			exeMoney = 0;

			// First throws if no tagged button has this idx.
			Button btn = objArray.Where(b => b.GetComponent<Step3ButtonScript>().idx == idx).First().GetComponent<Button>();

			// Clicking an already marked item unmarks it and puts its button colours back to
			// white.
			if(extractIdx[idx]) {
				Debug.Log("抽出解除");
				ColorBlock cb = btn.colors;
				cb.normalColor = Color.white;
				cb.highlightedColor = Color.white;
				cb.pressedColor = Color.white;
				cb.disabledColor = Color.white;
				btn.colors = cb;
		
				extractIdx[idx] = false;
			} else {
				// At 10 marked items a new mark is refused, and only a notice appears.
				if(extractIdx.Where(m => m == true).Count() >= 10) {
					// The notice is created only when no clone of it exists, so repeated clicks do
					// not stack notices.
					if(GameObject.Find("StopText(Clone)") == null) {
						GameObject objCanvas2 = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
						GameObject objNew2 = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StopText") as GameObject);
						
						RectTransform rect2 = objNew2.GetComponent<RectTransform>();
						objNew2.transform.SetParent(objCanvas2.transform, false);
						objNew2.transform.localScale = new Vector3(1, 1, 1);
					}
				} else {
					Debug.Log("抽出選択");
					ColorBlock cb = btn.colors;
					cb.normalColor = Color.red;
					cb.highlightedColor = Color.red;
					cb.pressedColor = Color.red;
					cb.disabledColor = Color.red;
					btn.colors = cb;
					
					extractIdx[idx] = true;
				}
			}
			
			// The price is 100 gold per rarity point of each marked item. Example: marked items of
			// rare 3 and rare 1 give 400G.
			for(int i = 0 ; i < extractIdx.Count ; i++) {
				if(extractIdx[i]) {
					if(step2Idx == 0) {
						exeMoney += (weaponData[i].rare * 100);
					} else {
						exeMoney += (accData[i].rare * 100);
					}
				}
			}
			GameObject.Find("MoneyText").GetComponent<Text>().text = "抽出価格 " + exeMoney + "G";

			break;

		// Lists the consumable items to feed into the soul chosen in step2 (soulIdx).
		case MenuType.combine:
			//既存のオブジェクト削除
			objArray = GameObject.FindGameObjectsWithTag("MenuButton");
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			
			con = GameObject.Find("Content");
			
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
				string.Empty;
			
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 1;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);
			
			// Joins on both type and seq, because item seq numbers repeat across types; only type
			// 6 is kept.
			var tempItem3 = from id in DataManagerScript.Instance.itemData
					join im in DataManagerScript.Instance.masterData.itemMaster
					on new {id.itemType, id.itemSeq} equals new {itemType = im.type, itemSeq = im.seq}
					where im.type == 6
					orderby im.sortNo
					select new{id, im};
			
			var itemResultData = tempItem3.Select(a => new {a.id, a.im}).ToList();

			int itemIdx2 = 0;

			// decideKbn 1 makes decide check the combineIdx flags and go to step6 instead of
			// returning here.
			decideKbn = 1;

			itemData.Clear();
			itemMaster.Clear();
			gold.Clear();
			soul.Clear();
			
			combineIdx.Clear();

			foreach(var c in itemResultData) {

				// One button is made per owned unit. Example: itemNum 3 gives three buttons that
				// share the same ItemData and ItemMaster entries.
				for(int i = 0 ; i < c.id.itemNum ; i++) {

					GameObject comObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide2Step4Button") as GameObject);
					
					combineIdx.Add(false);
					
					itemData.Add(c.id);
					itemMaster.Add(c.im);
					
					
					comObj.GetComponent<Step4ButtonScript>().idx = itemIdx2;
					comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.im.name;
					comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(1);
					comObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
						"合成するとＰＷが1上昇する";
					
					comObj.transform.SetParent(con.transform, false);
					
					itemIdx2++;
				}
			}


			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "合　成";
			exeMoney = 0;
			moneyObj.GetComponent<Text>().text = "合成価格 0G";
		
			
			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		// idx is the slot chosen in step2.
		case MenuType.develop:
			
			
			// Each case handles an occupied slot and returns. A free slot, or an idx outside 0–2,
			// breaks out to the skill list below.
			switch(idx) {
			case 0:
				ItemData it1 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP1").SingleOrDefault();

				if(it1 != null) {
					System.DateTime dt1 = new System.DateTime(System.Convert.ToInt32(it1.updDate.Substring(0,4)),
												 System.Convert.ToInt32(it1.updDate.Substring(5,2)),
												 System.Convert.ToInt32(it1.updDate.Substring(8,2)),
												 System.Convert.ToInt32(it1.updDate.Substring(11,2)),
												 System.Convert.ToInt32(it1.updDate.Substring(14,2)),
												 System.Convert.ToInt32(it1.updDate.Substring(17,2)));
					System.TimeSpan ts = System.DateTime.Now - dt1;

					//出来上がるまでにかかる時間(秒）
					int sabun = it1.itemNum * it1.itemNum * 600 - (int)ts.TotalSeconds;

					// A finished development levels up straight away at no soul cost.
					if(sabun <= 0) {
						//完了
						exeMoney = 0;
						StartCoroutine(LevelUpSkill());
					}else {
						// decideKbn 2 makes step5 read the answer on this yes/no screen instead of
						// treating it as a skill pick.
						decideKbn = 2;

						objArray = GameObject.FindGameObjectsWithTag("MenuButton");
						foreach(GameObject o in objArray ) {
							Destroy(o);
						}
						
						con = GameObject.Find("Content");
						
						GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
							string.Empty;
						
						//GridLayoutの初期化
						con.GetComponent<GridLayoutGroup>().constraintCount = 2;
						con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);

						// Same early-finish price as Update: remaining seconds divided by 100,
						// paid in soul.
						exeMoney = sabun / 100;

						if(DataManagerScript.Instance.userData.soul < exeMoney) {
							GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
							"「完了させるにはソウルが\n" +
							"　足らないようですね。」";
							
						}else {
							GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
								"「" + exeMoney + "SSで完了させますか？」";
						}

						GameObject conBtn1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
						conBtn1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
						conBtn1.GetComponent<Step4ButtonScript>().idx = 0;
						confirmType[0] = ConfirmType.no;
						conBtn1.transform.SetParent(con.transform, false);
						
						GameObject conBtn2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
						conBtn2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
						conBtn2.GetComponent<Step4ButtonScript>().idx = 1;
						confirmType[1] = ConfirmType.yes;
						// "Yes" is disabled when the player's soul is below the price, so only
						// "no" can be chosen.
						if(DataManagerScript.Instance.userData.soul < exeMoney) {
							conBtn2.GetComponent<Button>().interactable = false;
						}
						conBtn2.transform.SetParent(con.transform, false);
						
						moneyObj.SetActive(false);
						decideButtonObj.SetActive(false);
						cancelButtonObj.SetActive(false);




					}
					// Returns here so the skill list below is never built over a slot that is busy
					// or just finished.
					return;
				}
				// A null record means the slot is free, so control continues to the skill list.
				break;
			case 1:
				ItemData it2 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP2").SingleOrDefault();
				
				if(it2 != null) {
					System.DateTime dt2 = new System.DateTime(System.Convert.ToInt32(it2.updDate.Substring(0,4)),
					                                           System.Convert.ToInt32(it2.updDate.Substring(5,2)),
					                                           System.Convert.ToInt32(it2.updDate.Substring(8,2)),
					                                           System.Convert.ToInt32(it2.updDate.Substring(11,2)),
					                                           System.Convert.ToInt32(it2.updDate.Substring(14,2)),
					                                           System.Convert.ToInt32(it2.updDate.Substring(17,2)));
					System.TimeSpan ts = System.DateTime.Now - dt2;
					
					//出来上がるまでにかかる時間(秒）
					int sabun = it2.itemNum * it2.itemNum * 600 - (int)ts.TotalSeconds;
					
					if(sabun <= 0) {
						//完了
						exeMoney = 0;
						StartCoroutine(LevelUpSkill());
					}else {
						decideKbn = 2;
						
						objArray = GameObject.FindGameObjectsWithTag("MenuButton");
						foreach(GameObject o in objArray ) {
							Destroy(o);
						}
						
						con = GameObject.Find("Content");
						
						GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
							string.Empty;
						
						//GridLayoutの初期化
						con.GetComponent<GridLayoutGroup>().constraintCount = 2;
						con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);
						
						exeMoney = sabun / 100;
						
						if(DataManagerScript.Instance.userData.soul < exeMoney) {
							GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
								"「完了させるにはソウルが\n" +
									"　足らないようですね。」";
							
						}else {
							GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
								"「" + exeMoney + "SSで完了させますか？」";
						}
						
						GameObject conBtn1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
						conBtn1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
						conBtn1.GetComponent<Step4ButtonScript>().idx = 0;
						confirmType[0] = ConfirmType.no;
						conBtn1.transform.SetParent(con.transform, false);
						
						GameObject conBtn2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
						conBtn2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
						conBtn2.GetComponent<Step4ButtonScript>().idx = 1;
						confirmType[1] = ConfirmType.yes;
						if(DataManagerScript.Instance.userData.soul < exeMoney) {
							conBtn2.GetComponent<Button>().interactable = false;
						}
						conBtn2.transform.SetParent(con.transform, false);
						
						moneyObj.SetActive(false);
						decideButtonObj.SetActive(false);
						cancelButtonObj.SetActive(false);
						
						
						
						
					}
					return;
				}
				break;
			case 2:
				ItemData it3 = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP3").SingleOrDefault();
				
				if(it3 != null) {
					System.DateTime dt3 = new System.DateTime(System.Convert.ToInt32(it3.updDate.Substring(0,4)),
					                                           System.Convert.ToInt32(it3.updDate.Substring(5,2)),
					                                           System.Convert.ToInt32(it3.updDate.Substring(8,2)),
					                                           System.Convert.ToInt32(it3.updDate.Substring(11,2)),
					                                           System.Convert.ToInt32(it3.updDate.Substring(14,2)),
					                                           System.Convert.ToInt32(it3.updDate.Substring(17,2)));
					System.TimeSpan ts = System.DateTime.Now - dt3;
					
					//出来上がるまでにかかる時間(秒）
					int sabun = it3.itemNum * it3.itemNum * 600 - (int)ts.TotalSeconds;
					
					if(sabun <= 0) {
						//完了
						exeMoney = 0;
						StartCoroutine(LevelUpSkill());
					}else {
						decideKbn = 2;
						
						objArray = GameObject.FindGameObjectsWithTag("MenuButton");
						foreach(GameObject o in objArray ) {
							Destroy(o);
						}
						
						con = GameObject.Find("Content");
						
						GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
							string.Empty;
						
						//GridLayoutの初期化
						con.GetComponent<GridLayoutGroup>().constraintCount = 2;
						con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);
						
						exeMoney = sabun / 100;
						
						if(DataManagerScript.Instance.userData.soul < exeMoney) {
							GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
								"「完了させるにはソウルが\n" +
									"　足らないようですね。」";
							
						}else {
							GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
								"「" + exeMoney + "SSで完了させますか？」";
						}
						
						GameObject conBtn1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
						conBtn1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
						conBtn1.GetComponent<Step4ButtonScript>().idx = 0;
						confirmType[0] = ConfirmType.no;
						conBtn1.transform.SetParent(con.transform, false);
						
						GameObject conBtn2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
						conBtn2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
						conBtn2.GetComponent<Step4ButtonScript>().idx = 1;
						confirmType[1] = ConfirmType.yes;
						if(DataManagerScript.Instance.userData.soul < exeMoney) {
							conBtn2.GetComponent<Button>().interactable = false;
						}
						conBtn2.transform.SetParent(con.transform, false);
						
						moneyObj.SetActive(false);
						decideButtonObj.SetActive(false);
						cancelButtonObj.SetActive(false);



					}
					return;
				}
				break;
			}

			
			
			
			//既存のオブジェクト削除
			objArray = GameObject.FindGameObjectsWithTag("MenuButton");
			// Builds the list of developable skills (type-7 items) for a free slot.
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			
			con = GameObject.Find("Content");
			
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
				string.Empty;
			
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 1;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);
			
			var tempItem5 = from id in DataManagerScript.Instance.itemData
				join im in DataManagerScript.Instance.masterData.itemMaster
					on new {id.itemType, id.itemSeq} equals new {itemType = im.type, itemSeq = im.seq}
					where im.type == 7
					orderby im.sortNo
					select new{id, im};
			
			var itemResultData3 = tempItem5.Select(a => new {a.id, a.im}).ToList();
			
			int itemIdx4 = 0;
			
			// decideKbn 1 makes decide pass skillIdx on to step6 for the gold confirmation.
			decideKbn = 1;

			itemData.Clear();
			itemMaster.Clear();
			gold.Clear();
			soul.Clear();

			foreach(var c in itemResultData3) {
				
				GameObject comObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide2Step4Button") as GameObject);
				
				combineIdx.Add(false);
				
				itemData.Add(c.id);
				itemMaster.Add(c.im);
				
				
				comObj.GetComponent<Step4ButtonScript>().idx = itemIdx4;
				// The first skill starts out selected, the same way the step2 lists mark their
				// default.
				if(itemIdx4 == 0) {
					skillIdx = 0;
					comObj.GetComponent<Button>().interactable = false;
				}
				comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.im.name;
				comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(1);
				// The description text is the same for every skill in this list.
				comObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					"LV1\n" +
						"敵を十字に切りつける技\n" +
						"装備：剣、長剣\n" +
						"威力100";
				
				comObj.transform.SetParent(con.transform, false);
				
				itemIdx4++;
			}

			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "開　発";
			// Starting a development always costs 1000 gold here.
			exeMoney = 1000;
			moneyObj.GetComponent<Text>().text = "開発価格 " + exeMoney + "G";
			
			
			
			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;

		// Offers up-flick (idx 0) or down-flick (idx 1); step5 stores the choice in step4Idx, and
		// EquipSkill sends it as equipType.
		case MenuType.equip:

			decideKbn = 1;
			

			//既存のオブジェクト削除
			objArray = GameObject.FindGameObjectsWithTag("MenuButton");
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			
			con = GameObject.Find("Content");
			
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = 
				string.Empty;
			
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 2;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);
			
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
				"操作方法を選択してください";
			GameObject conBtn3 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			conBtn3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "上フリック";
			conBtn3.GetComponent<Step4ButtonScript>().idx = 0;
			conBtn3.transform.SetParent(con.transform, false);
			
			GameObject conBtn4 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep4Button") as GameObject);
			conBtn4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "下フリック";
			conBtn4.GetComponent<Step4ButtonScript>().idx = 1;
			conBtn4.transform.SetParent(con.transform, false);

			moneyObj.SetActive(false);
			decideButtonObj.SetActive(false);
			cancelButtonObj.SetActive(false);
			
			break;

		}

	}
	
	/// <summary>
	/// For extract it shows the gold confirmation. For develop it answers the shorten prompt or
	/// moves the skill selection. For equip it lists skills for the chosen flick.
	/// </summary>
	public override void step5(int idx) {
		state = MenuState.step5;
		
		// decide passes -1 for extract, so step4Idx is -1 on that path.
		step4Idx = idx;
		
		//既存のオブジェクト削除
		GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");
		
		GameObject con = GameObject.Find("Content");

		int myGold = 0;
		switch(mnType[step1Idx]) {
		// Reached from decide once at least one item is marked; exeMoney still holds the total
		// from step4.
		case MenuType.extract:
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}

			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 2;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);
			
			moneyObj.SetActive(false);
			decideButtonObj.SetActive(false);
			cancelButtonObj.SetActive(false);

			myGold = DataManagerScript.Instance.userData.gold;
			// Only the wording changes here; blocking a short balance is done by disabling "yes"
			// below.
			if(myGold < exeMoney) {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
					"「抽出するにはゴールドが\n" +
						"　足らないようですね。」";

			}else {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
					"「" + exeMoney + "Gで抽出しますか？」";
			}

			//項目１
			GameObject step5Btn1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep5Button") as GameObject);
			step5Btn1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step5Btn1.GetComponent<Step5ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step5Btn1.transform.SetParent(con.transform, false);
			
			//項目２
			GameObject step5Btn2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep5Button") as GameObject);
			step5Btn2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step5Btn2.GetComponent<Step5ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			if(myGold < exeMoney) {
				step5Btn2.GetComponent<Button>().interactable = false;
			}
			step5Btn2.transform.SetParent(con.transform, false);
			
			break;
		case MenuType.develop:

			// decideKbn 2 means idx is an answer from the early-finish prompt, not a skill index.
			if(decideKbn == 2) {

				// "No" rebuilds the slot list; "yes" spends exeMoney soul through LevelUpSkill.
				if(confirmType[idx] == ConfirmType.no) {
					step2(step1Idx);
				}else {
					StartCoroutine(LevelUpSkill());
				}
			}else {

				// Otherwise it moves the selection mark among the skills built in step4.
				skillIdx = idx;

				GameObject[] objArray2 = GameObject.FindGameObjectsWithTag("MenuButton");
				
				foreach(GameObject o in objArray2) {
					if(o.GetComponent<Step4ButtonScript>().idx == idx) {
						o.GetComponent<Button>().interactable = false;
					}else {
						o.GetComponent<Button>().interactable = true;
					}
				}
			}
			break;
			
		// Lists skills to assign to the weapon picked in step2, for the direction just stored in
		// step4Idx.
		case MenuType.equip:
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
				string.Empty;
			
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 1;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360,120);
			
			
			var tempItem5 = from id in DataManagerScript.Instance.itemData
				join im in DataManagerScript.Instance.masterData.itemMaster
					on new {id.itemType, id.itemSeq} equals new {itemType = im.type, itemSeq = im.seq}
					where im.type == 7
					orderby im.sortNo
					select new{id, im};
			
			var itemResultData3 = tempItem5.Select(a => new {a.id, a.im}).ToList();
			
			int itemIdx4 = 0;
			
			decideKbn = 1;
			
			itemData.Clear();
			itemMaster.Clear();
			gold.Clear();
			soul.Clear();
			
			// skillIdx is reset to 0 before the loop, so the first skill's button is the one
			// disabled below.
			skillIdx = 0;

			foreach(var c in itemResultData3) {
				
				GameObject comObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/Wide2Step5Button") as GameObject);
				
				combineIdx.Add(false);
				
				itemData.Add(c.id);
				itemMaster.Add(c.im);
				
				
				comObj.GetComponent<Step5ButtonScript>().idx = itemIdx4;
				comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().text = c.im.name;
				comObj.transform.FindChild("NameText").gameObject.GetComponent<Text>().color = CommonManagerScript.Instance.GetRareColor(1);
				comObj.transform.FindChild("ParamText").gameObject.GetComponent<Text>().text =
					"LV1\n" +
						"敵を十字に切りつける技\n" +
						"装備：剣、長剣\n" +
						"威力100";
				
				comObj.transform.SetParent(con.transform, false);
				if(itemIdx4 == skillIdx) {
					comObj.GetComponent<Button>().interactable = false;
				}

				itemIdx4++;
			}
			
			decideButtonObj.transform.FindChild("Text").GetComponent<Text>().text = "装　備";

			moneyObj.GetComponent<Text>().text = "スキルを選択してください";



			moneyObj.SetActive(true);
			decideButtonObj.SetActive(true);
			cancelButtonObj.SetActive(true);
			break;
		}
		
	}
	
	/// <summary>
	/// For extract it acts on the confirmation answer. For combine and develop it shows the gold
	/// confirmation. For equip it moves the skill selection.
	/// </summary>
	public override void step6(int idx) {
		state = MenuState.step6;
		
		step5Idx = idx;
		
		//既存のオブジェクト削除
		GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");
		
		GameObject con = GameObject.Find("Content");

		int myGold = 0;

		switch(mnType[step1Idx]) {
		case MenuType.extract:

			// "No" rebuilds the extraction list; since step3 clears extractIdx, all marks are
			// lost.
			if(confirmType[idx] == ConfirmType.no) {
				step3(step2Idx);
			}else {
				// All buttons and the back button are disabled before the request starts, so
				// nothing can change while it runs.
				foreach(GameObject o in objArray ) {
					o.GetComponent<Button>().interactable = false;
				}

				GameObject backObj = GameObject.FindGameObjectWithTag("BackButton");
				backObj.GetComponent<Button>().interactable = false;

				switch(mnType[step1Idx]) {
				case MenuType.extract:
					StartCoroutine(ExtractWeapon());
					break;
				}
			}



			break;

		// exeMoney was last set by step4's combine list.
		case MenuType.combine:
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 2;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);
			
			moneyObj.SetActive(false);
			decideButtonObj.SetActive(false);
			cancelButtonObj.SetActive(false);
			
			myGold = DataManagerScript.Instance.userData.gold;
			if(myGold < exeMoney) {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
					"「合成するにはゴールドが\n" +
						"　足らないようですね。」";
				
			}else {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
					"「" + exeMoney + "Gで合成しますか？」";
			}
			
			//項目１
			GameObject step6Btn1 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep6Button") as GameObject);
			step6Btn1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step6Btn1.GetComponent<Step6ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step6Btn1.transform.SetParent(con.transform, false);
			
			//項目２
			GameObject step6Btn2 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep6Button") as GameObject);
			step6Btn2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step6Btn2.GetComponent<Step6ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			if(myGold < exeMoney) {
				step6Btn2.GetComponent<Button>().interactable = false;
			}
			step6Btn2.transform.SetParent(con.transform, false);
			

			break;
		// exeMoney is the 1000 gold set when step4 built the skill list.
		case MenuType.develop:
			//既存のオブジェクト削除
			objArray = GameObject.FindGameObjectsWithTag("MenuButton");
			foreach(GameObject o in objArray ) {
				Destroy(o);
			}
			
			//GridLayoutの初期化
			con.GetComponent<GridLayoutGroup>().constraintCount = 2;
			con.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180,120);
			
			moneyObj.SetActive(false);
			decideButtonObj.SetActive(false);
			cancelButtonObj.SetActive(false);
			
			myGold = DataManagerScript.Instance.userData.gold;
			if(myGold < exeMoney) {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
					"「開発するにはゴールドが\n" +
						"　足らないようですね。」";
				
			}else {
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text =
					"「" + exeMoney + "Gで開発しますか？」";
			}
			
			//項目１
			GameObject step6Btn3 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep6Button") as GameObject);
			step6Btn3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			step6Btn3.GetComponent<Step6ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			step6Btn3.transform.SetParent(con.transform, false);
			
			//項目２
			GameObject step6Btn4 = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep6Button") as GameObject);
			step6Btn4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			step6Btn4.GetComponent<Step6ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			if(myGold < exeMoney) {
				step6Btn4.GetComponent<Button>().interactable = false;
			}
			step6Btn4.transform.SetParent(con.transform, false);
			
			break;
			
		case MenuType.equip:
			// Moves the selection among the skills from step5; decide then starts EquipSkill with
			// skillIdx.
			skillIdx = idx;

			GameObject[] objArray2 = GameObject.FindGameObjectsWithTag("MenuButton");
			
			foreach(GameObject o in objArray2) {
				if(o.GetComponent<Step5ButtonScript>().idx == idx) {
					o.GetComponent<Button>().interactable = false;
				}else {
					o.GetComponent<Button>().interactable = true;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Handles the answer on the combine and develop gold confirmations built by step6.
	/// </summary>
	public override void step7(int idx) {
		state = MenuState.step7;
		
		step6Idx = idx;
		
		//既存のオブジェクト削除
		GameObject[] objArray = GameObject.FindGameObjectsWithTag("MenuButton");

		// "No" rebuilds the step4 screen for the same soul or slot.
		if(confirmType[idx] == ConfirmType.no) {
			step4(step3Idx);
		}else {
			foreach(GameObject o in objArray ) {
				o.GetComponent<Button>().interactable = false;
			}

			GameObject backObj = GameObject.FindGameObjectWithTag("BackButton");
			backObj.GetComponent<Button>().interactable = false;

			// With "yes", combine and develop start their requests.
			switch(mnType[step1Idx]) {
			case MenuType.combine:
				StartCoroutine(CombineSoul());
				break;
			case MenuType.develop:
				StartCoroutine(DevelopSkill());
				break;
			}
		}
	}
	
	public override void step8(int idx) {

	}


	/// <summary>
	/// Handles the shared decide button. What it does depends on the action and on decideKbn:
	/// repeat the selected index into step4, check that something is marked, or start the final
	/// step.
	/// </summary>
	public override void decide(int type) {
		switch(mnType[step1Idx]) {
		case MenuType.extract:
			// Extraction with nothing marked shows a notice instead of moving on.
			if(extractIdx.Where(m => m == true).Count() == 0) {
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StopText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "１つ以上選択してください";
			
			objNew.transform.localScale = new Vector3(1, 1, 1);

			RectTransform rect = objNew.GetComponent<RectTransform>();

			objNew.transform.SetParent(objCanvas.transform, false);
			}else {
				step5(-1);
			}
			break;

		case MenuType.combine:

			// decideKbn 0 means the soul list is showing, so the preselected or clicked soulIdx
			// opens the item list.
			if(decideKbn == 0) {
				//合成ソウルを変更したとき
				step4(soulIdx);
			} else {
				if(combineIdx.Where(m => m == true).Count() == 0) {
					GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
					GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/StopText") as GameObject);
					objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = "１つ以上選択してください";
					
					objNew.transform.localScale = new Vector3(1, 1, 1);
					
					RectTransform rect = objNew.GetComponent<RectTransform>();
					
					objNew.transform.SetParent(objCanvas.transform, false);
				} else {
					step6(-1);
				}
			}
			break;
		case MenuType.develop:
			// 0 opens the slot's step4 screen. Otherwise the chosen skill goes to the gold
			// confirmation.
			if(decideKbn == 0) {
				//開発スロットを変更したとき
				step4(slotIdx);
			}else {

				step6(skillIdx);
			}
			break;
		case MenuType.equip:
			// 1 means the skill list for a flick is showing, so the selected skill is sent to the
			// server.
			if(decideKbn == 0) {
				step4(equipIdx);
			}else {
				StartCoroutine(EquipSkill());
			}
			break;
		}
	}

	/// <summary>
	/// Goes one screen back by calling the step that rebuilds the previous screen from the saved
	/// indices.
	/// </summary>
	public override void back() {
		switch(state) {
		// On the top screen, back closes the menu, destroys the zoom camera and gives control back
		// to the player.
		case MenuState.step1:
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menu);
			Destroy(menuCc);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
			break;
		case MenuState.step2:
			step1();
			break;
		case MenuState.step3:
			step2(step1Idx);
			break;
		// Extraction returns to its item list; the other actions return to their step2 list.
		case MenuState.step4:
			if(mnType[step1Idx] == MenuType.extract) {
				step3(step2Idx);
			}else {
				step2(step1Idx);
			}
			break;

		case MenuState.step5:
			step3(step2Idx);
			break;

		case MenuState.step6:
			step4(step3Idx);
			break;

		// step7 and step8 have no previous screen to rebuild here.
		case MenuState.step7:
			break;
		case MenuState.step8:
			break;
		}
	}

	//////////////////////////////////////
	private IEnumerator ExtractWeapon() {

		//抽出できるソウルリスト取得
		var tempSoul = from im in DataManagerScript.Instance.masterData.itemMaster
					where im.type == 6
					orderby im.seq
					select new {im};
		// The rewards are all type-6 items from the master data, sorted by seq.
		var soulList = tempSoul.ToList();
		
		//ランダム取得
		string strDispMessage = string.Empty;
		string strExtractSeq = string.Empty;
		string strExtractName = string.Empty;
		// One reward is drawn for each marked item. Random.Range with ints excludes the upper
		// bound, so each index from 0 to Count-1 is equally likely.
		for(int k = 0 ; k < extractIdx.Where(im => im == true).Count() ; k++) {
			int idx = UnityEngine.Random.Range(0 , soulList.Count);
			
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += (soulList[idx].im.name + " を入手");
			
			if(strExtractSeq != string.Empty) {
				strExtractSeq += ",";
			}
			strExtractSeq += (soulList[idx].im.seq);
			
			if(strExtractName != string.Empty) {
				strExtractName += ",";
			}
			strExtractName += soulList[idx].im.name;
		}

		string strItemSeq = string.Empty;
		// Collects the seqs of the marked weapons or accessories, using step2Idx to pick the list,
		// joined by commas.
		for (int j = 0 ; j < extractIdx.Count ; j++) {
			if(extractIdx[j]) {
				if(strItemSeq != string.Empty) {
					strItemSeq += ",";
				}
				if(step2Idx == 0) {
					strItemSeq += weaponData[j].seq;
				} else {
					strItemSeq += accData[j].seq;
				}
			}
		}

		// The server gets the drawn reward seqs and names, the count, the consumed item seqs, the
		// price and the source type.
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);				//ユーザIDセット
		form.AddField("extractSeq", strExtractSeq);
		form.AddField("extractName", strExtractName);
		form.AddField("extractCount", extractIdx.Where(im => im == true).Count());
		form.AddField("itemSeq", strItemSeq);
		form.AddField("money", exeMoney);
		form.AddField("type", step2Idx);

		Debug.Log(strExtractSeq);
		Debug.Log(strExtractName);
		Debug.Log(strItemSeq);
		
		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/extractSoul.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		Debug.Log(result.text);
		// Here a reply shorter than three characters counts as failure; the other requests in this
		// class accept short replies.
		if (result.error == null && result.text.Length >= 3 &&
		    result.text.Substring(0, 3) != "ERR") {														//成功かどうかの判定
			Debug.Log("抽出完了");
			// The shared item list is cleared and refilled from the reply, so the new rewards
			// appear without a separate reload.
			DataManagerScript.Instance.itemData.Clear();

			LoadObjScript.Instance.SetItemData (result.text);

			//抽出した分は削除
			for(int k = 0 ; k < extractIdx.Count ; k++) {
				// The consumed weapons or accessories are removed from the shared data using the
				// same parallel-index lookup as the price.
				if(extractIdx[k]) {
					if(step2Idx == 0) {
						DataManagerScript.Instance.weaponData.Remove(weaponData[k]);
					} else {
						DataManagerScript.Instance.accData.Remove(accData[k]);
					}
				}
			}


			string[] extractSeqArray = strExtractSeq.Split(',');
			
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/extractResultText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = strDispMessage;
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);

			//ゴールド引く
			DataManagerScript.Instance.userData.gold -= exeMoney;

			//メニュー削除
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			// On failure the menu stays open and the error text goes to the shared handler.
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}

	/// <summary>
	/// Works out the stat gains from the marked items for the chosen soul, sends them, and on
	/// success adds them to the soul's local data.
	/// </summary>
	private IEnumerator CombineSoul() {
	
		string strDispMessage = string.Empty;
		
		string strItemSeq = string.Empty;
		
		float hp = 0f;
		float sp = 0f;
		float atk = 0f;
		float def = 0f;
		float acc = 0f;
		float eva = 0f;
		
		for(int i = 0 ; i < combineIdx.Count ; i++) {

				if(!combineIdx[i]) {
					continue;
				}
				if(strItemSeq != string.Empty) {
					strItemSeq += ",";
				}
				strItemSeq += itemData[i].seq;
				// The item's master seq picks the stat: 1 hp, 2 sp, 3 atk, 4 def, 5 acc, 6 eva.
				// Each unit adds 1% of that stat from the soul's master record. Example: master
				// atk 250 with two atk units gives 2.5 + 2.5 = 5.
				switch(itemMaster[i].seq) {
				case 1:
					hp += ((float)soulMaster[soulIdx].hp / 100f);
					break;
				case 2:
					sp += ((float)soulMaster[soulIdx].sp / 100f);
					break;
				case 3:
					atk += ((float)soulMaster[soulIdx].atk / 100f);
					break;
				case 4:
					def += ((float)soulMaster[soulIdx].def / 100f);
					break;
				case 5:
					acc += ((float)soulMaster[soulIdx].acc / 100f);
					break;
				case 6:
					eva += ((float)soulMaster[soulIdx].eva / 100f);
					break;
				}
		}
		
		// Only stats that rose are listed, one per line.
		if(hp > 0) {
			strDispMessage += ("ＨＰ " + hp + "上昇");
		}
		if(sp > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("ＳＰ " + sp + "上昇");
		}
		if(atk > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("攻撃 " + atk + "上昇");
		}
		if(def > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("防御 " + def + "上昇");
		}
		if(acc > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("命中 " + acc + "上昇");
		}
		if(eva > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("回避 " + eva + "上昇");
		}
		
		// The gains are sent as formatted strings along with the soul's seq and the consumed item
		// seqs.
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField("soulSeq", soulData[soulIdx].seq);
		form.AddField("hp", hp.ToString());
		form.AddField("sp", sp.ToString());
		form.AddField("atk", atk.ToString());
		form.AddField("def", def.ToString());
		form.AddField("acc", acc.ToString());
		form.AddField("eva", eva.ToString());
		form.AddField("itemSeq", strItemSeq);
		form.AddField("itemCount", combineIdx.Where(m => m == true).Count());
		form.AddField("money", exeMoney);

		Debug.Log(strItemSeq);
		Debug.Log(combineIdx.Where(m => m == true).Count());
		
		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/combine_soul.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		Debug.Log(result.text);
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("合成完了");
			DataManagerScript.Instance.itemData.Clear();
			
			LoadObjScript.Instance.SetItemData (result.text);
			
			// The same gains are added to the local soul record, so the display matches without
			// reloading souls.
			soulData[soulIdx].hp += hp;
			soulData[soulIdx].sp += sp;
			soulData[soulIdx].atk += atk;
			soulData[soulIdx].def += def;
			soulData[soulIdx].acc += acc;
			soulData[soulIdx].eva += eva;
			
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/extractResultText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = strDispMessage;
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);
			
			//ゴールド引く
			DataManagerScript.Instance.userData.gold -= exeMoney;
			
			//メニュー削除
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}

	/// <summary>
	/// Starts development of the chosen skill in the chosen slot, paying exeMoney gold.
	/// </summary>
	private IEnumerator DevelopSkill() {
		
		string strDispMessage = string.Empty;
		
		string strItemSeq = string.Empty;
		
		float hp = 0f;
		float sp = 0f;
		float atk = 0f;
		float def = 0f;
		float acc = 0f;
		float eva = 0f;
		
		for(int i = 0 ; i < combineIdx.Where(m => m == true).Count() ; i++) {
			
			if(strItemSeq != string.Empty) {
				strItemSeq += ",";
			}
			strItemSeq += itemData[i].seq;
			switch(itemMaster[i].seq) {
			case 1:
				hp += (soulMaster[soulIdx].hp / 100);
				break;
			case 2:
				sp += (soulMaster[soulIdx].sp / 100);
				break;
			case 3:
				atk += (soulMaster[soulIdx].atk / 100);
				break;
			case 4:
				def += (soulMaster[soulIdx].def / 100);
				break;
			case 5:
				acc += (soulMaster[soulIdx].acc / 100);
				break;
			case 6:
				eva += (soulMaster[soulIdx].eva / 100);
				break;
			}
		}
		
		if(hp > 0) {
			strDispMessage += ("ＨＰ " + hp + "上昇");
		}
		if(sp > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("ＳＰ " + sp + "上昇");
		}
		if(atk > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("攻撃 " + atk + "上昇");
		}
		if(def > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("防御 " + def + "上昇");
		}
		if(acc > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("命中 " + acc + "上昇");
		}
		if(eva > 0) {
			if(strDispMessage != string.Empty) {
				strDispMessage += "\n";
			}
			strDispMessage += ("回避 " + eva + "上昇");
		}
		
		// The server receives only the slot index, the seq of the chosen skill item and the price.
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField("slotIdx", slotIdx);
		form.AddField("itemSeq", itemData[skillIdx].seq);
		form.AddField("money", exeMoney);

		Debug.Log(strItemSeq);
		Debug.Log(combineIdx.Where(m => m == true).Count());
		
		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/develop_skill.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		Debug.Log(result.text);
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("開発開始設定完了");
			DataManagerScript.Instance.itemData.Clear();
			
			LoadObjScript.Instance.SetItemData (result.text);
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/extractResultText") as GameObject);
			// Slot numbers are shown from 1, so slotIdx 0 reads as slot 1.
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text =
				"スロット" + (slotIdx + 1) + "の開発を\n" +
					"開始しました！";
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);
			
			//ゴールド引く
			DataManagerScript.Instance.userData.gold -= exeMoney;
			
			//メニュー削除
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}

	/// <summary>
	/// Finishes a development in slot slotIdx, paying exeMoney soul (0 when time is already up),
	/// and reports the skill's new level.
	/// </summary>
	private IEnumerator LevelUpSkill() {
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);				//ユーザIDセット
		// The slot name is built the same way as the updUser keys that Update checks, for example
		// "DEVELOP1" for slotIdx 0.
		form.AddField("slotNm", "DEVELOP" + (slotIdx + 1));
		form.AddField("money", exeMoney);
		ItemData lvupData = DataManagerScript.Instance.itemData.Where(id => id.itemType == 7 && id.updUser == "DEVELOP" + (slotIdx + 1)).SingleOrDefault();
		// The name is read before the request, because item data is cleared and reloaded when it
		// succeeds.
		string itemName = lvupData.name;
		
		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/levelup_skill.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		Debug.Log(result.text);
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("開発完了");
			DataManagerScript.Instance.itemData.Clear();
			
			LoadObjScript.Instance.SetItemData (result.text);
			
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = itemName + "のレベルが上がりました";
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);
			
			//ソウル引く
			DataManagerScript.Instance.userData.soul -= exeMoney;
			
			//メニュー削除
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}

	/// <summary>
	/// Assigns skillIdx to the chosen weapon for the flick direction in step4Idx: 0 for up,
	/// otherwise down.
	/// </summary>
	private IEnumerator EquipSkill() {
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField("weaponSeq", weaponData[equipIdx].seq);
		form.AddField("equipType", step4Idx);
		form.AddField("skillIdx", skillIdx);

		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/equip_skill.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("スキル設定完了");

			// The matching local slot is updated so the weapon lists show the new skill without
			// reloading.
			if(step4Idx == 0) {
				weaponData[equipIdx].equipSkill1 = skillIdx;
			}else {
				weaponData[equipIdx].equipSkill2 = skillIdx;
			}
			// Returns to the flick choice for the same weapon so another skill can be assigned.
			step4(equipIdx);
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}


	/// <summary>
	/// Buys a soul entry using the arrays indexed by step3Idx, deducting gold or soul according to
	/// buyType.
	/// </summary>
	private IEnumerator BuyEquip() {
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);				//ユーザIDセット
		form.AddField("soulSeq", soulSeq[step3Idx]);
		form.AddField("buyType", (int)buyType[step3Idx]);
		form.AddField("money", money[step3Idx]);
		form.AddField("name", soulMaster[step2Idx].name);
		// The hp sent is taken from the soul master whose seq equals the item master's compSeq at
		// step2Idx.
		form.AddField("hp",  DataManagerScript.Instance.masterData.soulMaster.Where(m => m.seq == itemMaster[step2Idx].compSeq).Select(m => m.hp).SingleOrDefault());
		
		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/buy_soul.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("購入完了");
			
			LoadObjScript.Instance.SetSoulData (result.text);

			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = soulName[step3Idx] + "のソウルを\n" +
				"購入しました！";
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);

			if(buyType[step3Idx] == BuyType.gold) {
				DataManagerScript.Instance.userData.gold -= money[step3Idx];
			} else {
				DataManagerScript.Instance.userData.soul -= money[step3Idx];
			}
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}

	private IEnumerator AbilityEquip() {
		
		yield break;
	}

	/// <summary>
	/// Raises the rank of the soul at step2Idx and uses up one type-6 item with seq 1.
	/// </summary>
	private IEnumerator RankupSoul() {
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);				//ユーザIDセット
		form.AddField("soulSeq", soulData[step2Idx].seq);
		ItemData rankupData = DataManagerScript.Instance.itemData.Where(m => m.itemType == 6 && m.itemSeq == 1).SingleOrDefault();
		// stoneNum is the count left after use. Example: itemNum 3 sends 2.
		form.AddField("stoneNum", rankupData.itemNum - 1);

		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/rankup_soul.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("強化完了");
			
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = soulMaster[step2Idx].name + "を\n" +
				"強化しました！";
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);

			//強化石を1つ減らす
			soulData[step2Idx].rank++;

			// The last unit removes the item record; otherwise its count drops by one.
			if(rankupData.itemNum - 1 == 0) {
				DataManagerScript.Instance.itemData.Remove(rankupData);
			}else {
				rankupData.itemNum--;
			}


			//枠を表示するメニューを消す
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}


	/// <summary>
	/// Restores the soul at step2Idx to full hp and uses up one type-6 item with seq 2.
	/// </summary>
	private IEnumerator RecoverSoul() {
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);				//ユーザIDセット
		form.AddField("soulSeq", soulData[step2Idx].seq);
		ItemData recoverData = DataManagerScript.Instance.itemData.Where(m => m.itemType == 6 && m.itemSeq == 2).SingleOrDefault();
		form.AddField("stoneNum", recoverData.itemNum - 1);
		ChrData cd = new ChrData();
		// A fresh ChrData is filled from the soul so its hp can be sent as the maximum and written
		// back on success.
		CommonManagerScript.Instance.SetStatus(cd, soulData[step2Idx]);
		form.AddField("maxHp", cd.hp);
		
		WWW result = new WWW(string.Format("http://game-api.example/php/inhale/{0}/recover_soul.php",CommonManagerScript.Instance.GetSqlVersion) , form.data);	//通信発信
		yield return (result);																//通信完了まで待機
		
		if (result.error == null && (result.text.Length < 3 ||
		    result.text.Substring(0, 3) != "ERR")) {														//成功かどうかの判定
			Debug.Log("回復完了");
			
			GameObject objCanvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject objNew = (GameObject)Instantiate(Resources.Load("Prefabs/UI/buyResultText") as GameObject);
			objNew.gameObject.GetComponent<TextFx.TextFxUGUI>().text = soulMaster[step2Idx].name + "を\n" +
				"回復しました！";
			
			RectTransform rect = objNew.GetComponent<RectTransform>();
			
			objNew.transform.SetParent(objCanvas.transform, false);
			objNew.transform.localScale = new Vector3(1, 1, 1);
			
			soulData[step2Idx].hp = cd.hp;
			
			// The last unit removes the item record; otherwise its count drops by one, as in
			// RankupSoul.
			if(recoverData.itemNum - 1 == 0) {
				DataManagerScript.Instance.itemData.Remove(recoverData);
			}else {
				recoverData.itemNum--;
			}
			
			
			//枠を表示するメニューを消す
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			GameObject menuCc = GameObject.Find("ZoomCamera(Clone)");
			
			Destroy(menuCc);
			Destroy(menu);
			
			GameObject player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text ,null);
			yield break;
		}
	}
}
