/*
 * Persistent singleton that keeps state which must survive scene loads, such as carried HP/SP, the
 * companion choice, event numbers, flags and options, plus shared routines. SetStatus rebuilds
 * character stats by summing the soul, weapon and accessories through CalcStatus and AddAbility,
 * then regenerates every companion with InitCompanion. Equipment changes and event progress are
 * posted by coroutines that continue only when the reply has no error and does not start with ERR.
 * Item generation rolls stats into a WWWForm, and drops spawn DropItem prefabs around the source
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// 共通マネージャ
// シーンをまたぐ状態(HP/SP、イベント番号、各種フラグ、設定)と、
// ステータス計算・装備・ドロップ・テキスト作成・通信エラー表示など共通の処理を持つ
//
// 追加したサーバー側の受け口(既存のPHPにないもの)
//   update_equip.php : userSeq, mainSoulSeq, soulSeq, weaponSeq, acc1Seq, acc2Seq → "OK" / "ERR..."
//   update_event.php : userSeq, eventLayer                                        → "OK" / "ERR..."
// SetWeaponData / SetAccData がフォームに足す項目(n は 1 から。リザルトでは武器と装飾品が同じフォームに入るので頭に種類を付ける)
//   武器   : weaponSeq_n, weaponType_n, weaponRare_n, weaponName_n, weaponHp_n, weaponSp_n, weaponAtk_n, weaponDef_n,
//            weaponAcc_n, weaponEva_n, weaponSpAbility1_n..3_n, weaponSpValue1_1_n..3_3_n,
//            weaponEquipSkill1_n, weaponEquipSkill2_n, weaponGold_n
//   装飾品 : accSeq_n, accRare_n, accName_n, accHp_n ... accEva_n, accSpAbility1_n.., accSpValue1_1_n.., accGold_n
// 能力SEQ(ソウル・武器・装飾品の特殊/一般能力共通)
//   1:クリティカル率 2:ガード率 3:先制率 4:SP消費減少 5:回復量 6:雷 7:火 8:氷 9:毒 10:HP回復 11:SP回復
public class CommonManagerScript : MonoBehaviour
{
	// シングルトン
	public static CommonManagerScript Instance { get; private set; }

	// イベントカメラの基準位置(ボス部屋)
	public const float X_DEF = 9.0f;
	public const float Y_DEF = 0.0f;

	// 接続先のDBバージョン
	private const string SQL_VERSION = "v100";

	// Android版の現在のバージョン(システムマスタの方が新しければ更新を促す)
	[System.NonSerialized]
	public int androidCurrentVersiton = 1;

	// 迷宮に持ち込むHP/SP(-1:全回復)
	[System.NonSerialized]
	public int hp;
	/// <summary>
	/// NonSerialized keeps Unity from saving these public fields with the object, so each run
	/// starts from the values set in code; sp, like hp, uses -1 for full recovery.
	/// </summary>
	[System.NonSerialized]
	public int sp;
	// 連れて行く仲間(DataManagerScript.comDataの番号、-1:なし)
	[System.NonSerialized]
	public int cmpNum = -1;
	// 再生するイベントとそのマップ
	[System.NonSerialized]
	public int eventNo;
	/// <summary>
	/// Set together with eventNo by SetEvent; both take a fixed fallback pair when the layer has no
	/// event.
	/// </summary>
	[System.NonSerialized]
	public int eventMapNo;
	// 特干カウント
	[System.NonSerialized]
	public float timerCount;
	[System.NonSerialized]
	public bool bossFlg;		// ボス戦
	[System.NonSerialized]
	public bool battleFlg;		// 戦闘中(中断からの再開)
	[System.NonSerialized]
	public bool escapeFlg;		// 脱出した
	[System.NonSerialized]
	public bool browsingFlg;	// 宿屋でイベント閲覧中
	[System.NonSerialized]
	public bool eventEndFlg;	// イベントを終えた(スキップ)
	[System.NonSerialized]
	public bool maouScdFlg;		// 魔王第二形態
	// 設定
	[System.NonSerialized]
	public OptionData optData = new OptionData();

	// 宿屋のイベント一覧(イベントNo1～45 = 階層-3～41)のイベント番号とマップ
	private static readonly int[,] EVENT_TABLE = {
		{ 1, 1 }, { 2, 1 }, { 3, 2 }, { 4, 3 }, { 7, 3 }, { 6, 4 }, { 9, 3 }, { 12, 6 }, { 40, 1 }, { 8, 3 },
		{ 14, 4 }, { 22, 3 }, { 13, 6 }, { 34, 1 }, { 15, 3 }, { 20, 4 }, { 26, 6 }, { 16, 6 }, { 36, 11 }, { 21, 4 },
		{ 23, 3 }, { 17, 4 }, { 18, 6 }, { 51, 11 }, { 44, 6 }, { 19, 6 }, { 46, 3 }, { 45, 6 }, { 39, 12 }, { 48, 3 },
		{ 27, 6 }, { 47, 3 }, { 28, 6 }, { 42, 12 }, { 24, 3 }, { 25, 3 }, { 52, 9 }, { 31, 6 }, { 54, 13 }, { 29, 6 },
		{ 49, 3 }, { 50, 3 }, { 55, 13 }, { 58, 13 }, { 59, 2 }
	};

	// 能力名(マスタに名前がない時)
	private static readonly string[] ABILITY_NAME = { "", "クリティカル", "ガード", "先制", "SP消費減少", "回復量", "雷", "火", "氷", "毒", "HP回復", "SP回復" };
	// 武器種
	private static readonly string[] WEAPON_TYPE_NAME = { "片手剣", "両手剣", "双剣", "槍", "杖" };
	// 武器ごとの攻撃技
	private static readonly string[] ATTACK_SKILL_NAME = { "十字斬り", "回転斬り", "乱れ斬り", "突進突き", "アルカナショット" };
	// 共通スキル(1～6)
	private static readonly string[] SKILL_NAME = { "", "構え", "狩人の舞", "狂戦士の構え", "照準モード", "ハネカエシ", "バックステップ" };
	// 武器エフェクト(1:レジェンド 2:火 3:氷 4:毒 5:雷 6:HP 7:SP)
	private static readonly string[] WEAPON_EFFECT = { "", "LegendAura", "FireAura", "IceAura", "PoisonAura", "ThunderAura", "HpAura", "SpAura" };
	// レア度ごとの能力倍率
	private static readonly float[] RARE_RATE = { 1.0f, 1.0f, 1.1f, 1.25f, 1.5f };

	/// <summary>
	/// Scene name seen on the previous frame; it starts null, so the first Update always counts as
	/// a scene change.
	/// </summary>
	private string lastScene;

	/// <summary>
	/// Only the first instance survives: any later copy destroys itself before it can set Instance,
	/// so every caller reaches the same persisted object.
	/// </summary>
	void Awake ()
	{
		if (Instance != null) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Update ()
	{
		//街に戻ったら次の迷宮のためにHP/SPとフラグを戻す
		string sceneName = SceneManager.GetActiveScene ().name;
		// Acts once per scene change rather than every frame, so values changed while in town are
		// not reset again.
		if (sceneName != lastScene) {
			lastScene = sceneName;
			if (sceneName == "MainScene") {
				// HP is reset to the computed maximum while SP gets the -1 full-recovery marker,
				// so the next dungeon starts fresh whenever MainScene is entered from any scene.
				hp = DataManagerScript.Instance.chrData.hp;
				sp = -1;
				bossFlg = false;
				escapeFlg = false;
				battleFlg = false;
			}
		}
	}

	//----------------------------------------------------------------------------
	// 通信・設定
	//----------------------------------------------------------------------------

	// URLに入れるDBバージョン
	public string GetSqlVersion {
		get { return SQL_VERSION; }
	}

	// 通信エラー：サーバーの返したメッセージを指定のTextかエラーボックスに出す
	public void connectErrFunc (string text, Text errText = null)
	{
		// A null or empty reply, for example from a failed request with no text, falls back to the
		// generic network message.
		string message = string.IsNullOrEmpty (text) ? "通信エラーが発生しました。\n電波の良い所で再度お試しください。" : text;
		Debug.Log ("通信エラー:" + message);

		// When a target Text is given, the message goes only there and no popup is created.
		if (errText != null) {
			errText.text = message;
			return;
		}

		GameObject canvas = GameObject.Find ("Canvas");
		// No popup is made without a Canvas, and at most one exists at a time; Instantiate names
		// copies with a (Clone) suffix, which this lookup relies on.
		if (canvas == null || GameObject.Find ("ErrorBox(Clone)") != null) {
			return;
		}
		GameObject box = Instantiate (Resources.Load ("Prefabs/Menu/ErrorBox") as GameObject);
		// The box is parented under Canvas/MainPanel, then scaled and centred; SetParent keeps the
		// world position, so anchoredPosition is reset explicitly.
		box.transform.SetParent (canvas.transform.FindChild ("MainPanel"));
		box.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		box.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
		box.transform.FindChild ("ErrorText").GetComponent<Text> ().text = message;
	}

	// 設定の保存と反映
	public void SaveOption ()
	{
		// Writes the options and flushes PlayerPrefs, then applies fps and both mixer volumes; the
		// mixer part is skipped when LoadObjScript or its mixer is absent.
		SaveManagerScript.Save<OptionData> ("OptionData", optData);
		PlayerPrefs.Save ();

		Application.targetFrameRate = optData.fps;
		if (LoadObjScript.Instance != null && LoadObjScript.Instance.audiomixer != null) {
			LoadObjScript.Instance.audiomixer.SetFloat ("BGMVolume", GetDecibelConversion (optData.bgm));
			LoadObjScript.Instance.audiomixer.SetFloat ("SEVolume", GetDecibelConversion (optData.se));
		}
	}

	// 設定の読み込み(無ければ初期値)
	public void LoadOption ()
	{
		optData = SaveManagerScript.Load<OptionData> ("OptionData");
		if (optData == null) {
			optData = new OptionData ();
		}
		// Only the frame rate is applied here.
		Application.targetFrameRate = optData.fps;
	}

	// 音量(0～1)をデシベル(-80～0)に
	public float GetDecibelConversion (float volume)
	{
		// Values at or below 0.0001 map to -80 dB, which is what the formula gives at exactly
		// 0.0001, so the curve has no jump; log10 of 0 would be negative infinity.
		if (volume <= 0.0001f) {
			return -80f;
		}
		// Example: 0.5 gives 20*log10(0.5), about -6 dB; 1 and anything above it give 0 dB because
		// of the Min.
		return 20f * Mathf.Log10 (Mathf.Min (volume, 1f));
	}

	//----------------------------------------------------------------------------
	// ステータス
	//----------------------------------------------------------------------------

	// 主人公のステータス(今のソウル＋装備)を計算し、仲間も作り直す
	public void SetStatus ()
	{
		DataManagerScript dm = DataManagerScript.Instance;
		// The main soul is the one whose seq equals userData.soulSeq; it must exist, because the
		// next call reads its fields.
		SoulData soul = dm.soulData.FirstOrDefault (s => s.seq == dm.userData.soulSeq);
		SetStatus (dm.chrData, soul);
		// Copies the new maximums into the carried HP/SP, so calling this also restores both to
		// full.
		hp = dm.chrData.hp;
		sp = dm.chrData.sp;
		// Companions are rebuilt last, so comData reflects any equipment that was just changed.
		InitCompanion ();
	}

	// ソウルに装備している武器・装飾品を合わせたステータスをcdに入れる
	public void SetStatus (ChrData cd, SoulData soul)
	{
		DataManagerScript dm = DataManagerScript.Instance;
		// A slot value of 0 means empty; the != 0 guard keeps an empty slot from matching any
		// item, and an ID with no matching item also yields null.
		WeaponData weapon = dm.weaponData.FirstOrDefault (w => soul.weaponSeq != 0 && w.seq == soul.weaponSeq);
		AccData acc1 = dm.accData.FirstOrDefault (a => soul.acc1Seq != 0 && a.seq == soul.acc1Seq);
		AccData acc2 = dm.accData.FirstOrDefault (a => soul.acc2Seq != 0 && a.seq == soul.acc2Seq);
		CalcStatus (cd, soul, weapon, acc1, acc2);
	}

	// 仲間のステータス(仲間の装備で)
	public void SetCompanionStatus (CompanionData cmp)
	{
		// InitCompanion stores blank objects for empty slots, so a weaponSeq or accSeq of 0 is
		// turned back into null here before summing.
		WeaponData weapon = (cmp.wepData.weaponSeq != 0) ? cmp.wepData : null;
		AccData acc1 = (cmp.acc1Data.accSeq != 0) ? cmp.acc1Data : null;
		AccData acc2 = (cmp.acc2Data.accSeq != 0) ? cmp.acc2Data : null;
		CalcStatus (cmp.chrData, cmp.soulData, weapon, acc1, acc2);
	}

	private void CalcStatus (ChrData cd, SoulData soul, WeaponData w, AccData a1, AccData a2)
	{
		MasterData md = DataManagerScript.Instance.masterData;
		// A soul with no master row gets a fresh SoulMaster, so its ability fields come from that
		// type's defaults.
		SoulMaster sm = md.soulMaster.FirstOrDefault (m => m.seq == soul.soulSeq) ?? new SoulMaster ();
		// The weapon master is looked up before w is replaced by a blank, so an empty slot never
		// picks up a master's guard rate.
		WeaponMaster wm = (w == null) ? null : md.weaponMaster.FirstOrDefault (m => m.seq == w.weaponSeq);
		// Null slots become blank objects, so the sums below need no null checks.
		w = w ?? new WeaponData ();
		a1 = a1 ?? new AccData ();
		a2 = a2 ?? new AccData ();

		cd.name = soul.name;
		// HP has a floor of 1 and the other stats a floor of 0, so negative bonuses can lower
		// stats but never push them below that. Example: soul atk 30, weapon +12 and accessories
		// -5 and 0 give 37.
		cd.hp = Mathf.Max (1, (int)soul.hp + w.hp + a1.hp + a2.hp);
		cd.sp = Mathf.Max (0, (int)soul.sp + w.sp + a1.sp + a2.sp);
		cd.atk = Mathf.Max (0, (int)soul.atk + w.atk + a1.atk + a2.atk);
		cd.def = Mathf.Max (0, (int)soul.def + w.def + a1.def + a2.def);
		cd.acc = Mathf.Max (0, (int)soul.acc + w.acc + a1.acc + a2.acc);
		cd.eva = Mathf.Max (0, (int)soul.eva + w.eva + a1.eva + a2.eva);
		cd.sortNo = soul.sortNo;

		//ソウルの特殊能力
		cd.spAbility1 = sm.uqAbility1; cd.spValue1_1 = sm.uqValue1_1; cd.spValue1_2 = sm.uqValue1_2; cd.spValue1_3 = sm.uqValue1_3;
		cd.spAbility2 = sm.uqAbility2; cd.spValue2_1 = sm.uqValue2_1; cd.spValue2_2 = sm.uqValue2_2; cd.spValue2_3 = sm.uqValue2_3;
		cd.spAbility3 = sm.uqAbility3; cd.spValue3_1 = sm.uqValue3_1; cd.spValue3_2 = sm.uqValue3_2; cd.spValue3_3 = sm.uqValue3_3;

		//能力による補正
		cd.critRate = cd.guardRate = cd.silentFootRate = cd.spCostRate = cd.recoverRate = 0;
		// The rates are zeroed before summing, so calling CalcStatus again on the same ChrData
		// does not count abilities twice.
		cd.thunderRate = cd.fireRate = cd.iceRate = cd.poisonRate = cd.hpRate = cd.spRate = 0;
		// Only the first value of each ability feeds the rates; the second and third values are
		// copied above but not summed. The soul's unique and general abilities, the weapon's three
		// and each accessory's three all stack.
		AddAbility (cd, sm.uqAbility1, sm.uqValue1_1);
		AddAbility (cd, sm.uqAbility2, sm.uqValue2_1);
		AddAbility (cd, sm.uqAbility3, sm.uqValue3_1);
		AddAbility (cd, sm.genAbility1, sm.genValue1_1);
		AddAbility (cd, sm.genAbility2, sm.genValue2_1);
		AddAbility (cd, sm.genAbility3, sm.genValue3_1);
		AddAbility (cd, w.spAbility1, w.spValue1_1);
		AddAbility (cd, w.spAbility2, w.spValue2_1);
		AddAbility (cd, w.spAbility3, w.spValue3_1);
		foreach (AccData a in new AccData[] { a1, a2 }) {
			AddAbility (cd, a.spAbility1, a.spValue1_1);
			AddAbility (cd, a.spAbility2, a.spValue2_1);
			AddAbility (cd, a.spAbility3, a.spValue3_1);
		}
		// The weapon type's own guard rate from its master is added on top of any guard ability.
		if (wm != null) {
			cd.guardRate += wm.guardRate;
		}
	}

	private void AddAbility (ChrData cd, int ability, int value)
	{
		// IDs follow the ability list in the header; 0 (an empty slot) and unknown IDs fall
		// through and change nothing.
		switch (ability) {
		case 1: cd.critRate += value; break;
		case 2: cd.guardRate += value; break;
		case 3: cd.silentFootRate += value; break;
		case 4: cd.spCostRate += value; break;
		case 5: cd.recoverRate += value; break;
		case 6: cd.thunderRate += value; break;
		case 7: cd.fireRate += value; break;
		case 8: cd.iceRate += value; break;
		case 9: cd.poisonRate += value; break;
		case 10: cd.hpRate += value; break;
		case 11: cd.spRate += value; break;
		}
	}

	// 仲間データ(全ソウル分、soulDataの順)を作る
	public void InitCompanion ()
	{
		DataManagerScript dm = DataManagerScript.Instance;
		// Cleared and refilled with one entry per soul in soulData order, the main soul included,
		// so a comData index equals that soul's index in soulData; cmpNum and getData.comIdx
		// depend on this.
		dm.comData.Clear ();
		foreach (SoulData soul in dm.soulData) {
			CompanionData cmp = new CompanionData ();
			cmp.soulData = soul;
			// Missing or empty slots get blank objects rather than null, which SetCompanionStatus
			// relies on.
			cmp.wepData = dm.weaponData.FirstOrDefault (w => soul.weaponSeq != 0 && w.seq == soul.weaponSeq) ?? new WeaponData ();
			cmp.acc1Data = dm.accData.FirstOrDefault (a => soul.acc1Seq != 0 && a.seq == soul.acc1Seq) ?? new AccData ();
			cmp.acc2Data = dm.accData.FirstOrDefault (a => soul.acc2Seq != 0 && a.seq == soul.acc2Seq) ?? new AccData ();
			SetCompanionStatus (cmp);
			dm.comData.Add (cmp);
		}
	}

	// 街で誘った仲間(cmpNum)を迷宮に出す。続きの階では getData の仲間を出す
	public void CreateCompanion ()
	{
		DataManagerScript dm = DataManagerScript.Instance;
		GetData gd = dm.getData;
		// saveKbn 0 is a fresh entry: the chosen companion is checked against comData and starts
		// at full HP and SP, and an invalid choice becomes -1.
		if (gd.saveKbn == 0) {
			//迷宮に入ったところ
			gd.comIdx = (cmpNum >= 0 && cmpNum < dm.comData.Count) ? cmpNum : -1;
			if (gd.comIdx >= 0) {
				gd.comHp = dm.comData [gd.comIdx].chrData.hp;
				gd.comSp = dm.comData [gd.comIdx].chrData.sp;
			}
		} else if (cmpNum < 0) {
			// On a resumed floor, the saved comIdx is adopted only when no companion was chosen in
			// this session.
			cmpNum = gd.comIdx;
		}
		// No companion spawns for index -1, for an index outside comData, or when the saved HP is
		// 0 or less.
		if (gd.comIdx < 0 || gd.comIdx >= dm.comData.Count || gd.comHp <= 0) {
			return;
		}

		GameObject obj = Instantiate (Resources.Load ("Prefabs/Chr/Companion") as GameObject);
		GameObject player = GameObject.Find ("Player");
		// Placed 1.5 units behind the object named Player and facing the same way; that object
		// must exist.
		obj.transform.position = player.transform.position - player.transform.forward * 1.5f;
		obj.transform.rotation = player.transform.rotation;
	}

	// 仲間メニューの装備変更を終える(サーバーへ保存してメニューに戻る)
	public void EquipItem (CmpMenuControllerScript menu, int comIdx)
	{
		CompanionData cmp = DataManagerScript.Instance.comData [comIdx];
		// The companion's stats are recomputed only after the server accepts the change; on
		// failure the menu stays where it is and an error is shown.
		StartCoroutine (UpdateEquip (cmp.soulData, () => {
			SetCompanionStatus (cmp);
			menu.step1 ();
		}));
	}

	// 装備メニューの装備変更を終える(サーバーへ保存してメニューに戻る)
	public void EquipItem (EQMenuControllerScript menu)
	{
		DataManagerScript dm = DataManagerScript.Instance;
		// The soul's slots must already hold the new choices, because UpdateEquip sends them as
		// they are.
		SoulData soul = dm.soulData.FirstOrDefault (s => s.seq == dm.userData.soulSeq);
		StartCoroutine (UpdateEquip (soul, () => EquipItemAfter (menu)));
	}

	// 装備変更後：ステータスを反映してメニューの最初に戻る
	public void EquipItemAfter (EQMenuControllerScript menu)
	{
		// SetStatus also resets the carried HP/SP and rebuilds all companions.
		SetStatus ();
		menu.step1 ();
	}

	private IEnumerator UpdateEquip (SoulData soul, System.Action after)
	{
		// Sends the main soul and the edited soul with its three slot IDs; the reply counts as
		// success when there is no transport error and the text does not start with ERR.
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField ("mainSoulSeq", DataManagerScript.Instance.userData.soulSeq);
		form.AddField ("soulSeq", soul.seq);
		form.AddField ("weaponSeq", soul.weaponSeq);
		form.AddField ("acc1Seq", soul.acc1Seq);
		form.AddField ("acc2Seq", soul.acc2Seq);
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/update_equip.php", GetSqlVersion), form.data);
		yield return result;

		if (result.error == null && !result.text.StartsWith ("ERR")) {
			after ();
		} else {
			// On failure the callback is skipped, and the server's text becomes the error message.
			connectErrFunc (result.text);
		}
	}

	//----------------------------------------------------------------------------
	// テキスト
	//----------------------------------------------------------------------------

	// 装備メニューの主人公のステータス
	public string GetEquipDetailText ()
	{
		return GetChrText (DataManagerScript.Instance.chrData);
	}

	// 仲間のステータス
	public string GetCompanionDetailText (CompanionData cmp)
	{
		return GetChrText (cmp.chrData);
	}

	private string GetChrText (ChrData cd)
	{
		// Base stats take three lines, then every non-zero rate follows.
		string text = cd.name + "\nHP:" + cd.hp + "　SP:" + cd.sp
			+ "\n攻撃:" + cd.atk + "　防御:" + cd.def
			+ "\n命中:" + cd.acc + "　回避:" + cd.eva;
		// Slot 0 is a dummy, so each index matches ABILITY_NAME and the ability IDs. Example: crit
		// 5 and fire -3 add a new line with crit +5%, a space, then fire -3%.
		int[] rates = { 0, cd.critRate, cd.guardRate, cd.silentFootRate, cd.spCostRate, cd.recoverRate,
			cd.thunderRate, cd.fireRate, cd.iceRate, cd.poisonRate, cd.hpRate, cd.spRate };
		string rateText = string.Empty;
		for (int i = 1; i < rates.Length; i++) {
			if (rates [i] != 0) {
				rateText += (rateText == string.Empty ? "\n" : " ") + ABILITY_NAME [i] + Sign (rates [i]) + "%";
			}
		}
		return text + rateText;
	}

	public string GetSoulParamText (SoulMaster sm, SoulData sd)
	{
		// Soul stats are shown plain (HP:120), while equipment texts pass signFlg true for signed
		// bonuses (+12).
		string text = "Lv" + sd.lv + "\n" + GetParamText ((int)sd.hp, (int)sd.sp, (int)sd.atk, (int)sd.def, (int)sd.acc, (int)sd.eva, false);
		return text + GetAbilityText (DataManagerScript.Instance.masterData.soulUqAbility,
			sm.uqAbility1, sm.uqValue1_1, sm.uqAbility2, sm.uqValue2_1, sm.uqAbility3, sm.uqValue3_1);
	}

	public string GetWeaponParamText (WeaponData wd)
	{
		return GetParamText (wd.hp, wd.sp, wd.atk, wd.def, wd.acc, wd.eva, true)
			+ GetAbilityText (DataManagerScript.Instance.masterData.weaponUqAbility,
				wd.spAbility1, wd.spValue1_1, wd.spAbility2, wd.spValue2_1, wd.spAbility3, wd.spValue3_1);
	}

	public string GetAccParamText (AccData ad)
	{
		return GetParamText (ad.hp, ad.sp, ad.atk, ad.def, ad.acc, ad.eva, true)
			+ GetAbilityText (DataManagerScript.Instance.masterData.accUqAbility,
				ad.spAbility1, ad.spValue1_1, ad.spAbility2, ad.spValue2_1, ad.spAbility3, ad.spValue3_1);
	}

	// お店の武器
	public string GetStoreWeaponParamText (WeaponMaster wm)
	{
		// Shop and crafting texts use master values, before any rarity or floor roll.
		return GetWeaponTypeName (wm.weaponType) + "\n" + GetParamText (wm.hp, wm.sp, wm.atk, wm.def, wm.acc, wm.eva, true)
			+ GetAbilityText (DataManagerScript.Instance.masterData.weaponUqAbility,
				wm.uqAbility1, wm.uqValue1_1, wm.uqAbility2, wm.uqValue2_1, wm.uqAbility3, wm.uqValue3_1);
	}

	// お店の装飾品
	public string GetStoreAccParamText (AccMaster am)
	{
		return GetParamText (am.hp, am.sp, am.atk, am.def, am.acc, am.eva, true)
			+ GetAbilityText (DataManagerScript.Instance.masterData.accUqAbility,
				am.uqAbility1, am.uqValue1_1, am.uqAbility2, am.uqValue2_1, am.uqAbility3, am.uqValue3_1);
	}

	// 設計図から作る武器(素材つき)
	public string GetCreateWeaponParamText (WeaponMaster wm, string material1, string material2, string material3)
	{
		return GetMaterialText (material1, material2, material3) + "\n" + GetWeaponTypeName (wm.weaponType) + "\n"
			+ GetParamText (wm.hp, wm.sp, wm.atk, wm.def, wm.acc, wm.eva, true);
	}

	// 設計図から作る装飾品(素材つき)
	public string GetCreateAccParamText (AccMaster am, string material1, string material2, string material3)
	{
		return GetMaterialText (material1, material2, material3) + "\n"
			+ GetParamText (am.hp, am.sp, am.atk, am.def, am.acc, am.eva, true);
	}

	private string GetMaterialText (string material1, string material2, string material3)
	{
		// Null or empty material names are dropped; if all three are empty, the text shows none.
		string[] materials = new string[] { material1, material2, material3 }.Where (m => !string.IsNullOrEmpty (m)).ToArray ();
		return "素材:" + (materials.Length > 0 ? string.Join (" ", materials) : "なし");
	}

	private string GetParamText (int hp, int sp, int atk, int def, int acc, int eva, bool signFlg)
	{
		return "HP" + Num (hp, signFlg) + " SP" + Num (sp, signFlg) + " 攻撃" + Num (atk, signFlg)
			+ "\n防御" + Num (def, signFlg) + " 命中" + Num (acc, signFlg) + " 回避" + Num (eva, signFlg);
	}

	private string GetAbilityText (List<AbilityMaster> master, int ab1, int v1, int ab2, int v2, int ab3, int v3)
	{
		string text = string.Empty;
		int[] abilities = { ab1, ab2, ab3 };
		int[] values = { v1, v2, v3 };
		for (int i = 0; i < 3; i++) {
			if (abilities [i] == 0) {
				continue;
			}
			// The name comes from the matching master list; failing that, from ABILITY_NAME, and
			// for IDs beyond that array, from a generic label with the ID.
			string name = master.Where (m => m.seq == abilities [i]).Select (m => m.name).FirstOrDefault ();
			if (string.IsNullOrEmpty (name)) {
				name = abilities [i] < ABILITY_NAME.Length ? ABILITY_NAME [abilities [i]] : "特殊能力" + abilities [i];
			}
			// A value of 0 prints the name alone.
			text += (text == string.Empty ? "\n" : " ") + name + (values [i] != 0 ? Sign (values [i]) + "%" : string.Empty);
		}
		return text;
	}

	private string Num (int value, bool signFlg)
	{
		return signFlg ? Sign (value) : ":" + value;
	}

	private string Sign (int value)
	{
		// Zero and positive values get a plus sign, so 0 shows as +0; negative values keep their
		// own minus.
		return value >= 0 ? "+" + value : value.ToString ();
	}

	private string GetWeaponTypeName (int weaponType)
	{
		// Out-of-range types yield an empty string.
		return (weaponType >= 0 && weaponType < WEAPON_TYPE_NAME.Length) ? WEAPON_TYPE_NAME [weaponType] : string.Empty;
	}

	// スキル名(0:武器ごとの攻撃技 1～6:共通スキル、SpecialMoveManagerScriptと同じ番号)
	public string GetSkillName (int weaponType, int skill)
	{
		if (skill == 0) {
			// Skill 0 depends on the weapon type, clamped so an out-of-range type uses the first
			// or last attack name; for example, 9 gives the last.
			return ATTACK_SKILL_NAME [Mathf.Clamp (weaponType, 0, ATTACK_SKILL_NAME.Length - 1)];
		}
		// 1 to 6 are shared skills; any other value reads as none.
		if (skill > 0 && skill < SKILL_NAME.Length) {
			return SKILL_NAME [skill];
		}
		return "なし";
	}

	// レア度の色(拾った時の表示と同じ)
	public Color GetRareColor (int rare)
	{
		// Rarity 1 and any unknown value are white.
		switch (rare) {
		case 2:
			return new Color (0f, 1f, 0.2f);	//シルバー
		case 3:
			return new Color (0f, 0.2f, 1f);	//ゴールド
		case 4:
			return new Color (1f, 0.65f, 0f);	//レジェンド
		default:
			return Color.white;
		}
	}

	//----------------------------------------------------------------------------
	// アイテム
	//----------------------------------------------------------------------------

	// 武器を作る：マスタ・レア度・今の階層から能力を決めてフォームに入れる
	public void SetWeaponData (int n, int seq, int rare, WWWForm form)
	{
		// An unknown seq still produces a weapon, built from a blank master that carries that seq
		// and an empty name.
		WeaponMaster wm = DataManagerScript.Instance.masterData.weaponMaster.FirstOrDefault (m => m.seq == seq) ?? new WeaponMaster { seq = seq, name = string.Empty };
		// Every field gets the _n suffix, so several items can share one form.
		string s = "_" + n;
		float rate = GetRollRate (rare, wm.fromFloor);
		form.AddField ("weaponSeq" + s, wm.seq);
		form.AddField ("weaponType" + s, wm.weaponType);
		form.AddField ("weaponRare" + s, rare);
		form.AddField ("weaponName" + s, wm.name ?? string.Empty);
		AddRolledParam (form, "weapon", s, rate, wm.hp, wm.sp, wm.atk, wm.def, wm.acc, wm.eva);
		AddRolledAbility (form, "weapon", s, rare, new int[] {
			wm.uqAbility1, wm.uqValue1_1, wm.uqValue1_2, wm.uqValue1_3,
			wm.uqAbility2, wm.uqValue2_1, wm.uqValue2_2, wm.uqValue2_3,
			wm.uqAbility3, wm.uqValue3_1, wm.uqValue3_2, wm.uqValue3_3 });
		// The loop redraws the second skill until it differs from the first; with 7 equally likely
		// values, each redraw ends the loop with probability 6/7.
		int skill1 = decideSkill ();
		int skill2;
		do {
			skill2 = decideSkill ();
		} while (skill1 == skill2);
		form.AddField ("weaponEquipSkill1" + s, skill1);
		form.AddField ("weaponEquipSkill2" + s, skill2);
		// Gold scales with the rarity multiplier and is truncated to an int; rarity is clamped to
		// 1–4, so the index always falls inside RARE_RATE.
		form.AddField ("weaponGold" + s, (int)(wm.gold * RARE_RATE [Mathf.Clamp (rare, 1, 4)]));
	}

	// 装飾品を作る：マスタ・レア度・今の階層から能力を決めてフォームに入れる
	public void SetAccData (int n, int seq, int rare, WWWForm form)
	{
		AccMaster am = DataManagerScript.Instance.masterData.accMaster.FirstOrDefault (m => m.seq == seq) ?? new AccMaster { seq = seq, name = string.Empty };
		string s = "_" + n;
		float rate = GetRollRate (rare, am.fromFloor);
		form.AddField ("accSeq" + s, am.seq);
		form.AddField ("accRare" + s, rare);
		form.AddField ("accName" + s, am.name ?? string.Empty);
		AddRolledParam (form, "acc", s, rate, am.hp, am.sp, am.atk, am.def, am.acc, am.eva);
		AddRolledAbility (form, "acc", s, rare, new int[] {
			am.uqAbility1, am.uqValue1_1, am.uqValue1_2, am.uqValue1_3,
			am.uqAbility2, am.uqValue2_1, am.uqValue2_2, am.uqValue2_3,
			am.uqAbility3, am.uqValue3_1, am.uqValue3_2, am.uqValue3_3 });
		form.AddField ("accGold" + s, (int)(am.gold * RARE_RATE [Mathf.Clamp (rare, 1, 4)]));
	}

	// 深い階ほど・レア度が高いほど強くなる
	private float GetRollRate (int rare, int fromFloor)
	{
		// escapeLayer is the current depth. Example: rare 3, layer 12 and fromFloor 2 give (1 +
		// 10*0.05) * 1.25 = 1.875; a layer below fromFloor adds nothing because of the Max.
		int layer = DataManagerScript.Instance.userData.escapeLayer;
		return (1f + Mathf.Max (0, layer - fromFloor) * 0.05f) * RARE_RATE [Mathf.Clamp (rare, 1, 4)];
	}

	private void AddRolledParam (WWWForm form, string pre, string s, float rate, int hp, int sp, int atk, int def, int acc, int eva)
	{
		string[] names = { "Hp", "Sp", "Atk", "Def", "Acc", "Eva" };
		int[] values = { hp, sp, atk, def, acc, eva };
		for (int i = 0; i < names.Length; i++) {
			// Each stat gets its own ±10% roll. Example: base atk 20 at rate 1.875 is 37.5, then
			// 33.75 to 41.25, rounded to 34 to 41.
			form.AddField (pre + names [i] + s, Mathf.RoundToInt (values [i] * rate * Random.Range (0.9f, 1.1f)));
		}
	}

	// レア度-1個(ノーマル0～レジェンド3)の特殊能力が付く
	private void AddRolledAbility (WWWForm form, string pre, string s, int rare, int[] abilities)
	{
		// Rarity 1 or less gives 0 abilities, 2 gives 1, 3 gives 2, and 4 or more gives 3.
		int count = Mathf.Clamp (rare - 1, 0, 3);
		for (int i = 0; i < 3; i++) {
			bool use = i < count;
			// abilities holds groups of four (an ID, then three values), so slot i starts at i*4;
			// unused slots still send zeros, so all twelve fields are always present.
			form.AddField (pre + "SpAbility" + (i + 1) + s, use ? abilities [i * 4] : 0);
			for (int j = 1; j <= 3; j++) {
				form.AddField (pre + "SpValue" + (i + 1) + "_" + j + s, use ? abilities [i * 4 + j] : 0);
			}
		}
	}

	// 武器スキルを抽選(0～6)
	public int decideSkill ()
	{
		// Integer Random.Range excludes its max, so this returns 0 to 6 across SKILL_NAME's 7
		// entries.
		return Random.Range (0, SKILL_NAME.Length);
	}

	// 武器にエフェクトを付ける(1:レジェンド 2:火 3:氷 4:毒 5:雷 6:HP 7:SP)
	public void SetWeaponEffect (GameObject weapon, int effectNo)
	{
		// A null weapon or any number outside 1–7, including 0, adds no effect.
		if (weapon == null || effectNo <= 0 || effectNo >= WEAPON_EFFECT.Length) {
			return;
		}
		GameObject effect = Instantiate (Resources.Load ("Prefabs/WeaponEffect/" + WEAPON_EFFECT [effectNo]) as GameObject);
		effect.transform.position = weapon.transform.position;
		effect.transform.rotation = weapon.transform.rotation;
		// Parented so it follows the weapon, and given the weapon's layer so anything filtering by
		// layer treats both alike.
		effect.transform.SetParent (weapon.transform);
		effect.layer = weapon.layer;
	}

	// 敵のドロップ：ゴールド、ドロップ1～3、たまに武器・装飾品
	public void GetItem (ChrParameter param, GameObject obj, int addRate)
	{
		UserData ud = DataManagerScript.Instance.userData;
		// Each drop level above 1 adds 10% to every drop chance; for example, dropLv 3 gives a
		// multiplier of 1.2.
		float dropRate = 1f + Mathf.Max (0, ud.dropLv - 1) * 0.1f;

		// goldProb is a percentage compared with 0–99, so 100 always drops gold and 0 never does.
		if (Random.Range (0, 100) < param.goldProb) {
			CreateDrop (obj, DropItemScript.DropType.gold, 0, 0, string.Empty, "PlayerParent");
		}
		int[] types = { param.dropType1, param.dropType2, param.dropType3 };
		int[] seqs = { param.dropSeq1, param.dropSeq2, param.dropSeq3 };
		string[] names = { param.dropName1, param.dropName2, param.dropName3 };
		int[] rates = { param.dropRate1, param.dropRate2, param.dropRate3 };
		for (int i = 0; i < 3; i++) {
			// Each slot rolls independently, and type 0 marks an empty slot. Example: rate 10,
			// addRate 5 and dropLv 3 give (10 + 5) * 1.2 = an 18% chance.
			if (types [i] != 0 && Random.Range (0f, 100f) < (rates [i] + addRate) * dropRate) {
				CreateDrop (obj, DropItemScript.DropType.item, types [i], seqs [i], names [i], "PlayerParent");
			}
		}
		// Weapon and accessory each get a separate 3% base chance plus addRate, scaled the same
		// way, so both can drop from one enemy.
		if (Random.Range (0f, 100f) < (3 + addRate) * dropRate) {
			DropWeapon (obj);
		}
		if (Random.Range (0f, 100f) < (3 + addRate) * dropRate) {
			DropAcc (obj);
		}
	}

	// 回復アイテム(HPかSP)を落とす。仲間がいれば半分は仲間へ
	public void GetRecover (GameObject obj)
	{
		// Even odds between HP and SP; when a companion is spawned, half of these drops go to it.
		DropItemScript.DropType type = Random.Range (0, 2) == 0 ? DropItemScript.DropType.life : DropItemScript.DropType.mana;
		string target = "PlayerParent";
		// The companion is detected by its default clone name.
		if (GameObject.Find ("Companion(Clone)") != null && Random.Range (0, 2) == 0) {
			target = "CompanionParent";
		}
		CreateDrop (obj, type, 0, 0, string.Empty, target);
	}

	// ボスの報酬(BossDropから5回呼ばれる)：武器・装飾品・ゴールド
	public void GetBossItem (GameObject obj)
	{
		// Rolls 0–39 give a weapon (40%), 40–69 an accessory (30%) and 70–99 gold (30%).
		int roll = Random.Range (0, 100);
		if (roll < 40) {
			DropWeapon (obj);
		} else if (roll < 70) {
			DropAcc (obj);
		} else {
			CreateDrop (obj, DropItemScript.DropType.gold, 0, 0, string.Empty, "PlayerParent");
		}
	}

	// 宝箱：ゴールドと武器か装飾品
	public void GetTreasure (GameObject obj)
	{
		CreateDrop (obj, DropItemScript.DropType.gold, 0, 0, string.Empty, "PlayerParent");
		if (Random.Range (0, 2) == 0) {
			DropWeapon (obj);
		} else {
			DropAcc (obj);
		}
	}

	// 今の階層に出る武器を1つ落とす(レア度は拾った時に決まる)
	private void DropWeapon (GameObject obj)
	{
		int layer = DataManagerScript.Instance.userData.escapeLayer;
		// Candidates are entries that are not deleted, whose fromFloor is at or below the current
		// layer, and whose toFloor is 0 (no upper limit) or at or above the layer. Example: at
		// layer 12, ranges 10–15 and 5–0 qualify, but 13–20 does not.
		WeaponMaster[] list = DataManagerScript.Instance.masterData.weaponMaster
			.Where (m => !m.deleteFlg && m.fromFloor <= layer && (m.toFloor == 0 || layer <= m.toFloor)).ToArray ();
		// An empty list drops nothing.
		if (list.Length > 0) {
			WeaponMaster wm = list [Random.Range (0, list.Length)];
			CreateDrop (obj, DropItemScript.DropType.weapon, 0, wm.seq, wm.name, "PlayerParent");
		}
	}

	// 今の階層に出る装飾品を1つ落とす
	private void DropAcc (GameObject obj)
	{
		int layer = DataManagerScript.Instance.userData.escapeLayer;
		AccMaster[] list = DataManagerScript.Instance.masterData.accMaster
			.Where (m => !m.deleteFlg && m.fromFloor <= layer && (m.toFloor == 0 || layer <= m.toFloor)).ToArray ();
		if (list.Length > 0) {
			AccMaster am = list [Random.Range (0, list.Length)];
			CreateDrop (obj, DropItemScript.DropType.acc, 0, am.seq, am.name, "PlayerParent");
		}
	}

	private void CreateDrop (GameObject obj, DropItemScript.DropType type, int itemType, int itemSeq, string itemName, string target)
	{
		GameObject drop = Instantiate (Resources.Load ("Prefabs/Etc/DropItem") as GameObject);
		// Each drop is placed up to 1 unit away on X and Z and raised 0.5 above the source.
		drop.transform.position = obj.transform.position + new Vector3 (Random.Range (-1f, 1f), 0.5f, Random.Range (-1f, 1f));
		DropItemScript script = drop.GetComponent<DropItemScript> ();
		script.dropType = type;
		script.itemType = itemType;
		script.itemSeq = itemSeq;
		script.itemName = itemName ?? string.Empty;
		script.targetName = target;
	}

	//----------------------------------------------------------------------------
	// イベント
	//----------------------------------------------------------------------------

	// 画面のボタン(スキップボタンなど)の上のタッチか(TouchPanelは除く)
	public bool IsEventButton (Vector2 position)
	{
		foreach (Button button in FindObjectsOfType<Button> ()) {
			// Only buttons returned by FindObjectsOfType are checked; disabled ones and those
			// whose name contains TouchPanel are skipped.
			if (!button.enabled || button.name.Contains ("TouchPanel")) {
				continue;
			}
			RectTransform rt = button.GetComponent<RectTransform> ();
			Vector3 scale = rt.lossyScale;
			float w = rt.sizeDelta.x * scale.x;
			float h = rt.sizeDelta.y * scale.y;
			// Builds the rect from the position, sizeDelta scaled by lossyScale, and the pivot, in
			// the same units as position. Example: position (400, 300), size 200×80, scale 1 and a
			// centred pivot give x 300–500 and y 260–340.
			Rect rect = new Rect (rt.position.x - w * rt.pivot.x, rt.position.y - h * rt.pivot.y, w, h);
			if (rect.Contains (position)) {
				return true;
			}
		}
		return false;
	}

	// 階層のイベント(宿屋の一覧の番号：-3～41)を再生するように設定する
	public void SetEvent (int layer)
	{
		// Layers -3 to 41 map to rows 0 to 44; for example, -3 gives row 0 and 41 gives row 44,
		// while 42 or -4 fall outside and take the fallback pair.
		int idx = layer + 3;
		eventEndFlg = false;
		if (idx < 0 || idx >= EVENT_TABLE.GetLength (0)) {
			//イベントのない階層は何もせずに街へ
			eventNo = 78;
			eventMapNo = 3;
			return;
		}
		eventNo = EVENT_TABLE [idx, 0];
		eventMapNo = EVENT_TABLE [idx, 1];
	}

	// 階層のイベントを見終えた：イベント階層を記録して街へ戻る(閲覧中は記録せずに街へ)
	public IEnumerator UpdateEventFloor ()
	{
		eventEndFlg = false;
		// While browsing from the inn, nothing is saved: the flag is cleared and the game returns
		// to town in browsing mode.
		if (browsingFlg) {
			browsingFlg = false;
			SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.browsing;
			BGMManagerScript.Instance.PlayTownBGM (3.0f, false, true);
			SceneManager.LoadScene ("MainScene");
			yield break;
		}

		UserData ud = DataManagerScript.Instance.userData;
		WWWForm form = new WWWForm ();
		form.AddField ("userSeq", ud.seq);
		// Sends the next event layer; the local value is raised only after the server accepts it,
		// so a failure leaves both unchanged and keeps this scene with the error shown.
		form.AddField ("eventLayer", ud.eventLayer + 1);
		WWW result = new WWW (string.Format ("http://game-server.example/php/inhale/{0}/update_event.php", GetSqlVersion), form.data);
		yield return result;
		if (result.error != null || result.text.StartsWith ("ERR")) {
			connectErrFunc (result.text);
			yield break;
		}
		ud.eventLayer++;

		//リザルト(ボス階から脱出)の後のイベントなので街へ戻る(ResultBackScriptのイベントなしの時と同じ)
		SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.back;
		// The town BGM starts before the load, with the same arguments as in the browsing branch.
		BGMManagerScript.Instance.PlayTownBGM (3.0f, false, true);
		SceneManager.LoadScene ("MainScene");
	}
}
