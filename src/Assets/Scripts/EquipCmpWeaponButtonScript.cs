/*
 * Weapon button for one companion. Start greys it out when the companion at cmpScript.comIdx
 * already holds this weapon. OnClick writes the weapon into that companion's data, refreshes its
 * status and the detail text, and swaps the model's hand weapons through
 * EquipWeaponButtonScript.ChangeHandWeapon. It then re-enables every Content button except this
 * one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 仲間メニューの武器ボタン（CmpMenuControllerScriptが出す）
/// 押すと仲間に武器を装備し、手に持たせる
/// </summary>
public class EquipCmpWeaponButtonScript : MonoBehaviour {

	/// <summary>
	/// These are set in code, not the Inspector. Start reads weaponData and cmpScript, so both must
	/// be assigned before the button's first frame.
	/// </summary>
	[NonSerialized]
	public WeaponData weaponData;
	[NonSerialized]
	public WeaponMaster weaponMaster;
	[HideInInspector]
	public TownCompanion cmpScript;

	// Use this for initialization
	void Start () {
		if (DataManagerScript.Instance.comData [cmpScript.comIdx].wepData.seq == weaponData.seq) {
			gameObject.GetComponent<Button> ().interactable = false;
		}
	}

	public void OnClick () {
		var comnData = DataManagerScript.Instance.comData [cmpScript.comIdx];
		comnData.soulData.weaponSeq = weaponData.seq;
		comnData.wepData = weaponData;
		CommonManagerScript.Instance.SetCompanionStatus (comnData);

		var subObj = GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ();
		subObj.text = CommonManagerScript.Instance.GetCompanionDetailText (comnData);

		//手に持たせる武器を入れ替える
		foreach (Transform chr in cmpScript.transform) {
			if (chr.gameObject.tag == "Character") {
				EquipWeaponButtonScript.ChangeHandWeapon (chr.gameObject, weaponMaster);
			}
		}

		foreach (Transform content in GameObject.Find ("Content").transform) {
			content.GetComponent<Button> ().interactable = true;
		}
		gameObject.GetComponent<Button> ().interactable = false;
	}
}
