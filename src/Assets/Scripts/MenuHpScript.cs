/*
 * Shows a soul's HP gauge and condition icon in a menu. Start fills a new ChrData through
 * SetStatus and picks the icon once. Update then resizes the gauge every frame by comparing
 * soulData.hp with cd.hp.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuHpScript : MonoBehaviour {
	[System.NonSerialized]
	public SoulData soulData;
	private ChrData cd;
	private RectTransform rectTransform;
	private int width=600;
	// Use this for initialization
	void Start () {
		cd = new ChrData();
		CommonManagerScript.Instance.SetStatus(cd, soulData);
		this.rectTransform = this.transform.FindChild ("HPGauge").GetComponent<RectTransform>();

		Texture2D changeIcon = null;
		float ratio = this.soulData.hp / cd.hp;
		// A dieFlg of 1 takes priority over the ratio. Otherwise the bands are above 0.75, from
		// 0.25 up to and including 0.75, and 0.25 or less.
		if (this.soulData.dieFlg == 1) {
			changeIcon = Resources.Load("Prefabs/Menu/Button/die") as Texture2D;
			this.transform.FindChild ("HPGauge").GetComponent<RawImage> ().color = Color.red;
		}else if(ratio > 0.75f){
			changeIcon = Resources.Load("Prefabs/Menu/Button/good") as Texture2D;
		}else if(ratio > 0.25f && ratio <= 0.75f){
			changeIcon = Resources.Load("Prefabs/Menu/Button/normal") as Texture2D;
		}else if(ratio <= 0.25f){
			changeIcon = Resources.Load("Prefabs/Menu/Button/bad") as Texture2D;
		}

		UnityEngine.UI.Image icon = this.transform.FindChild ("Icon").GetComponent<UnityEngine.UI.Image>();
		icon.sprite = Sprite.Create(changeIcon , new Rect(0,0,changeIcon.width,changeIcon.height), Vector2.zero);
	}

	// Update is called once per frame
	void Update () {
		if(Time.timeScale == 0){
			return;
		}

		// Integer math on a full bar of 58 pixels: hp 30 of 40 gives 1740 / 40 = 43. The initial
		// 600 is replaced on the first unpaused frame.
		this.width = ((int)soulData.hp*58) / (int)cd.hp;
		this.rectTransform.sizeDelta = new Vector2(this.width, 10);
	}
}
