/*
 * Drives a boss enemy that keeps a set distance from whichever of the player or companion is
 * nearer, and at random starts one of three timed special attacks. Update picks a target once a
 * second and adds the direction to it into the xAngle/zAngle steering values, which decay every
 * frame. It turns and moves the body from those values and rolls for the specials. Each special
 * sets an animator bool, a script flag and super armor, then hands off to a chain of coroutines
 * that fire later animator triggers and clear the script flag. The animator bool and super armor
 * are cleared only back in Idle, once that flag is false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LisaScript : Human {
	public GameObject target;
	public float jumpSpeed = 8f;
	public float gravity = 20f;
	public float hpRate=1f;
	public GameObject backObjLeft;
	public GameObject backObjRight;
	private GameObject leftBeamEffect;
	private GameObject rightBeamEffect;

	/// <summary>
	/// xAngle and zAngle gather the steering push each frame; the facing and movement checks read
	/// them, and they shrink by 0.9375 at the end of every Update.
	/// </summary>
	private float xAngle=0;
	private float yAngle=0;
	private float zAngle=0;
	private float xAngleSp1=0;
	private float zAngleSp1=0;
	private int colorCount=0;

	/// <summary>
	/// Seconds left until the next target choice; it is reset to 1 each time it runs out.
	/// </summary>
	private float timeleft = 1.0f;
	private float startTime;
	[System.NonSerialized]
	public bool sp1Flg=false;
	[System.NonSerialized]
	public bool sp1SuccessFlg=false;
	[System.NonSerialized]
	public bool sp2Flg=false;
	[System.NonSerialized]
	public bool sp3Flg=false;
	private bool stunFlg=false;

	[System.NonSerialized]
	public GameObject sp1TargetObject;
	private GameObject grab=null;
	private GameObject playerObj;
	private GameObject cmpObj;
	/// <summary>
	/// 0 aims at playerObj and 1 at cmpObj; it also decides where the SP2 ice falls land.
	/// </summary>
	int targetKbn=0;
	
	protected override void Start () {
		speed=6.0f;
		base.Start ();
		// Boss stats come from the enemy master row whose seq is 37; SingleOrDefault gives null
		// when no row matches and throws if several do.
		chrParam.SetBossParam(DataManagerScript.Instance.masterData.enemyMaster.Where( m => m.seq == 37 ).SingleOrDefault());
		atkKbn=0;
		playerObj=  GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
		// Each beam is the Rotator/Beam child of a back object; it starts hidden, only the first
		// special shows it, and its activeSelf also gates the swing in Update.
		leftBeamEffect=backObjLeft.transform.FindChild("Rotator/Beam").gameObject;
		leftBeamEffect.SetActive(false);
		rightBeamEffect=backObjRight.transform.FindChild("Rotator/Beam").gameObject;
		rightBeamEffect.SetActive(false);
	}

	
	public GameObject getTarget()
	{
		return target;
	}
	
	protected override void Update()
	{
		// Nothing runs while the game is paused with timeScale 0.
		if(Time.timeScale == 0)
		{
			return;
		}
		
		base.Update ();

		// Targeting and steering happen only outside the Attack1 state and while hp is above 0.
		if(!this.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1")&&chrParam.hp>0){
			timeleft -= Time.deltaTime;
			if (timeleft <= 0.0){
				timeleft = 1f;
				if(Random.Range(0,100)<100){
					// The companion is chosen only when it exists, is alive and is no farther away
					// than the player; on a tie the companion wins.
					if(cmpObj==null){
						targetKbn=0;
					}else if(cmpObj.GetComponent<Character>().chrParam.hp<=0){
						targetKbn=0;
					}else if(Vector3.Distance(cmpObj.transform.position,this.gameObject.transform.position)>Vector3.Distance(playerObj.transform.position,this.gameObject.transform.position)){
						targetKbn=0;
					}else{
						targetKbn=1;
					}
				}
			}
		
			//スタンしている時は動かない
			if(!anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun")){
				// GetAim takes the target first, so aim is the angle of the vector from the target
				// to this body in the x/z plane; each frame adds a unit push built from its sine
				// and cosine.
				if(targetKbn==0){
					float aim = GetAim (new Vector2 (playerObj.transform.position.x, playerObj.transform.position.z), new Vector2 (this.gameObject.transform.position.x, this.gameObject.transform.position.z));
					xAngle -= Mathf.Sin(aim*Mathf.Deg2Rad);
					zAngle += Mathf.Cos(aim*Mathf.Deg2Rad);
				}else{
					float aim = GetAim (new Vector2 (cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2 (this.gameObject.transform.position.x, this.gameObject.transform.position.z));
					xAngle -= Mathf.Sin(aim*Mathf.Deg2Rad);
					zAngle += Mathf.Cos(aim*Mathf.Deg2Rad);
				}
			}
		}
		
	
		
		//動かないようにする
		if(anim.speed==0){
			xAngle=0;
			yAngle=0;
			zAngle=0;
		}
		
		// Example: xAngle 0 and zAngle -1 give GetAim((0,0),(0,1)) = 90, so the body turns to yaw
		// 90 degrees.
		if((-zAngle!=0||xAngle!=0)){
			
			float aim=GetAim(new Vector2(0,0),new Vector2(xAngle,-zAngle));
			this.transform.eulerAngles=new Vector3(0,aim,0);
		}
		
		Rigidbody rigidbody=GetComponent<Rigidbody>();
		
		if((zAngle!=0||xAngle!=0)&&moveFlg){
			anim.SetBool("Walk",true);
			
			// Specials and stun pin the body in place while Walk stays on; the SP bools stay set
			// until Idle clears them.
			if(anim.GetBool("SP1Flg") || anim.GetBool("SP2Flg") || anim.GetBool("SP3Flg")||anim.GetCurrentAnimatorStateInfo(0).IsTag("Stun")){
				rigidbody.velocity=Vector3.zero;
			}else if(targetKbn==0){				
					// Holds a band of 14 to 16 units from the target. At 10 units the velocity is
					// forward times -5, so the body backs off; past 16 it moves forward at 5;
					// inside the band it stops and drops Walk.
					if((playerObj.transform.position-this.transform.position).magnitude<14){
						rigidbody.velocity = this.transform.forward*(-5.0f);
					}else if((playerObj.transform.position-this.transform.position).magnitude>16){
						rigidbody.velocity = this.transform.forward*5.0f;
					}else{
						rigidbody.velocity =Vector3.zero;
						anim.SetBool("Walk",false);
					}
			

			}else{
					if((cmpObj.transform.position-this.transform.position).magnitude<14){
						rigidbody.velocity = this.transform.forward*(-5.0f);
					}else if((cmpObj.transform.position-this.transform.position).magnitude>16){
						rigidbody.velocity = this.transform.forward*5.0f;
					}else{
						rigidbody.velocity =Vector3.zero;
						anim.SetBool("Walk",false);
					}
				
				
			}
		}else{
			anim.SetBool("Walk",false);
		}	
		// While AttackL1 plays, atkKbn is held at 2, and each DelayAttack started here sets it
		// back to 0 four seconds later.
		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("AttackL1")){
			atkKbn=2;
			StartCoroutine(DelayAttack());
		}
		// stunFlg records that Stun2 was reached, so the StunFlg animator bool is cleared only on
		// an Idle that comes after the stun played.
		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("Stun2")){
			stunFlg=true;
		}
		if(this.anim.GetCurrentAnimatorStateInfo(0).IsName("Idle")){
			if(this.anim.GetBool("StunFlg")&&stunFlg){
				anim.SetBool("StunFlg",false);
				stunFlg=false;
			}
			// An SP bool is dropped only after its coroutine chain has cleared the matching script
			// flag, so a special blocks new ones until both its timers and its animation are done.
			if(this.anim.GetBool("SP1Flg")&&!sp1Flg){
				anim.SetBool("SP1Flg",false);
				this.superArmorFlg=false;
			}
			if(this.anim.GetBool("SP2Flg")&&!sp2Flg){
				anim.SetBool("SP2Flg",false);
				this.superArmorFlg=false;
			}
			if(this.anim.GetBool("SP3Flg")&&!sp3Flg){
				anim.SetBool("SP3Flg",false);
				this.superArmorFlg=false;
			}
		}
		// While the beams show, the back objects sweep opposite ways, up to 30 degrees to either
		// side of the body's yaw, one full cycle every pi seconds.
		if(leftBeamEffect.activeSelf){
			backObjLeft.transform.rotation=Quaternion.Euler(backObjLeft.transform.rotation.eulerAngles.x,this.transform.rotation.eulerAngles.y+Mathf.Sin(Time.time*2f)*30,backObjLeft.transform.rotation.z);
		}
		if(rightBeamEffect.activeSelf){
			backObjRight.transform.rotation=Quaternion.Euler(backObjRight.transform.rotation.eulerAngles.x,this.transform.rotation.eulerAngles.y-Mathf.Sin(Time.time*2f)*30,backObjRight.transform.rotation.z);
		}


		
		// Each special has a chance of 1 in 1000 per frame, or 2 in 1000 once hp is below half;
		// with hp 40 of 100 the ratio is 0.4, so the rate becomes 2.
		int sp1Rate=1;
		if((float)chrParam.hp/chrParam.maxHp<0.5f){
			sp1Rate=2;
		}
		// The checks read the animator bools, so a special started earlier in the same frame
		// blocks the later rolls.
		if(UnityEngine.Random.Range(0,1000)<sp1Rate&&!anim.GetBool("SP1Flg")&&!anim.GetBool("SP2Flg")&&!anim.GetBool("SP3Flg")&&!anim.GetBool("StunFlg")){
			anim.SetBool("SP1Flg",true);
			superArmorFlg=true;
			
			//エフェクト生成
			GameObject effectObj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
			effectObj.transform.position = new Vector3(this.transform.position.x,1,this.transform.position.z);
			Destroy(effectObj, 2);
			this.transform.position=new Vector3(-26.4f,0,0);
			//エフェクト生成
			GameObject effectObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
			effectObj2.transform.position = new Vector3(this.transform.position.x,1,this.transform.position.z);
			Destroy(effectObj2, 2);
			
			// The speech bubble sits under Canvas/MainPanel, follows this body through
			// HukidasiScript.target and is destroyed after 3 seconds; each special repeats this
			// block.
			GameObject twObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Hukidasi"));
			GameObject panelObj =GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			twObj.transform.SetParent(panelObj.transform);
			twObj.transform.position=this.transform.position;
			twObj.GetComponent<HukidasiScript>().target=this.transform;
			twObj.GetComponent<Text>().text="身も心も凍ってしまえ！";
			twObj.transform.localScale = new Vector3(1f,1f,1f);
			Destroy (twObj,3.0f);
			
			// The back objects slide out to local x of plus or minus 3 over the same 3 seconds
			// that Sp1Trigger waits before lighting the beams.
			iTween.MoveTo (backObjLeft, iTween.Hash("x",3f,"time",3.0f,"isLocal",true));
			iTween.MoveTo (backObjRight, iTween.Hash("x",-3f,"time",3.0f,"isLocal",true));
			StartCoroutine(Sp1Trigger(3f));
			anim.SetTrigger("SP1");
			sp1Flg=true;
		}
		if(UnityEngine.Random.Range(0,1000)<sp1Rate&&!anim.GetBool("SP1Flg")&&!anim.GetBool("SP2Flg")&&!anim.GetBool("SP3Flg")&&!anim.GetBool("StunFlg")){
			anim.SetBool("SP2Flg",true);
			superArmorFlg=true;
			GameObject twObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Hukidasi"));
			GameObject panelObj =GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			twObj.transform.SetParent(panelObj.transform);
			twObj.transform.position=this.transform.position;
			twObj.GetComponent<HukidasiScript>().target=this.transform;
			twObj.GetComponent<Text>().text="降り注げ！氷の刃よ！";
			twObj.transform.localScale = new Vector3(1f,1f,1f);
			Destroy (twObj,3.0f);
			anim.SetTrigger("SP2");
			
			GameObject player = GameObject.Find("Player");
			// Queues 80 ice falls 0.1 seconds apart, from 0 to 7.9 seconds, which ends just before
			// Sp2Trigger3 clears sp2Flg at 8 seconds.
			for(int i=0;i<80;i++){
				StartCoroutine(Sp2Trigger(i*0.1f));
			}
			sp2Flg=true;
			StartCoroutine(Sp2Trigger2(3f));
			StartCoroutine(Sp2Trigger3(8f));
		}
		// This special also needs fewer than three objects tagged EnemyParent in the scene.
		if(UnityEngine.Random.Range(0,1000)<sp1Rate&&!anim.GetBool("SP1Flg")&&!anim.GetBool("SP2Flg")&&!anim.GetBool("SP3Flg")&&!anim.GetBool("StunFlg")&& GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3){
			anim.SetBool("SP3Flg",true);
			superArmorFlg=true;
			
			GameObject twObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Hukidasi"));
			GameObject panelObj =GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
			twObj.transform.SetParent(panelObj.transform);
			twObj.transform.position=this.transform.position;
			twObj.GetComponent<HukidasiScript>().target=this.transform;
			twObj.GetComponent<Text>().text="わらわのしもべになる気はない？";
			twObj.transform.localScale = new Vector3(1f,1f,1f);
			Destroy (twObj,3.0f);
			
			// The summons arrive 4.1 seconds later, and only if sp3Flg is still set then.
			StartCoroutine(Sp3Trigger(4.1f));
			anim.SetTrigger("SP3");
			sp3Flg=true;
		}
		
		
		xAngle*=0.9375f;
		yAngle*=0.9375f;
		zAngle*=0.9375f;
		
		if(System.Math.Abs(xAngle)<0.05f){
			xAngle=0;
		}
		if(System.Math.Abs(yAngle)<0.05f){
			yAngle=0;
		}
		if(System.Math.Abs(zAngle)<0.05f){
			zAngle=0;
		}
		
	}
	
	/// <summary>
	/// Timeline of the first special, counted from its start: beams turn on at 3 seconds, turn off
	/// at 8, and SP1-3 fires with sp1Flg cleared at 9.
	/// </summary>
	private IEnumerator Sp1Trigger(float waitTime){
		yield return new WaitForSeconds(waitTime);
		leftBeamEffect.SetActive(true);
		rightBeamEffect.SetActive(true);
		anim.SetTrigger("SP1-2");

		StartCoroutine(Sp1Trigger2(5f));
	}

	/// <summary>
	/// Hiding the beams stops the swing in Update; the back objects' yaw is squared with the body
	/// before they slide back to local x 0 over 1 second.
	/// </summary>
	private IEnumerator Sp1Trigger2(float waitTime){

		yield return new WaitForSeconds(waitTime);
		leftBeamEffect.SetActive(false);
		rightBeamEffect.SetActive(false);
		backObjLeft.transform.rotation=Quaternion.Euler(backObjLeft.transform.rotation.eulerAngles.x,this.transform.rotation.eulerAngles.y,backObjLeft.transform.rotation.z);
		backObjRight.transform.rotation=Quaternion.Euler(backObjRight.transform.rotation.eulerAngles.x,this.transform.rotation.eulerAngles.y,backObjRight.transform.rotation.z);
		iTween.MoveTo (backObjLeft, iTween.Hash("x",0f,"time",1f,"isLocal",true));
		iTween.MoveTo (backObjRight, iTween.Hash("x",0f,"time",1f,"isLocal",true));
		StartCoroutine(Sp1Trigger3(1f));
	}
	
	private IEnumerator Sp1Trigger3(float waitTime){
		yield return new WaitForSeconds(waitTime);
		anim.SetTrigger("SP1-3");
		sp1Flg=false;
	}
	
	
	
	/// <summary>
	/// The target is read as each fall spawns, so a retarget in the middle of the volley moves the
	/// remaining falls.
	/// </summary>
	private IEnumerator Sp2Trigger(float waitTime){
		yield return new WaitForSeconds(waitTime);	
		
		GameObject fallObj = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/FrostFall"));
		if(targetKbn==0){
			// Each fall appears up to 20 units off the target in x and z and 10 to 20 units above
			// it.
			fallObj.transform.position=new Vector3(playerObj.transform.position.x+Random.Range(-20f,20f),playerObj.transform.position.y+Random.Range(10,20f),playerObj.transform.position.z+Random.Range(-20f,20f));
		}else{
			fallObj.transform.position=new Vector3(cmpObj.transform.position.x+Random.Range(-20f,20f),cmpObj.transform.position.y+Random.Range(10,20f),cmpObj.transform.position.z+Random.Range(-20f,20f));
		}
		fallObj.GetComponent<IceFallHitScript>().parentObject=this.gameObject;
		// The fall is tied to this boss and hits objects tagged PlayerParent; it is destroyed 3
		// seconds after it spawns.
		fallObj.GetComponent<IceFallHitScript>().targetTag="PlayerParent";
		Destroy(fallObj,3f);

	}
	
	private IEnumerator Sp2Trigger2(float waitTime){
		yield return new WaitForSeconds(waitTime);	
		anim.SetTrigger("SP2-2");
	}
	
	private IEnumerator Sp2Trigger3(float waitTime){
		yield return new WaitForSeconds(waitTime);	
		sp2Flg=false;
	}
	
	private IEnumerator Sp3Trigger(float waitTime){
		yield return new WaitForSeconds(waitTime);	
		// Summon points lie in x -30 to -10 and z -10 to 10; the y-named values are used as z.
		float x1=Random.Range(-10f,10f)-20f;
		float x2=Random.Range(-10f,10f)-20f;
		float x3=Random.Range(-10f,10f)-20f;
		float y1=Random.Range(-10f,10f);
		float y2=Random.Range(-10f,10f);
		float y3=Random.Range(-10f,10f);
		
		// Clearing sp3Flg here is what lets Idle drop SP3Flg and super armor.
		if(sp3Flg){
			
			GameObject effectObj1 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
			effectObj1.transform.position = new Vector3(x1,1,y1);
			Destroy(effectObj1, 2);
			GameObject enemyObj1 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/yukionna"));
			enemyObj1.GetComponent<YukionnaScript>().recoverDropFlg=true;
			enemyObj1.transform.position = new Vector3(x1,1,y1);
			
			GameObject effectObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
			effectObj2.transform.position = new Vector3(x2,1,y2);
			Destroy(effectObj2, 2);
			GameObject enemyObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/yukionna"));
			enemyObj2.GetComponent<YukionnaScript>().recoverDropFlg=true;
			enemyObj2.transform.position = new Vector3(x2,1,y2);
			
			GameObject effectObj3 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
			effectObj3.transform.position = new Vector3(x3,1,y3);
			Destroy(effectObj3, 2);
			GameObject enemyObj3 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/yukionna"));
			enemyObj3.GetComponent<YukionnaScript>().recoverDropFlg=true;
			enemyObj3.transform.position = new Vector3(x3,1,y3);
			
			sp3Flg=false;
		}
	}
	
	/// <summary>
	/// After 0.5 seconds this clears sp2Flg and fires the SP2End trigger.
	/// </summary>
	private IEnumerator Fire(){
		yield return new WaitForSeconds(0.5f);	
		sp2Flg=false;
		anim.SetTrigger("SP2End");
	}
	
	/// <summary>
	/// Returns the direction from p1 to p2 in degrees, within -180 to 180; for example p1 (0,0) and
	/// p2 (-1,0) give 180.
	/// </summary>
	public float GetAim(Vector2 p1,Vector2 p2){
		float dx=p2.x-p1.x;
		float dy=p2.y-p1.y;
		
		float rad=Mathf.Atan2(dy,dx);
		return (rad*Mathf.Rad2Deg);
	}
	//攻撃のコルーチンを処理する
	private IEnumerator DelayAttack(){
		yield return new WaitForSeconds(4f);
		atkKbn=0;
	}
}
