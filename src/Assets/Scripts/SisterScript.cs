/*
 * An NPC that reacts to the Player only within 8 units. There it turns smoothly to face the player
 * and, at most once per 180 frames, shows a random line from word in a speech bubble that follows
 * it and is destroyed after 2 seconds. Farther away it turns back toward a yaw of 180 degrees.
 * Nothing happens while paused or when no Player was found at Start.
 */
using UnityEngine;


public class SisterScript : MonoBehaviour {

    GameObject playerObj;
    int frameLeft;
    float speed;
    string[] word = {
        "今日はいい天気だねー",
        "明日は晴れるかな？",
        "今日の夕飯は何にしようかなぁ",
        "迷宮が近くにあるのって怖いよねー" , }; 

	// Use this for initialization
	void Start () {
        this.playerObj = GameObject.Find("Player");
        // Starting the counter at the current frame delays the first bubble until 180 frames after
        // Start.
        this.frameLeft = Time.frameCount;
	}
	
	// Update is called once per frame
	void Update ()
    {

        if (Time.timeScale == 0) {
            return;
        }

        if (this.playerObj == null) {
            return;
        }

        // playerとの距離が８未満の場合
        if ((this.transform.position - this.playerObj.transform.position).magnitude < 8) {
            this.speed -= 0.02f;
            if (speed < 0) {
                this.speed = 0f;
            }
            // 最終吹き出し表示から180フレーム経過した場合
            if (Time.frameCount - this.frameLeft > 180f) {
                //吹き出し表示 
                GameObject hukidasiObj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/UI/Hukidasi"));
                GameObject mainPanelObj = GameObject.Find("Canvas").transform.Find("MainPanel").gameObject;
                hukidasiObj.transform.SetParent(mainPanelObj.transform);
                hukidasiObj.transform.localScale = new Vector3(1, 1, 1);
                hukidasiObj.transform.position = this.transform.position;
                hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
                hukidasiObj.GetComponent<UnityEngine.UI.Text>().text = this.word[Random.Range(0, this.word.Length)];
                Destroy(hukidasiObj, 2.0f);
                this.frameLeft = Time.frameCount;
            }
            // Points are built as (z, x), so GetAim's Atan2 gives the angle from +z toward +x,
            // which is a Unity yaw; a player directly along +x gives Atan2(1, 0), 90 degrees.
            float aim = GetAim(
                new Vector2(this.transform.position.z, this.transform.position.x),
                new Vector2(this.playerObj.transform.position.z, this.playerObj.transform.position.x)
            );
            // Slerping by deltaTime × 10 eases the turn instead of snapping it; at 60 fps each
            // step covers about a sixth of the remaining angle.
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.Euler(0, aim, 0), Time.deltaTime*10f);
        } else {
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.Euler(0, 180f, 0), Time.deltaTime*10f);
        }
    }

    /// <summary>
    /// Returns the angle from p1 to p2 in degrees, between -180 and 180, treating the x difference
    /// as the adjacent side and the y difference as the opposite.
    /// </summary>
    public float GetAim(Vector2 p1, Vector2 p2)
    {
        float dx = p2.x - p1.x;
        float dy = p2.y - p1.y;

        float rad = Mathf.Atan2(dy, dx);
        return rad * Mathf.Rad2Deg;
    }

}
