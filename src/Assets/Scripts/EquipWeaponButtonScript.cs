/*
 * Weapon button for the current soul. Start disables it when the soul chosen by userData.soulSeq
 * already has this weapon. OnClick sets the weapon on that soul and on the companion entry sharing
 * its soul, recalculates both statuses, refreshes the detail text, rebuilds the hand weapons on
 * the Player's Character children, and leaves only this button disabled. ChangeHandWeapon is also
 * called from the companion weapon button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

/// <summary>
/// 装備メニューの武器ボタン（EQMenuControllerScript、EquipMenuButtonScriptが出す）
/// 押すと今のソウルに武器を装備し、手に持たせる
/// </summary>
public class EquipWeaponButtonScript : MonoBehaviour {

	[NonSerialized]
	public WeaponData weaponData;
	[NonSerialized]
	public WeaponMaster weaponMaster;

	// Use this for initialization
	void Start () {
		// SingleOrDefault throws if two soul entries share this seq, and the result is read
		// straight away, so exactly one match is expected.
		var soulData = DataManagerScript.Instance.soulData.Where (sd => {
			return sd.seq == DataManagerScript.Instance.userData.soulSeq;
		}).SingleOrDefault ();
		if (soulData.weaponSeq == weaponData.seq) {
			gameObject.GetComponent<Button> ().interactable = false;
		}
	}

	public void OnClick () {
		var soulData = DataManagerScript.Instance.soulData.Where (sd => {
			return sd.seq == DataManagerScript.Instance.userData.soulSeq;
		}).SingleOrDefault ();
		soulData.weaponSeq = weaponData.seq;

		//同じソウルの仲間データも更新
		var comnData = DataManagerScript.Instance.comData.Where (cd => {
			return cd.soulData.soulSeq == soulData.soulSeq;
		}).SingleOrDefault ();
		comnData.soulData.weaponSeq = weaponData.seq;
		comnData.wepData = weaponData;
		CommonManagerScript.Instance.SetCompanionStatus (comnData);

		CommonManagerScript.Instance.SetStatus ();
		var subObj = GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ();
		subObj.text = CommonManagerScript.Instance.GetEquipDetailText ();

		//手に持たせる武器を入れ替える
		foreach (Transform chr in GameObject.Find ("Player").transform) {
			if (chr.gameObject.tag == "Character") {
				ChangeHandWeapon (chr.gameObject, weaponMaster);
			}
		}

		// Every Content button is re-enabled first and this one disabled last, so the equipped
		// weapon's button is the only one greyed out.
		foreach (Transform content in GameObject.Find("Content").transform)
		{
			content.GetComponent<Button>().interactable = true;
		}
		gameObject.GetComponent<Button>().interactable = false;
	}

	//キャラクターの両手の武器を外して、新しい武器を持たせる
	public static void ChangeHandWeapon (GameObject chr, WeaponMaster wm) {
		// The model must have these exact bone paths under metarig, because both hands are used
		// below.
		GameObject handR = chr.transform.FindChild ("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
		GameObject handL = chr.transform.FindChild ("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
		foreach (GameObject hand in new GameObject[] { handR, handL }) {
			foreach (Transform child in hand.transform) {
				if (child.gameObject.tag == "Weapon") {
					// Destroy takes effect at the end of the frame, so removing weapons while
					// looping over the hand's children does not disturb the loop.
					Destroy (child.gameObject);
				}
			}
		}

		// An empty fileName leaves the right hand empty and an empty subName leaves the left hand
		// empty, so a one-handed weapon fills only hand.R.
		if (!string.IsNullOrEmpty (wm.fileName)) {
			GameObject weaponObj1 = Instantiate (Resources.Load ("Prefabs/Weapon/" + wm.fileName) as GameObject);
			weaponObj1.transform.position = handR.transform.position;
			weaponObj1.transform.rotation = handR.transform.rotation;
			// The weapon is turned 60 degrees about z from the hand's pose; the left copy uses
			// -60, so the two mirror each other.
			weaponObj1.transform.eulerAngles += new Vector3 (0, 0, 60);
			// Negating the x scale mirrors the right-hand model.
			weaponObj1.transform.localScale = new Vector3 (weaponObj1.transform.localScale.x * -1, weaponObj1.transform.localScale.y, weaponObj1.transform.localScale.z);
			// SetParent keeps the world pose set above, because worldPositionStays defaults to
			// true.
			weaponObj1.transform.SetParent (handR.transform);
		}
		if (!string.IsNullOrEmpty (wm.subName)) {
			GameObject weaponObj2 = Instantiate (Resources.Load ("Prefabs/Weapon/" + wm.subName) as GameObject);
			weaponObj2.transform.position = handL.transform.position;
			weaponObj2.transform.rotation = handL.transform.rotation;
			weaponObj2.transform.eulerAngles += new Vector3 (0, 0, -60);
			weaponObj2.transform.SetParent (handL.transform);
		}
	}
}
