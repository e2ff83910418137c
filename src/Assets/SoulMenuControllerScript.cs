/*
 * Runs a four-step menu for donating to the church. The user picks one of four levels (time, drop,
 * rare, gold), a currency (gold or soul stones), and then confirms. step1 builds the four level
 * buttons and stores in mnType which level each button index stands for. step2 reads the current
 * level into lv and fills buyType and money for the two payment buttons. step3 checks the level
 * cap and the balance, then builds no/yes buttons. step4 either returns to step2 or locks the UI
 * and starts LevelUp, which sends the new levels to the server, undoes the local increment on
 * error, and on success charges the user and closes the menu. back() rebuilds the previous step
 * from the indices saved on the way forward.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class SoulMenuControllerScript : MenuControllerScript {

	/// <summary>
	/// The button index chosen in step1 maps to one of these values through mnType, and step3 and
	/// LevelUp switch on mnType[step1Idx].
	/// </summary>
	public enum MenuType
	{
		timeLv,
		dropLv,
		rareLv,
		goldLv
	}

	/// <summary>
	/// Level of the chosen upgrade, copied in step2; step3 compares it with 21 to decide whether
	/// the upgrade is capped.
	/// </summary>
	private int lv = 0;

	private int updateKbn = 0;

	/// <summary>
	/// Cast to int as 0 for gold and 1 for soul stones; step3 and LevelUp test for 0, and LevelUp
	/// posts the number as the buyType field.
	/// </summary>
	public enum BuyType
	{
		gold,
		soul
	}

	/// <summary>
	/// ConfirmType.no is 0, which step4 tests to decide whether to go back instead of buying.
	/// </summary>
	public enum ConfirmType
	{
		no,
		yes
	}

	/// <summary>
	/// Indexed by the idx each step1 button carries (0 to 3), so the button order and these entries
	/// must stay aligned.
	/// </summary>
	[HideInInspector]
	public MenuType[] mnType = new MenuType[4];

	/// <summary>
	/// Each stepNIdx holds the index chosen at that step; back() and LevelUp read step1Idx and
	/// step2Idx after later steps have replaced the buttons.
	/// </summary>
	[HideInInspector]
	public int step1Idx = 0;
	[HideInInspector]
	public int step2Idx = 0;
	[HideInInspector]
	public int step3Idx = 0;
	[HideInInspector]
	public int step4Idx = 0;
	[HideInInspector]
	public int step5Idx = 0;
	[HideInInspector]
	public int step6Idx = 0;


/* Common */
	private GameObject decideButtonObj;
	private GameObject cancelButtonObj;
	private GameObject moneyObj;

	private int decideKbn = 0;

	private int exeMoney = 0;

	[HideInInspector]
	private List<WeaponMaster> weaponMaster = new List<WeaponMaster>();        /* 武器マスタ */
	private List<WeaponData> weaponData = new List<WeaponData>();              /* 武器データ */
	private List<AccMaster> accMaster = new List<AccMaster>();                 /* アクセサリマスタ */
	private List<AccData> accData = new List<AccData>();                       /* アクセサリデータ */
	private List<SoulMaster> soulMaster = new List<SoulMaster>();              /* ソウルチップマスタ */
	private List<SoulData> soulData = new List<SoulData>();                    /* ソウルチップデータ */
	private List<ItemMaster> itemMaster = new List<ItemMaster>();              /* アイテムマスタ */
	private List<ItemData> itemData = new List<ItemData>();                    /* アイテムデータ */

	[HideInInspector]
	private List<int> gold = new List<int>();
	[HideInInspector]
	private List<int> soul = new List<int>();

/* A */
	[HideInInspector]
	public BuyType[] buyType = new BuyType[2];
	[HideInInspector]
	public int[] soulSeq = new int[2];
	/// <summary>
	/// Price per payment button: money[0] is the current level times 500 gold, and money[1] is a
	/// fixed 50 soul stones; step3 checks it against the balance and LevelUp posts and deducts it.
	/// </summary>
	[HideInInspector]
	public int[] money = new int[2];
	[HideInInspector]
	public string[] soulName = new string[2];
	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];

/* B */
	private int soulIdx = -1;
	private int slotIdx = -1;
	private int skillIdx = -1;
	private int equipIdx = -1;
	private List<bool> extractIdx = new List<bool>();
	private List<bool> combineIdx = new List<bool>();


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/* Lvアップ選択 */
	public override void step1()
	{
		// The state decides what back() does; from step1 it closes the whole menu.
		state = MenuState.step1;

		/* 初期化 */
		GameObject[] buttonObjs = GameObject.FindGameObjectsWithTag("MenuButton");
		// Removes the previous step's buttons before new ones are added to the same grid.
		foreach (GameObject obj in buttonObjs)
		{
			Destroy(obj);
		}

		/* メニュー画面一覧を生成 */
		GameObject contentObj = GameObject.Find("Content");
		// Two columns of 180 by 120 cells, the same layout step2 and step3 set again after
		// rebuilding.
		contentObj.GetComponent<UnityEngine.UI.GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(180f, 120f);

		/* 資金の表示 */
		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		Text moneyText = menuObj.transform.FindChild("SubText").GetComponent<Text>();
		// Shows both balances, so the user can see what each payment option would cost them.
		moneyText.text = "所持 G:" + DataManagerScript.Instance.userData.gold + "\n所持SS:" + DataManagerScript.Instance.userData.soul;

		/* テキスト設定 */
		Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
		menuText.text = "「教会に寄付をすることで\n　色々な恩恵を得ることが\n　出来ますよ」";

		/* ボタン生成 */
/*　探索時間増加 */

		GameObject lvttn = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		Step1ButtonScript step1TimeBtn = lvttn.GetComponent<Step1ButtonScript>();
		// This button sends idx 0 to step2, which looks up mnType[0] to know the time level was
		// chosen.
		mnType[0] = MenuType.timeLv;
		step1TimeBtn.idx = 0;

		// Levels of 21 and above are labelled LvMAX, the same threshold step3 uses to refuse the
		// upgrade.
		if (DataManagerScript.Instance.userData.timeLv >= 21)
		{
			lvttn.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "探索時間増加" + "\n" + "[LvMAX]";
		}
		else
		{
			lvttn.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "探索時間増加" + "\n" + "[Lv" + DataManagerScript.Instance.userData.timeLv + "]";
		}

		// Passing false keeps the button from holding its world position, so the grid layout
		// places it.
		lvttn.transform.SetParent(contentObj.transform, false);

/* ドロップ率の増加 */

		GameObject lvdr = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		Step1ButtonScript step1DropBtn = lvdr.GetComponent<Step1ButtonScript>();
		mnType[1] = MenuType.dropLv;
		step1DropBtn.idx = 1;

		if (DataManagerScript.Instance.userData.dropLv >= 21)
		{
			lvdr.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ドロップ率増加" + "\n" + "[LvMAX]";
		}
		else
		{
			lvdr.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ドロップ率増加" + "\n" + "[Lv" + DataManagerScript.Instance.userData.dropLv + "]";
		}

		lvdr.transform.SetParent(contentObj.transform, false);

/* レア出現率の増加 */

		GameObject lvrr = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		Step1ButtonScript step1RareBtn = lvrr.GetComponent<Step1ButtonScript>();
		mnType[2] = MenuType.rareLv;
		step1RareBtn.idx = 2;

		if (DataManagerScript.Instance.userData.rareLv >= 21)
		{
			lvrr.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "レア出現率増加" + "\n" + "[LvMAX]";
		}
		else
		{
			lvrr.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "レア出現率増加" + "\n" + "[Lv" + DataManagerScript.Instance.userData.rareLv + "]";
		}

		lvrr.transform.SetParent(contentObj.transform, false);


/* ゴールド量の増加 */

		GameObject lvgr = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button")as GameObject);
		Step1ButtonScript step1GoldBtn = lvgr.GetComponent<Step1ButtonScript>();
		mnType[3] = MenuType.goldLv;
		step1GoldBtn.idx = 3;

		if (DataManagerScript.Instance.userData.goldLv >= 21)
		{
			lvgr.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ゴールド量増加" + "\n" + "[LvMAX]";
		}
		else
		{
			lvgr.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ゴールド量増加" + "\n" + "[Lv" + DataManagerScript.Instance.userData.goldLv + "]";
		}

		lvgr.transform.SetParent(contentObj.transform, false);

		// The three child objects are looked up on the first call only and reused afterwards.
		if (decideButtonObj == null)
		{
			decideButtonObj = transform.FindChild("DecideButton").gameObject;
			cancelButtonObj = transform.FindChild("CancelButton").gameObject;
			moneyObj = transform.FindChild("MoneyText").gameObject;
		}

		// Hidden in this menu, which drives its choices through the per-step buttons instead.
		decideButtonObj.SetActive(false);
		cancelButtonObj.SetActive(false);
		moneyObj.SetActive(false);
	}

	/* Lvアップ種別選択 */
	public override void step2(int idx)
	{
		state = MenuState.step2;

		// Saved so step3's text, LevelUp and back() can recover which level is being raised after
		// these buttons are destroyed.
		step1Idx = idx;

		/* 初期化 */
		GameObject[] buttonObjs = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject obj in buttonObjs)
		{
			Destroy(obj);
		}

		/* 支払い額の計算 */
		GameObject contentObj = GameObject.Find("Content");
		int costGold = 0;

		// Gold price is 500 per current level, e.g. dropLv 4 gives 2000 G and level 0 gives 0 G;
		// lv is set in every case for step3's cap check.
		switch(mnType[idx])
		{
		case MenuType.timeLv:
			lv = DataManagerScript.Instance.userData.timeLv;
			costGold = DataManagerScript.Instance.userData.timeLv * 500;
			break;
		case MenuType.dropLv:
			lv = DataManagerScript.Instance.userData.dropLv;
			costGold = DataManagerScript.Instance.userData.dropLv * 500;
			break;
		case MenuType.rareLv:
			lv = DataManagerScript.Instance.userData.rareLv;
			costGold = DataManagerScript.Instance.userData.rareLv * 500;
			break;
		case MenuType.goldLv:
			lv = DataManagerScript.Instance.userData.goldLv;
			costGold = DataManagerScript.Instance.userData.goldLv * 500;
			break;
		}
	

		contentObj.GetComponent<UnityEngine.UI.GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(180f, 120f);

		/* テキスト設定 */
		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
		menuText.text = "「どちらで強化しますか？」";


		/* ボタン生成 */

/* Gで購入 */

		GameObject goldBtn = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
		goldBtn.transform.FindChild("Text").gameObject.GetComponent<Text>().text = costGold + " G" + "\n" + "で強化";
/* 変数保存(0:Gold、1:ソウル石) */
		buyType[0] = BuyType.gold;
		money[0] = costGold;
		Step2ButtonScript step2GoldBtn = goldBtn.GetComponent<Step2ButtonScript>();
		step2GoldBtn.idx = 0;
		goldBtn.transform.SetParent(contentObj.transform, false);

/* SSで購入 */

		GameObject soulBtn = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button")as GameObject);
		soulBtn.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "50"  + " SS" + "\n" + "で強化";
/* 変数保存(0:Gold、1:ソウル石) */
		buyType[1] = BuyType.soul;
		// The soul stone price does not depend on the level.
		money[1] = 50;
		Step2ButtonScript step2SoulBtn = soulBtn.GetComponent<Step2ButtonScript>();
		step2SoulBtn.idx = 1;
		soulBtn.transform.SetParent(contentObj.transform, false);

		GameObject menuObj2 = GameObject.FindGameObjectWithTag("Menu");
		MenuScript menuScript = menuObj2.GetComponent<MenuScript>();
		// Switches the surrounding menu into its detail state while a level is being bought.
		menuScript.state = MenuScript.StateType.Detail;
	}

	/* Lvアップ確認 */
	public override void step3(int idx)
	{
		state = MenuState.step3;

		// Kept so back() from a later state can rebuild this confirmation screen and LevelUp knows
		// which price to charge.
		step2Idx = idx;

		/* 初期化 */
		GameObject[] buttonObjs = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject obj in buttonObjs)
		{
			Destroy(obj);
		}

		/* メニュー画面一覧を生成 */
		GameObject contentObj = GameObject.Find("Content");
		contentObj.GetComponent<UnityEngine.UI.GridLayoutGroup>().constraintCount = 2;
		contentObj.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(180f, 120f);

/* Btn */
		int sv = 0;

		// sv is the balance in the currency the chosen button stands for.
		if ((int)buyType[idx] == 0)
		{
			sv = DataManagerScript.Instance.userData.gold;
		}
		else
		{
			sv = DataManagerScript.Instance.userData.soul;
		}

		// Message priority: the level cap wins over a short balance, and only when both checks
		// pass is the price question shown.
		GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
		/* Lv最大時表示 */

		if (lv >= 21)
		{
			Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
			menuText.text = "「申し訳ございませんが\n　これ以上強化は出来ません。」";
		}
		else
		{
			/* テキスト設定 */
			if (sv < money[idx])
			{
				if ((int)buyType[idx] == 0)
				{
					Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
					menuText.text = "「強化するにはゴールドが\n　足らないようですね。」";
				}
				else
				{
					Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
					menuText.text = "「強化するにはソウル石が\n　足らないようですね。」";
				}
			}
			else
			{
				// Suffix for the price in the question, e.g. money 1500 with gold gives "1500G".
				string typeStr = (int)buyType[idx] == 0 ? "G" : "SS";
				switch(mnType[step1Idx])
				{
				case MenuType.timeLv:
					{
						Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
						menuText.text = "「探索時間を" + "\n" + "　" + money[idx] + typeStr + "で強化しますか？」";
						break;
					}
				case MenuType.dropLv:
					{
						Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
						menuText.text = "「ドロップ率を" + "\n" + "　" + money[idx] + typeStr + "で強化しますか？」";
						break;
					}
				case MenuType.rareLv:
					{
						Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
						menuText.text = "「レア出現率を" + "\n" + "　" + money[idx] + typeStr + "で強化しますか？」";
						break;
					}
				case MenuType.goldLv:
					{
						Text menuText = menuObj.transform.FindChild("DetailText").GetComponent<Text>();
						menuText.text = "「ゴールド量を" + "\n" + "　" + money[idx] + typeStr + "で強化しますか？」";
						break;
					}
				}
			}
		}

/* 購入キャンセルボタン */
		GameObject noBtn = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button")as GameObject);
		noBtn.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
		Step3ButtonScript step3NoBtn = noBtn.GetComponent<Step3ButtonScript>();
		step3NoBtn.idx = 0;
		// The no button gets idx 0 and stays active in every case, so the user can always leave
		// this screen.
		confirmType[0] = ConfirmType.no;
		noBtn.transform.SetParent(contentObj.transform, false);

/* 購入確定ボタン */

		GameObject yesBtn = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button")as GameObject);
		yesBtn.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
		Step3ButtonScript step3YesBtn = yesBtn.GetComponent<Step3ButtonScript>();
		step3YesBtn.idx = 1;
		confirmType[1] = ConfirmType.yes;
		// Yes stays disabled when the balance is short or the level is capped; e.g. 1200 G against
		// a 1500 G price greys it out.
		if (sv < money[idx] || lv >= 21)
		{
			((UnityEngine.UI.Selectable)yesBtn.GetComponent<UnityEngine.UI.Button>()).interactable = false;
		}
		yesBtn.transform.SetParent(contentObj.transform, false);
	}

	public override void step4(int idx)                                     /* 購入確認 */
	{
		// The state stays at step3 here, so back() during or after this step rebuilds the payment
		// choice via step2.
		state = MenuState.step3;

		step3Idx = idx;

		// Answering no rebuilds the payment buttons for the same level that was chosen in step1.
		if ((int)confirmType[idx] == 0)
		{
			step2(step1Idx);
		}
		else
		{
/* 初期化 */
			GameObject[] buttonObjs = GameObject.FindGameObjectsWithTag("MenuButton");
			// Every menu button and the back button are disabled before the request starts, so no
			// second choice can be made while LevelUp waits for the server.
			foreach (GameObject obj in buttonObjs)
			{
				((UnityEngine.UI.Selectable)obj.GetComponent<UnityEngine.UI.Button>()).interactable = false;
			}
			GameObject backObj = GameObject.FindGameObjectWithTag("BackButton");
			((UnityEngine.UI.Selectable)backObj.GetComponent<UnityEngine.UI.Button>()).interactable = false;

			StartCoroutine(LevelUp());
		}
	}
	
	/// <summary>
	/// step5 to step8 and decide have empty bodies; this menu's flow ends at step4.
	/// </summary>
	public override void step5(int idx)
	{
	}

	public override void step6(int idx)
	{
	}

	public override void step7(int idx)
	{
	}

	public override void step8(int idx)
	{
	}

	public override void decide(int type)
	{
	}

	public override void back()
	{
		// Each case rebuilds the previous screen from the saved index of the step before it.
		switch (state)
		{
		case MenuState.step1:
			// Leaving from the first screen removes the menu and the zoom camera clone, clears the
			// player's menuFlg and shows the banner again.
			GameObject menuObj1 = GameObject.FindGameObjectWithTag("Menu");
			GameObject zoomCamera = GameObject.Find("ZoomCamera(Clone)");
			Destroy(menuObj1);
			Destroy(zoomCamera);

			GameObject playerObj = GameObject.Find("Player");
			TownPlayer playerScript = playerObj.GetComponent<TownPlayer> ();
			playerScript.menuFlg = false;

			AdMobManagerScript.Instance.ShowBanner ();

			break;
		case MenuState.step2:
			step1();
			break;
		case MenuState.step3:
			step2(step1Idx);
			break;
		case MenuState.step4:
			step3(step2Idx);
			break;
		case MenuState.step5:
			break;
		case MenuState.step6:
			break;
		case MenuState.step7:
			break;
		case MenuState.step8:
			break;
		}
	}

/* DB管理 --------------------------------------------------- */

	/* Lvアップ */
	IEnumerator LevelUp()
	{
		WWWForm form = new WWWForm();

		// The form carries the user seq, currency and price taken from the button indices saved in
		// step1 and step2.
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField("buyType", (int)buyType[step2Idx]);
		form.AddField("money", money[step2Idx]);
		// The chosen level is raised locally before sending, so the form carries all four levels
		// with the new value included.
		switch (mnType [step1Idx]) {
		case MenuType.timeLv:
			DataManagerScript.Instance.userData.timeLv++;
			break;
		case MenuType.dropLv:
			DataManagerScript.Instance.userData.dropLv++;
			break;
		case MenuType.rareLv:
			DataManagerScript.Instance.userData.rareLv++;
			break;
		case MenuType.goldLv:
			DataManagerScript.Instance.userData.goldLv++;
			break;
		}
			
		form.AddField("timeLv", DataManagerScript.Instance.userData.timeLv);
		form.AddField("dropLv", DataManagerScript.Instance.userData.dropLv);
		form.AddField("rareLv", DataManagerScript.Instance.userData.rareLv);
		form.AddField("goldLv", DataManagerScript.Instance.userData.goldLv);
				
		// The server script path includes the SQL version from CommonManagerScript; the coroutine
		// resumes when the response arrives.
		WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/levelup_benefit.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
		yield return result;
			
        // A transport error, a reply shorter than three characters, or a reply starting with ERR
        // counts as failure; the level is decremented back and no payment is taken.
        if (result.error != null || result.text.Length < 3 || result.text.Substring(0, 3) == "ERR")
        {
            switch (mnType [step1Idx]) {
            case MenuType.timeLv:
                DataManagerScript.Instance.userData.timeLv--;
                break;
            case MenuType.dropLv:
                DataManagerScript.Instance.userData.dropLv--;
                break;
            case MenuType.rareLv:
                DataManagerScript.Instance.userData.rareLv--;
                break;
            case MenuType.goldLv:
                DataManagerScript.Instance.userData.goldLv--;
                break;
            }
            CommonManagerScript.Instance.connectErrFunc(result.text, null);
            yield break;
        }

		// Reached only after the server accepted the update.
		Debug.Log ("強化完了");
			
		GameObject canvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
		GameObject resultObj = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/buyResultText")as GameObject);
			
		// The result text names the upgraded level, again chosen by mnType[step1Idx].
		switch (mnType [step1Idx]) {
		case MenuType.timeLv:
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "探索時間を強化しました";
			break;
		case MenuType.dropLv:
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "ドロップ率を強化しました";
			break;
		case MenuType.rareLv:
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "レア出現率を強化しました";
			break;
		case MenuType.goldLv:
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "ゴールド量を強化しました";
			break;
		}

		RectTransform _rectTransform = resultObj.GetComponent<RectTransform> ();
			
		resultObj.transform.SetParent (canvasObj.transform, false);
		resultObj.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
			
	/* 支払い */
		if ((int)buyType [step2Idx] == 0)
		{
			DataManagerScript.Instance.userData.gold -= money [step2Idx];
		}
		else
		{
			DataManagerScript.Instance.userData.soul -= money [step2Idx];
		}
			
	/* 終了時はメニュー画面を消して場面解除 */
		GameObject menuObj = GameObject.FindGameObjectWithTag ("Menu");
		Destroy (GameObject.Find("ZoomCamera(Clone)"));
		Destroy (menuObj);
			
		GameObject playerObj = GameObject.Find ("Player");
		TownPlayer playerScript = playerObj.GetComponent<TownPlayer> ();
		playerScript.menuFlg = false;
	}
}
