/*
 * Moves a hovering enemy toward the objects tagged PlayerParent that exist at Start. While its
 * back flag is set or its model is hidden, it heads back to its spawn point instead, using stats
 * loaded from enemy master record 1. Update adds small pulls to the xAngle and zAngle sums, turns
 * their direction into a yaw and their size into a Rigidbody velocity, and then decays them.
 * GetAim gives each direction as an Atan2 angle in degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using System.Linq;

public class Eliminator : Human
{
	public GameObject target;
	/// <summary>
	/// Steering sums: each frame adds a 0.1 pull and then scales by 0.9375, so a steady chase
	/// settles near 1.5, since (x + 0.1) × 0.9375 = x gives x = 1.5.
	/// </summary>
	private float xAngle,yAngle,zAngle;
	private int colorCount;
	private float startTime;
	private GameObject[] playerobjs;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;

	// Use this for initialization
	protected override void Start () {
		speed = 6;

		base.Start ();

		//マスターデータから敵基本情報を取得
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where(m => m.seq == 1).SingleOrDefault());

		atkKbn = 0;

		playerobjs = GameObject.FindGameObjectsWithTag ("PlayerParent");
	}

	public GameObject getTarget(){
		return target;
	}
	
	// Update is called once per frame
	protected override void Update () {

		if(Time.timeScale == 0){
			return;
		}

		base.Update ();

		// No new pulls while the Attack1 state plays or once hp is zero; the decay below still
		// runs, so the enemy glides to a stop.
		if (!anim.GetCurrentAnimatorStateInfo (0).IsName ("Attack1") && chrParam.hp > 0) {
			if(chrParam.backFlg || !modelObject.activeSelf){
				//15秒後バックしていた時は初期位置に戻す
				if(Time.timeSinceLevelLoad - startTime > 15){
					transform.position = initPos;
				}

				// With home 10 units along +x, yaw is 180°, zAngle drops by 0.1, and the heading
				// below becomes Atan2(0.1, 0) = 90°, facing +x.
				float yaw2 = GetAim (new Vector2 (initPos.x,initPos.z), new Vector2 (transform.position.x,transform.position.z));

				xAngle -= Mathf.Sin (yaw2 * Mathf.Deg2Rad) * 0.1f;
				zAngle += Mathf.Cos (yaw2 * Mathf.Deg2Rad) * 0.1f;

				if((initPos - transform.position).magnitude < 2){
					chrParam.backFlg = false;
					xAngle = 0;
					yAngle = 0;
					zAngle = 0;
				}
			}else{
				startTime = Time.timeSinceLevelLoad;
				// Each player adds its own pull, so with several players the heading follows their
				// combined direction.
				foreach (GameObject g in playerobjs) {
					float yaw = GetAim (new Vector2 (g.transform.position.x,g.transform.position.z), new Vector2 (transform.position.x,transform.position.z));
					xAngle -= Mathf.Sin (yaw * Mathf.Deg2Rad) * 0.1f;
					zAngle += Mathf.Cos (yaw * Mathf.Deg2Rad) * 0.1f;
				}
			}
		}

		if(anim.speed == 0){
			xAngle = 0;
			yAngle = 0;
			zAngle = 0;
		}

		if (-zAngle != 0f || xAngle != 0f) {
			float yaw = GetAim (new Vector2 (0, 0), new Vector2 (xAngle, -zAngle));
			transform.eulerAngles = new Vector3 (0, yaw, 0);
		}

		Rigidbody r = GetComponent<Rigidbody> ();
		
		moveDirection = new Vector3(0,0,(Math.Abs(xAngle) + Math.Abs(zAngle)) / 2 * 0.5f);
		//キャラクター方向へ
		moveDirection = transform.TransformDirection(moveDirection);
		//スピード調整
		moveDirection *= speed;

		if (zAngle != 0f || xAngle != 0f) {
			anim.SetBool ("Run", true);
		} else {
			anim.SetBool ("Run", false);
		}

		if (anim.GetCurrentAnimatorStateInfo (0).IsName ("Attack1")) {
			atkKbn = 0;
		}

		// At 1.5 on one axis the forward speed is 15; the Sin term adds a vertical bob of up to 2.
		r.velocity = (transform.TransformDirection(Vector3.forward) * (Math.Abs(xAngle) + Math.Abs(zAngle)) * 10) + new Vector3 (0,Mathf.Sin(Time.time * 4), 0) * 2;

		xAngle *= 0.9375f;
		yAngle *= 0.9375f;
		zAngle *= 0.9375f;

		// Snapping small sums to zero ends the Run animation and the heading update; from 1.5 this
		// takes about 53 frames.
		if(Math.Abs(xAngle) < 0.05f)
		{
			xAngle = 0.0f;
		}
		if(Math.Abs(yAngle) < 0.05f)
		{
			yAngle = 0.0f;
		}
		if(Math.Abs(zAngle) < 0.05f)
		{
			zAngle = 0.0f;
		}
	}

	public float GetAim (Vector2 p1, Vector2 p2) {
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy,dx);
		return rad * Mathf.Rad2Deg;
	}
}
