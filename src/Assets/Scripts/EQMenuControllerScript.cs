/*
 * Drives a multi-step equipment menu. Each stepN method destroys the current MenuButton objects,
 * rebuilds new ones under the "Content" grid, records the chosen index and sets state; back()
 * moves state backwards. Index 0 at step1 changes the current soul's equipment; index 1 switches
 * which soul is in use. Step1 takes a snapshot of the current soul's seq and its three slot seqs.
 * In soul mode a step3 selection is applied at once, rebuilding the Player's character model and
 * its hand-held weapons. Leaving from step2 compares the snapshot with live data and calls
 * CommonManagerScript.EquipItem if anything changed, otherwise EquipItemAfter.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Menu controller for equipment. Its step fields, the snapshot and the soulData list persist
/// across step calls, so the order of steps matters.
/// </summary>
public class EQMenuControllerScript : MenuControllerScript
{

	/// <summary>
	/// Two-valued enum whose members map to 0 and 1 in declaration order.
	/// </summary>
	public enum ConfirmType
	{
		no,
		yes
	}

	/// <summary>
	/// Souls in the order their buttons were built in step2's soul mode, so a button's idx indexes
	/// this list directly in step3. Cleared and refilled on every entry to that branch.
	/// </summary>
	private List<SoulData> soulData = new List<SoulData> ();

	[HideInInspector]
	public ConfirmType[] confirmType = new ConfirmType[2];

	/// <summary>
	/// Soul seq at the time of the last snapshot. back() compares it with userData.soulSeq to
	/// decide whether equipment must be saved.
	/// </summary>
	private int preEquipSoul;
	/// <summary>
	/// Weapon seq of the snapshot soul. A value of 0 is treated as an empty slot elsewhere in this
	/// class.
	/// </summary>
	private int preEquipWeapon;
	/// <summary>
	/// Accessory-slot-1 seq of the snapshot soul, compared in back() with the live value.
	/// </summary>
	private int preEquipAcc1;
	/// <summary>
	/// Accessory-slot-2 seq of the snapshot soul, compared in back() with the live value.
	/// </summary>
	private int preEquipAcc2;

	/// <summary>
	/// Index chosen at step1: 0 selects equipment mode, any other value selects soul mode in both
	/// step2 and step3.
	/// </summary>
	[HideInInspector]
	public int step1Idx;

	/// <summary>
	/// Index chosen at step2 in equipment mode: 0 shows current equipment, 1 lists weapons, 2
	/// accessory slot 1, 3 accessory slot 2. back() replays step3 with it.
	/// </summary>
	[HideInInspector]
	public int step2Idx;

	/// <summary>
	/// Index passed to step4, kept for later steps.
	/// </summary>
	[HideInInspector]
	public int step3Idx;

	/// <summary>
	/// Index passed to step5, kept for later steps.
	/// </summary>
	[HideInInspector]
	public int step4Idx;

	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Builds the top level with two buttons. It re-enables the back button, which back() disables
	/// while leaving from step2.
	/// </summary>
	public override void step1 ()
	{
		GameObject.FindWithTag ("BackButton").GetComponent<Button> ().interactable = true;

		state = MenuState.step1;

		//ボタン削除
		GameObject[] objects = GameObject.FindGameObjectsWithTag ("MenuButton");
		// Old buttons are destroyed before new ones are added, so the grid holds only this step's
		// buttons.
		foreach (GameObject nowObject in objects) {
			Object.Destroy (nowObject);
		}

		//親取得
		GameObject parent = GameObject.Find ("Content");
		// Two columns of 180x120 cells hold the two mode buttons side by side.
		parent.GetComponent<GridLayoutGroup> ().constraintCount = 2;
		parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (180f, 120f);

		//テキスト
		GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("SubText").GetComponent<Text> ().text = "所持 G:" + DataManagerScript.Instance.userData.gold + "\n所持SS:" + DataManagerScript.Instance.userData.soul;
		// The sub text shows gold and soul counts from userData. The detail text is filled by
		// CommonManagerScript from the current equipment.
		GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = CommonManagerScript.Instance.GetEquipDetailText ();

		//変更
		GameObject chgButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		// The idx set here is what the button passes back to step2, so 0 and 1 must match the
		// branch test there.
		chgButton.GetComponent<Step1ButtonScript> ().idx = 0;
		chgButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装備変更";
		chgButton.transform.SetParent (parent.transform, false);

		GameObject useButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep1Button") as GameObject);
		useButton.GetComponent<Step1ButtonScript> ().idx = 1;
		useButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "ソウルを宿す";
		useButton.transform.SetParent (parent.transform, false);

		// Looks up the soul whose seq equals userData.soulSeq. SingleOrDefault expects at most one
		// match.
		var soul = DataManagerScript.Instance.soulData.Where (sd => sd.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault ();

		// Takes the snapshot that back() later compares with the live soul to detect any change
		// made during this menu session.
		preEquipSoul = soul.seq;
		preEquipWeapon = soul.weaponSeq;
		preEquipAcc1 = soul.acc1Seq;
		preEquipAcc2 = soul.acc2Seq;
	}

	/// <summary>
	/// Enters the second level for the mode chosen at step1 and stores that mode in step1Idx for
	/// step3 and back().
	/// </summary>
	public override void step2 (int idx)
	{
		state = MenuState.step2;
		step1Idx = idx;

		//ボタン削除
		GameObject[] objects = GameObject.FindGameObjectsWithTag ("MenuButton");
		foreach (GameObject nowObject in objects) {
			Object.Destroy (nowObject);
		}

		//親取得
		GameObject parent = GameObject.Find ("Content");

		//装備変更
		if (step1Idx == 0) {
			// Equipment mode uses two columns for its four option buttons.
			parent.GetComponent<GridLayoutGroup> ().constraintCount = 2;
			parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (180f, 120f);

			//テキスト
			GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("SubText").GetComponent<Text> ().text = "装備を選択してください";

			//装備確認
			GameObject chgButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			// Button idx values 0 to 3 become step2Idx in step3 and choose the switch case there.
			chgButton.GetComponent<Step2ButtonScript> ().idx = 0;
			chgButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装備確認";
			chgButton.transform.SetParent (parent.transform, false);

			GameObject useButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			useButton.GetComponent<Step2ButtonScript> ().idx = 1;
			useButton.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "武器";
			useButton.transform.SetParent (parent.transform, false);

			GameObject useButton1 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			useButton1.GetComponent<Step2ButtonScript> ().idx = 2;
			useButton1.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装身具1";
			useButton1.transform.SetParent (parent.transform, false);

			GameObject useButton2 = Instantiate (Resources.Load ("Prefabs/Menu/Button/NormalStep2Button") as GameObject);
			useButton2.GetComponent<Step2ButtonScript> ().idx = 3;
			useButton2.transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = "装身具2";
			useButton2.transform.SetParent (parent.transform, false);

			GameObject Menu = GameObject.FindGameObjectWithTag ("Menu");
			// Puts the surrounding MenuScript into its Detail state while the equipment options
			// are shown.
			Menu.GetComponent<MenuScript> ().state = MenuScript.StateType.Detail;
		}

		//ソウルを宿す
		else {
			// Soul mode uses one wide column, since each soul button shows an image, a name and
			// parameter text.
			parent.GetComponent<GridLayoutGroup> ().constraintCount = 1;
			parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360f, 120f);

			//テキスト
			GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("SubText").GetComponent<Text> ().text = "ソウルを選択してください";
			GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = CommonManagerScript.Instance.GetEquipDetailText ();

			//ソウル総当たり
			var list = DataManagerScript.Instance.soulData
				.Join (
					DataManagerScript.Instance.masterData.soulMaster,
					sd => sd.soulSeq,
					sm => sm.seq,
					(sd, sm) => new { sd, sm }
				)
				.OrderBy (a => a.sm.sortNo)
				.Select (a => new { a.sd, a.sm })
				.ToList ();

			// Running counter that gives each soul button the same index as its entry in soulData.
			int i = 0;

			// Clearing keeps soulData aligned with the new buttons. Stale entries would shift
			// every index used by step3.
			soulData.Clear ();
			// The snapshot soul seq is reset here on every entry to soul mode. So back() only
			// detects changes made since this point, not since step1.
			preEquipSoul = DataManagerScript.Instance.userData.soulSeq;

			//回す
			foreach (var node in list) {
				// Souls are visited in ascending master sortNo, because the owned soul list was
				// inner-joined with the master list and ordered before this loop.
				GameObject useButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/SoulStatusButton") as GameObject);

				soulData.Add (node.sd);

				// Example: the third soul in sort order gets idx 2, and step3(2) then reads
				// soulData[2].
				useButton.GetComponent<Step2ButtonScript> ().idx = i;

				useButton.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + node.sm.fileName);
				useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = node.sm.name;
				useButton.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetSoulParamText (node.sm, node.sd);

				useButton.transform.SetParent (parent.transform, false);

				//保持武器セット
				if (DataManagerScript.Instance.userData.soulSeq == node.sd.seq) {
					// For the currently used soul, the full snapshot is taken again, including its
					// weapon and accessory seqs.
					preEquipSoul = node.sd.seq;
					preEquipWeapon = node.sd.weaponSeq;
					preEquipAcc1 = node.sd.acc1Seq;
					preEquipAcc2 = node.sd.acc2Seq;
				
					//装備中は押せなくする
					useButton.GetComponent<Button> ().interactable = false;
				}

				// Incremented only after the button and the soulData entry are both added, so the
				// two stay in step.
				i++;
			}
		}
	}

	/// <summary>
	/// Either applies a soul choice directly, in soul mode, or moves to the third level of
	/// equipment mode. In soul mode state stays at step2, so back() from here exits to step1's save
	/// check.
	/// </summary>
	public override void step3 (int idx)
	{
		//ソウルを宿す
		if (step1Idx == 1) {
		
			//現在と違う時だけ動かす
			if (DataManagerScript.Instance.userData.soulSeq != soulData [idx].seq) {
				// Selecting the soul already in use does nothing. Otherwise userData.soulSeq
				// changes at once, before any save.
				DataManagerScript.Instance.userData.soulSeq = soulData [idx].seq;

				// Only the chosen soul's button is disabled, matching step2 where the soul in use
				// cannot be pressed.
				foreach (GameObject nowObject in GameObject.FindGameObjectsWithTag ("MenuButton")) {
					if (nowObject.GetComponent<Step2ButtonScript> ().idx == idx) {
						nowObject.GetComponent<Button> ().interactable = false;
					} else {
						nowObject.GetComponent<Button> ().interactable = true;
					}
				}

				//キャラを壊す
				GameObject parent = GameObject.Find ("Player");
				// Every direct child of Player tagged Character is destroyed, so only the newly
				// built model remains.
				foreach (Transform childTransform in parent.transform) {
					GameObject chrObject = childTransform.gameObject;
					if (chrObject.tag == "Character") {
						Object.Destroy (chrObject);
					}
				}

            // Finds the soul master entry for the new soulSeq. Its fileName names both the
            // character prefab and the model whose avatar is copied.
            var chr = DataManagerScript.Instance.soulData.Join(
						DataManagerScript.Instance.masterData.soulMaster,
						sd => sd.soulSeq,
						sm => sm.seq,
						(sd, sm) => new { sd, sm }
					)
					.Where(a => a.sd.seq == DataManagerScript.Instance.userData.soulSeq)
					.Select(a => a.sm)
					.SingleOrDefault();

            //新しいの生成
            EquipManagerScript ems = EquipManagerScript.Instance;

				// The new character is placed at Player's position and rotation and parented under
				// it, so it follows the player object.
				GameObject chrPrefab = Instantiate (Resources.Load ("Prefabs/Chr/" + chr.fileName)) as GameObject;

				chrPrefab.transform.position = parent.transform.position;
				chrPrefab.transform.rotation = parent.transform.rotation;
				chrPrefab.transform.parent = parent.transform;

            //アニメーター変更
            parent.GetComponent<TownPlayer>().anim.avatar = Instantiate(((GameObject)Resources.Load("Model/" + chr.fileName)).GetComponent<Animator>().avatar);

				//プレイヤーに反映
				CommonManagerScript.Instance.SetStatus ();
				// SetStatus is called before the detail text is rebuilt, so the text reflects the
				// new soul.
				GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = CommonManagerScript.Instance.GetEquipDetailText ();

            // Looks up the owned weapon equipped on the chosen soul. If no owned weapon has that
            // seq, the result is null and no weapon is attached.
            var weapon = DataManagerScript.Instance.weaponData.Join(
						DataManagerScript.Instance.masterData.weaponMaster,
						wd => wd.weaponSeq,
						wm => wm.seq,
						(wd, wm) => new { wd, wm }
					)
					.Where(a => a.wd.seq == soulData[idx].weaponSeq)
					.OrderBy(a => a.wd.sortNo)
					.Select(a => new { a.wd, a.wm })
					.SingleOrDefault();

            //武器がある場合
            if (weapon != null)
            {

                // wepType picks the weapon glow. 0 means none, 1 means rare, 2 to 7 the highest
                // chrData rate.
                int wepType = 0;
                // Each rate must be strictly greater than the best so far. With ties the earlier
                // rate in the order below wins, and all-zero rates leave wepType at its rare
                // value.
                int maxRate = 0;

                //最大レートの武器タイプを入れる　レアなら1、それ以外はレート
                if (weapon.wd.rare == 4)
                {
                    // A rarity of 4 gives type 1. Any positive rate below overrides it. Example:
                    // fireRate 10 and iceRate 20 give 2, then 3, so wepType ends as 3.
                    wepType = 1;
                }
                if (DataManagerScript.Instance.chrData.fireRate > maxRate)
                {
                    wepType = 2;
                    maxRate = DataManagerScript.Instance.chrData.fireRate;
                }
                if (DataManagerScript.Instance.chrData.iceRate > maxRate)
                {
                    wepType = 3;
                    maxRate = DataManagerScript.Instance.chrData.iceRate;
                }
                if (DataManagerScript.Instance.chrData.poisonRate > maxRate)
                {
                    wepType = 4;
                    maxRate = DataManagerScript.Instance.chrData.poisonRate;
                }
                if (DataManagerScript.Instance.chrData.thunderRate > maxRate)
                {
                    wepType = 5;
                    maxRate = DataManagerScript.Instance.chrData.thunderRate;
                }
                if (DataManagerScript.Instance.chrData.hpRate > maxRate)
                {
                    wepType = 6;
                    maxRate = DataManagerScript.Instance.chrData.hpRate;
                }
                if (DataManagerScript.Instance.chrData.spRate > maxRate)
                {
                    wepType = 7;
                    maxRate = DataManagerScript.Instance.chrData.spRate;
                }

                //メイン武器
                if (!string.IsNullOrEmpty(weapon.wm.fileName))
                {
                    // The main weapon is attached to the right-hand bone, found by its full path
                    // in the character's rig. That path must exist in every character prefab.
                    GameObject handsPoint = chrPrefab.transform.FindChild("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;

                    GameObject wepPrefab = Instantiate(Resources.Load("Prefabs/Weapon/" + weapon.wm.fileName) as GameObject);

                    // Position and rotation are taken from the hand bone first. Then the z angle
                    // is turned by 60 degrees and x scale is negated to mirror the model, then it
                    // is parented.
                    wepPrefab.transform.position = handsPoint.transform.position;
                    wepPrefab.transform.rotation = handsPoint.transform.rotation;

                    //弓とかは回転
                    wepPrefab.transform.eulerAngles += new Vector3(0, 0, 60);

                    wepPrefab.transform.localScale = new Vector3(wepPrefab.transform.localScale.x * -1, wepPrefab.transform.localScale.y, wepPrefab.transform.localScale.z);

                    // SetParent is called after the world pose is set. With Unity's default it
                    // keeps that world pose, so the weapon stays where it was placed.
                    wepPrefab.transform.SetParent(handsPoint.transform);

                    //レアなら光らす
                    if (wepType > 0)
                    {
                        // The effect type chosen above is applied only when it is above 0.
                        CommonManagerScript.Instance.SetWeaponEffect(wepPrefab, wepType);
                    }
                }

                //サブ武器
                if (!string.IsNullOrEmpty(weapon.wm.subName)) //サブ武器がある場合
                {
                    // A weapon with a subName gets a second model in the left hand. It is rotated
                    // by -60 degrees on z, the reverse of the right hand, and is not mirrored.
                    GameObject handsPoint = chrPrefab.transform.FindChild("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;

                    GameObject wepSubPrefab = Instantiate(Resources.Load("Prefabs/Weapon/" + weapon.wm.subName) as GameObject);
                    wepSubPrefab.transform.position = handsPoint.transform.position;
                    wepSubPrefab.transform.rotation = handsPoint.transform.rotation;

                    //弓とかは回転
                    wepSubPrefab.transform.eulerAngles += new Vector3(0, 0, -60);

                    wepSubPrefab.transform.SetParent(handsPoint.transform);

                    //レアなら発光
                    if (wepType > 0)
                    {
                        // The sub weapon gets the same glow type as the main weapon.
                        CommonManagerScript.Instance.SetWeaponEffect(wepSubPrefab, wepType);
                    }
                }
            }
        }
        }
        //装備見本表示
        else{
			// Equipment mode: records the level-2 choice so back() from step4 or step5 can rebuild
			// this screen.
			state = MenuState.step3;
			step2Idx = idx;

			//ボタン削除
			GameObject[] objects = GameObject.FindGameObjectsWithTag ("MenuButton");
			foreach (GameObject nowObject in objects) {
				Destroy (nowObject);
			}

			//親取得
			GameObject parent = GameObject.Find ("Content");
			// A single column of 360x150 cells holds the wider status rows used by every case
			// below.
			parent.GetComponent<GridLayoutGroup> ().constraintCount = 1;
			parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360f, 150f);

			// Reads the soul in use together with its master entry. Every case below filters or
			// displays against its slot seqs.
			var soul = DataManagerScript.Instance.soulData.Join (
				DataManagerScript.Instance.masterData.soulMaster,
				sd => sd.soulSeq,
				sm => sm.seq,
				(sd, sm) => new { sd, sm }
			)
			.Where (a => a.sd.seq == DataManagerScript.Instance.userData.soulSeq)
			.Select (a => new { a.sd, a.sm })
			.SingleOrDefault ();

			// Cases 0 to 3 match the idx values set on the four equipment-mode buttons in step2.
			switch (step2Idx) {

			//装備中を表示
			case 0:

				//テキスト
				GameObject.Find ("SubText").GetComponent<Text> ().text = "装備を確認してください";

				//ソウル
				GameObject useSoulButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);

				// The first row always shows the current soul, using the same text helper as the
				// soul list in step2.
				useSoulButton.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + soul.sm.fileName);
				useSoulButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = soul.sm.name;
				useSoulButton.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetSoulParamText (soul.sm, soul.sd);

				useSoulButton.transform.SetParent (parent.transform, false);

				//装備中武器の設定
				GameObject weaponNode;

				// The weapon lookup runs even for an empty slot. Its result is used only when
				// weaponSeq is not 0.
				var weapon = DataManagerScript.Instance.weaponData.Join (
					DataManagerScript.Instance.masterData.weaponMaster,
					wd => wd.weaponSeq,
					wm => wm.seq,
					(wd, wm) => new { wd, wm }
				)
				.Where (a => a.wd.seq == soul.sd.weaponSeq)
				.OrderBy (a => a.wd.sortNo)
				.Select (a => new { a.wd, a.wm })
				.SingleOrDefault ();

				//武器が装備されていたら
				if (soul.sd.weaponSeq != 0) {
					// A slot seq of 0 means nothing is equipped, so no row is added for it.
					weaponNode = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);

					weaponNode.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + weapon.wm.fileName);
					weaponNode.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = weapon.wm.name;
					// Parameter text is the weapon stats plus two skill names marked with up and
					// down arrows.
					weaponNode.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetWeaponParamText (weapon.wd) + "\n" + CommonManagerScript.Instance.GetSkillName (weapon.wd.weaponType, weapon.wd.equipSkill1) + "(↑)\n" + CommonManagerScript.Instance.GetSkillName (weapon.wd.weaponType, weapon.wd.equipSkill2) + "(↓)";

					weaponNode.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (weapon.wd.rare);

					weaponNode.transform.SetParent (parent.transform, false);
				}

				//装身具1が装備されていたら
				if (soul.sd.acc1Seq != 0) {

					//アクセサリ設定
					var acc1 = DataManagerScript.Instance.accData.Join (
						DataManagerScript.Instance.masterData.accMaster,
						ad => ad.accSeq,
						am => am.seq,
						(ad, am) => new { ad, am }
					)
					.Where (a => a.ad.seq == soul.sd.acc1Seq)
					.Select (a => new { a.ad, a.am })
					.SingleOrDefault ();

					// Accessory slot 1 gets a row in the same format as the weapon, with the name
					// colored by rarity.
					GameObject accNode = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);

					accNode.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + acc1.am.fileName);
					accNode.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = acc1.am.name;
					accNode.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (acc1.ad);

					accNode.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (acc1.ad.rare);

					accNode.transform.SetParent (parent.transform, false);
				}

				//装身具2が装備されていたら
				if (soul.sd.acc2Seq != 0) {

					//アクセサリ設定
					var acc2 = DataManagerScript.Instance.accData.Join (
						DataManagerScript.Instance.masterData.accMaster,
						ad => ad.accSeq,
						am => am.seq,
						(ad, am) => new { ad, am }
					)
					.Where (a => a.ad.seq == soul.sd.acc2Seq)
					.Select (a => new { a.ad, a.am })
					.SingleOrDefault ();

					// Accessory slot 2 gets a row built the same way as slot 1.
					GameObject accNode = Instantiate (Resources.Load ("Prefabs/Menu/Button/WideStatusNode") as GameObject);

					accNode.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + acc2.am.fileName);
					accNode.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = acc2.am.name;
					accNode.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (acc2.ad);

					accNode.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (acc2.ad.rare);

					accNode.transform.SetParent (parent.transform, false);
				}
				break;

			//装備武器
			case 1:

				// Repeats the grid settings made before the switch. The layout is the same as for
				// case 0.
				parent.GetComponent<GridLayoutGroup> ().constraintCount = 1;
				parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (360f, 150f);

				//テキスト
				GameObject.Find ("SubText").GetComponent<Text> ().text = "武器を選択してください";

                //武器データ取得 現在もってる武器と、ソウルに装備している武器以外を取得
                var equipinfo = DataManagerScript.Instance.weaponData.Join(
				DataManagerScript.Instance.masterData.weaponMaster,
				wd => wd.weaponSeq,
				wm => wm.seq,
				(wd, wm) => new { wd, wm }
			)
            .Where(a => !DataManagerScript.Instance.soulData.Any(c => a.wd.seq == c.weaponSeq) || a.wd.seq == soul.sd.weaponSeq)
            .OrderBy(a => a.wd.sortNo)
            .Select(a => new { a.wd, a.wm })
            .ToList();

				foreach (var node in equipinfo) {
					GameObject useButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/EquipWeaponButton") as GameObject);

					// The button carries both the owned weapon record and its master entry, for
					// whatever its own script does when pressed.
					useButton.GetComponent<EquipWeaponButtonScript> ().weaponData = node.wd;
					useButton.GetComponent<EquipWeaponButtonScript> ().weaponMaster = node.wm;

					useButton.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + node.wm.fileName);
					useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = node.wm.name;
					useButton.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetWeaponParamText (node.wd) + "\n" + CommonManagerScript.Instance.GetSkillName (node.wd.weaponType, node.wd.equipSkill1) + "(↑)\n" + CommonManagerScript.Instance.GetSkillName (node.wd.weaponType, node.wd.equipSkill2) + "(↓)";

					useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (node.wd.rare);

					useButton.transform.SetParent (parent.transform, false);
				}
				break;

			//装身具1
			case 2:

				//テキスト
				GameObject.Find ("SubText").GetComponent<Text> ().text = "装身具を選択してください";

                // && binds tighter than ||, so an accessory is listed if it is free on every soul
                // and is not this soul's slot 2, or if it is this soul's slot 1.
                var acc3equip = DataManagerScript.Instance.accData.Join(
				DataManagerScript.Instance.masterData.accMaster,
				acc => acc.accSeq,
				acm => acm.seq,
				(acc, acm) => new { acc, acm }
			)
            .Where(a => a.acc.seq != soul.sd.acc2Seq && !DataManagerScript.Instance.soulData.Any(c => a.acc.seq == c.acc1Seq || a.acc.seq == c.acc2Seq) || a.acc.seq == soul.sd.acc1Seq)
            .OrderBy(a => a.acc.sortNo)
            .Select(a => new { a.acc, a.acm })
            .ToList();

				foreach (var node in acc3equip) {
					// Slot 1 uses its own button prefab, EquipAccButton1. Only accData is passed,
					// and the name shown comes from the owned record, not the master entry.
					GameObject useButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/EquipAccButton1") as GameObject);

					useButton.GetComponent<EquipAccButtonScript> ().accData = node.acc;

					useButton.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + node.acm.fileName);
					useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = node.acc.name;
					useButton.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (node.acc);

					useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (node.acc.rare);

					useButton.transform.SetParent (parent.transform, false);
				}
				break;

			//装身具2
			case 3:
				//テキスト
				GameObject.Find ("SubText").GetComponent<Text> ().text = "装身具を選択してください";

                // Mirror of the slot-1 filter. An accessory is listed if it is free and is not
                // this soul's slot 1, or if it is this soul's slot 2.
                var acc4equip = DataManagerScript.Instance.accData.Join(
				DataManagerScript.Instance.masterData.accMaster,
				acc => acc.accSeq,
				acm => acm.seq,
				(acc, acm) => new { acc, acm }
			)
            .Where(a => a.acc.seq != soul.sd.acc1Seq && !DataManagerScript.Instance.soulData.Any(c => a.acc.seq == c.acc1Seq || a.acc.seq == c.acc2Seq) || a.acc.seq == soul.sd.acc2Seq)
            .OrderBy(a => a.acc.sortNo)
            .Select(a => new { a.acc, a.acm })
            .ToList();

				foreach (var node in acc4equip) {
					// Slot 2 uses the EquipAccButton2 prefab, the only difference from the slot-1
					// list.
					GameObject useButton = Instantiate (Resources.Load ("Prefabs/Menu/Button/EquipAccButton2") as GameObject);

					useButton.GetComponent<EquipAccButtonScript> ().accData = node.acc;

					useButton.transform.FindChild ("Image").gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Sprite/" + node.acm.fileName);
					useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().text = node.acc.name;
					useButton.transform.FindChild ("ParamText").gameObject.GetComponent<Text> ().text = CommonManagerScript.Instance.GetAccParamText (node.acc);

					useButton.transform.FindChild ("NameText").gameObject.GetComponent<Text> ().color = CommonManagerScript.Instance.GetRareColor (node.acc.rare);

					useButton.transform.SetParent (parent.transform, false);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Clears the buttons and switches to a two-column grid but adds no buttons; the index is kept
	/// in step3Idx.
	/// </summary>
	public override void step4 (int idx)
	{
		state = MenuState.step4;
		step3Idx = idx;

		//ボタン削除
		GameObject[] objects = GameObject.FindGameObjectsWithTag ("MenuButton");
		foreach (GameObject nowObject in objects) {
			Destroy (nowObject);
		}

		//親取得
		GameObject parent = GameObject.Find ("Content");
		// Same 180x120 two-column layout as step1.
		parent.GetComponent<GridLayoutGroup> ().constraintCount = 2;
		parent.GetComponent<GridLayoutGroup> ().cellSize = new Vector2 (180, 120);
	}

	public override void step5 (int idx)
	{

		// Only records state and index; back() from this state rebuilds the step3 screen.
		state = MenuState.step5;
		step4Idx = idx;
	}

	public override void step6 (int idx)
	{
	}

	public override void step7 (int idx)
	{
	}

	public override void step8 (int idx)
	{
	}

	/// <summary>
	/// Moves back one level according to state. Only step1 and step2 do more than replay an earlier
	/// step.
	/// </summary>
	public override void back ()
	{
		switch (state) {
		// From the top level the menu closes: UI removed, equip camera off, weapons removed,
		// movement restored, closet closed, banner shown.
		case MenuState.step1:

			//メニュー削除
			GameObject menuObj = GameObject.FindGameObjectWithTag ("Menu");
			// EquipCamera is looked up while still active. GameObject.Find does not return
			// inactive objects.
			GameObject equipObj = GameObject.Find ("EquipCamera");
			Object.Destroy (menuObj);
			equipObj.SetActive (false);

			//クローゼットカメラをリセット
			GameObject obj = GameObject.Find ("Player");
			GameObject chr = null;

			// Keeps the last Character-tagged child of Player if there are several. The hand bone
			// paths below are resolved on it.
			foreach (Transform childTransform in obj.transform) {
				GameObject chrObject = childTransform.gameObject;
				if (chrObject.tag == "Character") {
					chr = childTransform.gameObject;
				}
			}

			//武器を壊す
			GameObject weaponR = chr.transform.FindChild ("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
			// Only children tagged Weapon are removed from the right hand, so other objects on the
			// bone survive.
			foreach (Transform childTransform in weaponR.transform) {
				GameObject weaponObject = childTransform.gameObject;
				if (weaponObject.tag == "Weapon") {
					Object.Destroy (weaponObject);
				}
			}

			//武器を壊す
			GameObject weaponL = chr.transform.FindChild ("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
			// The left hand is cleared the same way, removing any sub weapon attached in step3.
			foreach (Transform childTransform in weaponL.transform) {
				GameObject weaponObject = childTransform.gameObject;
				if (weaponObject.tag == "Weapon") {
					Object.Destroy (weaponObject);
				}
			}

			//移動できるように
			obj.GetComponent<TownPlayer> ().menuFlg = false;

			//クローゼットを閉じる
			GameObject closet = GameObject.Find ("closetD(Clone)");
			// The closet is found by its instance name, and its "Open" animator flag is cleared to
			// play the closing state.
			Animator CAnim = closet.GetComponent<Animator> ();
			CAnim.SetBool ("Open", false);

			AdMobManagerScript.Instance.ShowBanner ();
			break;
		// Leaving step2 ends the selection. Buttons and the back button are disabled first, so
		// nothing can be pressed while the equip call runs.
		case MenuState.step2:

			GameObject[] objects = GameObject.FindGameObjectsWithTag ("MenuButton");
			foreach (GameObject nowObject in objects) {
				nowObject.GetComponent<Button> ().interactable = false;
			}
			GameObject.FindWithTag ("BackButton").GetComponent<Button> ().interactable = false;

			//装備が変わっているか
			var soul = DataManagerScript.Instance.soulData.Join (
				DataManagerScript.Instance.masterData.soulMaster,
				sd => sd.soulSeq,
				sm => sm.seq,
				(sd, sm) => new { sd, sm }
			)
			.Where (a => a.sd.seq == DataManagerScript.Instance.userData.soulSeq)
			.Select (a => new { a.sd, a.sm })
			.SingleOrDefault ();

			// The save runs if the soul or any of its three slot seqs differs from the snapshot.
			// Example: changing only accessory slot 2 from 0 to 12 is enough to trigger it.
			if (preEquipSoul != DataManagerScript.Instance.userData.soulSeq || preEquipWeapon != soul.sd.weaponSeq || preEquipAcc1 != soul.sd.acc1Seq || preEquipAcc2 != soul.sd.acc2Seq) {
				// Both calls receive this controller.
				CommonManagerScript.Instance.EquipItem (this);
			} else {
				CommonManagerScript.Instance.EquipItemAfter (this);
			}
			break;
		// From a step3 screen, step2 is rebuilt with the stored mode. In equipment mode step2
		// leaves the snapshot as it is.
		case MenuState.step3:
			step2 (step1Idx);
			break;
		// step4 and step5 both return to the step3 screen for the stored step2Idx.
		case MenuState.step4:
			step3 (step2Idx);
			break;
		case MenuState.step5:
			step3 (step2Idx);
			break;
		// Steps 6 to 8 have no back behavior.
		case MenuState.step6:
			break;
		case MenuState.step7:
			break;
		case MenuState.step8:
			break;
		}
	}

	/// <summary>
	/// Builds a string of cnt star characters. Example: 3 gives "★★★"; zero or a negative count
	/// gives an empty string.
	/// </summary>
	private string GetRareName (int cnt)
	{
		string name = string.Empty;

		for (int i = 0; i < cnt; i++) {
			name += "★";
		}

		// The result grows by one character per loop pass, starting from an empty string.
		return name;
	}
}
