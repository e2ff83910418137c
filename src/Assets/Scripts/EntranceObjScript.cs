/*
 * Stages a boss encounter the first time an object tagged PlayerParent leaves this trigger. It
 * picks a wall prefab from the escape layer and spawns two copies of it. It places a boss title
 * and boss HP text under the canvas MainPanel and an HP bar under the split-screen prefab, then
 * spawns the boss. Fixed bosses appear on layers 5, 10 and so on up to 40, once eventLayer has
 * reached that layer. In every other case a random enemy is drawn from the master table, with a
 * random title that sets its BossScript rates.
 */
using UnityEngine;
using UnityEngine.UI;
using TextFx;
using System;
using System.Linq;

public class EntranceObjScript : MonoBehaviour {
	/// <summary>
	/// Set on the first qualifying exit, so the encounter is built only once per instance even if
	/// the player re-enters and leaves again.
	/// </summary>
	bool showFlg = false;
	/// <summary>
	/// Seven title prefixes for random bosses. The index drawn into this array also picks the stat
	/// case in the switch below, so the order here and the case numbers must stay aligned.
	/// </summary>
	string[] twoName = { "巨大な体躯", "孤高の天才", "剛力の怪物", "鉄壁の守護者", "器用な鋭眼", "疾風の残影", "伝説の闘神" };
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	protected virtual void OnTriggerExit(Collider c){
		if (c.gameObject.tag == "PlayerParent" && !showFlg) {
			showFlg = true;

			var beforeWall = string.Empty;

			// Layer bands pick the wall prefab: 1–10 gives wall7, 11–20 wall9, 21–30 wall10 and
			// 31–40 wall11. Layer 15, for example, falls in the second band and loads wall9.
			if (DataManagerScript.Instance.userData.escapeLayer <= 10) {
				beforeWall = "Prefabs/Wall/wall7";
			} else if (DataManagerScript.Instance.userData.escapeLayer > 10 && DataManagerScript.Instance.userData.escapeLayer <= 20) {
				beforeWall = "Prefabs/Wall/wall9";
			} else if (DataManagerScript.Instance.userData.escapeLayer > 20 && DataManagerScript.Instance.userData.escapeLayer <= 30) {
				beforeWall = "Prefabs/Wall/wall10";
			} else if (DataManagerScript.Instance.userData.escapeLayer > 30 && DataManagerScript.Instance.userData.escapeLayer <= 40) {
				beforeWall = "Prefabs/Wall/wall11";
			}
			
			GameObject wallObj = Instantiate(Resources.Load(beforeWall) as GameObject);
			wallObj.transform.position = new Vector3(-26.4f, 0f, -40.8f);
			// Only the first wall is parented to this object; the second stays where Instantiate
			// puts it.
			wallObj.transform.SetParent (this.transform);
			GameObject wallObj2 = Instantiate(Resources.Load(beforeWall) as GameObject);
			wallObj2.transform.position = new Vector3(-21.6f, 0f, -40.8f);
			
			var mainPanel = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
			
			GameObject titleObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/BossTitleText"));
			titleObj.transform.localScale = new Vector3(1f, 1f, 1f);
			// Passing false keeps the prefab's local layout instead of its world position, so the
			// anchored position set next is relative to MainPanel.
			titleObj.transform.SetParent(mainPanel.transform,false);
			TextFxUGUI titleTextFx = titleObj.GetComponent<TextFxUGUI>();
			RectTransform rectTransform2 = titleObj.GetComponent<RectTransform>();
			rectTransform2.anchoredPosition = new Vector2(0, 91);
			
			GameObject bossTextObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/BossHpText"));
			bossTextObj.transform.SetParent(mainPanel.transform,false);
			bossTextObj.transform.localScale = new Vector3(1f, 1f, 1f);
			Text bossText = bossTextObj.GetComponent<Text>();
			
			var gameScreen = GameObject.Find ("RB_PREFAB_VSPLIT_with_camera");
			
			GameObject bossHpBarObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/BossHpBar"));
			bossHpBarObj.transform.SetParent(gameScreen.transform,false);
			// The HP bar component sits on the SwordSprite child of the bar prefab; each branch
			// below sets its targetName.
			HPBarScript bossHpBar = bossHpBarObj.transform.FindChild("SwordSprite").GetComponent<HPBarScript>();
			// Each fixed boss needs both the exact layer and an eventLayer at or past it. On layer
			// 15 with eventLayer 14, this chain skips to the random branch at the end.
			if(DataManagerScript.Instance.userData.escapeLayer == 5 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将？ 出現 !!\n 巨大な体躯 ジェームズ";
				bossText.text = "BOSS　巨大な体躯　ジェームズ";
				// Only this branch and the random one add BossScript and double the scale; the
				// later named bosses are used as their prefabs load.
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/James") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossObj.transform.localScale = new Vector3(2f,2f,2f);
				bossObj.AddComponent<BossScript>();
				bossObj.GetComponent<BossScript>().hpRate = 15f;
				// Unity names an instantiated copy after its prefab plus "(Clone)", so this string
				// matches the spawned boss object's name.
				bossHpBar.targetName = "James(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 10 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将 出現 !!\n 獄炎の轟竜 ラディルゴン";
				bossText.text = "BOSS 獄炎の轟竜 ラディルゴン";
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/radi") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossHpBar.targetName = "radi(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 15 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将 出現 !!\n 真紅の猛爪 メラシュリナ";
				bossText.text = "BOSS　真紅の猛爪　メラシュリナ";
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/mera") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossHpBar.targetName = "mera(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 20 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将 出現 !!\n 死霊の支配者 イヴァン";
				bossText.text = "BOSS　死霊の支配者　イヴァン";
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/ivanBoss") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossHpBar.targetName = "ivanBoss(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 25 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将 出現 !!\n 氷嵐の女王 エルリサーナ";
				bossText.text = "BOSS　氷嵐の女王　エルリサーナ";
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/lisaBoss") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossHpBar.targetName = "lisaBoss(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 30 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将 出現 !!\n 漆黒の魔槍 レオヴォルト";
				bossText.text = "BOSS　漆黒の魔槍　レオヴォルト";
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/kurokisiBoss") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossHpBar.targetName = "kurokisiBoss(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 35 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				titleTextFx.text = "六魔将 出現 !!\n 常闇の悪鬼 ルシルフル";
				bossText.text = "BOSS　常闇の悪鬼　ルシルフル";
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/rusiBoss") as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossHpBar.targetName = "rusiBoss(Clone)";
			}
			else if(DataManagerScript.Instance.userData.escapeLayer == 40 && DataManagerScript.Instance.userData.escapeLayer <= DataManagerScript.Instance.userData.eventLayer){
				// On layer 40 this flag chooses between the maouBoss and maouBoss2 prefabs; the
				// title and HP text are the same either way.
				if(!CommonManagerScript.Instance.maouScdFlg){
					titleTextFx.text = "魔王 出現 !!\n 暴虐の魔王 ベルゼアス";
					bossText.text = "BOSS　暴虐の魔王　ベルゼアス";
					GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/maouBoss") as GameObject);
					bossObj.transform.position = new Vector3(-26.4f,0f,0f);
					bossHpBar.targetName = "maouBoss(Clone)";
				}else{
					titleTextFx.text = "魔王 出現 !!\n 暴虐の魔王 ベルゼアス";
					bossText.text = "BOSS　暴虐の魔王　ベルゼアス";
					GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/maouBoss2") as GameObject);
					bossObj.transform.position = new Vector3(-26.4f,0f,0f);
					bossHpBar.targetName = "maouBoss2(Clone)";
				}
			}else{
				// Candidates are enemyMaster rows whose fromFloor to toFloor range includes the
				// current layer, with both ends inclusive.
				var ems = DataManagerScript.Instance.masterData.enemyMaster.Where(m => {
					return m.fromFloor <= DataManagerScript.Instance.userData.escapeLayer && m.toFloor >= DataManagerScript.Instance.userData.escapeLayer;
				}).ToList();
				// Random.Range with int arguments excludes the upper bound, so scdIdx runs from 0
				// to Count-1 and thirdIdx from 0 to 6.
				var scdIdx = UnityEngine.Random.Range (0, ems.Count());
				var thirdIdx = UnityEngine.Random.Range (0, twoName.Length);
				titleTextFx.text = "ボス 出現 !!\n " + twoName[thirdIdx] + " " + ems[scdIdx].name;
				bossText.text = "BOSS　" + twoName[thirdIdx] + "　" + ems[scdIdx].name;
				GameObject bossObj = Instantiate(Resources.Load("Prefabs/Monster/" + ems[scdIdx].fileName) as GameObject);
				bossObj.transform.position = new Vector3(-26.4f,0f,0f);
				bossObj.transform.localScale = new Vector3(2f,2f,2f);
				bossObj.AddComponent<BossScript>();
				// The base hpRate is 10 and the switch overrides it. Index 0 gives hpRate 15.
				// Indices 1 and 6 give hpRate 12.5 and set every other rate to 1.25. Indices 2 to
				// 5 keep hpRate 10 and raise one of atk, def, acc or eva to 1.5.
				bossObj.GetComponent<BossScript>().hpRate = 10f;
				switch(thirdIdx){
					case 0:
						bossObj.GetComponent<BossScript>().hpRate = 15f;
						break;
					case 1:
						bossObj.GetComponent<BossScript>().hpRate = 12.5f;
						bossObj.GetComponent<BossScript>().spRate = 1.25f;
						bossObj.GetComponent<BossScript>().atkRate = 1.25f;
						bossObj.GetComponent<BossScript>().defRate = 1.25f;
						bossObj.GetComponent<BossScript>().accRate = 1.25f;
						bossObj.GetComponent<BossScript>().evaRate = 1.25f;
						break;
					case 2:
						bossObj.GetComponent<BossScript>().atkRate = 1.5f;
						break;
					case 3:
						bossObj.GetComponent<BossScript>().defRate = 1.5f;
						break;
					case 4:
						bossObj.GetComponent<BossScript>().accRate = 1.5f;
						break;
					case 5:
						bossObj.GetComponent<BossScript>().evaRate = 1.5f;
						break;
					case 6:
						bossObj.GetComponent<BossScript>().hpRate = 12.5f;
						bossObj.GetComponent<BossScript>().spRate = 1.25f;
						bossObj.GetComponent<BossScript>().atkRate = 1.25f;
						bossObj.GetComponent<BossScript>().defRate = 1.25f;
						bossObj.GetComponent<BossScript>().accRate = 1.25f;
						bossObj.GetComponent<BossScript>().evaRate = 1.25f;
						break;
				}
				
				// Built from the same fileName used to load the prefab, so the bar targets this
				// spawned copy.
				bossHpBar.targetName = ems[scdIdx].fileName + "(Clone)";
			}
		}
	}
	
}
