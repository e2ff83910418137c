/*
 * When endKbn is set to 1 from outside, freezes and shrinks the player and sets endKbn to 2 so
 * this runs once. Only clearKbn 1 goes further, adding escape effects at gateObject and starting
 * FadeMethod2. FadeMethod2 clears FloorNumber objects and, only if the saved firstPlayKbn is 2,
 * advances it to 3 and opens EventScene. Otherwise the fade completes without loading a scene.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.SceneManagement ;
using static PrepareScript ;

public class EndManagerTutorial : MonoBehaviour {
	[System.NonSerialized]
	private Fade fade;

	[System.NonSerialized]
	public int endKbn;

	[System.NonSerialized]
	public int floorNumber;

	[System.NonSerialized]
	public int clearKbn;

	[System.NonSerialized]
	public GameObject gateObject;

	private Player player;
	
	// Use this for initialization
	void Start () {
		fade = Fade.Instance;
		
		var p = GameObject.Find ("Player");
		player = p.GetComponent<Player> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.timeScale == 0)
		{
			return;
		}
		
		if (endKbn == 1)
		{
			player.chrParam.backFlg = true;
			endKbn = 2;
			player.v = 0.0f;
			player.GetComponent<Rigidbody>().velocity = Vector3.zero;
			player.controlFlg = false;
			player.controllerObject1.SetActive(false);
			player.controllerObject2.SetActive(false);
			iTween.ScaleTo (player.gameObject, new Vector3(0.01f, 1.0f, 0.01f), 0.75f);
			
			// For any other clearKbn the player stays frozen and shrunk, with no effects and no
			// fade.
			if (clearKbn == 1)
			{
				CommonManagerScript.Instance.escapeFlg = true;
				
				GameObject tawerBeam = Instantiate(Resources.Load("Prefabs/Etc/ModularBeamUp") as GameObject);
				tawerBeam.transform.position = gateObject.transform.position;
				
				GameObject tawerBuff = Instantiate(Resources.Load("Prefabs/Etc/ModularBuff") as GameObject);
				tawerBuff.transform.position = gateObject.transform.position;

				Invoke ("FadeMethod2", 0.0f);
			}
		}
	}
	
	void FadeMethod2()
	{
		FadeImage fm = Fade.Instance.gameObject.GetComponent<FadeImage>(); 
		
		fm.color = new Color32(200, 200, 200, 255);
		fm.UpdateMaskTexture(Resources.Load<Texture2D>("Texture/fade2"));

		//チュートリアルを終えた状態で、折り返し地点（フロア1）に戻ったらチュートリアル2へ
		Fade.Instance.FadeIn(1.0f, () => {
			GameObject[] objects = GameObject.FindGameObjectsWithTag("FloorNumber");
			foreach (GameObject o in objects) {
				Destroy(o);
			}
			
			// Switches to a black fade1 mask so the next fade uses it.
			fm.color = new Color32(0, 0, 0, 255);
			fm.UpdateMaskTexture(Resources.Load<Texture2D>("Texture/fade1"));

			PrepareData data = SaveManagerScript.Load<PrepareData> ("PrepareData");
			if (data.firstPlayKbn == 2)
			{
				// Saves a new PrepareData holding only firstPlayKbn 3, so its other fields take
				// default values. PlayerPrefs.Save then writes preferences to disk before the
				// scene changes.
				SaveManagerScript.Save<PrepareData>("PrepareData", new PrepareData { firstPlayKbn = 3 });
				PlayerPrefs.Save();
				BGMManagerScript.Instance.StopBGM();
				CommonManagerScript.Instance.eventNo = 76;
				CommonManagerScript.Instance.eventMapNo = 2;
				SceneManager.LoadScene("EventScene");
			}
		});
	}
}
