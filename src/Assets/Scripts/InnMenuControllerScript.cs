/*
 * Drives the inn menu: a numbered chain of screens (step1 to step5) that rebuilds the buttons
 * under "Content" each time, plus coroutines that post choices to the game server. step1 lists
 * four actions, step2 shows the page for the chosen action, step3 and step4 show detail or
 * confirmation, and step5 runs the chosen action. Each step stores the index it was called with in
 * step1Idx to step4Idx, and later steps and back() read those to rebuild or leave the right
 * screen. The mnType, buyType, money and confirmType arrays are filled when buttons are built and
 * read when a button's idx comes back. After a successful request, a coroutine updates
 * DataManagerScript's cached user data and closes the menu.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text;
using LitJson;

public class InnMenuControllerScript : MenuControllerScript {

	/// <summary>
	/// Each field holds the idx passed to the next step: step1Idx is set in step2, step2Idx in
	/// step3, step3Idx in step4 and step4Idx in step5. back() and step5 use them to rebuild earlier
	/// screens.
	/// </summary>
	[HideInInspector]
	public int step1Idx, step2Idx, step3Idx, step4Idx;
	/// <summary>
	/// Maps a step1 button idx (0 to 3) to its action. step2 through step5 always branch on
	/// mnType[step1Idx], never on the raw idx, so button order can change here without touching the
	/// later steps.
	/// </summary>
	[HideInInspector]
	public MenuType[] mnType = new MenuType[4];
	public enum MenuType{
		storage,//倉庫拡張
		recieve,//イベント閲覧
		rest,//休息
		help,//ヘルプ
	};

	/*--------------------------step3用--------------------------*/
	[System.NonSerialized]
	List<ItemData> appraisalData = new List<ItemData> ();
	[System.NonSerialized]
	public int[] appraisalSeq = new int[4];
	[System.NonSerialized]
	List<int> gold = new List<int>();
	[System.NonSerialized]
	List<int> soul = new List<int>();
	/// <summary>
	/// Event titles indexed by event number minus one. Buttons store idx = number - 4, so the list
	/// is read as eventName[idx + 3]. The 45 entries cover idx -3 to 41.
	/// </summary>
	string[] eventName= {
		"魔王との戦い",
		"記憶喪失の主人公",
		"謎の少女アカネ",
		"魔力供給について",
		"暴虐の魔王とは",
		"魔王様の噂",
		"人を助けた話①",
		"六魔将会議①",
		"偽魔将ジェームズ",
		"謎の少女",
		"下っ端は辛い",
		"人を助けた話②",
		"六魔将会議②",
		"ラディルゴン撃破",
		"探し人はどこに",
		"まさか勇者？",
		"運ばれる竜",
		"六魔将会議③",
		"メラシュリナ撃破",
		"迷宮をさまよって",
		"人を助けた話③",
		"疑うべきは誰か",
		"六魔将会議④",
		"イヴァン撃破",
		"六魔将会議⑤",
		"目覚めるのが遅すぎる",
		"人を助けた話④",
		"六魔将会議⑥",
		"エルリサーナ撃破",
		"残る魔将は",
		"思い過ごしだったか",
		"人を助けた話⑤",
		"誰にも負けない",
		"レオヴォルト撃破",
		"避けずまれる主人公①",
		"避けずまれる主人公②",
		"魔王の過去",
		"最後の六魔将",
		"ルシルフル撃破",
		"後悔",
		"説得",
		"和解",
		"六魔将集結",
		"闇の最後",
		"エンディング",
	};
	/*--------------------------step4用--------------------------*/
	[HideInInspector]
	public BuyType[] buyType = new BuyType[2];
	/// <summary>
	/// gold is 0, which is what step4 and ExpandStorage test with "== 0" and what ExpandStorage
	/// sends as "buyType".
	/// </summary>
	public enum BuyType{
		gold,
		soul,
	};
	[HideInInspector]
	public List<FriendData> friendData = new List<FriendData>();
	/// <summary>
	/// Prices parallel to buyType. Both arrays are indexed by the step3 button idx that step2's
	/// storage page builds (0 for gold, 1 for soul).
	/// </summary>
	[HideInInspector]
	public int[] money = new int[2];

	/// <summary>
	/// Filled wherever a yes/no pair is built. Index 0 is always "no" and index 1 is "yes", and
	/// step5 relies on no being enum value 0.
	/// </summary>
	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];
	public enum ConfirmType{
		no,
		yes,
	};

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Top inn screen. It shows current gold and SS and builds four buttons whose idx (0 to 3) is
	/// registered in mnType right beside it. back() and step5 call it again to return here.
	/// </summary>
	public override void step1(){
		//キャラクターのステートをチェンジ
		state = MenuState.step1;
		//現在のボタンを削除
		var Buttons = GameObject.FindGameObjectsWithTag("MenuButton");
		// The old buttons are found before any new one is created, so the new buttons are not
		// caught. Destroy only takes effect at the end of the frame, so the old and new buttons
		// exist side by side until then.
		foreach(GameObject prevButton in Buttons)
		{
			Destroy(prevButton);
		}
		//ボタンを作成
		var contentObj = GameObject.Find("Content");
		//レイアウトをいじる
		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
		// 所持金額表示
		var playWindow = GameObject.FindGameObjectWithTag("Menu");
		// Reads the cached user data, not the server, so this text is only as current as the last
		// local update (for example ExpandStorage's deduction).
		var subText = playWindow.transform.FindChild ("SubText").GetComponent<Text>();
		subText.text = "所持 G:" + DataManagerScript.Instance.userData.gold + "\n所持SS:" + DataManagerScript.Instance.userData.soul;
		// DetailText表示
		var contextText = playWindow.transform.FindChild ("DetailText").GetComponent<Text>();
		contextText.text = "「休息しますか？\n　チェストの\n　拡張も出来ますよ」";
		//倉庫拡張
		var storageObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		// The mnType slot and the button's idx must match. A button with idx 0 leads to storage
		// because mnType[0] says so.
		mnType[0] = MenuType.storage;
		storageObj.GetComponent<Step1ButtonScript>().idx = 0;
		storageObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "チェストの拡張";
		storageObj.transform.SetParent(contentObj.transform,false);
		//イベント閲覧
		var recObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		mnType[1] = MenuType.recieve;
		recObj.GetComponent<Step1ButtonScript>().idx = 1;
		recObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "イベント閲覧";
		recObj.transform.SetParent(contentObj.transform,false);
		//休息
		var restObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		mnType[2] = MenuType.rest;
		restObj.GetComponent<Step1ButtonScript>().idx = 2;
		restObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "休息";
		restObj.transform.SetParent(contentObj.transform,false);
		//ヘルプ
		var helpObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		mnType[3] = MenuType.help;
		helpObj.GetComponent<Step1ButtonScript>().idx = 3;
		helpObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ヘルプ";
		helpObj.transform.SetParent(contentObj.transform,false);
		//残ったSeで先頭に
		var scrollBar = playWindow.transform.FindChild ("Scrollbar").GetComponent<Scrollbar>();
		// Resets the list to its starting position after the contents change.
		scrollBar.value = 1.0f;
	}

	/// <summary>
	/// Builds the page for the action chosen in step1. idx is the step1 button index, saved as
	/// step1Idx so later steps and back() know which action is active. The menu window is switched
	/// to its Detail state after every case.
	/// </summary>
	public override void step2(int idx){
		//キャラクターのステートをチェンジ
		state = MenuState.step2;
		step1Idx = idx;
		//現在のボタンを削除
		var Buttons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach(GameObject prevButton in Buttons)
		{
			Destroy(prevButton);
		}
		//ボタンを作成
		var contentObj = GameObject.Find("Content");
		// Each case builds a different kind of button. Event and help use Step2 buttons, storage
		// uses Step3 buttons and rest uses Step4 yes/no buttons. Which step a click reaches is
		// decided by those button scripts.
		switch (mnType [idx]) {
		case MenuType.recieve:
			var innPlayWindow2 = GameObject.FindGameObjectWithTag("Menu");
			var innContextText2 = innPlayWindow2.transform.FindChild ("DetailText").GetComponent<Text>();
			innContextText2.text = "「見たいイベントを\n　選択してください。」";
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
			// Progress saved under "PrepareData". firstPlayKbn values 7 and 8 limit the event list
			// to fixed counts; any other value falls back to eventLayer.
			PrepareScript.PrepareData prepareData = SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData");
			// Loop from -3 to -2 gives two buttons: idx -3 becomes "No1" with eventName[0], and
			// idx -2 becomes "No2" with eventName[1].
			if(prepareData.firstPlayKbn == 7){
				for(int i = -3; i < -1; i++){
					var itemObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
					itemObj.GetComponent<Step2ButtonScript>().idx = i;
					itemObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "イベントNo"+(i+4) + "\n" + eventName[i+3];
					itemObj.transform.SetParent(contentObj.transform,false);
				}
			}else if(prepareData.firstPlayKbn == 8){
				// Three buttons, idx -3 to -1, events No1 to No3.
				for(int i = -3; i < 0; i++){
					var itemObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
					itemObj.GetComponent<Step2ButtonScript>().idx = i;
					itemObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "イベントNo"+(i+4) + "\n" + eventName[i+3];
					itemObj.transform.SetParent(contentObj.transform,false);
				}
			}else{
				// Produces eventLayer + 3 buttons. eventLayer 0 gives events No1 to No3, and
				// eventLayer 5 gives No1 to No8. eventLayer must stay at or below 42 for
				// eventName[i+3] to exist.
				for(int i = -3; i < DataManagerScript.Instance.userData.eventLayer; i++){
					var itemObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);	
					itemObj.GetComponent<Step2ButtonScript>().idx = i;
					itemObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "イベントNo"+(i+4) + "\n" + eventName[i+3];
					itemObj.transform.SetParent(contentObj.transform,false);
				}
			}
			break;
		case MenuType.storage:
			var innPlayWindow = GameObject.FindGameObjectWithTag("Menu");
			var innContextText = innPlayWindow.transform.FindChild ("DetailText").GetComponent<Text>();
			innContextText.text = "「チェストの収納数を\n　4個拡張しますか？」";
			//レイアウトをいじる
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
			//ゴールド用のボタンを設置
			var goldObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button")as GameObject);
			// Gold price grows by 500 for every 4 slots above 16, using integer division.
			// storageNum 16 gives 0 G, 24 gives (8/4)*500 = 1000 G, and 18 gives 0 because 2/4
			// truncates to 0.
			goldObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = ((DataManagerScript.Instance.userData.storageNum - 16) / 4 * 500) + " G\nで拡張";
			buyType[0] = BuyType.gold;
			// The same formula is stored so step4 and ExpandStorage charge exactly the displayed
			// amount.
			money[0] = (DataManagerScript.Instance.userData.storageNum - 16) / 4 * 500;
			goldObj.GetComponent<Step3ButtonScript>().idx = 0;
			goldObj.transform.SetParent(contentObj.transform,false);
			//ソウル用のボタンを設置
			var soulObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button")as GameObject);
			soulObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "50 SS\nで拡張";
			buyType[1] = BuyType.soul;
			// The soul price is flat, regardless of current storage size.
			money[1] = 50;
			soulObj.GetComponent<Step3ButtonScript>().idx = 1;
			soulObj.transform.SetParent(contentObj.transform,false);
			break;
		case MenuType.rest:
			// Set when at least one companion's soul is still waiting; the loop stops at the first
			// such companion. An empty comData leaves it false, so "yes" is disabled below.
			bool isRest = false;
			foreach(CompanionData compData in DataManagerScript.Instance.comData){
				int costTime = 0;
				SoulData sData = compData.soulData;
				// This all-zero timestamp marks a soul with no pending wait. RestSoul writes it
				// back after a successful rest.
				if (sData.waitTime != "0000-00-00 00:00:00") {
					// Parses "yyyy-MM-dd HH:mm:ss" by fixed character offsets (year at 0, month at
					// 5, day at 8, hour at 11, minute at 14, second at 17). Any other layout
					// throws or misreads.
					System.DateTime _beforeTime = new System.DateTime (System.Convert.ToInt32 (sData.waitTime.Substring (0, 4)), System.Convert.ToInt32 (sData.waitTime.Substring (5, 2)), System.Convert.ToInt32 (sData.waitTime.Substring (8, 2)), System.Convert.ToInt32 (sData.waitTime.Substring (11, 2)), System.Convert.ToInt32 (sData.waitTime.Substring (14, 2)), System.Convert.ToInt32 (sData.waitTime.Substring (17, 2)));
					System.TimeSpan ts = System.DateTime.Now - _beforeTime;
					// A wait lasts 60 minutes from waitTime. Twenty minutes elapsed gives costTime
					// 40; 59.5 minutes truncates to 59 and gives 1; 60 or more leaves 0, so no
					// rest is needed.
					if (ts.TotalMinutes < 60.0f) {
						costTime = 60 - (int)ts.TotalMinutes;
					}
				}
				if (costTime > 0) {
					isRest = true;
					break;
				}
			}
			innPlayWindow = GameObject.FindGameObjectWithTag("Menu");
			if (isRest) {
				// adRemove 0 means resting costs 10 SS. Any other value makes it free, which
				// matches the 10 or 0 that RestSoul sends.
				if (DataManagerScript.Instance.userData.adRemove == 0) {
					if (DataManagerScript.Instance.userData.soul < 10) {
						innPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「休息するにはソウルが\n　足りませんね」";
					} else {
						innPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「10SSで休息しますか？」";
					}
				} else {
					innPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「休息しますか？\n　アレンさんは無料ですよー」";
				}
			} else {
				innPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「まだ疲れては\n　いないようですね」";
			}
			//レイアウトをいじる
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
			// Rest skips the step3 and step4 pages. Its yes/no buttons are built here, so step5
			// receives the choice directly.
			var noObj = Instantiate (Resources.Load("Prefabs/Menu/Button/NormalStep4Button")as GameObject);
			noObj.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "いいえ";
			noObj.GetComponent<Step4ButtonScript> ().idx = 0;
			confirmType [0] = ConfirmType.no;
			noObj.transform.SetParent (contentObj.transform, false);
			var yesObj = Instantiate (Resources.Load("Prefabs/Menu/Button/NormalStep4Button")as GameObject);
			yesObj.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "はい";
			yesObj.GetComponent<Step4ButtonScript> ().idx = 1;
			confirmType [1] = ConfirmType.yes;
			yesObj.transform.SetParent (contentObj.transform, false);
			// "Yes" is enabled only when some soul is waiting, and, for paying users, only when
			// they hold at least 10 SS. This mirrors the texts chosen above.
			if (DataManagerScript.Instance.userData.adRemove == 0) {
				if (!isRest || DataManagerScript.Instance.userData.soul < 10) {
					yesObj.GetComponent<Button> ().interactable = false;
				}
			} else {
				if (!isRest) {
					yesObj.GetComponent<Button> ().interactable = false;
				}
			}
			break;
		case MenuType.help:
			var innPlayWindow4 = GameObject.FindGameObjectWithTag("Menu");
			var innContextText4 = innPlayWindow4.transform.FindChild ("DetailText").GetComponent<Text>();
			innContextText4.text = "「ヘルプを確認しますか？」";
			//レイアウトをいじる
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
			//ヘルプ項目
			var helpObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			// Help button idx values 0 to 11 select the matching case in step3's help switch.
			helpObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "町の施設";
			helpObj.GetComponent<Step2ButtonScript>().idx = 0;
			helpObj.transform.SetParent(contentObj.transform,false);
			var help2Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help2Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "迷宮から\n脱出するには";
			help2Obj.GetComponent<Step2ButtonScript>().idx = 1;
			help2Obj.transform.SetParent(contentObj.transform,false);
			var help3Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help3Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "もっと探索したい";
			help3Obj.GetComponent<Step2ButtonScript>().idx = 2;
			help3Obj.transform.SetParent(contentObj.transform,false);
			var help4Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help4Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "迷宮中のカウント";
			help4Obj.GetComponent<Step2ButtonScript>().idx = 3;
			help4Obj.transform.SetParent(contentObj.transform,false);
			var help5Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help5Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "攻略率とは";
			help5Obj.GetComponent<Step2ButtonScript>().idx = 4;
			help5Obj.transform.SetParent(contentObj.transform,false);
			var help6Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help6Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ボスと再び\n戦うには";
			help6Obj.GetComponent<Step2ButtonScript>().idx = 5;
			help6Obj.transform.SetParent(contentObj.transform,false);
			var help7Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help7Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "宿屋の休息とは";
			help7Obj.GetComponent<Step2ButtonScript>().idx = 6;
			help7Obj.transform.SetParent(contentObj.transform,false);
			var help8Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help8Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備の作成とは";
			help8Obj.GetComponent<Step2ButtonScript>().idx = 7;
			help8Obj.transform.SetParent(contentObj.transform,false);
			var help9Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help9Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備の再鍛錬とは";
			help9Obj.GetComponent<Step2ButtonScript>().idx = 8;
			help9Obj.transform.SetParent(contentObj.transform,false);
			var help10Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help10Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ステータス\nについて";
			help10Obj.GetComponent<Step2ButtonScript>().idx = 9;
			help10Obj.transform.SetParent(contentObj.transform,false);
			var help11Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help11Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備オプション\nについて";
			help11Obj.GetComponent<Step2ButtonScript>().idx = 10;
			help11Obj.transform.SetParent(contentObj.transform,false);
			var help12Obj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
			help12Obj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "装備品の色\nについて";
			help12Obj.GetComponent<Step2ButtonScript>().idx = 11;
			help12Obj.transform.SetParent(contentObj.transform,false);


			//残ったSeで先頭に
			var scrollBar = innPlayWindow4.transform.FindChild ("Scrollbar").GetComponent<Scrollbar>();
			scrollBar.value = 1.0f;
			break;
		}
		// Runs after every case, so the menu window is in Detail state whenever a step2 page is
		// shown.
		GameObject playWindow = GameObject.FindGameObjectWithTag("Menu");
		playWindow.GetComponent<MenuScript>().state= MenuScript.StateType.Detail;
	}

	/// <summary>
	/// Detail page for an item picked on a step2 page. idx is saved as step2Idx, which step5 uses
	/// as the event to play. For events it asks for confirmation; for help it shows one text panel.
	/// </summary>
	public override void step3(int idx){
		//キャラクターのステートをチェンジ
		state = MenuState.step3;
		step2Idx = idx;
		//現在のボタンを削除
		var Buttons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach(GameObject prevButton in Buttons)
		{
			Destroy(prevButton);
		}
		//ボタンを作成
		var contentObj = GameObject.Find("Content");
		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
		// Branches on the action chosen in step1, not on idx, because idx here is an event index
		// or a help topic depending on the action.
		switch (mnType[step1Idx]) {
		case MenuType.recieve:
			//DetailText表示
			var recPlayWindow = GameObject.FindGameObjectWithTag("Menu");
			var recContextText = recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text>();
			// idx is the negative-based event index from step2. idx -3 shows "No1" with
			// eventName[0].
			recContextText.text = "「イベントNo" + (idx+4) + "\n　" + eventName[idx+3] + "\n　を閲覧しますか？」";
			//はい、いいえボタン
			var noObj = Instantiate (Resources.Load("Prefabs/Menu/Button/NormalStep4Button")as GameObject);
			noObj.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "いいえ";
			noObj.GetComponent<Step4ButtonScript> ().idx = 0;
			confirmType [0] = ConfirmType.no;
			noObj.transform.SetParent (contentObj.transform, false);
			var yesObj = Instantiate (Resources.Load("Prefabs/Menu/Button/NormalStep4Button")as GameObject);
			yesObj.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "はい";
			yesObj.GetComponent<Step4ButtonScript> ().idx = 1;
			confirmType [1] = ConfirmType.yes;
			yesObj.transform.SetParent (contentObj.transform, false);
			break;
		case MenuType.storage:
			Debug.Log("ここは通らないはず");
			break;
		case MenuType.help:
			recPlayWindow = GameObject.FindGameObjectWithTag("Menu");
			StringBuilder sb = new StringBuilder();
			// Topics 0 to 11 match the help buttons from step2. Any other idx still creates the
			// panel below, but with empty text.
			switch(idx){
			case 0:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「町の施設」";
				sb.Append ("自室");
				sb.Append ("\n　所持品の確認や装備");
				sb.Append ("\n\n宿屋");
				sb.Append ("\n　休息やチェスト拡張\n　各種情報の閲覧");
				sb.Append ("\n\n酒場");
				sb.Append ("\n　仲間の編成\n　迷宮への出撃");
				sb.Append ("\n\n武器屋");
				sb.Append ("\n　武器の売買、作成、再鍛錬");
				sb.Append ("\n\n装身具屋");
				sb.Append ("\n　装身具の売買、作成、再鍛錬");
				sb.Append ("\n\n教会");
				sb.Append ("\n　探索に便利な恩恵の上昇");
				sb.Append ("\n\nソウル屋");
				sb.Append ("\n　現実のお金や課金石を\n　利用した特別な品の売買");
				break;
			case 1:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「迷宮から脱出するには」";
				sb.Append("迷宮中のどこかに隠された\n白い脱出ゲートに入る必要があります");
				sb.Append("\n脱出ゲートは近くまで行くと出現します");
				break;
			case 2:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「もっと探索したい」";
				sb.Append("フロア中の敵を全滅させると");
				sb.Append("\n次のフロアに移動するための");
				sb.Append("\n紫ゲートが出現します。");
				sb.Append("\n移動すればするほど");
				sb.Append("\n敵が強くなり、ドロップも");
				sb.Append("\n良くなりますが、脱出すると");
				sb.Append("\n移動ボーナスはリセットされます");
				break;
			case 3:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「迷宮中のカウント」";
				sb.Append("迷宮時上部にあるタイマーが");
				sb.Append("\nカウント0になった際に");
				sb.Append("\n無敵で凶悪な排除者が出現します");
				break;
			case 4:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「攻略率とは」";
				sb.Append("敵を倒すことで増加し、");
				sb.Append("\n100%になると、ボスへと通じる");
				sb.Append("\nゲートが出現します");
				break;
			case 5:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「ボスと再び戦うには」";
				sb.Append("移動ゲートを2回進むと\nボスゲートが出現します");
				break;
			case 6:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「宿屋の休息とは」";
				sb.Append("宿屋で休息すると");
				sb.Append("\n全ソウルの魔力供給が完了します");
				break;
			case 7:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「装備の作成とは」";
				sb.Append("設計図と素材を用いて装備を");
				sb.Append("\n作成することができる");
				sb.Append("\n※作成した装備は必ずレジェンダリー");
				break;
			case 8:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「装備の再鍛錬とは」";
				sb.Append("装備を鍛え直して能力\nオプションを変更する");
				sb.Append("\nレア度は変わらないが\nレア度が高いほど");
				sb.Append("\n再鍛錬費用がかかる");
				break;
			case 9:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「ステータスについて」";
				sb.Append("HP");
				sb.Append("\n　無くなったら死亡します");
				sb.Append("\n\nSP");
				sb.Append("\n　スキルを使用するための\n　ポイントです");
				sb.Append("\n\n攻撃");
				sb.Append("\n　敵に与えるダメージ量に関係します");
				sb.Append("\n\n防御");
				sb.Append("\n　敵から受けるダメージ量に\n　関係します");
				sb.Append("\n\n命中");
				sb.Append("\n　敵に攻撃を命中させる確率に\n　関係します");
				sb.Append("\n\n回避");
				sb.Append("\n　敵から受ける攻撃を回避する\n　確率に関係します");
				break;
			case 10:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「装備オプションについて」";
				sb.Append ("HP");
				sb.Append ("\n　HPが数値分上昇します");
				sb.Append ("\n\nSP");
				sb.Append ("\n　SPが数値分上昇します");
				sb.Append ("\n\n攻撃");
				sb.Append ("\n　攻撃が数値分上昇します");
				sb.Append ("\n\n防御");
				sb.Append ("\n　防御が数値分上昇します");
				sb.Append ("\n\n命中");
				sb.Append ("\n　命中が数値分上昇します");
				sb.Append ("\n\n回避");
				sb.Append ("\n　回避が数値分上昇します");
				sb.Append ("\n\nクリティカル");
				sb.Append ("\n　クリティカル確率が\n　数値分上昇します");
				sb.Append ("\n\nガード率");
				sb.Append ("\n　ガード確率が数値分上昇します");
				sb.Append ("\n\n忍び足確率");
				sb.Append ("\n　罠が発動しない確率が\n　数値分上昇します");
				sb.Append ("\n\nSP消費軽減");
				sb.Append ("\n　数値分SPを消費しなくなります");
				sb.Append ("\n\n回復量");
				sb.Append ("\n　数値分回復量が増えます");
				sb.Append ("\n\n爆発");
				sb.Append ("\n　通常攻撃時に爆発が発生します");
				sb.Append ("\n\n凍結");
				sb.Append ("\n　通常攻撃時に確率で凍結します");
				sb.Append ("\n\n毒");
				sb.Append ("\n　通常攻撃時に確率で毒状態にします");
				sb.Append ("\n\n雷撃");
				sb.Append ("\n　通常攻撃時に電撃を放ちます");
				sb.Append ("\n\n\nHP吸収");
				sb.Append ("\n　通常攻撃時HPを吸収します");
				sb.Append ("\n\nSP吸収");
				sb.Append ("\n　通常攻撃時SPを吸収します");
				break;
			case 11:
				recPlayWindow.transform.FindChild ("DetailText").GetComponent<Text> ().text = "「装備品の色について」";
				sb.Append ("アイテムのレア度を表します");
				sb.Append ("\nレア度によって基礎能力量や\n付加オプション数が変わります");
				sb.Append ("\n\n白(ノーマル)");
				sb.Append ("\n緑(マジック)");
				sb.Append ("\n青(レア)");
				sb.Append ("\n橙(レジェンダリ)");
				break;
			}
			//レイアウトをいじる
			contentObj.GetComponent<GridLayoutGroup>().constraintCount = 1;
			// One tall 360x1100 cell replaces the usual 2-column grid so the single long text
			// panel fits. The next step rebuild sets the 2-column layout back.
			contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(360, 1100);
			var recaObj = Instantiate(Resources.Load("Prefabs/Menu/Button/RecordContent")as GameObject);
			recaObj.transform.FindChild("RecordText").GetComponent<Text>().text = sb.ToString();
			recaObj.transform.SetParent(contentObj.transform,false);
			//残ったSeで先頭に
			var scrollBar = recPlayWindow.transform.FindChild ("Scrollbar").GetComponent<Scrollbar>();
			scrollBar.value = 1.0f;
			break;
		}
	}

	/// <summary>
	/// Storage confirmation. idx is the buyType/money index (0 gold, 1 soul) and is saved as
	/// step3Idx, which ExpandStorage later uses to pick the currency and price.
	/// </summary>
	public override void step4(int idx){
		//キャラクターのステートをチェンジ
		state = MenuState.step4;
		step3Idx = idx;
		//現在のボタンを削除
		var Buttons = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach(GameObject prevButton in Buttons)
		{
			Destroy(prevButton);
		}
		//ボタンを作成
		var contentObj = GameObject.Find("Content");
		//レイアウトをいじる
		contentObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
		// Balance in the chosen currency. It stays 0 for actions other than storage, which build
		// nothing here.
		int wallet = 0;
		switch (mnType[step1Idx]) {
		case MenuType.recieve:
			break;
		case MenuType.storage:
			if (buyType [idx] == 0) {
				//Gで拡張
				wallet = DataManagerScript.Instance.userData.gold;
			} else {
				wallet = DataManagerScript.Instance.userData.soul;
			}
			// Storage is capped at 100. The cap check comes first, so at 100 or more the "cannot
			// expand" text wins even when the player can afford it.
			if(DataManagerScript.Instance.userData.storageNum >= 100){
				//DetailText表示
				var invPlayWindow = GameObject.FindGameObjectWithTag("Menu");
				var invContextText = invPlayWindow.transform.FindChild ("DetailText").GetComponent<Text>();
				invContextText.text = "「申し訳ございませんが\n　これ以上拡張は出来ません。」";
			}else if (wallet < money [idx]) {
				//DetailText表示
				var invPlayWindow = GameObject.FindGameObjectWithTag("Menu");
				var invContextText = invPlayWindow.transform.FindChild ("DetailText").GetComponent<Text>();
				if(buyType[idx] == 0){
					invContextText.text = "「拡張するにはゴールドが\n　足らないようですね。」";
				}else{
					invContextText.text = "「拡張するにはソウル石が\n　足らないようですね。」";
				}
			}else{
				//DetailText表示
				var invPlayWindow = GameObject.FindGameObjectWithTag("Menu");
				var invContextText = invPlayWindow.transform.FindChild ("DetailText").GetComponent<Text>();
				string wal = (buyType[idx] == 0)? "G" : "SS";
				invContextText.text = "「倉庫の収納数を\n　" + money[idx] + wal + "で4個拡張しますか？」";
			}
			//はい、いいえボタン
			var noObj = Instantiate (Resources.Load("Prefabs/Menu/Button/NormalStep4Button")as GameObject);
			noObj.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "いいえ";
			noObj.GetComponent<Step4ButtonScript> ().idx = 0;
			confirmType [0] = ConfirmType.no;
			noObj.transform.SetParent (contentObj.transform, false);
			var yesObj = Instantiate (Resources.Load("Prefabs/Menu/Button/NormalStep4Button")as GameObject);
			yesObj.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "はい";
			yesObj.GetComponent<Step4ButtonScript> ().idx = 1;
			confirmType [1] = ConfirmType.yes;
			// "Yes" is disabled in exactly the two cases that replaced the prompt above: too
			// little money, or storage at the cap.
			if (wallet < money [idx] || DataManagerScript.Instance.userData.storageNum >= 100) {
				yesObj.GetComponent<Button> ().interactable = false;
			}
			yesObj.transform.SetParent (contentObj.transform, false);
			break;
		}
	}

	/// <summary>
	/// Acts on a yes/no choice. idx is the confirmType index, saved as step4Idx. "No" rebuilds the
	/// screen the action came from; "yes" locks the menu and starts the action.
	/// </summary>
	public override void step5(int idx){
		//キャラクターのステートをチェンジ
		state = MenuState.step5;
		step4Idx = idx;
		GameObject innObj = GameObject.FindGameObjectWithTag("Menu");
		// Equal to 0 means ConfirmType.no, since index 0 always holds no.
		if (confirmType [idx] == 0) {
			// Storage returns to its price page (step2) instead of step3, because its confirmation
			// is built in step4.
			if(mnType[step1Idx] == MenuType.recieve || mnType[step1Idx] == MenuType.help || mnType[step1Idx] == MenuType.storage){
				step2 (step1Idx);
			}else if(mnType[step1Idx] == MenuType.rest){
				// Rest's yes/no lives on the step2 page, so "no" goes back to the top screen.
				step1 ();
			}else{
				step3 (step2Idx);
			}
		} else {
			// Every menu button and the back button are disabled before the action starts, so a
			// second tap cannot start it again while the request or fade runs. The ones that close
			// the menu destroy the window on success.
			var Buttons = GameObject.FindGameObjectsWithTag("MenuButton");
			foreach(GameObject prevButton in Buttons)
			{
				prevButton.GetComponent<Button>().interactable = false;
			}
			var backObj = GameObject.FindGameObjectWithTag("BackButton");	
			backObj.GetComponent<Button>().interactable = false;
			switch (mnType [step1Idx]) {
			case MenuType.recieve:
				// browsingFlg is set before SetEvent and the scene load. step2Idx is the
				// negative-based event index from step2.
				CommonManagerScript.Instance.browsingFlg = true;
				CommonManagerScript.Instance.SetEvent (step2Idx);
				SceneManager.LoadScene ("EventScene");
				break;
			case MenuType.storage:
				StartCoroutine (ExpandStorage ());
				break;
			case MenuType.rest:
				// The rest request starts only after the 1-second fade-in completes, inside its
				// callback.
				Fade.Instance.FadeIn(1.0f, 
					delegate(){
						StartCoroutine(RestSoul());
					}
				);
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
	/// Goes back one screen, based on the current state. At step1 it closes the inn entirely: it
	/// destroys the menu window and zoom camera, gives control back to the player by clearing
	/// menuFlg, and shows the ad banner again.
	/// </summary>
	public override void back () {
		/*----------街に戻ってくる処理--------------*/
		switch (state) {
		case MenuState.step1:
			var playWindow = GameObject.FindGameObjectWithTag("Menu");
			var mainCamera = GameObject.Find("ZoomCamera(Clone)");
			Destroy (playWindow);
			Destroy (mainCamera);
			var player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
			AdMobManagerScript.Instance.ShowBanner ();
			break;
		case MenuState.step2:
			step1 ();
			break;
		case MenuState.step3:
			step2 (step1Idx);
			break;
		// Storage reaches step4 straight from its step2 price page, so it returns there. Events
		// return to their step3 confirmation.
		case MenuState.step4:
			if (mnType [step1Idx] == MenuType.storage) {
				step2 (step1Idx);
			} else {
				step3 (step2Idx);
			}
			break;
		case MenuState.step5:
			if (mnType [step1Idx] == MenuType.storage) {
				step2 (step1Idx);
			} else {
				step3 (step2Idx);
			}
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
	/// Posts a rest request with a price of 10 SS, or 0 when adRemove is nonzero. On success it
	/// clears every companion's wait and closes the menu behind a fade-out. The local soul balance
	/// is reduced only inside the fade-out callback.
	/// </summary>
	IEnumerator RestSoul(){
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		if (DataManagerScript.Instance.userData.adRemove == 0) {
			form.AddField ("soul", 10);
		} else {
			form.AddField ("soul", 0);
		}
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/rest_soul2.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		Debug.Log (result.text);
		// A response counts as success when there is no transport error and the text does not
		// start with "ERR". Text shorter than 3 characters also counts as success. The other
		// coroutines use the same test.
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("休息完了");
			// Writing the all-zero sentinel makes step2's rest check treat every soul as not
			// waiting until new data replaces it.
			foreach(CompanionData cmpData in DataManagerScript.Instance.comData){
				cmpData.soulData.waitTime = "0000-00-00 00:00:00";
			}
			Fade.Instance.FadeOut(1.0f,
				delegate() {
					var invCanvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
					var resultObj = Instantiate (Resources.Load ("Prefabs/UI/buyResultText") as GameObject);
					resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "ソウルの魔力供給が完了しました";
					resultObj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
					RectTransform rect = resultObj.GetComponent<RectTransform> ();
					resultObj.transform.SetParent (invCanvasObj.transform, false);
					// The same 10 SS condition that decided the posted "soul" value, applied
					// locally so the cached balance matches.
					if (DataManagerScript.Instance.userData.adRemove == 0) {
						DataManagerScript.Instance.userData.soul -= 10;
					}
					var innPlayWindow = GameObject.FindGameObjectWithTag("Menu");
					var innMainCamera = GameObject.Find("ZoomCamera(Clone)");
					Destroy (innPlayWindow);
					Destroy (innMainCamera);
					var innPlayer = GameObject.Find("Player");
					innPlayer.GetComponent<TownPlayer>().menuFlg = false;
				}
			);
		} else {
			CommonManagerScript.Instance.connectErrFunc (result.text);
		}
	}

	/// <summary>
	/// Sends the item at appraisalData[step2Idx] for appraisal, together with a generated accessory
	/// from SetAccData and the price money[step3Idx]. On success it loads the returned accessory,
	/// reduces the local item count and charges gold.
	/// </summary>
	IEnumerator AppraisalAcc(){
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("seq", appraisalData[step2Idx].seq);
		form.AddField ("itemType",appraisalData[step2Idx].itemType);
		form.AddField ("itemSeq", appraisalData[step2Idx].itemSeq);
		// Sends the count the item will have after one is used. The local count is reduced to the
		// same value only after the server accepts.
		form.AddField ("itemNum", appraisalData[step2Idx].itemNum - 1);
		form.AddField ("money", money[step3Idx]);
		SetAccData (appraisalData [step2Idx].itemType, appraisalData [step2Idx].itemSeq, form);
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/appraisal_acc.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		Debug.Log (result.text);
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("鑑定完了");
			// The accessory data comes from the response. The message below shows the name of the
			// last entry in accData once this has run.
			LoadObjScript.Instance.SetAccData (result.text);
			// The item leaves the item list when its count reaches zero or below, so an item held
			// once disappears after appraisal.
			appraisalData [step2Idx].itemNum--;
			if (appraisalData [step2Idx].itemNum <= 0) {
				DataManagerScript.Instance.itemData.Remove (appraisalData [step2Idx]);
			}
			var canvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
			var resultObj = Instantiate (Resources.Load ("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "装身具を鑑定しました！\n" + DataManagerScript.Instance.accData [DataManagerScript.Instance.accData.Count - 1].name;
			RectTransform rect = resultObj.GetComponent<RectTransform> ();
			resultObj.transform.SetParent (canvasObj.transform, false);
			resultObj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			//所持金から減額
			DataManagerScript.Instance.userData.gold -= money[step3Idx];
			var playWindow = GameObject.FindGameObjectWithTag("Menu");
			var mainCamera = GameObject.Find("ZoomCamera(Clone)");
			Destroy (playWindow);
			Destroy (mainCamera);
			var player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc (result.text);
		}
	}
	/// <summary>
	/// Adds the fields for a new accessory to form. It looks up the item master row for (type,
	/// seq), follows compSeq to the matching accessory master, and rolls each base stat.
	/// </summary>
	void SetAccData(int type, int seq, WWWForm form){
		// SingleOrDefault throws if the join yields more than one accessory for the item.
		AccMaster accMaster = DataManagerScript.Instance.masterData.itemMaster.Where(im => im.type == type && im.seq == seq)
			.Join (DataManagerScript.Instance.masterData.accMaster,
				im => im.compSeq,
				am => am.seq,
				(im, am) => am)
			.SingleOrDefault ();
		// Rarity is fixed at 1, and every special ability, value and cost field below is sent as
		// 0.
		form.AddField ("rare",1);
		form.AddField ("name", accMaster.name);
		// Each stat is rolled as base * (0.7 + r) with r from 0 to 0.6, which gives 70% to 130% of
		// base. A base HP of 100 gives 70 to 130. The float is sent as text, so it keeps any
		// decimals.
		form.AddField ("hp", (accMaster.hp * 0.7f + accMaster.hp * Random.Range (0.0f, 0.6f)).ToString());
		form.AddField ("sp", (accMaster.sp * 0.7f + accMaster.sp * Random.Range (0.0f, 0.6f)).ToString());
		form.AddField ("atk", (accMaster.atk * 0.7f + accMaster.atk * Random.Range (0.0f, 0.6f)).ToString());
		form.AddField ("def", (accMaster.def * 0.7f + accMaster.def * Random.Range (0.0f, 0.6f)).ToString());
		form.AddField ("acc", (accMaster.acc * 0.7f + accMaster.acc * Random.Range (0.0f, 0.6f)).ToString());
		form.AddField ("eva", (accMaster.eva * 0.7f + accMaster.eva * Random.Range (0.0f, 0.6f)).ToString());
		form.AddField ("spAbility1",0);
		form.AddField ("spValue1_1", 0);
		form.AddField ("spValue1_2", 0);
		form.AddField ("spValue1_3", 0);
		form.AddField ("spAbility2",0);
		form.AddField ("spValue2_1", 0);
		form.AddField ("spValue2_2", 0);
		form.AddField ("spValue2_3", 0);
		form.AddField ("spAbility3",0);
		form.AddField ("spValue3_1", 0);
		form.AddField ("spValue3_2", 0);
		form.AddField ("spValue3_3", 0);
		form.AddField ("cost", 0);
		form.AddField ("gold", accMaster.gold);
	}

	//遺品受取情報を取得
	IEnumerator GetRemains(){
		// Fetches the user's remains as a JSON array and builds one button per entry, showing the
		// item name with the count of kinds. Each button's idx is the entry's SEQ, not its
		// position. The back button is enabled again once the list is built.
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/get_remains.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("遺品一覧取得完了");
			var canvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
			var contentObject = GameObject.Find("Content");
			// Each entry's fields are read as strings and converted, so non-numeric COUNT or SEQ
			// values throw.
			JsonData data = LitJson.JsonMapper.ToObject(result.text);	
			for(int i = 0; i < data.Count; i++){
				var remainsObj = Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
				//表示部
				remainsObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = ((IJsonWrapper)data[i]["ITEM_NAME"]).GetString() + "など" + (System.Convert.ToInt32(((IJsonWrapper)data[i]["COUNT"]).GetString())) + "種類";
				//前回のSEQを保持
				remainsObj.GetComponent<Step2ButtonScript>().idx = System.Convert.ToInt32(((IJsonWrapper)data[i]["SEQ"]).GetString());
				remainsObj.transform.SetParent(contentObject.transform,false);
			}
			// Enabled only on success. On a failure the error handler runs and the button is left
			// as it was.
			var backObject = GameObject.FindGameObjectWithTag("BackButton");
			backObject.GetComponent<Button>().interactable = true;
		} else {
			CommonManagerScript.Instance.connectErrFunc (result.text);
		}
	}
	//遺品受取
	IEnumerator ReceiveRemains(int seq){
		//DB保存用
		WWWForm rcevForm = new WWWForm ();
		// Second request's form. The item fields are appended to it only after the first request
		// returns.
		rcevForm.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		rcevForm.AddField ("seq", seq);

		// First request: asks the server which items belong to remains entry seq.
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("seq", seq);
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/get_rcv_remains.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("遺品受取対象取得完了");
			JsonData data = LitJson.JsonMapper.ToObject(result.text);
			// The items go into numbered fields starting at 1. Two items produce
			// itemType_1/itemSeq_1/itemNum_1/itemName_1 and itemType_2 and so on, plus itemCount
			// 2.
			rcevForm.AddField ("itemCount", data.Count);
			for(int i = 0; i < data.Count; i++){
				rcevForm.AddField ("itemType_" + (i + 1), System.Convert.ToInt32(((IJsonWrapper)data[i]["ITEM_TYPE"]).GetString()));
				rcevForm.AddField ("itemSeq_" + (i + 1), System.Convert.ToInt32(((IJsonWrapper)data[i]["ITEM_SEQ"]).GetString()));
				rcevForm.AddField ("itemNum_" + (i + 1), System.Convert.ToInt32(((IJsonWrapper)data[i]["ITEM_NUM"]).GetString()));
				rcevForm.AddField ("itemName_" + (i + 1), ((IJsonWrapper)data[i]["ITEM_NAME"]).GetString());
			}

		} else {
			CommonManagerScript.Instance.connectErrFunc (result.text);
			// Stops the coroutine, so the receive request is never sent when the lookup fails.
			yield break;
		}
		WWW result2 = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/rcv_remains.php", CommonManagerScript.Instance.GetSqlVersion), rcevForm.data);
		yield return result2;
		if (result2.error == null && (result2.text.Length < 3 || result2.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("遺品受取完了");
			// The cached item list is cleared and then rebuilt from the second response, which
			// replaces local inventory with the server's copy.
			DataManagerScript.Instance.itemData.Clear ();
			LoadObjScript.Instance.SetItemData(result2.text);
			var canvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
			var resultObj = Instantiate (Resources.Load ("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "遺品を受け取りました！";
			resultObj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			RectTransform rect = resultObj.GetComponent<RectTransform> ();
			resultObj.transform.SetParent (canvasObj.transform, false);
			var playWindow = GameObject.FindGameObjectWithTag("Menu");
			var mainCamera = GameObject.Find("ZoomCamera(Clone)");
			Destroy (playWindow);
			Destroy (mainCamera);
			var player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc (result2.text);
		}
	}

	//倉庫拡張
	IEnumerator ExpandStorage(){
		// Posts the storage purchase using step3Idx, the currency index saved in step4. On success
		// it adds 4 slots locally, charges the same money[step3Idx] that was sent, and closes the
		// menu.
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("buyType",(int)buyType[step3Idx]);
		form.AddField ("money", money[step3Idx]);
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/expand_storage.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("倉庫拡張完了");
			var canvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
			var resultObj = Instantiate (Resources.Load ("Prefabs/UI/buyResultText") as GameObject);
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "倉庫の収納数を\n4個拡張しました！";
			resultObj.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			RectTransform rect = resultObj.GetComponent<RectTransform> ();
			resultObj.transform.SetParent (canvasObj.transform, false);
			//データ更新
			DataManagerScript.Instance.userData.storageNum += 4;
			// BuyType.gold is 0. Gold pays the stepped price from step2; soul pays the flat 50.
			if(buyType[step3Idx] == 0){
				DataManagerScript.Instance.userData.gold -= money[step3Idx];
			}else{
				DataManagerScript.Instance.userData.soul -= money[step3Idx];
			}
			var playWindow = GameObject.FindGameObjectWithTag("Menu");
			var mainCamera = GameObject.Find("ZoomCamera(Clone)");
			Destroy (playWindow);
			Destroy (mainCamera);
			var player = GameObject.Find("Player");
			player.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			CommonManagerScript.Instance.connectErrFunc (result.text);
		}
	}
}
