/*
 * Sways wing pieces back and forth about their local y axis. Start splits this object's children
 * into a left group (L1, L2, L3) and a right group (all the others), each piece with a direction
 * flag. Update turns each piece by one step per frame and flips its flag when its angle relative
 * to this object's local y enters a turning zone.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class MaouWingScript : MonoBehaviour {

	private List<GameObject> wingObjL=new List<GameObject>();
	private List<GameObject> wingObjR=new List<GameObject>();
	private List<bool> dirFlgL=new List<bool>();
	private List<bool> dirFlgR=new List<bool>();

	// Use this for initialization
	void Start () {
		// Update pairs left and right pieces by index, so the right group needs at least as many
		// pieces as the left.
		foreach (Transform t in transform) {
			if(t.name=="L1" || t.name=="L2" || t.name=="L3"){
				wingObjL.Add(t.gameObject);
				dirFlgL.Add(true);
			}else{
				wingObjR.Add(t.gameObject);
				dirFlgR.Add(true);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The step is in degrees per frame and is not scaled by Time.deltaTime, so the sway speed
		// follows the frame rate.
		float rotSpeed = 1f;

		for(int i=0;i<wingObjL.Count;i++){
			//角度制限
			if(dirFlgL[i]){
				wingObjL[i].transform.localRotation = Quaternion.Euler(new Vector3(wingObjL[i].transform.localRotation.eulerAngles.x,wingObjL[i].transform.localRotation.eulerAngles.y -rotSpeed,wingObjL[i].transform.localRotation.eulerAngles.z));
				// eulerAngles values lie in 0..360, so the difference is wrapped back into 0..360
				// before it is tested.
				float angDif = wingObjL[i].transform.localRotation.eulerAngles.y-this.transform.localRotation.eulerAngles.y;
				if(angDif>360) angDif-=360;
				if(angDif<0) angDif+=360;
				// A left piece turns down until 140 degrees, then up until 200, so it swings
				// through a 60 degree arc.
				if(angDif<=140 ){
					dirFlgL[i]=false;
				}
			}else{
				wingObjL[i].transform.localRotation = Quaternion.Euler(new Vector3(wingObjL[i].transform.localRotation.eulerAngles.x,wingObjL[i].transform.localRotation.eulerAngles.y +rotSpeed,wingObjL[i].transform.localRotation.eulerAngles.z));
				float angDif = wingObjL[i].transform.localRotation.eulerAngles.y-this.transform.localRotation.eulerAngles.y;
				if(angDif>360) angDif-=360;
				if(angDif<0) angDif+=360;
				if(angDif>=200){
					dirFlgL[i]=true;
				}
			}

			if(dirFlgR[i]){
				wingObjR[i].transform.localRotation = Quaternion.Euler(new Vector3(wingObjR[i].transform.localRotation.eulerAngles.x,wingObjR[i].transform.localRotation.eulerAngles.y +rotSpeed,wingObjR[i].transform.localRotation.eulerAngles.z));
				float angDif = wingObjR[i].transform.localRotation.eulerAngles.y-this.transform.localRotation.eulerAngles.y;
				if(angDif>360) angDif-=360;
				if(angDif<0) angDif+=360;
				// A right piece's arc crosses 0: rising from 330 it wraps through 359 to 0 and
				// turns back at 40, then falls back to 340. Testing a window rather than a single
				// threshold keeps the check from firing while the piece is on the far side of the
				// wrap.
				if(angDif>=40 && angDif<=80){
					dirFlgR[i]=false;
				}
			}else{
				wingObjR[i].transform.localRotation = Quaternion.Euler(new Vector3(wingObjR[i].transform.localRotation.eulerAngles.x,wingObjR[i].transform.localRotation.eulerAngles.y -rotSpeed,wingObjR[i].transform.localRotation.eulerAngles.z));
				float angDif = wingObjR[i].transform.localRotation.eulerAngles.y-this.transform.localRotation.eulerAngles.y;
				if(angDif>360) angDif-=360;
				if(angDif<0) angDif+=360;
				if(angDif>=320 && angDif<=340 ){
					dirFlgR[i]=true;
				}
			}
		}
	}
}
