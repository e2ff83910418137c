/*
 * Spawns one random monster at a time around this object. Every 60th frame, if no object tagged
 * Enemy exists and EndManager's endKbn is still 0, it picks one of four prefabs. It then picks one
 * of four square edges 20 units from here, with a random offset along that edge. A downward ray
 * from height 5 must pass IsGrounded before the enemy is placed at y = 0. The trigger removes
 * EnemyParent objects that leave it.
 */
using UnityEngine;

public class EnemyFactory : MonoBehaviour {
	
	public const int MAX_ENEMY = 30;			//敵キャラクターの登場数
	public int count;			//登録数
	private string[] enemyName = {"James","LizardMan","Slime","Zombie"};
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		//６０フレーム毎に判定するための、if文
		if(Time.frameCount % 60 == 0){
			GameObject[] enemys = GameObject.FindGameObjectsWithTag("Enemy");
			if (enemys.Length == 0)
			{
				// Looked up by name on each empty check, so a scene object named EndManager must
				// exist.
				EndManager endMgr = GameObject.Find("EndManager").gameObject.GetComponent<EndManager>();
				if (endMgr.endKbn == 0)
				{
					GameObject _Enemy = Resources.Load("Prefabs/Monster/" + enemyName[Random.Range(0, enemyName.Length)]) as GameObject;
					//敵の発生位置をランダムに設定
					float m_range = 20f;
					switch(Random.Range(0, 4)) {
					case 0:
						Vector3 enemyPos = 
							new Vector3(-m_range + this.transform.position.x, 5, Random.Range(-m_range, m_range) + this.transform.position.z);
						if (IsGrounded(enemyPos))
						{
							enemyPos.y = 0;
							//敵の生成
							Instantiate (_Enemy, enemyPos, this.transform.rotation);
						}
						break;
					case 1:
						Vector3 enemyPos2 = 
							new Vector3(m_range + this.transform.position.x, 5, Random.Range(-m_range, m_range) + this.transform.position.z);
						if (IsGrounded(enemyPos2))
						{
							enemyPos2.y = 0;
							//敵の生成
							Instantiate (_Enemy, enemyPos2, this.transform.rotation);
						}
						break;
					case 2:
						Vector3 enemyPos3 = 
							new Vector3(Random.Range(-m_range, m_range) + this.transform.position.x, 5, -m_range + this.transform.position.z);
						if (IsGrounded(enemyPos3))
						{
							enemyPos3.y = 0;
							//敵の生成
							Instantiate (_Enemy, enemyPos3, this.transform.rotation);
						}
						break;
					case 3:
						Vector3 enemyPos4 = 
							new Vector3(Random.Range(-m_range, m_range) + this.transform.position.x, 5, m_range + this.transform.position.z);
						if (IsGrounded(enemyPos4))
						{
							enemyPos4.y = 0;
							//敵の生成
							Instantiate (_Enemy, enemyPos4, this.transform.rotation);
						}
						break;
					default:
						//敵の発生位置をランダムに設定
						Vector3 enemyPos5 = 
							new Vector3(this.transform.position.x, 5, this.transform.position.z);
						if (IsGrounded(enemyPos5))
						{
							enemyPos5.y = 0;
							//敵の生成
							Instantiate (_Enemy, enemyPos5, this.transform.rotation);
						}
						break;
					}
					// Incremented after every attempt, even when IsGrounded rejected the point and
					// nothing was spawned.
					count += 1;
				}
			}
		}
	}
	
	//Triggerから他のオブジェクトが外部へ出る
	protected virtual void OnTriggerExit(Collider c){
		if (c.gameObject.tag == "EnemyParent"){
			//敵を削除
			Destroy (c.gameObject);
		} 
	}

	/// <summary>
	/// Casts 6 units straight down, covering y 5 to -1 from a spawn height of 5. It returns true
	/// when nothing is hit or the hit object is named floor6(Clone), and false for any other
	/// collider.
	/// </summary>
	bool IsGrounded(Vector3 pos) {
		RaycastHit hit = new RaycastHit();
		Physics.Raycast(pos, new Vector3(0.0f, -1.0f, 0.0f), out hit, 6.0f);
		if (hit.collider == null || hit.collider.gameObject.name == "floor6(Clone)") {
			return true;
		}
		return false;
	}
}
