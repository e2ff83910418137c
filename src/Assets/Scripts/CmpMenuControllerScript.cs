/*
 * Drives the town companion's menu as a chain of screens, each of which clears every
 * MenuButton-tagged object under the shared "Content" grid and rebuilds it. step1 offers equip or
 * invite, step2 either lists four equipment screens or runs the invite attempt, and step3 shows
 * the status cards or the list of items the player can pick for one slot. The index chosen at each
 * level is stored in a field so that back() can rebuild the level above or, from the top, close
 * the menu. All of them read the companion through cmpScript.comIdx into DataManagerScript's
 * comData, so cmpScript must be set before step1 runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;

/// <summary>
/// Concrete menu controller for one companion; the shared state field and the step/back contract
/// come from MenuControllerScript.
/// </summary>
public class CmpMenuControllerScript : MenuControllerScript
{

	//メニュー番号
	[HideInInspector]
	public int step1Idx;
	/// <summary>
	/// Index picked on the first screen; back() from step3 passes it to step2 to rebuild that same
	/// second screen.
	/// </summary>
	[HideInInspector]
	public int step2Idx;
	/// <summary>
	/// Index picked on the second screen; step3 switches on it, with 0 = status, 1 = weapon, 2 =
	/// first accessory, 3 = second accessory.
	/// </summary>
	[HideInInspector]
	public int step3Idx;
	[HideInInspector]
	public int step4Idx;

	//仲間スクリプト
	[HideInInspector]
	public TownCompanion cmpScript;

	/// <summary>
	/// Minutes the companion still has to wait before it can be invited; 0 means it can be invited
	/// now.
	/// </summary>
	int remTime;

	//1ページ目のメニュータイプ
	[HideInInspector]
	public MenuType[] mnType = new MenuType[4];
	public enum MenuType {
		equip,
		invite
	}

	[HideInInspector]
	List<WeaponMaster> weaponMaster = new List<WeaponMaster>();
	List<WeaponData> weaponData = new List<WeaponData>();
	List<ItemMaster> itemMaster = new List<ItemMaster>();
	List<ItemData> itemData = new List<ItemData>();
	[HideInInspector]
	List<int> gold = new List<int>();
	[HideInInspector]
	List<int> soul = new List<int>();

	//購入タイプ
	[HideInInspector]
	public BuyType[] buyType = new BuyType[2];
	public enum BuyType {
		gold,
		soul
	}

	[HideInInspector]
	//最後に選択した武器
	public int[] weaponSeq = new int[2];
	[HideInInspector]
	//現在の所持金
	public int[] money = new int[2];
	[HideInInspector]
	//アイテム名
	public string[] equipName = new string[2];
	
	//Confirmの確認タイプ
	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];
	public enum ConfirmType {
		no,
		yes
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/************************メニューを表示************************/

	public override void step1 (){

		// Re-enabled here because back() disables it while equipment changes are being committed.
		GameObject.FindWithTag ("BackButton").GetComponent<Button> ().interactable = true;

		// Set before the rebuild so back() knows it should close the whole menu.
		state = MenuState.step1;

		// Destroy is deferred to the end of the frame, so the old buttons are still present during
		// the rest of this call.
		GameObject[] objs1 = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject obj in objs1) {
			Destroy(obj);
		}

		GameObject obj1 = GameObject.Find ("Content");
		// The first screen uses two columns of 180x120 cells. The list screens later switch to one
		// wide column.
		obj1.GetComponent<GridLayoutGroup> ().constraintCount = 2;
		obj1.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (180, 120);

		// The sub-line shows the player's gold and soul totals; the detail text describes the
		// companion selected by comIdx.
		GameObject.Find ("CompanionMenu(Clone)").transform.FindChild ("SubText").GetComponent<Text> ().text = "所持 G:" + DataManagerScript.Instance.userData.gold + "\n所持SS:" + DataManagerScript.Instance.userData.soul;

		GameObject.Find ("CompanionMenu(Clone)").transform.FindChild ("DetailText").GetComponent<Text> ().text = CommonManagerScript.Instance.GetCompanionDetailText (DataManagerScript.Instance.comData[cmpScript.comIdx]);

		GameObject obj11 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[0] = MenuType.equip;
		// The button's idx matches the mnType slot set just above, so a press on it leads step2 to
		// the equip branch.
		obj11.GetComponent<Step1ButtonScript> ().idx = 0;
		obj11.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装備変更";
		obj11.transform.SetParent (obj1.transform,false);

		GameObject obj12 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		mnType[1] = MenuType.invite;
		obj12.GetComponent<Step1ButtonScript> ().idx = 1;
		obj12.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "仲間に誘う";
		obj12.transform.SetParent (obj1.transform,false);
	
	}

	/*1つ目のメニュー選択時*/
	public override void step2 (int idx){

		state = MenuState.step2;

		// Kept so a later back() from step3 can rebuild this screen with the same choice.
		step1Idx = idx;

		GameObject[] objs1 = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject obj in objs1) {
			Destroy(obj);
		}

		GameObject obj1 = GameObject.Find ("Content");

		// Equip only builds the four second-level buttons. Invite runs the whole invite attempt
		// and closes the menu itself.
		switch (mnType[idx]) {
			case MenuType.equip:
				obj1.GetComponent<GridLayoutGroup> ().constraintCount = 2;
				obj1.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (180, 120);

				GameObject obj11 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
				// These idx values become step2Idx in step3, which picks the status, weapon,
				// first-accessory or second-accessory screen.
				obj11.GetComponent<Step2ButtonScript> ().idx = 0;
				obj11.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装備確認";
				obj11.transform.SetParent (obj1.transform,false);

				GameObject obj12 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
				obj12.GetComponent<Step2ButtonScript> ().idx = 1;
				obj12.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "武器";
				obj12.transform.SetParent (obj1.transform,false);

				GameObject obj13 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
				obj13.GetComponent<Step2ButtonScript> ().idx = 2;
				obj13.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装身具1";
				obj13.transform.SetParent (obj1.transform,false);

				GameObject obj14 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
				obj14.GetComponent<Step2ButtonScript> ().idx = 3;
				obj14.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装身具2";
				obj14.transform.SetParent (obj1.transform, false);
				
				break;
				
			case MenuType.invite:

				// Reset on each attempt so an earlier wait does not carry over.
				remTime = 0;
				SoulData sData = DataManagerScript.Instance.comData [cmpScript.comIdx].soulData;
				// waitTime is a "yyyy-MM-dd HH:mm:ss" string, read by fixed substring offsets; the
				// all-zero value marks that there is no wait.
				if (sData.waitTime != "0000-00-00 00:00:00") {
					DateTime dtTarget = new System.DateTime (Convert.ToInt32 (sData.waitTime.Substring (0, 4)), Convert.ToInt32 (sData.waitTime.Substring (5, 2)), Convert.ToInt32 (sData.waitTime.Substring (8, 2)), Convert.ToInt32 (sData.waitTime.Substring (11, 2)), Convert.ToInt32 (sData.waitTime.Substring (14, 2)), Convert.ToInt32 (sData.waitTime.Substring (17, 2)));
					// Elapsed time since the stored moment. If it was 20.7 minutes ago,
					// TotalMinutes is 20.7 and the cast gives 20, so remTime = 60 - 20 = 40.
					TimeSpan ts = DateTime.Now - dtTarget;
					// From 60 elapsed minutes on, remTime stays 0 and the invite is allowed.
					if (ts.TotalMinutes < 60) {
						remTime = 60 - (int)ts.TotalMinutes;
					}
				}

				// There are three outcomes. A companion with no weapon refuses, a companion still
				// waiting reports the minutes left, and otherwise it joins.
				if (DataManagerScript.Instance.comData [cmpScript.comIdx].soulData.weaponSeq == 0) {
					// The bubble goes under MainPanel, follows the companion through
					// HukidasiScript.target, and is destroyed after 2 seconds.
					cmpScript.hukidasiObj2 = Instantiate (Resources.Load ("Prefabs/UI/Hukidasi") as GameObject);
					GameObject parent = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
					cmpScript.hukidasiObj2.transform.SetParent (parent.transform);
					cmpScript.hukidasiObj2.transform.localScale = new Vector3 (1, 1, 1);
					cmpScript.hukidasiObj2.transform.position = cmpScript.gameObject.transform.position;
					cmpScript.hukidasiObj2.GetComponent<HukidasiScript> ().target = cmpScript.gameObject.transform;
					cmpScript.hukidasiObj2.GetComponent<Text> ().text = "マスター、まず武器を装備させてください！";

					Destroy (cmpScript.hukidasiObj2, 2);
				} else if (remTime > 0) {
					cmpScript.hukidasiObj2 = Instantiate (Resources.Load ("Prefabs/UI/Hukidasi") as GameObject);
					GameObject parent = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
					cmpScript.hukidasiObj2.transform.SetParent (parent.transform);
					cmpScript.hukidasiObj2.transform.localScale = new Vector3 (1, 1, 1);
					cmpScript.hukidasiObj2.transform.position = cmpScript.gameObject.transform.position;
					cmpScript.hukidasiObj2.GetComponent<HukidasiScript> ().target = cmpScript.gameObject.transform;
					// The remaining minutes computed above are shown in the refusal text.
					cmpScript.hukidasiObj2.GetComponent<Text> ().text = "魔力が完全に供給されるまで\n後" + remTime + "分待ってください！";

					Destroy (cmpScript.hukidasiObj2, 2);
				} else {

					//他の仲間を帰す
					GameObject[] cmps1 = GameObject.FindGameObjectsWithTag ("CompanionParent");
					foreach (GameObject cmp in cmps1) {
						TownCompanion tcScript = cmp.GetComponent<TownCompanion> ();
						// Only the companion currently recorded as invited in cmpNum is sent home.
						// It gets an effect at its start point and one at its current position, is
						// moved to startPosition, and is put back on the Human layer with its
						// invite flag and walk animation cleared.
						if (tcScript.comIdx == CommonManagerScript.Instance.cmpNum) {

							//ぱーてぃくる
							GameObject partObj = Instantiate (Resources.Load ("Prefabs/Effect/YellowBuff")as GameObject);
							partObj.transform.position = tcScript.startPosition;

							GameObject partObj2 = Instantiate (Resources.Load ("Prefabs/Effect/YellowBuff")as GameObject);
							partObj2.transform.position = tcScript.transform.position;

							tcScript.transform.position = tcScript.startPosition;
							cmp.SetLayer ("Human");
							tcScript.inviteFlg = false;

							tcScript.anim.SetBool ("Walk", false);
						}

						// Runs once per companion found, including when none matches; the
						// Companion layer set after the loop overrides it.
						cmpScript.gameObject.SetLayer ("Human");
					}

					//インバイトフラグを立てる
					cmpScript.inviteFlg = true;

					//仲間のレイヤーをココに
					cmpScript.gameObject.SetLayer ("Companion");

					//吹き出し
					GameObject hukidasiObj = Instantiate (Resources.Load ("Prefabs/UI/Hukidasi") as GameObject);
					GameObject parent = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
					hukidasiObj.transform.SetParent (parent.transform);
					hukidasiObj.transform.localScale = new Vector3 (1, 1, 1);
					hukidasiObj.transform.position = cmpScript.gameObject.transform.position;
					hukidasiObj.GetComponent<HukidasiScript> ().target = cmpScript.gameObject.transform;
					hukidasiObj.GetComponent<Text> ().text = "いいよ！一緒に行こう！";

					Destroy (hukidasiObj, 2);

			
					//招待する仲間データを更新
					CommonManagerScript.Instance.cmpNum = cmpScript.comIdx;
				}

				// Everything from here runs for all three outcomes. It closes the menu, turns off
				// the equip camera and returns control to the player.
				GameObject cmpObj = GameObject.Find ("CompanionMenu(Clone)");
				Destroy (cmpObj);
			
				cmpScript.menuFlg = false;

				// The layer is not reset here, so an accepted companion keeps the Companion layer
				// set above.
				cmpScript.equipCameraObject.SetActive (false);

				//仲間の武器を削除
				GameObject[] cmps = GameObject.FindGameObjectsWithTag ("CompanionParent");
				foreach (GameObject cmp in cmps) {
					TownCompanion tcScript = cmp.GetComponent<TownCompanion> ();
					// Only this companion's character model is touched. Any Weapon-tagged child
					// under either hand bone is destroyed.
					if (tcScript.comIdx == cmpScript.comIdx) {
						foreach (Transform child in tcScript.transform) {
							if (child.gameObject.tag == "Character") {
								// The hand bone is found by its full path in the rig. Each side is
								// searched separately because weapons can hang from either hand.
								GameObject ghR = child.transform.FindChild ("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
								foreach (Transform child1 in ghR.transform) {
									if (child1.gameObject.tag == "Weapon") {
										Destroy (child1.gameObject);
									}
								}

								GameObject ghL = child.transform.FindChild ("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
								foreach (Transform child2 in ghL.transform) {
									if (child2.gameObject.tag == "Weapon") {
										Destroy (child2.gameObject);
									}
								}
							}
						}
					}
				}

				// Gives movement input back to the town player once the menu is gone.
				cmpScript.playerObj.GetComponent<TownPlayer> ().controlFlg = true;

				break;
		}
	}

	public override void step3 (int idx){

		state = MenuState.step3;

		// Stored so that the screens built here know which second-level choice produced them.
		step2Idx = idx;

		GameObject[] objs1 = GameObject.FindGameObjectsWithTag("MenuButton");
		foreach (GameObject obj in objs1) {
			Destroy(obj);
		}
		
		GameObject obj1 = GameObject.Find ("Content");
		
		switch (step2Idx) {
			//装備確認
			case 0:

				// The status and list screens use a single 360-wide column.
				obj1.GetComponent<GridLayoutGroup> ().constraintCount = 1;
				obj1.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360, 150);

				
				//ソウル状態
				var soulData = from sm in DataManagerScript.Instance.masterData.soulMaster
						   where sm.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].soulData.soulSeq
						   select new {sd = DataManagerScript.Instance.comData[cmpScript.comIdx].soulData, sm};
				// The soul master record is matched by soulSeq and paired with the companion's own
				// soul data for the card.
				var soul = soulData.SingleOrDefault();

				GameObject soulObj = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);
				// The sprite path is "Sprite/" plus the master's fileName, and the same scheme is
				// used for every card and button below.
				soulObj.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + soul.sm.fileName);
				soulObj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = soul.sm.name;
				soulObj.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetSoulParamText (soul.sm, soul.sd);
				soulObj.transform.SetParent (obj1.transform,false);

				//武器状態
				var weaponData = from wm in DataManagerScript.Instance.masterData.weaponMaster
						   where wm.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].wepData.weaponSeq
						   select new {wd = DataManagerScript.Instance.comData[cmpScript.comIdx].wepData, wm};
				// The weapon card is added only when a master record matches the companion's
				// weaponSeq.
				var weapon = weaponData.SingleOrDefault();
				if (weapon != null) {
				
				GameObject weaponObj = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);
				weaponObj.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + weapon.wm.fileName);
				weaponObj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = weapon.wm.name;
				// The parameter text is the weapon stats, then the first equipped skill marked (↑)
				// and the second marked (↓).
				weaponObj.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetWeaponParamText (weapon.wd) + "\n" + CommonManagerScript.Instance.GetSkillName (weapon.wd.weaponType, weapon.wd.equipSkill1) + "(↑)\n" + CommonManagerScript.Instance.GetSkillName (weapon.wd.weaponType, weapon.wd.equipSkill2) + "(↓)";
				weaponObj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (weapon.wd.rare);
				weaponObj.transform.SetParent (obj1.transform,false);
				}

				//装身具1状態
				if (DataManagerScript.Instance.comData [cmpScript.comIdx].acc1Data.accSeq != 0) {
					var accData = from acm in DataManagerScript.Instance.masterData.accMaster
								  where acm.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].acc1Data.accSeq
								  select new {acc = DataManagerScript.Instance.comData[cmpScript.comIdx].acc1Data, acm};
					var acc1 = accData.SingleOrDefault ();

					GameObject acc1Obj = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);
					acc1Obj.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + acc1.acm.fileName);
					// The name comes from the owned accessory record rather than the master, while
					// the image still comes from the master's fileName.
					acc1Obj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = DataManagerScript.Instance.comData [cmpScript.comIdx].acc1Data.name;
					acc1Obj.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (acc1.acc);
					acc1Obj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (acc1.acc.rare);
					acc1Obj.transform.SetParent (obj1.transform, false);
				}

				//装身具2状態
				if (DataManagerScript.Instance.comData [cmpScript.comIdx].acc2Data.accSeq != 0) {
					var accData = from acm in DataManagerScript.Instance.masterData.accMaster
						where acm.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].acc2Data.accSeq
						select new {acc = DataManagerScript.Instance.comData[cmpScript.comIdx].acc2Data, acm};
					var acc2 = accData.SingleOrDefault ();

					GameObject acc2Obj = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);
					acc2Obj.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + acc2.acm.fileName);
					acc2Obj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = DataManagerScript.Instance.comData [cmpScript.comIdx].acc2Data.name;
					acc2Obj.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (acc2.acc);
					acc2Obj.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (acc2.acc.rare);
					acc2Obj.transform.SetParent (obj1.transform, false);
				}
				break;

			//武器
			case 1:
			
				obj1.GetComponent<GridLayoutGroup> ().constraintCount = 1;
				obj1.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360, 150);

				//サブ表示――――――――――――――――――――
				GameObject.Find ("SubText").GetComponent<Text> ().text = "武器を選択してください";

				
				//装備可能な武器一覧を表示
				var ownedWep = from wd in DataManagerScript.Instance.weaponData
							   join wm in DataManagerScript.Instance.masterData.weaponMaster 
							   on wd.weaponSeq equals wm.seq  
							 where (from c in DataManagerScript.Instance.soulData
							        where wd.seq == c.weaponSeq
							        select c).Any() == false || wd.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].wepData.seq
							 orderby wd.sortNo
							 select new {wd = wd, wm = wm};

				// Materialised once so the query runs a single time before the buttons are built.
				var ownedWepList = ownedWep.ToList();
				int num = 0;
				foreach (var owWep in ownedWepList) {
					// Each button is given the weapon data, the weapon master and the companion
					// script, so it can equip that weapon.
					GameObject weaponObj1 = Instantiate (Resources.Load ("Prefabs/Menu/Button/EquipCmpWeaponButton") as GameObject);
					weaponObj1.GetComponent<EquipCmpWeaponButtonScript> ().weaponData = owWep.wd;
					weaponObj1.GetComponent<EquipCmpWeaponButtonScript> ().weaponMaster = owWep.wm;
					weaponObj1.GetComponent<EquipCmpWeaponButtonScript> ().cmpScript = this.cmpScript;
					weaponObj1.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + owWep.wm.fileName);
					weaponObj1.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = owWep.wm.name;
					weaponObj1.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetWeaponParamText (owWep.wd) + "\n" + CommonManagerScript.Instance.GetSkillName(owWep.wd.weaponType, owWep.wd.equipSkill1) + "(↑)\n" +  CommonManagerScript.Instance.GetSkillName(owWep.wd.weaponType, owWep.wd.equipSkill2) + "(↓)";
					weaponObj1.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (owWep.wd.rare);
					weaponObj1.transform.SetParent (obj1.transform,false);
					num++;
				}

				break;

			//装身具(上)
			case 2:
				// Accessory rows are shorter than weapon rows, 120 high instead of 150.
				obj1.GetComponent<GridLayoutGroup> ().constraintCount = 1;
				obj1.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360, 120);

				//サブ表示
				GameObject.Find ("SubText").GetComponent<Text> ().text = "装身具を選択してください";

				//装備可能な装身具一覧を表示
				var ownedAcc = from acc in DataManagerScript.Instance.accData
							   join acm in DataManagerScript.Instance.masterData.accMaster
							   on acc.accSeq equals acm.seq
							   where acc.seq != DataManagerScript.Instance.comData[cmpScript.comIdx].acc2Data.seq
									&& (from c in DataManagerScript.Instance.soulData   
						        where acc.seq == c.acc1Seq || acc.seq == c.acc2Seq
						        select c).Any() == false
							   || acc.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].acc1Data.seq
							   orderby acc.sortNo
							   select new {acc = acc, acm = acm};
				var ownedAccList = ownedAcc.ToList();
				num = 0;
				foreach (var owAcc in ownedAccList) {
					// The EquipCmpAccButton1 prefab is the first slot's button; case 3 uses
					// EquipCmpAccButton2 for the second slot.
					GameObject accObj1 = Instantiate (Resources.Load ("Prefabs/Menu/Button/EquipCmpAccButton1") as GameObject);
					accObj1.GetComponent<EquipCmpAccButtonScript> ().accData = owAcc.acc;
					accObj1.GetComponent<EquipCmpAccButtonScript> ().cmpScript = this.cmpScript;
					accObj1.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + owAcc.acm.fileName);
					accObj1.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = owAcc.acc.name;
					accObj1.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (owAcc.acc);
					accObj1.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (owAcc.acc.rare);
					accObj1.transform.SetParent (obj1.transform,false);

					num++;
				}
				break;

			//装身具(下)
			case 3:
				obj1.GetComponent<GridLayoutGroup> ().constraintCount = 1;
				obj1.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360, 120);

				//サブ表示
				GameObject.Find ("SubText").GetComponent<Text> ().text = "装身具を選択してください";

				//装備可能な装身具一覧を表示
				var ownedAcc2 = from acc in DataManagerScript.Instance.accData
					join acm in DataManagerScript.Instance.masterData.accMaster
					on acc.accSeq equals acm.seq
					where acc.seq != DataManagerScript.Instance.comData[cmpScript.comIdx].acc1Data.seq
						&& (from c in DataManagerScript.Instance.soulData   
						    where acc.seq == c.acc1Seq || acc.seq == c.acc2Seq
						    select c).Any() == false
						|| acc.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].acc2Data.seq
					orderby acc.sortNo
					select new {acc = acc, acm = acm};

				var ownedAccList2 = ownedAcc2.ToList();
				num = 0;
				foreach (var owAcc in ownedAccList2) {
					GameObject accObj1 = Instantiate (Resources.Load ("Prefabs/Menu/Button/EquipCmpAccButton2") as GameObject);
					accObj1.GetComponent<EquipCmpAccButtonScript> ().accData = owAcc.acc;
					accObj1.GetComponent<EquipCmpAccButtonScript> ().cmpScript = this.cmpScript;
					accObj1.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + owAcc.acm.fileName);
					accObj1.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = owAcc.acc.name;
					accObj1.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (owAcc.acc);
					accObj1.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (owAcc.acc.rare);
					accObj1.transform.SetParent (obj1.transform,false);

					num++;
				}
			break;
			
		}


	}


	/// <summary>
	/// Deeper levels have no screens for companions, so step4 to step8 do nothing.
	/// </summary>
	public override void step4 (int idx){
	}

	public override void step5 (int idx){
	}

	public override void step6 (int idx){
	}

	public override void step7 (int idx){
	}

	public override void step8 (int idx){
	}

	/************************メニューを戻る************************/
	public override void back (){

		// What back does depends on the screen currently shown, taken from state.
		switch (state) {
			//メニュー選択時なら閉じる
			case MenuState.step1:

				// From the top screen the menu closes. The companion goes back to the Human layer,
				// the equip camera turns off, weapons held in its hands are removed and the player
				// regains control.
				GameObject cmpObj = GameObject.Find ("CompanionMenu(Clone)");
				Destroy (cmpObj);
			
				cmpScript.menuFlg = false;

				cmpScript.gameObject.SetLayer ("Human");

				cmpScript.equipCameraObject.SetActive (false);

				//仲間の武器を削除
				GameObject[] cmps = GameObject.FindGameObjectsWithTag ("CompanionParent");
				foreach (GameObject cmp in cmps) {
					TownCompanion tcScript = cmp.GetComponent<TownCompanion> ();
					if (tcScript.comIdx == cmpScript.comIdx) {
						foreach (Transform child in tcScript.transform) {
							if (child.gameObject.tag == "Character") {
								GameObject ghR = child.transform.FindChild ("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
								foreach (Transform child1 in ghR.transform) {
									if (child1.gameObject.tag == "Weapon") {
										Destroy (child1.gameObject);
									}
								}

								GameObject ghL = child.transform.FindChild ("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
								foreach (Transform child2 in ghL.transform) {
									if (child2.gameObject.tag == "Weapon") {
										Destroy (child2.gameObject);
									}
								}
							}
						}
					}
				}

				cmpScript.playerObj.GetComponent<TownPlayer> ().controlFlg = true;

				// The ad banner is shown again only on this close path; the invite path in step2
				// does not call it.
				AdMobManagerScript.Instance.ShowBanner();

				break;

			//装備変更
			case MenuState.step2:
			//ほかのボタンを押せないように
				GameObject[] objs1 = GameObject.FindGameObjectsWithTag("MenuButton");
				foreach (GameObject obj in objs1) {
					obj.GetComponent<Button> ().interactable = false;
				}
				GameObject.FindWithTag ("BackButton").GetComponent<Button> ().interactable = false;

				//装備処理終了
				CommonManagerScript.Instance.EquipItem(this, cmpScript.comIdx);
				break;
				
				//メニュー選択から戻る時の処理
			case MenuState.step3:

				// Rebuilds the second screen for the first-screen choice stored in step1Idx.
				step2(step1Idx);
				break;
			// Those levels are never entered for companions, so back does nothing there.
			case MenuState.step4:
			case MenuState.step5:
			case MenuState.step6:
			case MenuState.step7:
			case MenuState.step8:
			break;
		}
	}
}
