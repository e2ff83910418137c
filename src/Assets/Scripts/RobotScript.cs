/*
 * On Start, spawns a speech-bubble prefab under the Canvas MainPanel that follows this object and
 * shows a fixed message, caches the TwitterCanvas panel, the Player and the TvCamera, and
 * deactivates that camera. Each frame it measures the player's distance. Within 3 units it creates
 * a TV button on the first approach, handing it the camera, and re-shows it on later approaches;
 * farther away it hides the button. OnDestroy removes the bubble, which is parented to the canvas
 * rather than to this object and so would otherwise outlive it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RobotScript : MonoBehaviour {
    private GameObject hukidasiObj;
    private GameObject tvButtonObj;
    private GameObject twCanvasObj;
    private GameObject playerObj;
    private GameObject cameraObject;

	// Use this for initialization
	void Start () {
        this.hukidasiObj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/UI/Hukidasi"));
        GameObject mainPanelObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        this.hukidasiObj.transform.SetParent(mainPanelObj.transform);
        this.hukidasiObj.transform.localScale = new Vector3(1,1,1);
        this.hukidasiObj.transform.position = this.transform.position;
        this.hukidasiObj.GetComponent<HukidasiScript>().target = this.transform;
        this.hukidasiObj.GetComponent<Text>().text = "テレビ見てくれたら\nソウルストーンあげるよー！";

        this.twCanvasObj = GameObject.Find("TwitterCanvas").transform.FindChild("MainPanel").gameObject;
        this.playerObj = GameObject.Find("Player");
        cameraObject = GameObject.Find("TvCamera");
        // The reference is cached before deactivating because GameObject.Find does not return
        // inactive objects, and TvButtonScript later receives this cached reference.
        cameraObject.SetActive(false);
	}

    // Update is called once per frame
    void Update () {
        // Full 3D distance: a player 2 units away creates or shows the button, while 3 or more
        // hides it.
        if ((this.playerObj.transform.position - this.transform.position).magnitude < 3) {
            if (this.tvButtonObj == null) {
                // Created only once and then toggled, so a single button instance serves every
                // approach.
                this.tvButtonObj = (GameObject)Instantiate((GameObject)Resources.Load("Prefabs/UI/TvButton"));
                this.tvButtonObj.transform.SetParent(this.twCanvasObj.transform);
                this.tvButtonObj.transform.localScale = new Vector3(1,1,1);
                this.tvButtonObj.GetComponent<TvButtonScript>().tvCameraObject = this.cameraObject;
                RectTransform rectTransform = this.tvButtonObj.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(358f, 145f);
            } else {
                this.tvButtonObj.SetActive(true);
            }
        } else {
            if (this.tvButtonObj != null) {
                this.tvButtonObj.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        if (this.hukidasiObj != null) {
            Destroy(this.hukidasiObj);
        }
    }
}
