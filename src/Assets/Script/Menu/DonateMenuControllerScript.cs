/*
 * Runs a town menu in four steps for donating gold and receiving remains: step1 builds the top
 * buttons, step2 builds the choices, step3 asks for confirmation, and step4 acts on the answer.
 * Each step stores the index it was given in a stepNIdx field and rebuilds the buttons under the
 * Content object. back() uses the current state to call the previous step again with those stored
 * indices. The mnType, money and confirmType arrays map a button's idx to its meaning. Server
 * calls run as coroutines that post a form, check the reply, update the shared user data and close
 * the menu.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using LitJson;

public class DonateMenuControllerScript : MenuControllerScript {

	/// <summary>
	/// These hold the indices passed into step2, step3 and step4, so step4 and back() rely on
	/// values set by earlier steps in the same run through the menu.
	/// </summary>
	[HideInInspector]
	public int step1Idx;
	[HideInInspector]
	public int step2Idx;
	[HideInInspector]
	public int step3Idx;
	[HideInInspector]
	public int step4Idx;

	//メニュー種類
	public enum MenuType{donate, recieve, reward, ranking};
	//確認選択肢
	public enum ConfirmType{no, yes};
	//step1で押した種類
	[HideInInspector]
	public MenuType[] mnType = new MenuType[4];
	//寄付金額
	[HideInInspector]
	public int[] money = new int[4];
	//確認
	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];

	void Start () {
	}
	
	void Update () {
	}


	//MenuStep1
	override public void step1(){
		//進行状態を変える
		state = MenuState.step1;
		//メニュー内の要素を全削除
		GameObject[] menu = GameObject.FindGameObjectsWithTag("MenuButton");
		// Removes the previous screen's buttons before this screen's buttons are added under
		// Content.
		foreach (GameObject x in menu) {
			Destroy (x);
		}
		GameObject canvasContent = GameObject.Find ("Content");


		//テキスト指定
		GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「迷える子羊のために\n　寄付をして頂けませんか？」";

		//ゴールド寄付ボタン
		GameObject button1 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		// Each button's idx matches the mnType slot set beside it, so step2 can look up which menu
		// was chosen; for example idx 2 maps to reward.
		mnType[0] = MenuType.donate;
		button1.GetComponent<Step1ButtonScript>().idx = 0;
		button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ゴールド寄付";
		button1.transform.SetParent(canvasContent.transform, false);
		
		//遺品受取ボタン
		GameObject button2 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[1] = MenuType.recieve;
		button2.GetComponent<Step1ButtonScript>().idx = 1;
		button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "遺品受取";
		button2.transform.SetParent(canvasContent.transform, false);

		//褒賞受取ボタン
		GameObject button3 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[2] = MenuType.reward;
		button3.GetComponent<Step1ButtonScript>().idx = 2;
		button3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "褒賞受取";
		button3.transform.SetParent(canvasContent.transform, false);
		
		//ランキングボタン
		GameObject button4 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[3] = MenuType.ranking;
		button4.GetComponent<Step1ButtonScript>().idx = 3;
		button4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "ランキング";
		button4.transform.SetParent(canvasContent.transform, false);
	}

	//MenuStep2
	override public void step2(int idx){
		//進行状態を変える
		state = MenuState.step2;
		//選択肢からきたオブジェクトのデータを取っておく
		step1Idx = idx;
		//メニュー内の要素を全削除
		GameObject[] menu = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject x in menu) {
			Destroy (x);
		}
		GameObject canvasContent = GameObject.Find ("Content");
		
		// Only the donate and recieve menus build anything here.
		switch(mnType[idx]){
		case MenuType.donate:
			
			//テキスト指定
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「迷える子羊のために\n　寄付をして頂けませんか？」";

			//ボタン1
			GameObject button1 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			mnType[0] = MenuType.donate;
			// money is filled only on this branch, and step3 and DonateGold read it by step2Idx;
			// pressing the second button gives idx 1, which maps to 5000.
			money[0] = 1000;
			button1.GetComponent<Step2ButtonScript>().idx = 0;
			button1.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "1000G寄付";
			button1.transform.SetParent(canvasContent.transform, false);
			//ボタン2
			GameObject button2 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			money[1] = 5000;
			button2.GetComponent<Step2ButtonScript>().idx = 1;
			button2.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "5000G寄付";
			button2.transform.SetParent(canvasContent.transform, false);
			//ボタン3
			GameObject button3 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			money[2] = 10000;
			button3.GetComponent<Step2ButtonScript>().idx = 2;
			button3.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "10000G寄付";
			button3.transform.SetParent(canvasContent.transform, false);
			//ボタン4
			GameObject button4 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			money[3] = 50000;
			button4.GetComponent<Step2ButtonScript>().idx = 3;
			button4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "50000G寄付";
			button4.transform.SetParent(canvasContent.transform, false);
			
			break;
			
		case MenuType.recieve:

			//テキスト指定
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「回収された遺品があれば\n　受け取ってください。」";

			//自分の遺品一覧を取得
			GameObject backButtonObj = GameObject.FindGameObjectWithTag("BackButton");
			// The back button stays disabled while GetRemains waits for the server, and GetRemains
			// turns it back on once it has built the remains buttons.
			backButtonObj.GetComponent<Button> ().interactable = false;
			StartCoroutine (GetRemains ());
			
			break;
		}
	}

	//MenuStep3
	override public void step3(int idx){
		//進行状態を変える
		state = MenuState.step3;
		//選択肢からきたオブジェクトのデータを取っておく
		step2Idx = idx;
		//メニュー内の要素を全削除
		GameObject[] menu = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject x in menu) {
			Destroy (x);
		}
		GameObject canvasContent = GameObject.Find ("Content");
		// Gold is read once and used both for the message and to decide whether the yes button can
		// be pressed.
		int gold = DataManagerScript.Instance.userData.gold; 
		
		switch(mnType[step1Idx]){
		case MenuType.donate:

			//お金が足りない場合
			if(gold < money[idx]){
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「寄付するにはゴールドが\n　足らないようですね。」";
			}
			//お金が足りる場合 
			else{
				GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「" + money[idx] + " Gを\n　寄付しますか？」";
			}

			GameObject button4 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button") as GameObject);
			button4.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			button4.GetComponent<Step3ButtonScript>().idx = 0;
			// Slot 0 means no and slot 1 means yes; step4 reads confirmType using the idx of the
			// button that was pressed.
			confirmType[0] = ConfirmType.no;
			button4.transform.SetParent(canvasContent.transform, false);

			GameObject button5 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button") as GameObject);
			button5.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			button5.GetComponent<Step3ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			if(gold < money[idx]){
				button5.GetComponent<Button>().interactable = false;
			}
			button5.transform.SetParent(canvasContent.transform, false);
			
			break;

		// In this flow step2Idx holds the SEQ that GetRemains stored on the chosen button, not a
		// list position, and step4 passes it to ReceiveRemains.
		case MenuType.recieve:

			
			//テキスト指定
			GameObject.FindGameObjectWithTag("Menu").transform.FindChild("DetailText").GetComponent<Text>().text = "「遺品を受け取りますか？」";
			
			GameObject button7 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button") as GameObject);
			button7.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "いいえ";
			button7.GetComponent<Step3ButtonScript>().idx = 0;
			confirmType[0] = ConfirmType.no;
			button7.transform.SetParent(canvasContent.transform, false);
			
			GameObject button8 = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep3Button") as GameObject);
			button8.transform.FindChild("Text").gameObject.GetComponent<Text>().text = "はい";
			button8.GetComponent<Step3ButtonScript>().idx = 1;
			confirmType[1] = ConfirmType.yes;
			button8.transform.SetParent(canvasContent.transform, false);
			
			break;
		}
	}

	//MenuStep4
	override public void step4(int idx){
		//進行状態を変える
		state = MenuState.step4;
		//選択肢からきたオブジェクトのデータを取っておく
		step3Idx = idx;
		//メニューを取得
		GameObject menu = GameObject.FindGameObjectWithTag ("Menu");
		//回答が「いいえ」の場合、前の画面に戻る
		if (confirmType[idx] == ConfirmType.no) {
			// Answering no rebuilds the step2 screen for the same menu; for recieve this starts
			// GetRemains again and fetches the list a second time.
			step2(step1Idx);
		} 
		//回答が「はい」の場合
		else {
			//メニュー内のボタンを全て選択不能に
			GameObject[] menubuttons = GameObject.FindGameObjectsWithTag("MenuButton");
			// Disabling every menu button and the back button blocks more presses while the
			// coroutine runs; when it succeeds, the coroutine destroys the whole menu.
			foreach (GameObject x in menubuttons) {
				//ボタンコンポーネントを取得し、選択不能に
				x.GetComponent<Button> ().interactable = false;
			}
			GameObject backButtonObj = GameObject.FindGameObjectWithTag("BackButton");
			backButtonObj.GetComponent<Button> ().interactable = false;
			//内容によって処理を変える
			switch(mnType[step1Idx]){
			case MenuType.donate:
				//寄付処理
				StartCoroutine (DonateGold ());

				break;
			case MenuType.recieve:
				//遺品受取処理
				StartCoroutine (ReceiveRemains (step2Idx));
				break;
			}
		}
	}
	
	//MenuStep5
	override public void step5(int idx){
	}
	
	//MenuStep6
	override public void step6(int idx){
	}
	
	//MenuStep7
	override public void step7(int idx){
	}
	
	//MenuStep8
	override public void step8(int idx){
	}


	override public void back(){
		switch (state)
		{
		// Closing takes three steps, which DonateGold and ReceiveRemains repeat on success:
		// destroy the Menu-tagged object, destroy the cloned zoom camera, and clear the player's
		// menuFlg.
		case MenuState.step1:
			//メニューを削除する
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			//ズームカメラを削除する
			GameObject camera = GameObject.Find("ZoomCamera(Clone)");
			//メニューを削除する
			Destroy(menu);
			Destroy(camera);
			//プレイヤーを取得する
			GameObject player = GameObject.Find("Player");
			//メニューがひらいていない状態に変更する
			player.GetComponent<TownPlayer>().menuFlg = false;
			
			break;
			
		case MenuState.step2:
			//一つ前の画面に戻る
			step1 ();
			break;
			
		case MenuState.step3:
			//一つ前の画面に戻る
			step2 (step1Idx);
			break;
			
		// Returns to the confirmation screen, using the step2Idx saved by the earlier step3 call.
		case MenuState.step4:
			//一つ前の画面に戻る
			step3 (step2Idx);
			break;
		// step5 also goes back to step3 with the stored step2Idx.
		case MenuState.step5:
			step3 (step2Idx);
			break;
		case MenuState.step6:
			break;
		case MenuState.step7:
			break;
		case MenuState.step8:
			break;
		}
	}

	//寄付処理を行う
	private IEnumerator DonateGold(){
		//寄付データを作る
		WWWForm form = new WWWForm();
		// The amount is looked up again with step2Idx, the same index that step3 checked against
		// the player's gold.
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("money", money [step2Idx]);
		
		//寄付処理を行う
		WWW result = new WWW(@"http://game.example/php/inhale/" + CommonManagerScript.Instance.GetSqlVersion + "/donate_gold.php", form.data);
		yield return result;
		
		// The call counts as success when there is no transport error and the reply does not start
		// with "ERR"; a reply shorter than three characters, such as "OK", also counts as success,
		// while "ERR01" does not.
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			// Gold and donateGold change locally only after the server accepts; for example a
			// 10000 donation takes 10000 from gold and adds 10000 to donateGold.
			Debug.Log ("寄付完了");

			//テキスト表示
			//キャンバスのとる
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			//表示テキストのオブジェクトを作る
			GameObject resultObj = GameObject.Instantiate (Resources.Load ("Prefabs/UI/buyResultText") as GameObject);
			//テキスト内容
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = money [step2Idx] + " Gを\n寄付しました！";
			//テキストを表示する位置
			RectTransform rect = resultObj.GetComponent<RectTransform> ();
			//mainpanelにくっつける
			resultObj.transform.SetParent (canvasObj.transform, false);
			//大きさを調整する
			resultObj.transform.localScale = new Vector3(1f, 1f, 1f);


			//所有ゴールドを減らす
			DataManagerScript.Instance.userData.gold -= money[step2Idx];
			//寄付ゴールドを増やす
			DataManagerScript.Instance.userData.donateGold += money[step2Idx];
			//メニューを削除する
			GameObject menu = GameObject.FindGameObjectWithTag("Menu");
			//ズームカメラを削除する
			GameObject camera = GameObject.Find("ZoomCamera(Clone)");
			//メニューを削除する
			Destroy(menu);
			Destroy(camera);
			//プレイヤーを取得する
			GameObject playerObj = GameObject.Find("Player");
			//メニューがひらいていない状態に変更する
			playerObj.GetComponent<TownPlayer>().menuFlg = false;
		} else {
			// On failure the reply text goes to connectErrFunc, and no local data or menu state is
			// changed.
			CommonManagerScript.Instance.connectErrFunc(result.text, null);
			yield break;
		}
	}

	//自分の遺品一覧を取得
	private IEnumerator GetRemains(){
		
		//ユーザデータを作る
		WWWForm form = new WWWForm();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);

		//遺品一覧取得処理を行う
		WWW result = new WWW(@"http://game.example/php/inhale/" + CommonManagerScript.Instance.GetSqlVersion + "/get_remains.php", form.data);
		yield return result;

		// The reply is parsed as a JSON array, and each element becomes one remains button.
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("遺品一覧取得完了");
			
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			GameObject canvasContent = GameObject.Find ("Content");

			//JSONで記載したデータを取得する〜
			JsonData datas = JsonMapper.ToObject(result.text);

			//データ数分ボタンを作る
			for (int i = 0; i < (int)datas.Count; i++){
				//ボタン作成
				GameObject button = GameObject.Instantiate(Resources.Load("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
				// The label joins the record's item name and its count, and the count arrives as a
				// string that is converted to int.
				button.transform.FindChild("Text").gameObject.GetComponent<Text>().text = (string)datas[i]["ITEM_NAME"] + "など" + Convert.ToInt32 ((string)datas[i]["COUNT"]) + "種類";
				// The button idx is the record's SEQ rather than its list position, and the server
				// receives it later as seq.
				button.GetComponent<Step2ButtonScript>().idx = Convert.ToInt32 ((string)datas[i]["SEQ"]);
				button.transform.SetParent(canvasContent.transform, false);
			}

			GameObject backObject = GameObject.FindGameObjectWithTag("BackButton");
			backObject.GetComponent<Button> ().interactable = true; 
			
		} else {
			CommonManagerScript.Instance.connectErrFunc(result.text, null);
			yield break;
		}
	}

	//収集された遺品を受け取る。
	private IEnumerator ReceiveRemains(int seq){
		//遺品受取データ
		WWWForm form2 = new WWWForm();
		// form2 is the receive request. It gets userSeq and seq now and gets the item fields after
		// the lookup reply, so it has to exist before the first request is sent.
		form2.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form2.AddField ("seq", seq);

		//遺品取得データ
		WWWForm form = new WWWForm();
		// This form is used only for the lookup request that lists the items to be received.
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("seq", seq);
		//遺品対象情報の取得
		WWW result = new WWW(@"http://game.example/php/inhale/" + CommonManagerScript.Instance.GetSqlVersion + "/get_rcv_remains.php", form.data);
		yield return result;
		
		if (result.error == null && (result.text.Length < 3 || result.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("遺品受取対象取得完了");
			//JSONで記載したデータを取得する〜
			JsonData datas = JsonMapper.ToObject(result.text);
			//遺品数を追加する
			form2.AddField("itemCount", (int)datas.Count);
			//データ数分アイテムを追加する
			for (int i = 0; i < (int)datas.Count; i++){
				//アイテムを追加する
				form2.AddField("itemType_" + (i + 1), Convert.ToInt32 ((string)datas[i]["ITEM_TYPE"]));
				// Field names are numbered from 1: with two records the form has itemCount 2 and
				// fields itemType_1 through itemName_2.
				form2.AddField("itemSeq_" + (i + 1), Convert.ToInt32 ((string)datas[i]["ITEM_SEQ"]));
				form2.AddField("itemNum_" + (i + 1), Convert.ToInt32 ((string)datas[i]["ITEM_NUM"]));
				form2.AddField("itemName_" + (i + 1), (string)datas[i]["ITEM_NAME"]);
			}
			
		} else {
			// yield break ends the coroutine here, so the receive request is never sent if the
			// lookup fails.
			CommonManagerScript.Instance.connectErrFunc(result.text, null);
			yield break;
		}
		//遺品受取処理の発行
		WWW result2 = new WWW(@"http://game.example/php/inhale/" + CommonManagerScript.Instance.GetSqlVersion + "/rcv_remains.php", form2.data);
		yield return result2;
		// The same success rule as the lookup applies to the receive reply.
		if (result2.error == null && (result2.text.Length < 3 || result2.text.Substring (0, 3) != "ERR")) {
			Debug.Log ("遺品受取完了");
			//所持アイテム情報を初期化してから取得しなおす
			DataManagerScript.Instance.itemData.Clear ();
			LoadObjScript.Instance.SetItemData(result2.text);
			
			//テキスト表示
			//キャンバスのとる
			GameObject canvasObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			//表示テキストのオブジェクトを作る
			GameObject resultObj = GameObject.Instantiate (Resources.Load ("Prefabs/UI/buyResultText") as GameObject);
			//テキスト内容
			resultObj.gameObject.GetComponent<TextFx.TextFxUGUI> ().text = "遺品を受け取りました！";
			//テキストを表示する位置
			RectTransform rect = resultObj.GetComponent<RectTransform> ();
			//mainpanelにくっつける
			resultObj.transform.SetParent (canvasObj.transform, false);
			//大きさを調整する
			resultObj.transform.localScale = new Vector3(1f, 1f, 1f);
			
			//メニューを削除する
			GameObject menuObj = GameObject.FindGameObjectWithTag("Menu");
			//ズームカメラを削除する
			GameObject camera = GameObject.Find("ZoomCamera(Clone)");
			//メニューを削除する
			Destroy(menuObj);
			Destroy(camera);
			//プレイヤーを取得する
			GameObject playerObj = GameObject.Find("Player");
			//メニューがひらいていない状態に変更する
			playerObj.GetComponent<TownPlayer>().menuFlg = false;
			
		} else {
			// On failure the receive reply text goes to connectErrFunc, and the item list and the
			// menu are left as they were.
			CommonManagerScript.Instance.connectErrFunc(result2.text, null);
			yield break;
		}
	}
}
