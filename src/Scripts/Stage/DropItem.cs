/*
 * Turns a dropped pickup into a reward for the player or the companion, depending on targetName.
 * Update first eases the object up to a point six units above its spawn (state 0), then flies it
 * toward the chosen target (state 1). OnTriggerEnter only acts once the object is in state 1 and
 * touches a collider whose tag matches targetName. It then applies the reward, records it in
 * DataManagerScript's per-run data, spawns a floating GetUI label and a blast effect, and destroys
 * the pickup.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class DropItemScript : MonoBehaviour {

	private const float EASING = 0.1f;
	/// <summary>
	/// Set on the first accepted pickup. Destroy only takes effect at the end of the frame, so a
	/// second trigger in the same frame is ignored instead of granting the reward twice.
	/// </summary>
	private bool getFlg;

	public enum DropType
	{
		life,
		mana,
		gold,
		item,
		weapon,
		acc
	}

	/// <summary>
	/// Must equal the collector's tag ("PlayerParent" or "CompanionParent"). It picks both the
	/// flight target in Update and which branch of OnTriggerEnter can fire.
	/// </summary>
	public string targetName = "PlayerParent"; //ターゲットの名前
	public DropType dropType; //DropItemのタイプ
	public int itemType; //アイテムタイプ
	public int itemSeq; //アイテムSEQ
	public string itemName = string.Empty; //アイテム名

	private GameObject playerObj; //Playerのオブジェクト格納用
	private GameObject companionObj; //Companionのオブジェクト格納用
	/// <summary>
	/// The rise target, fixed in Start at the spawn position plus 6 on y.
	/// </summary>
	private Vector3 topPos; //もっとも高い位置情報格納用変数
	/// <summary>
	/// 0 means rising toward topPos and 1 means homing on the target. Pickup is only possible in
	/// state 1.
	/// </summary>
	private int state; //状態
	private float speed = 0.01f; //速度

	void Start () {
		playerObj = GameObject.Find("Player");
		companionObj = GameObject.Find("Companion(Clone)");
		// Computed once, so the rise target does not follow later movement of the object.
		topPos = new Vector3((transform.position.x), transform.position.y + 6, transform.position.z);
	}

	void Update () {
		// When the game is paused, no movement or self-destruct check happens.
		if (Time.timeScale == 0)
		{
			return;
		}

		//相方がいなくなったら自滅する
		if (targetName == "CompanionParent")
		{
			// companionObj is looked up only once, in Start. It also compares null if no companion
			// existed then, so a companion-bound drop is destroyed on its first unpaused frame in
			// that case.
			if (companionObj == null)
			{
				Destroy(gameObject);
				return;
			}
		}

		//状態：上昇中
		if (state == 0)
		{
			Vector3 dirUp = topPos- transform.position; //ベクトルの計算
			// Each frame moves 10% of the remaining distance, so the motion slows as it nears the
			// top. For example, from 6 units away it takes about 61 frames to get within 0.01. The
			// step is per frame, not scaled by deltaTime.
			Vector3 speedUp = dirUp * EASING; //感覚
			transform.position += speedUp;

			//最高地点まで到達したら
			if (dirUp.magnitude < 0.01f)
			{
				// The check uses the distance measured before this frame's step, so the switch
				// happens one frame after the object is already very close.
				state = 1; //状態：ターゲット方向へジャンプ
			}
		}
		//状態：ジャンプ中
		else if (state == 1)
		{
			speed += 0.01f; //加算する

			if (speed < 30f)
			{
				speed = 30f;
			}

			//移動
			Vector3 target;

			if (targetName == "PlayerParent")
			{
				//Player
				target = playerObj.transform.position;
			}
			else
			{
				//Companion
				target = companionObj.transform.position;
			}

			// Aims 2 units above the target's pivot rather than at the pivot itself.
			Vector3 playerpos = new Vector3(target.x, target.y + 2, target.z); //プレイヤーの座標を格納
			// MoveTowards never overshoots, so the object settles on the aim point if no trigger
			// fires first.
			transform.position = Vector3.MoveTowards(transform.position, playerpos, speed * Time.deltaTime);
		}
	}

	//当たり判定
	protected virtual void OnTriggerEnter(Collider c)
	{
		//Player
		if (c.gameObject.tag == "PlayerParent" && targetName == "PlayerParent" && getFlg == false && state == 1)
		{
			getFlg = true;

			GameObject panel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject; //Parentを格納
			string blapath = string.Empty;
			// Random.Range(int,int) excludes the upper bound, so the roll is 0–999. With a =
			// rareLv−1 and f = floor−1, the cumulative bounds are 10+a+f for rare 4, 100+6a+6f for
			// rare 3 and 300+17a+17f for rare 2. For example, with level 1 on floor 1: 0–9 gives
			// 4, 10–99 gives 3, 100–299 gives 2 and the rest give 1. Only weapon and acc use the
			// result.
			int rollRare = Random.Range(0, 1000);
			int rare = 0;
			Color rareColor = new Color();

			//プレイヤーデータ
			int userRareLv = DataManagerScript.Instance.userData.rareLv;

			//本体視認前レア度抽選
			if (rollRare < 10 + 1 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 1)
			{
				//ブロンズ
				rare = 4;
				rareColor = new Color(1f, 0.65f, 0f);
			}
			else if (rollRare >= 10 + 1 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 1 && rollRare < 90 + 5 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 5 + 10 + 1 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 1)
			{
				//ゴールド
				rare = 3;
				rareColor = new Color(0f, 0.2f, 1f);
			}
			else if (rollRare >= 90 + 5 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 5 + 10 + 1 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 1 && rollRare < 200 + 11 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 11 + 90 + 5 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 5 + 10 + 1 * (userRareLv - 1) + (DataManagerScript.Instance.getData.floor - 1) * 1)
			{
				//シルバー
				rare = 2;
				rareColor = new Color(0f, 1f, 0.2f);
			}
			else
			{
				//ノーマル
				rare = 1;
				rareColor = new Color(1f, 1f, 1f);
			}

			switch (dropType)
			{
			case DropType.life:
				blapath = "Prefabs/Etc/LifePillarBlast";

				// Restores 10% of max HP, scaled by recoverRate as a percentage bonus. For
				// example, maxHp 200 and recoverRate 20 give 200×0.1×120/100 = 24.
				int giveHp = (int)(c.gameObject.GetComponent<Player>().chrParam.maxHp * EASING * (c.gameObject.GetComponent<Player>().chrParam.recoverRate + 100) / 100);
				c.gameObject.GetComponent<Player>().chrParam.AddHp(giveHp);

				//ログの生成
				GameObject getHP = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getHP.transform.SetParent(panel.transform);
				getHP.transform.localScale = new Vector3(1, 1, 1);
				getHP.GetComponent<GetUIScript>().color = Color.green;
				getHP.GetComponent<Text>().text = giveHp.ToString();

				break;
			case DropType.mana:
				blapath = "Prefabs/Etc/ManaPillarBlast";

				int giveSp = (int)(c.gameObject.GetComponent<Player>().chrParam.maxSp * EASING * (c.gameObject.GetComponent<Player>().chrParam.recoverRate + 100) / 100);
				c.gameObject.GetComponent<Player>().chrParam.AddSp(giveSp);

				//ログの生成
				GameObject getSP = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getSP.transform.SetParent(panel.transform);
				getSP.transform.localScale = new Vector3(1, 1, 1);
				getSP.GetComponent<GetUIScript>().color = new Color(0.5f, 0.2f, 0.55f);
				getSP.GetComponent<Text>().text = giveSp.ToString();
				break;
			case DropType.gold:
				blapath = "Prefabs/Etc/GoldPillarBlast";

				//ログの生成
				GameObject getGold = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getGold.transform.SetParent(panel.transform);
				getGold.transform.localScale = new Vector3(1, 1, 1);
				getGold.GetComponent<GetUIScript>().color = Color.yellow;

				// Integer division and an exclusive upper bound apply here. For example,
				// escapeLayer 2 and goldLv 10 give min 5+110/100 = 6 and max 10+410/100 = 14, so
				// the result is 6–13.
				int goldValue = Random.Range(5 + (50 * DataManagerScript.Instance.userData.escapeLayer + DataManagerScript.Instance.userData.goldLv)/100, 
				                             10 + (200 * DataManagerScript.Instance.userData.escapeLayer + DataManagerScript.Instance.userData.goldLv)/100);

				getGold.GetComponent<Text>().text = goldValue + "G";

				//ログデータ格納
				DataManagerScript.Instance.getData.gold += goldValue;
				break;
			case DropType.item:
				blapath = "Prefabs/Etc/ItemPillarBlast";

				//ログの生成
				GameObject getItem = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getItem.transform.SetParent(panel.transform);
				getItem.transform.localScale = new Vector3(1, 1, 1);
				getItem.GetComponent<GetUIScript>().color = Color.white;
				getItem.GetComponent<Text>().text = itemName;

				//ログデータ格納
				DataManagerScript.Instance.getData.itemList.Add(new Item()
				{
					seq = itemSeq,
					type = itemType,
					num = 1,
					name = itemName
				});
				break;
			case DropType.weapon:
				blapath = "Prefabs/Etc/ItemPillarBlast";

				//ログの生成
				GameObject getWeapon = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getWeapon.transform.SetParent(panel.transform);
				getWeapon.transform.localScale = new Vector3(1, 1, 1);
				getWeapon.GetComponent<GetUIScript>().color = rareColor;

				//ログデータ格納
				DataManagerScript.Instance.getData.weaponList.Add(new Weapon()
				{
					seq = itemSeq,
					rare = rare,
					name = itemName
				});
				// Reads the entry just added, so the label shows itemName.
				getWeapon.GetComponent<Text>().text = DataManagerScript.Instance.getData.weaponList.LastOrDefault().name;
				break;
			case DropType.acc:
				blapath = "Prefabs/Etc/ItemPillarBlast";

				//ログの生成
				GameObject getAcc = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getAcc.transform.SetParent(panel.transform);
				getAcc.transform.localScale = new Vector3(1, 1, 1);
				getAcc.GetComponent<GetUIScript>().color = rareColor;

				//ログデータ格納
				DataManagerScript.Instance.getData.accList.Add(new Acc()
				{
					seq = itemSeq,
					rare = rare,
					name = itemName
				});
				getAcc.GetComponent<Text>().text = DataManagerScript.Instance.getData.accList.LastOrDefault().name;
				break;
			}

			// blapath stays empty only if dropType matched no case; every DropType value sets it
			// here.
			GameObject bla = (GameObject)Instantiate(Resources.Load(blapath) as GameObject);
			//PlayerObare
			bla.transform.position = c.gameObject.transform.position;
			// Parenting the effect makes it follow the collector for its 2-second lifetime.
			bla.transform.SetParent(c.gameObject.transform);

			Destroy(bla, 2.0f);
			Destroy(gameObject);
		}

		//Companion
		if (c.gameObject.tag == "CompanionParent" && targetName == "CompanionParent" && getFlg == false && state == 1)
		{
			// Companions only receive life and mana effects here, and nothing is added to getData.
			getFlg = true;

			GameObject panel = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject; //Parentを格納

			switch (dropType)
			{
			case DropType.life:
				name = "Prefabs/Etc/LifePillarBlast";

				int giveHp = (int)(c.gameObject.GetComponent<CompanionScript>().chrParam.maxHp * EASING * (c.gameObject.GetComponent<CompanionScript>().chrParam.recoverRate + 100) / 100);
				c.gameObject.GetComponent<CompanionScript>().chrParam.AddHp(giveHp);

				//ログの生成
				GameObject getHP = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getHP.transform.SetParent(panel.transform);
				getHP.transform.localScale = new Vector3(1, 1, 1);
				getHP.GetComponent<GetUIScript>().color = Color.green;
				getHP.GetComponent<Text>().text = giveHp.ToString();
				// Marks the label as belonging to the companion rather than the player.
				getHP.GetComponent<GetUIScript>().targetName = "CompanionParent";
				break;
			case DropType.mana:
				name = "Prefabs/Etc/ManaPillarBlast";

				int giveSp = (int)(c.gameObject.GetComponent<CompanionScript>().chrParam.maxSp * EASING * (c.gameObject.GetComponent<CompanionScript>().chrParam.recoverRate + 100) / 100);
				c.gameObject.GetComponent<CompanionScript>().chrParam.AddSp(giveSp);

				//ログの生成
				GameObject getSP = (GameObject)Instantiate(Resources.Load("Prefabs/UI/GetUI") as GameObject);
				getSP.transform.SetParent(panel.transform);
				getSP.transform.localScale = new Vector3(1, 1, 1);
				getSP.GetComponent<GetUIScript>().color = new Color(0.5f, 0.2f, 0.55f);
				getSP.GetComponent<Text>().text = giveSp.ToString();
				getSP.GetComponent<GetUIScript>().targetName = "CompanionParent";
				break;
			}
			
			GameObject bla = (GameObject)Instantiate(Resources.Load(name) as GameObject);
			//CompanionObare
			bla.transform.position = c.gameObject.transform.position;
			bla.transform.SetParent(c.gameObject.transform);

			Destroy(bla, 2.0f);
			// The pickup is removed right after the effect is spawned, while the effect lives on
			// for 2 seconds.
			Destroy(gameObject);
		}


	}

}
