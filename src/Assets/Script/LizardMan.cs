/*
 * Drives a melee enemy that chases whichever of the player or companion is nearer, and heads home
 * when drawn too far from its start point. Update picks a target once a second and adds a small
 * push toward the target, or toward home, into the decaying xAngle/zAngle values. It turns from
 * those values and sets the rigidbody speed from their size. The spear collider made in Start is
 * switched on only during Attack1. One flagged as a boss may also summon three more of its kind.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
public class LizardMan : Human {
	public GameObject target;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	public float hpRate=1f;
	private float xAngle=0;
	private float yAngle=0;
	private float zAngle=0;
	private int colorCount=0;
	int targetKbn=0;
	private GameObject playerObj;
	private GameObject cmpObj;
	private Vector3 moveDirection = Vector3.zero;
	
	private float timeleft = 1.0f;
	private float startTime;
	private Collider atkCollider1;
	protected override void Start () {
		speed=6.0f;
		base.Start ();
		// Stats come from the enemy master row whose seq is 6.
		chrParam.SetParam(DataManagerScript.Instance.masterData.enemyMaster.Where( m => m.seq == 6 ).SingleOrDefault());
		atkKbn=1;
		playerObj=  GameObject.FindGameObjectWithTag("PlayerParent");
		cmpObj = GameObject.FindGameObjectWithTag("CompanionParent");
			
		// hpRate scales max hp: 100 × 1.5 gives 150, and the int cast drops any fraction; hp is
		// then refilled.
		chrParam.maxHp=(int)(chrParam.maxHp*hpRate);
		chrParam.hp=chrParam.maxHp;
		
		// The spear collider copies this body's pose and scale, is parented so it follows it, hits
		// PlayerParent and starts disabled.
		GameObject atkCol1=(GameObject)Instantiate(Resources.Load("Prefabs/Collider/SpearAtkCollider3"));
		atkCol1.transform.position = this.transform.position;
		atkCol1.transform.rotation = this.transform.rotation;
		atkCol1.transform.localScale = this.transform.localScale;
		atkCol1.transform.SetParent(this.transform);
		atkCol1.GetComponent<Hit>().targetTag="PlayerParent";
		atkCol1.GetComponent<Hit>().parentObject=this;
		atkCollider1=atkCol1.GetComponent<Collider>();
		atkCollider1.enabled=false;

	}

	
	public GameObject getTarget()
	{
		return target;
	}
	
	protected override void Update()
	{
		if(Time.timeScale == 0)
		{
			return;
		}
		base.Update ();
		if(!this.anim.GetCurrentAnimatorStateInfo(0).IsName("Attack1")&&chrParam.hp>0){
			// The leash applies outside a boss fight: past 40 units from initPos the enemy heals
			// fully and turns home, and startTime is reset on every frame it is still that far
			// out.
			if((initPos-this.transform.position).magnitude>40f&&!CommonManagerScript.Instance.bossFlg){
				chrParam.backFlg=true;
				chrParam.hp=chrParam.maxHp;
				startTime=Time.timeSinceLevelLoad;
			}
		
			if(chrParam.backFlg||!modelObject.activeSelf){
				// If more than 15 seconds pass after startTime while homing or with the model
				// hidden, the body snaps to initPos.
				if(Time.timeSinceLevelLoad-startTime>15f){
					this.transform.position=initPos;
				}
				
				float aim = GetAim (new Vector2 (initPos.x, initPos.z), new Vector2 (this.gameObject.transform.position.x, this.gameObject.transform.position.z));
				// Home and target pushes are scaled by 0.1, so this body turns and speeds up
				// gently.
				xAngle -= Mathf.Sin(aim*Mathf.Deg2Rad)*0.1f;
				zAngle += Mathf.Cos(aim*Mathf.Deg2Rad)*0.1f;
				// Within 2 units of home the back flag ends and the steering is zeroed.
				if((initPos-this.transform.position).magnitude<2f){
					chrParam.backFlg=false;
					xAngle=0;
					yAngle=0;
					zAngle=0;
				}
			}else{
				timeleft -= Time.deltaTime;
				if (timeleft <= 0.0){
					timeleft = 1f;
						if(Random.Range(0,100)<100){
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
				if(targetKbn==0){
					float aim = GetAim (new Vector2 (playerObj.transform.position.x, playerObj.transform.position.z), new Vector2 (this.gameObject.transform.position.x, this.gameObject.transform.position.z));
					xAngle -= Mathf.Sin(aim*Mathf.Deg2Rad)*0.1f;
					zAngle += Mathf.Cos(aim*Mathf.Deg2Rad)*0.1f;
				}else{
					float aim = GetAim (new Vector2 (cmpObj.transform.position.x, cmpObj.transform.position.z), new Vector2 (this.gameObject.transform.position.x, this.gameObject.transform.position.z));
					xAngle -= Mathf.Sin(aim*Mathf.Deg2Rad)*0.1f;
					zAngle += Mathf.Cos(aim*Mathf.Deg2Rad)*0.1f;
				}

			}

		
			// A boss rolls 2 in 1000 per frame, while alive and outside Attack1, and only with
			// fewer than three EnemyParent objects; it spawns three LizardMan with blasts at x -30
			// to -10 and z -10 to 10.
			if(bossFlg&&UnityEngine.Random.Range(0,1000)<2&& GameObject.FindGameObjectsWithTag("EnemyParent").Count() < 3){
				float x1=Random.Range(-10f,10f)-20f;
				float x2=Random.Range(-10f,10f)-20f;
				float x3=Random.Range(-10f,10f)-20f;
				float y1=Random.Range(-10f,10f);
				float y2=Random.Range(-10f,10f);
				float y3=Random.Range(-10f,10f);

					GameObject effectObj1 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
					effectObj1.transform.position = new Vector3(x1,1,y1);
					Destroy(effectObj1, 2);
					GameObject enemyObj1 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/LizardMan"));
					enemyObj1.GetComponent<Human>().recoverDropFlg=true;
					enemyObj1.transform.position = new Vector3(x1,1,y1);
					
					GameObject effectObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
					effectObj2.transform.position = new Vector3(x2,1,y2);
					Destroy(effectObj2, 2);
					GameObject enemyObj2 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/LizardMan"));
					enemyObj2.GetComponent<Human>().recoverDropFlg=true;
					enemyObj2.transform.position = new Vector3(x2,1,y2);
					
					GameObject effectObj3 = (GameObject)Instantiate(Resources.Load("Prefabs/Event/StormSphereBlast"));
					effectObj3.transform.position = new Vector3(x3,1,y3);
					Destroy(effectObj3, 2);
					GameObject enemyObj3 = (GameObject)Instantiate(Resources.Load("Prefabs/Monster/LizardMan"));
					enemyObj3.GetComponent<Human>().recoverDropFlg=true;
					enemyObj3.transform.position = new Vector3(x3,1,y3);

			}
		}

		//衝突判定
		AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
		
		// Only the full state path Base Layer.Attack1 turns on the spear collider; every other
		// state turns it off.
		if(stateInfo.fullPathHash == Animator.StringToHash("Base Layer.Attack1")){
			atkCollider1.enabled=true;
		}
		else
		{
			atkCollider1.enabled=false;
		}
		
		if(anim.speed==0){
			xAngle=0;
			yAngle=0;
			zAngle=0;
		}
		
		if((-zAngle!=0||xAngle!=0)){
			
			float aim=GetAim(new Vector2(0,0),new Vector2(xAngle,-zAngle));
			this.transform.eulerAngles=new Vector3(0,aim,0);
		}
		
		Rigidbody rigidbody=GetComponent<Rigidbody>();

		moveDirection = new Vector3(0, 0, ((Mathf.Abs (xAngle)+Mathf.Abs (zAngle))/2)*0.5f);
		moveDirection = transform.TransformDirection(moveDirection);
		moveDirection *= speed;
		if((zAngle!=0||xAngle!=0)&&moveFlg){
			anim.SetBool("Run",true);

			// Speed is (|xAngle| + |zAngle|) × 3 × scale.x along forward, so a total of 1 at scale
			// 1 gives 3 units per second and then fades as the push decays.
			rigidbody.velocity=this.transform.TransformDirection(Vector3.forward)*(Mathf.Abs (xAngle)+Mathf.Abs (zAngle))*3*this.transform.localScale.x;
			
			
		}else{
			anim.SetBool("Run",false);
		}	
		
		// atkKbn 1 starts one _Attack1 timer and moves to 2 at once, so no second timer starts;
		// 1.5 seconds later atkKbn returns to 0.
		if(this.atkKbn==1){
			StartCoroutine(_Attack1(1.5f));

			atkKbn=2;
		}
		
		
		// The push decays by 0.9375 per frame; a value of 1 falls below the 0.05 cut-off and snaps
		// to 0 after 47 frames.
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
	
	public float GetAim(Vector2 p1,Vector2 p2){
		float dx=p2.x-p1.x;
		float dy=p2.y-p1.y;
		
		float rad=Mathf.Atan2(dy,dx);
		return (rad*Mathf.Rad2Deg);
	}
	//攻撃のコルーチンを処理する
	public IEnumerator _Attack1(float time){
		yield return new WaitForSeconds(time);
		atkKbn=0;
	}
}
