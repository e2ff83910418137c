/*
 * Accessory button for a companion's equipment, keyed by cmpScript.comIdx into
 * DataManagerScript.comData. Start greys out the button when its accessory already fills the
 * chosen slot. OnClick finds the CompanionParent object with the same comIdx and stores the
 * accessory in that slot. It then recalculates the companion's stats and detail text, and leaves
 * this as the only disabled button in Content.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class EquipCmpAccButtonScript : MonoBehaviour {
	public enum AccType{
		acc1,
		acc2
	}
	
	[NonSerialized]
	public AccData accData;
	/// <summary>
	/// Set by whatever creates the button; Start and OnClick both dereference it to get comIdx.
	/// </summary>
	[HideInInspector]
	public TownCompanion cmpScript;
	public AccType accKbn;
	
	// Use this for initialization
	void Start () {
		if (accData != null) {
			if (accKbn == AccType.acc1) {
				if (DataManagerScript.Instance.comData [cmpScript.comIdx].acc1Data.seq == accData.seq) {
					gameObject.GetComponent<Button> ().interactable = false;
				}
			} else {
				if (DataManagerScript.Instance.comData [cmpScript.comIdx].acc2Data.seq == accData.seq) {
					gameObject.GetComponent<Button> ().interactable = false;
				}
			}
		}
	}
	
	public void OnClick () {
		foreach (GameObject mainObj in GameObject.FindGameObjectsWithTag ("CompanionParent")) {
			TownCompanion cScript = mainObj.GetComponent<TownCompanion> ();
			if (cScript.comIdx == cmpScript.comIdx) {
				if (accKbn == AccType.acc1) {
					DataManagerScript.Instance.comData [cmpScript.comIdx].soulData.acc1Seq = accData.seq;
					// The acc1 path finds the entry by soul seq with SingleOrDefault, which throws
					// on duplicates; the acc2 path indexes comData directly.
					var comnData = DataManagerScript.Instance.comData.Where(cd => {
						return cd.soulData.seq == DataManagerScript.Instance.comData[cmpScript.comIdx].soulData.seq;
					}).SingleOrDefault();
					if (accData != null) {
						comnData.soulData.acc1Seq = accData.seq;
						comnData.acc1Data = accData;
					} else {
						comnData.acc1Data.accSeq = 0;
					}
					CommonManagerScript.Instance.SetCompanionStatus (comnData);
				} else {
					DataManagerScript.Instance.comData [cmpScript.comIdx].soulData.acc2Seq = accData.seq;
					var comnData = DataManagerScript.Instance.comData [cmpScript.comIdx];
					if (accData != null) {
						comnData.soulData.acc2Seq = accData.seq;
						comnData.acc2Data = accData;
					} else {
						comnData.acc2Data.accSeq = 0;
					}
					CommonManagerScript.Instance.SetCompanionStatus (comnData);
				}
				var subObj = GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ();
				// The detail text is rebuilt only when a matching companion object was found in
				// the scene.
				subObj.text = CommonManagerScript.Instance.GetCompanionDetailText (DataManagerScript.Instance.comData [cmpScript.comIdx]);
			}
		}
		
		foreach (Transform content in GameObject.Find("Content").transform) {
			content.GetComponent<Button> ().interactable = true;
		}
		gameObject.GetComponent<Button> ().interactable = false;
	}
}
