/*
 * Back button for the equipment menu. In Detail state it disables every MenuButton and itself.
 * Otherwise it replaces the listed buttons with fresh copies of the four equipment category
 * buttons in a two-column grid, and returns the menu to Main.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipBackButtonScript : MonoBehaviour {

	[SerializeField]
	GameObject soulButton;
	[SerializeField]
	GameObject weaponButton;
	[SerializeField]
	GameObject accButton1;
	[SerializeField]
	GameObject accButton2;

	int preEquipSoul;
	int preEquipWeapon;
	int preEquipAcc1;
	int preEquipAcc2;

	// Use this for initialization
	public void Start () {
		// Snapshots the equipped soul, plus the weapon and accessory seqs of the first soulData
		// entry, when Start runs.
		preEquipSoul = DataManagerScript.Instance.userData.soulSeq;
		preEquipWeapon = DataManagerScript.Instance.soulData[0].weaponSeq;
		preEquipAcc1 = DataManagerScript.Instance.soulData[0].acc1Seq;
		preEquipAcc2 = DataManagerScript.Instance.soulData[0].acc2Seq;
	}
	
	public void OnClick () {
		var menu = GameObject.FindGameObjectWithTag ("Menu");
		if (menu.GetComponent<MenuScript> ().state == MenuScript.StateType.Detail) {
			foreach (GameObject menuButton in GameObject.FindGameObjectsWithTag("MenuButton"))
			{
				menuButton.GetComponent<Button>().interactable = false;
			}
			gameObject.GetComponent<Button>().interactable = false;
			
		} else {
			GameObject[] menuButtons = GameObject.FindGameObjectsWithTag("MenuButton");
			
			var subText = GameObject.Find("SubText").GetComponent<Text>();
			subText.text = "装備を選択してください";
			
			foreach (GameObject menuButton in menuButtons)
			{
				// Destroy takes effect at the end of the frame, so the old buttons still exist
				// until then.
				Destroy(menuButton);
			}
			
			GameObject gridObj = GameObject.Find("Content");
			
			// Two columns of 180 by 120 cells lay the four category buttons out as a 2 by 2 grid.
			gridObj.GetComponent<GridLayoutGroup>().constraintCount = 2;
			gridObj.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 120);
			
			// The templates are enabled before cloning so the copies start interactable.
			soulButton.GetComponent<Button>().interactable = true;
			weaponButton.GetComponent<Button>().interactable = true;
			accButton1.GetComponent<Button>().interactable = true;
			accButton2.GetComponent<Button>().interactable = true;
			
			(Instantiate(soulButton) as GameObject).transform.SetParent(gridObj.transform, false);
			(Instantiate(weaponButton) as GameObject).transform.SetParent(gridObj.transform, false);
			(Instantiate(accButton1) as GameObject).transform.SetParent(gridObj.transform, false);
			(Instantiate(accButton2) as GameObject).transform.SetParent(gridObj.transform, false);
			
			menu.GetComponent<MenuScript>().state = MenuScript.StateType.Main;
			
		}
	}
}
