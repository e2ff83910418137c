/*
 * Drives a town NPC. Within 8 units of the Player, it slows to a stop, turns toward the player and
 * shows a speech bubble with a random phrase, at most once per 180 frames. Farther away it
 * wanders, now and then picking a new direction. All of this pauses while Time.timeScale is 0.
 */
using UnityEngine;

public class MobScript : MonoBehaviour {
	private GameObject playerObj;
	private int frameLeft;
	private float speed=0f;
	protected Animator anim;
	private float dirX=0f;
	private float dirY=0f;

	// Use this for initialization
	void Start () {
		playerObj = GameObject.Find ("Player");

		// The timer starts at the current frame, so the first bubble waits 180 frames.
		frameLeft = Time.frameCount;

		this.anim = GetComponent<Animator>();
	}

	string[] word = new string[]{"今日はいい天気だねー","明日は晴れるかな？","今日の夕飯は何にしようかなぁ","迷宮が近くにあるのって怖いよねー"};

	// Update is called once per frame
	void Update () {
		if(Time.timeScale == 0){
			return;
		}
		if((transform.position - playerObj.transform.position).magnitude<8){
			speed = speed - 0.02f;
			if(speed<0){
				speed=0;
			}
			if(Time.frameCount - frameLeft > 180){
				GameObject uiPrefab = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/Hukidasi") as GameObject);
				GameObject canvasObj = GameObject.Find ("Canvas").transform.FindChild("MainPanel").gameObject;
				uiPrefab.transform.localScale = new Vector3(1,1,1);
				uiPrefab.transform.SetParent (canvasObj.transform);
				uiPrefab.transform.position = transform.position;
				uiPrefab.GetComponent<HukidasiScript>().target = transform;
				uiPrefab.GetComponent<UnityEngine.UI.Text>().text = word[UnityEngine.Random.Range(0,word.Length)];
				// The bubble is destroyed after 2 seconds.
				GameObject.Destroy(uiPrefab,2);
				frameLeft = Time.frameCount;
			}
			float magnitude = GetAim (new Vector2 (transform.position.z,transform.position.x), new Vector2 (playerObj.transform.position.z,playerObj.transform.position.x));
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, magnitude, 0f), Time.deltaTime * 10f );
			anim.SetBool("Walk",false);
		}else{
			int r = UnityEngine.Random.Range(0,100);
			// About 2 percent of frames pick a new direction. Of the 10 outcomes, four are the
			// axis directions and six stop the mob.
			if( r < 2){
				int d = UnityEngine.Random.Range(0,10);
				switch (d){
				case 0: //右
					dirX = 10;dirY = 0;break;
				case 1: //左
					dirX = -10;dirY = 0;break;
				case 2: //上
					dirX = 0;dirY = 10;break;
				case 3: //下
					dirX = 0;dirY = -10;break;
				default:
					dirX = 0;dirY = 0;break;
				}
			}

			// Speed rises by 0.02 per frame and stops rising at about 0.4.
			if(speed < 0.4f){
				speed = speed + 0.02f;
			}
			Vector3 tmp = new Vector3( transform.position.x + dirX ,transform.position.y, transform.position.z + dirY);
			// The target is always 10 units ahead of the current position, so the lerp never
			// arrives. At speed 0.4 and 60 frames per second it moves about 10 × 0.4 / 60 ≈ 0.067
			// units per frame.
			transform.position = Vector3.Lerp(transform.position,tmp,speed*Time.deltaTime);
			if(dirX != 0 || dirY !=0){
				float magnitude = GetAim (new Vector2 (transform.position.z,transform.position.x), new Vector2 (tmp.z,tmp.x));
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, magnitude, 0f), Time.deltaTime * 10f );
			}
			if(dirX != 0 || dirY !=0){
				anim.SetBool("Walk",true);
			}else{
				anim.SetBool("Walk",false);
			}
		}


	}

	/// <summary>
	/// Returns a yaw in degrees from p1 to p2. Callers pass (z, x) pairs, so the angle is measured
	/// from +z toward +x, as Unity yaw is. For example, a target straight along +x gives atan2(d,
	/// 0) = 90.
	/// </summary>
	public float GetAim(Vector2 p1, Vector2 p2){
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}
}
