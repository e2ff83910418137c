/*
 * On start, if an object tagged MenuController exists, it asks that controller to run step1.
 * Without one, it fills the Menu's DetailText with the equipment summary directly; state is not
 * read here.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour {

	public StateType state;

	// Use this for initialization
	void Start () {


		GameObject obj = GameObject.FindGameObjectWithTag ("MenuController");
		if(obj!=null){
			(obj.GetComponent("MenuControllerScript")  as MenuControllerScript).step1 ();
		}else{
			GameObject.FindGameObjectWithTag ("Menu").transform.FindChild ("DetailText").GetComponent<Text> ().text = CommonManagerScript.Instance.GetEquipDetailText ();
		}
	}



	// Update is called once per frame
	void Update () {
	
	}

	public enum StateType{
		Main,Detail,GrandDetail
	}

}
