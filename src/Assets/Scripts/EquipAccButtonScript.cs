/*
 * Handles an accessory button in the player equipment menu for one of two slots. Start greys out
 * the button if its accessory already fills that slot of the soul chosen by userData.soulSeq.
 * OnClick writes the accessory into that slot and mirrors it onto the matching companion entry. It
 * then recalculates stats, refreshes the detail text and leaves this as the only disabled button
 * in Content.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class EquipAccButtonScript : MonoBehaviour {
	public enum AccType{
		acc1,
		acc2
	}
	
	[NonSerialized]
	public AccData accData;
	/// <summary>
	/// Selects which slot, acc1 or acc2, this button reads in Start and writes in OnClick.
	/// </summary>
	public AccType accKbn;
	
	// Use this for initialization
	void Start () {
		if (accData != null) {
			var soulData = DataManagerScript.Instance.soulData.Where (sd => {
				return sd.seq == DataManagerScript.Instance.userData.soulSeq;
			}).SingleOrDefault ();
			if (accKbn == AccType.acc1) {
				if (soulData.acc1Seq == accData.seq) {
					gameObject.GetComponent<Button> ().interactable = false;
				}
			} else {
				if (soulData.acc2Seq == accData.seq) {
					gameObject.GetComponent<Button> ().interactable = false;
				}
			}
		}
	}
	
	public void OnClick () {
		var menu = EquipManagerScript.Instance;
		var soulData = DataManagerScript.Instance.soulData.Where (sd => {
			return sd.seq == DataManagerScript.Instance.userData.soulSeq;
		}).SingleOrDefault ();
		if (accKbn == AccType.acc1) {
			soulData.acc1Seq = accData.seq;
			var comnData = DataManagerScript.Instance.comData.Where(cd => {
				return cd.soulData.soulSeq == soulData.soulSeq;
			}).SingleOrDefault();
			// Joins owned accessories to accMaster and keeps the one whose seq was just written; a
			// missing master row leaves this null and takes the else branch.
			var newAcc1Data = DataManagerScript.Instance.accData
				.Join(DataManagerScript.Instance.masterData.accMaster, ad => ad.accSeq, am => am.seq, (ad, am) => new { ad, am })
					.Where (a => a.ad.seq == soulData.acc1Seq)
					.OrderBy (a => a.ad.sortNo)
					.Select (a => new {
				a.ad,
				a.am
			}).SingleOrDefault ();
			if (newAcc1Data != null) {
				comnData.soulData.acc1Seq = newAcc1Data.ad.seq;
				comnData.acc1Data = accData;
			} else {
				comnData.acc1Data.accSeq = 0;
			}
			CommonManagerScript.Instance.SetCompanionStatus (comnData);
		} else {
			soulData.acc2Seq = accData.seq;
			var comnData = DataManagerScript.Instance.comData.Where(cd => {
				return cd.soulData.soulSeq == soulData.soulSeq;
			}).SingleOrDefault();
			var newAcc2Data = DataManagerScript.Instance.accData
				.Join(DataManagerScript.Instance.masterData.accMaster, ad => ad.accSeq, am => am.seq, (ad, am) => new { ad, am })
					.Where (a => a.ad.seq == soulData.acc2Seq)
					.OrderBy (a => a.ad.sortNo)
					.Select (a => new {
				a.ad,
				a.am
			}).SingleOrDefault ();
			if (newAcc2Data != null) {
				comnData.soulData.acc2Seq = newAcc2Data.ad.seq;
				comnData.acc2Data = accData;
			} else {
				comnData.acc2Data.accSeq = 0;
			}
			CommonManagerScript.Instance.SetCompanionStatus (comnData);
		}
		
		CommonManagerScript.Instance.SetStatus ();
		var subObj = GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ();
		subObj.text = CommonManagerScript.Instance.GetEquipDetailText ();
		
		// All Content buttons are re-enabled first and then this one is disabled, so the disabled
		// button marks the equipped accessory.
		foreach (Transform content in GameObject.Find("Content").transform)
		{
			content.GetComponent<Button>().interactable = true;
		}
		gameObject.GetComponent<Button>().interactable = false;
	}
}
