/*
 * Equips a soul chosen from a menu list. A click swaps the character model under the Player object
 * and replaces the animator's avatar. It then records the soul as equipped, refreshes the status
 * and the detail text, and attaches weapon prefabs to the hand bones. Last, it updates which list
 * buttons can be pressed. Whatever builds the button sets soulData and soulMaster before Start
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class EquipSoulButtonScript : MonoBehaviour {

	[HideInInspector]
	public SoulData soulData;
	[HideInInspector]
	public SoulMaster soulMaster;

	// Use this for initialization
	void Start () {
		// The entry for the soul held in the first soulData slot starts disabled, because that
		// soul is already equipped.
		if(soulData != null && DataManagerScript.Instance.soulData[0].soulSeq == soulData.seq){
			gameObject.GetComponent<Button>().interactable=false;
		}
	}

	public void OnClick () {
		GameObject playerObj = GameObject.Find("Player");
		foreach (Transform t in playerObj.transform) {
			if(t.gameObject.tag == "Character"){
				// Destroy is deferred to the end of the frame, so the old model still exists for
				// the rest of this handler; the bone searches below run only on the new obj.
				Destroy(t.gameObject);
			}
		}

		EquipManagerScript emc = EquipManagerScript.Instance;
		GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/Chr/"+soulMaster.fileName) as GameObject);

		obj.transform.position = playerObj.transform.position;
		obj.transform.rotation = playerObj.transform.rotation;
		obj.transform.parent = playerObj.transform;

		// The avatar is copied from the model resource with the same file name, so the Player's
		// Animator drives the new skeleton.
		playerObj.GetComponent<TownPlayer>().anim.avatar = Instantiate(((GameObject)Resources.Load("Model/"+soulMaster.fileName)).GetComponent<Animator>().avatar);

		DataManagerScript.Instance.userData.soulSeq = soulData.seq;
		CommonManagerScript.Instance.SetStatus ();
		GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = CommonManagerScript.Instance.GetEquipDetailText ();

		// SingleOrDefault yields null when no weapon matches and throws if more than one joined
		// row matches.
		var weaponData = (
			from wd in DataManagerScript.Instance.weaponData
			join wm in DataManagerScript.Instance.masterData.weaponMaster on wd.weaponSeq equals wm.seq
			select new { wd, wm }
		).Where(a => a.wd.seq == DataManagerScript.Instance.soulData[0].weaponSeq)
			.OrderBy(a => a.wd.sortNo)
				.Select(a => new { a.wd, a.wm }).SingleOrDefault();

		//武器とか防具とか装着している場合

		if(weaponData!=null){

			if(!string.IsNullOrEmpty(weaponData.wm.fileName)){
				// The weapon first takes the right hand's world pose, then is tilted 60 degrees
				// about z and mirrored on x by negating its scale; SetParent keeps that world
				// pose.
				GameObject hand1 = obj.transform.FindChild("metarig/hips/spine/chest/shoulder.R/upper_arm.R/forearm.R/hand.R").gameObject;
				GameObject weaponObj1 = (GameObject)Instantiate (Resources.Load ("Prefabs/Weapon/"+weaponData.wm.fileName) as GameObject);
				weaponObj1.transform.position = hand1.transform.position;
				weaponObj1.transform.rotation = hand1.transform.rotation;
				weaponObj1.transform.eulerAngles = weaponObj1.transform.eulerAngles + new Vector3(0,0,60);
				weaponObj1.transform.localScale = new Vector3((weaponObj1.transform.localScale.x) * -1.0f, weaponObj1.transform.localScale.y,weaponObj1.transform.localScale.z);
				weaponObj1.transform.SetParent(hand1.transform);
			}

			// The left hand gets the subName prefab, tilted the opposite way by -60 degrees and
			// not mirrored.
			if(!string.IsNullOrEmpty(weaponData.wm.subName)){
				GameObject hand2 = obj.transform.FindChild("metarig/hips/spine/chest/shoulder.L/upper_arm.L/forearm.L/hand.L").gameObject;
				GameObject weaponObj2 = (GameObject)Instantiate (Resources.Load ("Prefabs/Weapon/"+weaponData.wm.subName) as GameObject);
				weaponObj2.transform.position = hand2.transform.position;
				weaponObj2.transform.rotation = hand2.transform.rotation;
				weaponObj2.transform.eulerAngles = weaponObj2.transform.eulerAngles + new Vector3(0,0,-60);
				weaponObj2.transform.SetParent(hand2.transform);
			}

		}

		// Every entry under Content is enabled and then this one is disabled, which leaves only
		// the equipped soul unclickable; in the other order this button would end up enabled
		// again.
		foreach (Transform t in GameObject.Find ("Content").transform) {
			t.GetComponent<Button>().interactable = true;
		}

		gameObject.GetComponent<Button>().interactable=false;
	}
}
