/*
 * Ends a battle run, either when the player dies or when an outside caller sets endKbn to 1, and
 * then moves to the next scene. Update works as a small state machine. endKbn at 0 means the
 * battle is running, and 2 means an ending has already started, so each ending fires once. On a
 * clear, clearKbn picks the effect prefabs and the carry-over HP, SP and companion values. Those
 * values are written into the shared GetData and saved before the fade starts. FadeMethod then
 * loads BattleScene, BossScene or EventScene, and FadeMethod2 loads ResultScene after a death or
 * an escape. Start must cache player and endCamera before Update relies on them.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.SceneManagement ;
using static PrepareScript ;

public class EndManager : MonoBehaviour {
	[System.NonSerialized]
	private Fade fade;

	public EnemyFactory ef;

	/// <summary>
	/// 0 while fighting, 1 when a clear has been requested from outside (no line here sets 1), and
	/// 2 once either ending has begun. Update acts only on 0 (for death) and 1 (for a clear), so
	/// moving to 2 stops both from repeating.
	/// </summary>
	[System.NonSerialized]
	public int endKbn;

	/// <summary>
	/// Read only when endKbn is 1. A value of 0 goes to the next floor with purple effects, and 1
	/// escapes with Modular effects. Any other value takes the red-effect branch, and FadeMethod
	/// sends exactly 2 to the boss or event route.
	/// </summary>
	[System.NonSerialized]
	public int clearKbn;

	/// <summary>
	/// Must be assigned before endKbn becomes 1, because every clear branch places its beam and
	/// buff at this object's position.
	/// </summary>
	[System.NonSerialized]
	public GameObject gateObject;

	public GameObject nextFloorObj;

	public GameObject escapeObj;

	public GameObject youDiedObj;

	private Player player;

	private GameObject endCamera;

	// Use this for initialization
	void Start () {
		fade = Fade.Instance;

		endCamera = GameObject.Find ("EndCamera");
		// The camera is looked up before being disabled because GameObject.Find does not return
		// inactive objects. YouDiedFunc re-enables it through this cached reference.
		endCamera.SetActive (false);

		var p = GameObject.Find ("Player");
		player = p.GetComponent<Player> ();
	}
	
	// Update is called once per frame
	void Update () {
		// While paused, neither ending can start, and Invoke delays also run on scaled time.
		if (Time.timeScale == 0)
		{
			return;
		}

		// Requiring endKbn 0 stops a death during a clear that is already running (endKbn 2) from
		// also triggering this, and stops it from repeating every frame after death.
		if (player.chrParam.hp <= 0 && endKbn == 0)
		{
			player.chrParam.backFlg = true;
			CommonManagerScript.Instance.escapeFlg = false;
			endKbn = 2;
			CommonManagerScript.Instance.hp = -1;
			CommonManagerScript.Instance.sp = -1;

			// One second passes before the death screen appears, and YouDiedFunc adds 3.5 s more
			// before the result fade, so the fade starts 4.5 s after death.
			Invoke ("YouDiedFunc", 1.0f);
		}
		
		// This runs after the death block. If death set endKbn to 2 in this same frame, this
		// branch is skipped.
		if (endKbn == 1)
		{
			player.chrParam.backFlg = true;
			endKbn = 2;
			player.v = 0.0f;
			player.GetComponent<Rigidbody>().velocity = Vector3.zero;
			// FindWithTag returns null when no active object has this tag, hence the check.
			GameObject camera = GameObject.FindWithTag("Eliminator");
			if (camera != null)
			{
				camera.SetActive(false);
			}
			player.controlFlg = false;
			player.controllerObject1.SetActive(false);
			player.controllerObject2.SetActive(false);
			// Shrinks the player on X and Z to 0.01 over 0.75 s while keeping its height.
			iTween.ScaleTo (player.gameObject, new Vector3(0.01f, 1.0f, 0.01f), 0.75f);

			GameObject companion = GameObject.Find("Companion(Clone)");
			CompanionScript comScript = null;
			// Done before branching, so all three clear outcomes save the current escapeLayer as
			// the layer.
			DataManagerScript.Instance.getData.layer = DataManagerScript.Instance.userData.escapeLayer;
			if (clearKbn == 0)
			{
				GameObject tawerBeam = Instantiate(Resources.Load("Prefabs/Etc/PurpleBeamUp") as GameObject);
				tawerBeam.transform.position = gateObject.transform.position;

				GameObject tawerBuff = Instantiate(Resources.Load("Prefabs/Etc/PurpleBuff") as GameObject);
				tawerBuff.transform.position = gateObject.transform.position;

				CommonManagerScript.Instance.hp = player.chrParam.hp;
				CommonManagerScript.Instance.sp = player.chrParam.sp;
				DataManagerScript.Instance.getData.saveKbn = 1;

				DataManagerScript.Instance.getData.hp = player.chrParam.hp;
				DataManagerScript.Instance.getData.sp = player.chrParam.sp;

				if (companion == null)
				{
					// With no companion in the scene, its index, HP and SP are all stored as -1.
					DataManagerScript.Instance.getData.comIdx = -1;
					DataManagerScript.Instance.getData.comHp = -1;
					DataManagerScript.Instance.getData.comSp = -1;
				}
				else
				{
					comScript = companion.GetComponent<CompanionScript>();
					// A defeated companion loses its index, but its HP and SP (zero or below) are
					// still copied on the next lines.
					if (comScript.chrParam.hp <= 0)
					{
						DataManagerScript.Instance.getData.comIdx = -1;
					}

					DataManagerScript.Instance.getData.comHp = comScript.chrParam.hp;
					DataManagerScript.Instance.getData.comSp = comScript.chrParam.sp;
				}

				//教授データ
				DataManagerScript.Instance.getData.clearRate = DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1];
				// The timer is truncated to an int, so 12.9 is saved as 12.
				DataManagerScript.Instance.getData.elimCount = (int)CommonManagerScript.Instance.timerCount;
				// A new seed is taken from the system tick count on every save.
				DataManagerScript.Instance.getData.seed = System.Environment.TickCount;

				// Advancing floor makes the next BattleScene load treat this as one floor deeper.
				DataManagerScript.Instance.getData.floor++;

				SaveManagerScript.Save<GetData>("GetData", DataManagerScript.Instance.getData);
				
				Invoke ("FadeMethod", 0.0f);
			}
			else if (clearKbn == 1)
			{
				CommonManagerScript.Instance.escapeFlg = true;

				GameObject tawerBeam = Instantiate(Resources.Load("Prefabs/Etc/ModularBeamUp") as GameObject);
				tawerBeam.transform.position = gateObject.transform.position;

				GameObject tawerBuff = Instantiate(Resources.Load("Prefabs/Etc/ModularBuff") as GameObject);
				tawerBuff.transform.position = gateObject.transform.position;

				// An escape restores HP to maxHp rather than keeping the current HP, and stores SP
				// as -1.
				CommonManagerScript.Instance.hp = player.chrParam.maxHp;
				CommonManagerScript.Instance.sp = -1;
				// bossFlg picks saveKbn 4 over 3, so the saved record shows whether the escape
				// happened during a boss phase.
				if (CommonManagerScript.Instance.bossFlg)
				{
					DataManagerScript.Instance.getData.saveKbn = 4;
				}
				else
				{
					DataManagerScript.Instance.getData.saveKbn = 3;
				}

				DataManagerScript.Instance.getData.hp = player.chrParam.maxHp;
				DataManagerScript.Instance.getData.sp = -1;
				DataManagerScript.Instance.getData.comIdx = -1;
				DataManagerScript.Instance.getData.comHp = -1;
				DataManagerScript.Instance.getData.comSp = -1;

				//教授データ
				DataManagerScript.Instance.getData.clearRate = DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1];
				// Uses a fixed 300 instead of the elapsed timer.
				DataManagerScript.Instance.getData.elimCount = 300;
				DataManagerScript.Instance.getData.seed = System.Environment.TickCount;

				// Escaping resets floor to 0, unlike the other branches, which increment it.
				DataManagerScript.Instance.getData.floor = 0;

				SaveManagerScript.Save<GetData>("GetData", DataManagerScript.Instance.getData);

				Invoke ("FadeMethod2", 0.0f);
			}
			else
			{
				// Handles every clearKbn other than 0 and 1. It saves the same values as branch 0
				// except saveKbn 2, and FadeMethod's clearKbn == 2 test then chooses the boss
				// route.
				GameObject tawerBeam = Instantiate(Resources.Load("Prefabs/Etc/RedBeamUp") as GameObject);
				tawerBeam.transform.position = gateObject.transform.position;

				GameObject tawerBuff = Instantiate(Resources.Load("Prefabs/Etc/RedBuff") as GameObject);
				tawerBuff.transform.position = gateObject.transform.position;

				CommonManagerScript.Instance.hp = player.chrParam.hp;
				CommonManagerScript.Instance.sp = player.chrParam.sp;
				DataManagerScript.Instance.getData.saveKbn = 2;

				DataManagerScript.Instance.getData.hp = player.chrParam.hp;
				DataManagerScript.Instance.getData.sp = player.chrParam.sp;

				if (companion == null)
				{
					DataManagerScript.Instance.getData.comIdx = -1;
					DataManagerScript.Instance.getData.comHp = -1;
					DataManagerScript.Instance.getData.comSp = -1;
				}
				else
				{
					comScript = companion.GetComponent<CompanionScript>();
					if (comScript.chrParam.hp <= 0)
					{
						DataManagerScript.Instance.getData.comIdx = -1;
					}
	
					DataManagerScript.Instance.getData.comHp = comScript.chrParam.hp;
					DataManagerScript.Instance.getData.comSp = comScript.chrParam.sp;
				}

				//教授データ
				DataManagerScript.Instance.getData.clearRate = DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.userData.escapeLayer - 1];
				DataManagerScript.Instance.getData.elimCount = (int)CommonManagerScript.Instance.timerCount;
				DataManagerScript.Instance.getData.seed = System.Environment.TickCount;

				DataManagerScript.Instance.getData.floor++;

				SaveManagerScript.Save<GetData>("GetData", DataManagerScript.Instance.getData);

				Invoke ("FadeMethod", 0.0f);
			}
		}
	}

	/// <summary>
	/// Shows the death camera and a YouDied animation parented under this object, then hands off to
	/// FadeMethod2 after 3.5 s.
	/// </summary>
	void YouDiedFunc()
	{
		endCamera.SetActive(true);

		GameObject d = Instantiate(youDiedObj, Vector3.zero, Quaternion.identity) as GameObject;
		// With worldPositionStays false the local offset is kept, and the next two lines then
		// force the world position and rotation to match this object's.
		d.transform.SetParent(transform, false);
		d.transform.position = transform.position;
		d.transform.rotation = transform.rotation;
		d.GetComponent<Animator>().Play("YouDied");

		Invoke ("FadeMethod2", 3.5f);
	}

	/// <summary>
	/// Loads the next scene inside the callback of a 1 s fade. For clearKbn 2 it checks the layers
	/// 5, 10, …, 40 where escapeLayer equals eventLayer. Each such layer needs preBossEventKbn
	/// equal to layer/5 to enter BossScene directly; otherwise it plays a story event first. For
	/// example, at layer 15 with preBossEventKbn 3, it plays Rokuma BGM and loads BossScene; with
	/// preBossEventKbn 2, it sets eventNo 35 and map 11 and loads EventScene.
	/// </summary>
	void FadeMethod()
	{
		fade.FadeIn(1.0f, () => {
			//教授階
			if (clearKbn == 2)
			{
				// Set before any scene loads, so every path from here carries bossFlg true.
				CommonManagerScript.Instance.bossFlg = true;
				CommonManagerScript.Instance.maouScdFlg = false;
				if (DataManagerScript.Instance.userData.escapeLayer == 5 &&
				    DataManagerScript.Instance.userData.eventLayer == 5)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 1)
					{
						BGMManagerScript.Instance.PlayBossBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 32;
						CommonManagerScript.Instance.eventMapNo = 1;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 10 &&
				    DataManagerScript.Instance.userData.eventLayer == 10)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 2)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 33;
						CommonManagerScript.Instance.eventMapNo = 1;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 15 &&
				    DataManagerScript.Instance.userData.eventLayer == 15)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 3)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 35;
						CommonManagerScript.Instance.eventMapNo = 11;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 20 &&
				    DataManagerScript.Instance.userData.eventLayer == 20)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 4)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 37;
						CommonManagerScript.Instance.eventMapNo = 11;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 25 &&
				    DataManagerScript.Instance.userData.eventLayer == 25)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 5)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 38;
						CommonManagerScript.Instance.eventMapNo = 12;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 30 &&
				    DataManagerScript.Instance.userData.eventLayer == 30)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 6)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 41;
						CommonManagerScript.Instance.eventMapNo = 12;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 35 &&
				    DataManagerScript.Instance.userData.eventLayer == 35)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 7)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 43;
						CommonManagerScript.Instance.eventMapNo = 13;
						SceneManager.LoadScene("EventScene");
					}
				}
				else if (DataManagerScript.Instance.userData.escapeLayer == 40 &&
				    DataManagerScript.Instance.userData.eventLayer == 40)
				{
					if (DataManagerScript.Instance.recData.preBossEventKbn == 8)
					{
						BGMManagerScript.Instance.PlayRokumaBGM(3.0f);
						SceneManager.LoadScene("BossScene");
					}
					else
					{
						BGMManagerScript.Instance.StopBGM();
						CommonManagerScript.Instance.eventNo = 56;
						CommonManagerScript.Instance.eventMapNo = 13;
						SceneManager.LoadScene("EventScene");
					}
				}
				else
				{
					// Any other layer, or one whose eventLayer differs, goes straight to BossScene
					// with the standard boss BGM.
					BGMManagerScript.Instance.PlayBossBGM(3.0f);
					SceneManager.LoadScene("BossScene");
				}
			}
			else
			{
				// Dungeon BGM is chosen in bands of ten: layers 1–10, 11–20, 21–30 and 31–40.
				// Above 40 no BGM call is made, but BattleScene still loads.
				if (DataManagerScript.Instance.userData.escapeLayer <= 10)
				{
					BGMManagerScript.Instance.PlayDungeon1BGM(3.0f);	
				}
				else if (DataManagerScript.Instance.userData.escapeLayer > 10 && 
				         DataManagerScript.Instance.userData.escapeLayer <= 20)
				{
					BGMManagerScript.Instance.PlayDungeon2BGM(3.0f);
				}
				else if (DataManagerScript.Instance.userData.escapeLayer > 20 && 
				         DataManagerScript.Instance.userData.escapeLayer <= 30)
				{
					BGMManagerScript.Instance.PlayDungeon3BGM(3.0f);
				}
				else if (DataManagerScript.Instance.userData.escapeLayer > 30 && 
				         DataManagerScript.Instance.userData.escapeLayer <= 40)
				{
					BGMManagerScript.Instance.PlayDungeon4BGM(3.0f);
				}

				//更に下の階へ
				SceneManager.LoadScene("BattleScene");
			}
		});
	}
	
	/// <summary>
	/// Sets the fade overlay to grey with the fade2 mask before fading in. In the callback it
	/// destroys every object tagged FloorNumber, swaps the mask to fade4 for the next fade, stops
	/// BGM and loads ResultScene.
	/// </summary>
	void FadeMethod2()
	{
		FadeImage fm = Fade.Instance.gameObject.GetComponent<FadeImage>(); 

		fm.color = new Color32(200, 200, 200, 255);
		fm.UpdateMaskTexture(Resources.Load<Texture2D>("Texture/fade2"));

		//ToTown
		Fade.Instance.FadeIn(1.0f, () => {
			GameObject[] objects = GameObject.FindGameObjectsWithTag("FloorNumber");
			foreach (GameObject o in objects) {
				Destroy(o);
			}

			fm.color = new Color32(200, 200, 200, 255);
			fm.UpdateMaskTexture(Resources.Load<Texture2D>("Texture/fade4"));

			PrepareData data = SaveManagerScript.Load<PrepareData> ("PrepareData");
			
			BGMManagerScript.Instance.StopBGM();
			SceneManager.LoadScene("ResultScene");
		});
	}
}
